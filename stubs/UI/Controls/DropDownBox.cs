// Stand-in for the Welririx framework (its assemblies are not in the repository): a drop-down list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.UI;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// One entry of a DropDownBox.
	/// </summary>
	public class DropDownItem
	{
		#region Construction
		public DropDownItem(string text, string value, object tag)
		{
			Text = text ?? "";
			Value = value ?? Text;
			Tag = tag;
		}
		#endregion

		#region Properties
		/// <summary>What the user sees.</summary>
		public string Text { get; set; }

		/// <summary>What is posted and bound.</summary>
		public string Value { get; set; }

		/// <summary>Anything the applet keeps with the entry (not kept across posts).</summary>
		public object Tag { get; set; }
		#endregion
	}

	/// <summary>
	/// A caption and a &lt;select name=UniqueID&gt;. Items come from AddItem / CmdAddDropDownSelection, or from the collection
	/// named by ContentBoundComponent (DataTextField / DataValueField of each item); a box bound to an enum
	/// property with no items fills itself from the enum (value: the name, text: the name split into words, e.g.
	/// "Equipment Asset"). Items are kept across posts.
	/// </summary>
	public class DropDownBox : FieldControl
	{
		#region Fields
		private List<DropDownItem> items = new List<DropDownItem>();
		private bool itemsReady;
		#endregion

		#region Properties
		/// <summary>The entries, in order.</summary>
		public IList<DropDownItem> Items
		{
			get { return items; }
		}

		/// <summary>The value of the chosen entry.</summary>
		public string SelectedValue
		{
			get { return ControlSupport.Get(ViewState, "SelectedValue", ""); }
			set { ViewState["SelectedValue"] = value ?? ""; }
		}

		/// <summary>Path of a collection (a CompList ID or a property path) whose items are the entries.</summary>
		public string ContentBoundComponent { get; set; }

		/// <summary>The item property shown for each entry of ContentBoundComponent.</summary>
		public string DataTextField { get; set; } = "Name";

		/// <summary>The item property posted and bound for each entry of ContentBoundComponent.</summary>
		public string DataValueField { get; set; } = "PrimaryKey";

		/// <summary>The rule posted when the user picks another entry.</summary>
		public string ChangeRuleId
		{
			get { return ControlSupport.Get(ViewState, "ChangeRuleId", ""); }
			set { ViewState["ChangeRuleId"] = value; }
		}

		/// <summary>The selected value (string); an enum value selects its name and fills an empty box from its enum.</summary>
		public override object Value
		{
			get { return SelectedValue; }
			set
			{
				if (value is Enum)
				{
					FillFromEnum(value.GetType());
				}
				SelectedValue = value is Enum ? value.ToString() : ControlSupport.Format(value);
			}
		}
		#endregion

		#region Methods
		/// <summary>Adds an entry at the end.</summary>
		public void AddItem(DropDownItem item)
		{
			if (item == null)
			{
				return;
			}
			itemsReady = true;
			items.Add(item);
		}

		/// <summary>Removes the entries whose text (or value) is the given one; false when none was there.</summary>
		internal bool RemoveItem(string text)
		{
			EnsureItems();
			int removed = items.RemoveAll(i => i.Text == text) + (items.Exists(i => i.Value == text) ? items.RemoveAll(i => i.Value == text) : 0);
			return removed > 0;
		}

		/// <summary>Fills an empty, never-filled box from its ContentBoundComponent, else from the enum its BoundProperty resolves to.</summary>
		internal void EnsureItems()
		{
			if (itemsReady || items.Count > 0)
			{
				return;
			}
			IEnumerable content = string.IsNullOrEmpty(ContentBoundComponent) ? null : ControlSupport.ResolveBoundValue(this, ContentBoundComponent) as IEnumerable;
			if (content != null)
			{
				foreach (object item in content)
				{
					items.Add(new DropDownItem(ControlSupport.Format(ControlSupport.GetPath(item, DataTextField)), ControlSupport.Format(ControlSupport.GetPath(item, DataValueField)), null));
				}
				itemsReady = true;
				return;
			}
			object bound = ControlSupport.ResolveBoundValue(this, BoundProperty);
			if (bound is Enum)
			{
				FillFromEnum(bound.GetType());
			}
		}

		private void FillFromEnum(Type enumType)
		{
			if (itemsReady || items.Count > 0)
			{
				return;
			}
			foreach (string name in Enum.GetNames(enumType))
			{
				items.Add(new DropDownItem(ControlSupport.Words(name), name, null));
			}
			itemsReady = true;
		}

		/// <summary>Takes the posted choice.</summary>
		public override void LoadPostedValue(NameValueCollection form)
		{
			string posted = form == null ? null : form[FieldName];
			if (posted != null && IsEditable)
			{
				SelectedValue = posted;
			}
		}
		#endregion

		#region View state
		protected override void LoadViewState(object savedState)
		{
			Pair pair = savedState as Pair;
			base.LoadViewState(pair != null ? pair.First : savedState);
			string[][] saved = pair == null ? null : pair.Second as string[][];
			if (saved != null && saved.Length == 2)
			{
				items.Clear();
				for (int i = 0; i < saved[0].Length; i++)
				{
					items.Add(new DropDownItem(saved[0][i], saved[1][i], null));
				}
				itemsReady = true;
			}
		}

		protected override object SaveViewState()
		{
			string[][] saved = null;
			if (itemsReady || items.Count > 0)
			{
				saved = new string[][] { items.ConvertAll(i => i.Text).ToArray(), items.ConvertAll(i => i.Value).ToArray() };
			}
			return new Pair(base.SaveViewState(), saved);
		}
		#endregion

		#region Rendering
		protected override void OnPreRender(EventArgs e)
		{
			EnsureItems();
			base.OnPreRender(e);
		}

		protected override void RenderField(HtmlTextWriter writer)
		{
			writer.Write("<select id=\"" + ControlSupport.Attr(ClientID) + "\" name=\"" + ControlSupport.Attr(FieldName) + "\""
				+ (IsEditable ? "" : " disabled=\"disabled\"") + RuleAttribute("onchange", ChangeRuleId) + ">");
			string selected = SelectedValue;
			bool found = items.Exists(i => i.Value == selected);
			if (!found)
			{
				writer.Write("<option value=\"" + ControlSupport.Attr(selected) + "\" selected=\"selected\">" + ControlSupport.Html(selected) + "</option>");
			}
			foreach (DropDownItem item in items)
			{
				writer.Write("<option value=\"" + ControlSupport.Attr(item.Value) + "\"" + (item.Value == selected ? " selected=\"selected\"" : "") + ">"
					+ ControlSupport.Html(item.Text) + "</option>");
			}
			writer.Write("</select>");
		}
		#endregion
	}
}
