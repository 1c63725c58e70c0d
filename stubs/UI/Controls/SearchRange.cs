// Stand-in for the Welririx framework (its assemblies are not in the repository): a from/to range for a search.
using System;
using System.Collections.Specialized;
using System.Web.UI;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// Two fields (UniqueID$from, UniqueID$to) limiting a search on SearchField ("LogInfo.AddDateTime"); empty ends are
	/// open. Its Value is string[] { From, To }.
	/// </summary>
	public class SearchRange : FieldControl
	{
		#region Properties
		/// <summary>The qualified common ID the range limits.</summary>
		public string SearchField
		{
			get { return ControlSupport.Get(ViewState, "SearchField", ""); }
			set { ViewState["SearchField"] = value; }
		}

		/// <summary>The lower end ("" for none).</summary>
		public string From
		{
			get { return ControlSupport.Get(ViewState, "From", ""); }
			set { ViewState["From"] = value ?? ""; }
		}

		/// <summary>The upper end ("" for none).</summary>
		public string To
		{
			get { return ControlSupport.Get(ViewState, "To", ""); }
			set { ViewState["To"] = value ?? ""; }
		}

		/// <summary>string[] { From, To }.</summary>
		public override object Value
		{
			get { return new[] { From, To }; }
			set
			{
				string[] range = value as string[];
				if (range != null && range.Length == 2)
				{
					From = range[0];
					To = range[1];
				}
			}
		}
		#endregion

		#region Methods
		public override void LoadPostedValue(NameValueCollection form)
		{
			if (form == null || !IsEditable)
			{
				return;
			}
			if (form[FieldName + "$from"] != null)
			{
				From = form[FieldName + "$from"];
			}
			if (form[FieldName + "$to"] != null)
			{
				To = form[FieldName + "$to"];
			}
		}

		protected override void RenderField(HtmlTextWriter writer)
		{
			writer.Write("from <input type=\"text\" id=\"" + ControlSupport.Attr(ClientID) + "\" name=\"" + ControlSupport.Attr(FieldName) + "$from\" value=\""
				+ ControlSupport.Attr(From) + "\"" + StateAttributes() + " /> to <input type=\"text\" name=\"" + ControlSupport.Attr(FieldName) + "$to\" value=\""
				+ ControlSupport.Attr(To) + "\"" + StateAttributes() + " />");
		}
		#endregion
	}
}
