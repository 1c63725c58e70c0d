// Stand-in for the Welririx framework (its assemblies are not in the repository): a check box.
using System;
using System.Collections.Specialized;
using System.Web.UI;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// An &lt;input type=checkbox name=UniqueID&gt; with its text; a click posts CheckedRuleId / UncheckedRuleId (or ClickRuleId).
	/// </summary>
	public class CheckBox : FieldControl
	{
		#region Properties
		/// <summary>The text beside the box.</summary>
		public string Text
		{
			get { return ControlSupport.Get(ViewState, "Text", ""); }
			set { ViewState["Text"] = value; }
		}

		/// <summary>The box is ticked.</summary>
		public bool Checked
		{
			get { return ControlSupport.Get(ViewState, "Checked", false); }
			set { ViewState["Checked"] = value; }
		}

		/// <summary>The box is shown.</summary>
		public bool IsVisible
		{
			get { return Visible; }
			set { Visible = value; }
		}

		/// <summary>Rule posted when the user ticks the box.</summary>
		public string CheckedRuleId
		{
			get { return ControlSupport.Get(ViewState, "CheckedRuleId", ""); }
			set { ViewState["CheckedRuleId"] = value; }
		}

		/// <summary>Rule posted when the user clears the box.</summary>
		public string UncheckedRuleId
		{
			get { return ControlSupport.Get(ViewState, "UncheckedRuleId", ""); }
			set { ViewState["UncheckedRuleId"] = value; }
		}

		/// <summary>Rule posted on any click (when the checked/unchecked rules are not given).</summary>
		public string ClickRuleId
		{
			get { return ControlSupport.Get(ViewState, "ClickRuleId", ""); }
			set { ViewState["ClickRuleId"] = value; }
		}

		/// <summary>Checked, as a bool; strings "true"/"false"/"1"/"0" are accepted when set.</summary>
		public override object Value
		{
			get { return Checked; }
			set { Checked = ToBool(value); }
		}
		#endregion

		#region Methods
		/// <summary>A bool from a value given by the applet.</summary>
		internal static bool ToBool(object value)
		{
			if (value is bool)
			{
				return (bool)value;
			}
			string text = ControlSupport.Format(value).Trim();
			return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(text, "yes", StringComparison.OrdinalIgnoreCase)
				|| string.Equals(text, "on", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>The box is posted with a hidden marker, so an unticked (unposted) box reads as false.</summary>
		public override void LoadPostedValue(NameValueCollection form)
		{
			if (form == null || form[FieldName + "$present"] == null || !IsEditable)
			{
				return;
			}
			Checked = form[FieldName] != null;
		}
		#endregion

		#region Rendering
		protected override void RenderField(HtmlTextWriter writer)
		{
			string onclick = "";
			if (IsEditable)
			{
				string script = null;
				if (!string.IsNullOrEmpty(CheckedRuleId) || !string.IsNullOrEmpty(UncheckedRuleId))
				{
					script = "if(this.checked){" + (string.IsNullOrEmpty(CheckedRuleId) ? "" : ControlSupport.RuleScript(this, CheckedRuleId, "")) + "}else{"
						+ (string.IsNullOrEmpty(UncheckedRuleId) ? "" : ControlSupport.RuleScript(this, UncheckedRuleId, "")) + "}";
				}
				else if (!string.IsNullOrEmpty(ClickRuleId))
				{
					script = ControlSupport.RuleScript(this, ClickRuleId, "");
				}
				if (script != null)
				{
					onclick = " onclick=\"" + ControlSupport.Attr(script) + "\"";
				}
				writer.Write("<input type=\"hidden\" name=\"" + ControlSupport.Attr(FieldName) + "$present\" value=\"1\" />");
			}
			writer.Write("<input type=\"checkbox\" id=\"" + ControlSupport.Attr(ClientID) + "\" name=\"" + ControlSupport.Attr(FieldName) + "\" value=\"on\""
				+ (Checked ? " checked=\"checked\"" : "") + (IsEditable ? "" : " disabled=\"disabled\"") + onclick + " />");
			if (!string.IsNullOrEmpty(Text))
			{
				writer.Write("<label for=\"" + ControlSupport.Attr(ClientID) + "\">" + ControlSupport.Html(Text) + "</label>");
			}
		}
		#endregion
	}
}
