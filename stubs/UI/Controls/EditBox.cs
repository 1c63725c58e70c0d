// Stand-in for the Welririx framework (its assemblies are not in the repository): a captioned text field.
using System;
using System.Collections.Specialized;
using System.Web.UI;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// A caption and an &lt;input name=UniqueID&gt; (a &lt;textarea&gt; when MaxLines &gt; 1), with a popup button that posts
	/// PopupRuleId when HasPopupButton is set.
	/// </summary>
	public class EditBox : FieldControl
	{
		#region Events
		/// <summary>Raised when a post changes the text.</summary>
		public event EventHandler TextChanged;
		#endregion

		#region Properties
		/// <summary>The text in the field.</summary>
		public string Text
		{
			get { return ControlSupport.Get(ViewState, "Text", ""); }
			set { ViewState["Text"] = value ?? ""; }
		}

		/// <summary>Lines shown at most; more than one makes a text area.</summary>
		public int MaxLines
		{
			get { return ControlSupport.Get(ViewState, "MaxLines", 1); }
			set { ViewState["MaxLines"] = value; }
		}

		/// <summary>Lines shown at least.</summary>
		public int MinLines
		{
			get { return ControlSupport.Get(ViewState, "MinLines", 1); }
			set { ViewState["MinLines"] = value; }
		}

		/// <summary>Longest text accepted (0: no limit).</summary>
		public int MaxLength
		{
			get { return ControlSupport.Get(ViewState, "MaxLength", 0); }
			set { ViewState["MaxLength"] = value; }
		}

		/// <summary>Shows the popup button beside the field.</summary>
		public bool HasPopupButton
		{
			get { return ControlSupport.Get(ViewState, "HasPopupButton", false); }
			set { ViewState["HasPopupButton"] = value; }
		}

		/// <summary>Keeps the popup button usable while the field is disabled.</summary>
		public bool ShowPopupWhenDisabled
		{
			get { return ControlSupport.Get(ViewState, "ShowPopupWhenDisabled", false); }
			set { ViewState["ShowPopupWhenDisabled"] = value; }
		}

		/// <summary>The rule the popup button posts (argument: the control's ID).</summary>
		public string PopupRuleId
		{
			get { return ControlSupport.Get(ViewState, "PopupRuleId", ""); }
			set { ViewState["PopupRuleId"] = value; }
		}

		/// <summary>The rule posted when the user changes the text.</summary>
		public string ChangeRuleId
		{
			get { return ControlSupport.Get(ViewState, "ChangeRuleId", ""); }
			set { ViewState["ChangeRuleId"] = value; }
		}

		/// <summary>The text.</summary>
		public override object Value
		{
			get { return Text; }
			set { Text = ControlSupport.Format(value); }
		}
		#endregion

		#region Posting
		/// <summary>Takes the posted text; a field that was not posted (disabled) keeps its text.</summary>
		public override void LoadPostedValue(NameValueCollection form)
		{
			string posted = form == null ? null : form[FieldName];
			if (posted == null || !IsEditable)
			{
				return;
			}
			if (posted != Text)
			{
				Text = posted;
				if (TextChanged != null)
				{
					TextChanged(this, EventArgs.Empty);
				}
			}
		}
		#endregion

		#region Rendering
		protected override void RenderField(HtmlTextWriter writer)
		{
			string common = " id=\"" + ControlSupport.Attr(ClientID) + "\" name=\"" + ControlSupport.Attr(FieldName) + "\"" + StateAttributes()
				+ (MaxLength > 0 ? " maxlength=\"" + MaxLength + "\"" : "") + RuleAttribute("onchange", ChangeRuleId);
			if (MaxLines > 1)
			{
				writer.Write("<textarea" + common + " rows=\"" + Math.Max(MaxLines, MinLines) + "\" cols=\"40\">" + ControlSupport.Html(Text) + "</textarea>");
			}
			else
			{
				writer.Write("<input type=\"text\"" + common + " value=\"" + ControlSupport.Attr(Text) + "\" />");
			}
			if (HasPopupButton && !string.IsNullOrEmpty(PopupRuleId) && ((Enabled && !Read_only) || ShowPopupWhenDisabled))
			{
				writer.Write(" <input type=\"button\" class=\"wx-popup\" id=\"" + ControlSupport.Attr(ClientID) + "_popup\" value=\"...\" onclick=\""
					+ ControlSupport.Attr(ControlSupport.RuleScript(this, PopupRuleId, "")) + "\" />");
			}
		}
		#endregion
	}
}
