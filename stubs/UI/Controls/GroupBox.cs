// Stand-in for the Welririx framework (its assemblies are not in the repository): a box around other controls.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// A &lt;fieldset&gt; holding the controls written inside it, with an optional Caption as legend.
	/// </summary>
	[ParseChildren(false)]
	[PersistChildren(true)]
	public class GroupBox : WebControl
	{
		#region Properties
		/// <summary>The legend of the box.</summary>
		public string Caption
		{
			get { return ControlSupport.Get(ViewState, "Caption", ""); }
			set { ViewState["Caption"] = value; }
		}

		/// <summary>The box stretches to the bottom edge of the page (layout only).</summary>
		public bool FollowsBottomEdge
		{
			get { return ControlSupport.Get(ViewState, "FollowsBottomEdge", false); }
			set { ViewState["FollowsBottomEdge"] = value; }
		}
		#endregion

		#region Rendering
		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<fieldset class=\"wx-groupbox\" id=\"" + ControlSupport.Attr(ClientID) + "\"" + (FollowsBottomEdge ? " style=\"min-height:60vh\"" : "") + ">");
			if (!string.IsNullOrEmpty(Caption))
			{
				writer.Write("<legend>" + ControlSupport.Html(Caption) + "</legend>");
			}
			RenderChildren(writer);
			writer.Write("</fieldset>");
		}
		#endregion
	}

	/// <summary>
	/// Two panes side by side: the controls written inside it, laid out in a row.
	/// </summary>
	[ParseChildren(false)]
	[PersistChildren(true)]
	public class Splitter : WebControl
	{
		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<div class=\"wx-splitter\" id=\"" + ControlSupport.Attr(ClientID) + "\" style=\"display:flex;gap:1em\">");
			RenderChildren(writer);
			writer.Write("</div>");
		}
	}
}
