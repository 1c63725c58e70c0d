// Stand-in for the Welririx framework (its assemblies are not in the repository): a push button.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// An &lt;input type=button&gt; that posts ClickRuleId.
	/// </summary>
	public class Button : WebControl
	{
		#region PredefinedButtons
		/// <summary>
		/// The standard buttons: each has its own text; Cancel and Close post the applet's default cancel rule when no
		/// rule is given.
		/// </summary>
		public enum PredefinedButtons
		{
			None,
			OK,
			Cancel,
			Back,
			Close
		}
		#endregion

		#region Properties
		/// <summary>The button text.</summary>
		public string Text
		{
			get { return ControlSupport.Get(ViewState, "Text", ""); }
			set { ViewState["Text"] = value; }
		}

		/// <summary>The rule the button posts (argument: the button's ID).</summary>
		public string ClickRuleId
		{
			get { return ControlSupport.Get(ViewState, "ClickRuleId", ""); }
			set { ViewState["ClickRuleId"] = value; }
		}

		/// <summary>Makes the button one of the standard ones.</summary>
		public PredefinedButtons PredefinedType
		{
			get { return ControlSupport.Get(ViewState, "PredefinedType", PredefinedButtons.None); }
			set { ViewState["PredefinedType"] = value; }
		}
		#endregion

		#region Methods
		/// <summary>The text a standard button shows ("" for None).</summary>
		internal static string PredefinedText(PredefinedButtons type)
		{
			return type == PredefinedButtons.None ? "" : type.ToString();
		}

		/// <summary>
		/// The rule a button posts: its own, else "DefaultCancelRule" for a Cancel/Close button (by type or by text).
		/// </summary>
		internal static string EffectiveRule(string rule, PredefinedButtons type, string text)
		{
			if (!string.IsNullOrEmpty(rule))
			{
				return rule;
			}
			if (type == PredefinedButtons.Cancel || type == PredefinedButtons.Close
				|| (type == PredefinedButtons.None && (string.Equals(text, "Cancel", StringComparison.OrdinalIgnoreCase) || string.Equals(text, "Close", StringComparison.OrdinalIgnoreCase))))
			{
				return "DefaultCancelRule";
			}
			return "";
		}

		/// <summary>Writes one button.</summary>
		internal static void RenderButton(HtmlTextWriter writer, Control owner, string clientID, string text, string toolTip, string rule, string argument, bool enabled)
		{
			writer.Write("<input type=\"button\" class=\"wx-button\" id=\"" + ControlSupport.Attr(clientID) + "\" value=\"" + ControlSupport.Attr(text) + "\"");
			if (!string.IsNullOrEmpty(toolTip))
			{
				writer.Write(" title=\"" + ControlSupport.Attr(toolTip) + "\"");
			}
			if (!enabled)
			{
				writer.Write(" disabled=\"disabled\"");
			}
			else if (!string.IsNullOrEmpty(rule))
			{
				writer.Write(" onclick=\"" + ControlSupport.Attr(ControlSupport.RuleScript(owner, rule, argument)) + "\"");
			}
			writer.Write(" />");
		}

		protected override void Render(HtmlTextWriter writer)
		{
			string text = PredefinedType != PredefinedButtons.None ? PredefinedText(PredefinedType) : Text;
			RenderButton(writer, this, ClientID, text, ToolTip, EffectiveRule(ClickRuleId, PredefinedType, Text), "", Enabled);
		}
		#endregion
	}
}
