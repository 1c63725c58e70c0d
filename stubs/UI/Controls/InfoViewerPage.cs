// Stand-in for the Welririx framework (its assemblies are not in the repository): the page of an info viewer applet.
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.UI.Web;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// The page of an InfoViewerApplet: adds the Previous and Next buttons ("btnPrev", "btnNext") that post
	/// InfoPreviousButtonClicked and InfoNextButtonClicked.
	/// </summary>
	public class InfoViewerPage : Page
	{
		#region Constants
		public const string PreviousButtonID = "btnPrev";
		public const string NextButtonID = "btnNext";
		#endregion

		#region Methods
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			if (Form == null)
				return;
			try
			{
				Form.Controls.Add(new InfoButton { ID = PreviousButtonID, Text = "< Previous", Rule = "InfoPreviousButtonClicked", Step = -1 });
				Form.Controls.Add(new InfoButton { ID = NextButtonID, Text = "Next >", Rule = "InfoNextButtonClicked", Step = 1 });
			}
			catch (HttpException)
			{
				// The form holds code blocks; the page shows no Previous/Next buttons.
			}
		}
		#endregion

		#region InfoButton
		/// <summary>
		/// A Previous/Next button; it is disabled when there is no record that way.
		/// </summary>
		internal class InfoButton : WebControl
		{
			public string Text { get; set; }
			public string Rule { get; set; }
			public int Step { get; set; }

			protected override void Render(HtmlTextWriter writer)
			{
				Page page = Page as Page;
				InfoViewerApplet applet = page == null || page.MainRecord == null ? null : AppletRuntime.Activate(page.MainRecord.Id, page) as InfoViewerApplet;
				bool enabled = Enabled && applet != null && applet.CanMove(Step);
				writer.Write("<input type=\"button\" class=\"wx-infobutton\" id=\"" + ClientID + "\" value=\"" + HttpUtility.HtmlAttributeEncode(Text) + "\""
					+ (enabled ? " onclick=\"" + HttpUtility.HtmlAttributeEncode(page.RuleScript(Rule, "")) + "\"" : " disabled=\"disabled\"") + " /> ");
			}
		}
		#endregion
	}
}
