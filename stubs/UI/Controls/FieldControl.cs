// Stand-in for the Welririx framework (its assemblies are not in the repository): what the plain-HTML controls share.
using System;
using System.Collections;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// Helpers of the controls: the page, the rule scripts, encoding and property paths.
	/// </summary>
	internal static class ControlSupport
	{
		#region Page
		/// <summary>The Welririx page a control sits on, or null.</summary>
		public static Page PageOf(Control control)
		{
			return control == null ? null : control.Page as Page;
		}

		/// <summary>
		/// The JavaScript that posts the form with a rule and an argument (the page's RuleScript; a plain fallback when the
		/// control is not on a Welririx page).
		/// </summary>
		public static string RuleScript(Control control, string rule, string argument)
		{
			Page page = PageOf(control);
			if (page != null)
			{
				return page.RuleScript(rule, argument ?? "") + ";";
			}
			return "var f=document.forms[0];f.__WXRULE.value='" + Js(rule) + "';f.__WXARG.value='" + Js(argument) + "';f.submit();";
		}

		/// <summary>The value at a bound path of the applet's components (the page resolves it), or null.</summary>
		public static object ResolveBoundValue(Control control, string path)
		{
			Page page = PageOf(control);
			if (page == null || string.IsNullOrEmpty(path))
			{
				return null;
			}
			try
			{
				return page.ResolveBoundValue(control, path);
			}
			catch (Exception)
			{
				return null;
			}
		}
		#endregion

		#region Encoding
		public static string Html(object value)
		{
			return HttpUtility.HtmlEncode(Format(value));
		}

		public static string Attr(string value)
		{
			return HttpUtility.HtmlAttributeEncode(value ?? "");
		}

		public static string Js(string value)
		{
			return HttpUtility.JavaScriptStringEncode(value ?? "");
		}

		/// <summary>How a value shows in a cell or a field.</summary>
		public static string Format(object value)
		{
			if (value == null || value == DBNull.Value)
			{
				return "";
			}
			return Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture);
		}

		/// <summary>"EquipmentAsset" -> "Equipment Asset": the display text of an enum name.</summary>
		public static string Words(string name)
		{
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			for (int i = 0; i < name.Length; i++)
			{
				char c = name[i];
				if (i > 0 && char.IsUpper(c) && (char.IsLower(name[i - 1]) || (i + 1 < name.Length && char.IsLower(name[i + 1]) && char.IsUpper(name[i - 1]))))
				{
					text.Append(' ');
				}
				text.Append(c == '_' ? ' ' : c);
			}
			return text.ToString();
		}
		#endregion

		#region Property paths
		/// <summary>Follows a property path ("AccessRole.Name") from an object; null when a step is missing.</summary>
		public static object GetPath(object item, string path)
		{
			if (item == null || string.IsNullOrEmpty(path))
			{
				return null;
			}
			object current = item;
			foreach (string step in path.Split('.'))
			{
				if (current == null)
				{
					return null;
				}
				if (current is System.Data.DataRow)
				{
					System.Data.DataRow row = (System.Data.DataRow)current;
					current = row.Table.Columns.Contains(step) ? row[step] : null;
					continue;
				}
				PropertyInfo property = FindProperty(current.GetType(), step);
				if (property == null)
				{
					return null;
				}
				current = property.GetValue(current, null);
			}
			return current;
		}

		/// <summary>A readable public property by name (case-insensitive), looking through interfaces too.</summary>
		public static PropertyInfo FindProperty(Type type, string name)
		{
			const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
			PropertyInfo property = null;
			try
			{
				property = type.GetProperty(name, flags);
			}
			catch (AmbiguousMatchException)
			{
				foreach (PropertyInfo candidate in type.GetProperties(flags))
				{
					if (string.Equals(candidate.Name, name, StringComparison.OrdinalIgnoreCase) && candidate.GetIndexParameters().Length == 0)
					{
						return candidate;
					}
				}
			}
			if (property == null && type.IsInterface)
			{
				foreach (Type inherited in type.GetInterfaces())
				{
					property = inherited.GetProperty(name, flags);
					if (property != null)
					{
						break;
					}
				}
			}
			return property;
		}
		#endregion

		#region View state
		/// <summary>Reads a typed value from a state bag.</summary>
		public static T Get<T>(StateBag bag, string key, T defaultValue)
		{
			object value = bag[key];
			return value is T ? (T)value : defaultValue;
		}
		#endregion
	}

	/// <summary>
	/// A field with a caption, a binding and a validation message beside it: the base of EditBox, CheckBox and DropDownBox.
	/// </summary>
	public abstract class FieldControl : WebControl, IStatefulControl
	{
		#region Properties
		/// <summary>The caption shown before the field.</summary>
		public string Caption
		{
			get { return ControlSupport.Get(ViewState, "Caption", ""); }
			set { ViewState["Caption"] = value; }
		}

		/// <summary>Property path from a CompList entry ("Table.Name").</summary>
		public string BoundProperty
		{
			get { return ControlSupport.Get(ViewState, "BoundProperty", ""); }
			set { ViewState["BoundProperty"] = value; }
		}

		/// <summary>The field must be filled in (shown with a star).</summary>
		public bool Required
		{
			get { return ControlSupport.Get(ViewState, "Required", false); }
			set { ViewState["Required"] = value; }
		}

		/// <summary>The field shows its value but cannot be changed (markup attribute Read_only).</summary>
		public bool Read_only
		{
			get { return ControlSupport.Get(ViewState, "Read_only", false); }
			set { ViewState["Read_only"] = value; }
		}

		/// <summary>The message shown beside the field for this request (CmdSetValidationMsg).</summary>
		public string ValidationMessage { get; set; }

		/// <summary>The field's state as the applet sees it.</summary>
		public abstract object Value { get; set; }

		/// <summary>The posted field is the control's UniqueID.</summary>
		protected string FieldName
		{
			get { return UniqueID; }
		}

		/// <summary>The field can be changed by the user.</summary>
		protected bool IsEditable
		{
			get { return Enabled && !Read_only; }
		}
		#endregion

		#region Posting
		/// <summary>Reads the control's own fields from the posted form.</summary>
		public abstract void LoadPostedValue(System.Collections.Specialized.NameValueCollection form);
		#endregion

		#region Rendering
		/// <summary>Renders the caption, the field and the validation message.</summary>
		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<span class=\"wx-field\" id=\"" + ControlSupport.Attr(ClientID) + "_box\"");
			if (!string.IsNullOrEmpty(ToolTip))
			{
				writer.Write(" title=\"" + ControlSupport.Attr(ToolTip) + "\"");
			}
			writer.Write(">");
			if (!string.IsNullOrEmpty(Caption))
			{
				writer.Write("<label for=\"" + ControlSupport.Attr(ClientID) + "\">" + ControlSupport.Html(Caption) + (Required ? " *" : "") + "</label> ");
			}
			RenderField(writer);
			RenderValidationMessage(writer, ValidationMessage);
			writer.Write("</span>");
		}

		/// <summary>Renders the form field itself.</summary>
		protected abstract void RenderField(HtmlTextWriter writer);

		/// <summary>Renders a validation message beside a control.</summary>
		internal static void RenderValidationMessage(HtmlTextWriter writer, string message)
		{
			if (!string.IsNullOrEmpty(message))
			{
				writer.Write(" <span class=\"wx-validation\" style=\"color:red\">" + ControlSupport.Html(message) + "</span>");
			}
		}

		/// <summary>" disabled" / " readonly" as the field's state asks.</summary>
		protected string StateAttributes()
		{
			if (!Enabled)
			{
				return " disabled=\"disabled\"";
			}
			return Read_only ? " readonly=\"readonly\"" : "";
		}

		/// <summary>An onchange/onclick attribute posting a rule, or nothing when the rule is empty.</summary>
		protected string RuleAttribute(string eventName, string rule)
		{
			if (string.IsNullOrEmpty(rule) || !IsEditable)
			{
				return "";
			}
			return " " + eventName + "=\"" + ControlSupport.Attr(ControlSupport.RuleScript(this, rule, "")) + "\"";
		}
		#endregion
	}
}
