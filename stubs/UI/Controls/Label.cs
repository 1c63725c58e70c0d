// Stand-in for the Welririx framework (its assemblies are not in the repository): a text label.
using System;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// A &lt;span&gt; with text (the markup's inner text or Text); it can be bound to show a component value.
	/// </summary>
	[ParseChildren(false)]
	[PersistChildren(false)]
	public class Label : WebControl, IStatefulControl
	{
		#region Properties
		/// <summary>The text shown.</summary>
		public string Text
		{
			get { return ControlSupport.Get(ViewState, "Text", ""); }
			set { ViewState["Text"] = value ?? ""; }
		}

		/// <summary>Shows the text in bold (markup attribute FONTBOLD).</summary>
		public bool FontBold
		{
			get { return ControlSupport.Get(ViewState, "FontBold", false); }
			set { ViewState["FontBold"] = value; }
		}

		/// <summary>Property path whose value the label shows (optional).</summary>
		public string BoundProperty
		{
			get { return ControlSupport.Get(ViewState, "BoundProperty", ""); }
			set { ViewState["BoundProperty"] = value; }
		}

		/// <summary>The message shown beside the label for this request.</summary>
		public string ValidationMessage { get; set; }

		/// <summary>The text.</summary>
		public object Value
		{
			get { return Text; }
			set { Text = ControlSupport.Format(value); }
		}
		#endregion

		#region Methods
		/// <summary>A label posts nothing.</summary>
		public void LoadPostedValue(NameValueCollection form)
		{
		}

		/// <summary>Inner text of the markup becomes the label's text.</summary>
		protected override void AddParsedSubObject(object obj)
		{
			LiteralControl literal = obj as LiteralControl;
			if (literal != null)
			{
				Text += literal.Text.Trim();
				return;
			}
			base.AddParsedSubObject(obj);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<span class=\"wx-label\" id=\"" + ControlSupport.Attr(ClientID) + "\"" + (FontBold ? " style=\"font-weight:bold\"" : "") + ">"
				+ ControlSupport.Html(Text) + "</span>");
			FieldControl.RenderValidationMessage(writer, ValidationMessage);
		}
		#endregion
	}
}
