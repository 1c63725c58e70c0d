// Stand-in for the Welririx framework (its assemblies are not in the repository): a table of rows with ticks, add, delete and edit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// The width and look of a grid column's cells (markup child of GridColumn; layout only).
	/// </summary>
	public class TextBoxColumnSettings : WebControl
	{
	}

	/// <summary>
	/// A column of a Grid: header text, the property path of its value (BoundProperty, from the row's item), visibility.
	/// </summary>
	[ParseChildren(true, "Settings")]
	[PersistChildren(false)]
	public class GridColumn : WebControl
	{
		#region Fields
		private readonly ArrayList settings = new ArrayList();
		#endregion

		#region Properties
		/// <summary>The column header (the column ID when empty).</summary>
		public string HeaderText { get; set; }

		/// <summary>Property path of the value from the row's item (bound grids) or the data column (AddData).</summary>
		public string BoundProperty { get; set; }

		/// <summary>The column's value is the row key.</summary>
		public bool PrimaryKey { get; set; }

		/// <summary>The column's cells may be edited (grids with RowUpdatedRuleId).</summary>
		public bool CanEdit { get; set; } = true;

		/// <summary>The column gets a field in the new row (grids with RowAddedRuleId).</summary>
		public bool CanAdd { get; set; } = true;

		/// <summary>Accepted from the markup; rows are deleted through the grid.</summary>
		public bool CanDelete { get; set; } = true;

		/// <summary>The settings written inside the column.</summary>
		[PersistenceMode(PersistenceMode.InnerDefaultProperty)]
		public ArrayList Settings
		{
			get { return settings; }
		}

		/// <summary>The column is shown (its own Visible, not its parent's).</summary>
		internal bool IsShown
		{
			get { return ControlSupport.Get(ViewState, "Shown", true); }
		}

		/// <summary>Visible is kept per column without looking at the parents.</summary>
		public override bool Visible
		{
			get { return ControlSupport.Get(ViewState, "Shown", true); }
			set { ViewState["Shown"] = value; }
		}
		#endregion

		protected override void Render(HtmlTextWriter writer)
		{
		}
	}

	/// <summary>
	/// An HTML table of rows. Rows come from the applet (AddRow/SetCellData, AddData) or from the collection named by
	/// ContentBoundComponent / content (re-read on Refresh and before each render). Each row carries its key: a tick box
	/// (posted as UniqueID$sel = key; the ticked keys are DeletedKeys and the selection), a double click posts
	/// RowDoubleClickRuleId with the key, the Add / Delete buttons post AddRuleId / DeleteRuleId, and with
	/// RowUpdatedRuleId / RowAddedRuleId the cells and a new row are edited in place.
	/// </summary>
	[ParseChildren(false)]
	[PersistChildren(true)]
	public class Grid : WebControl, IStatefulControl
	{
		#region Fields
		private readonly GridState state;
		#endregion

		#region Construction
		public Grid()
		{
			state = new GridState(this);
		}
		#endregion

		#region Properties
		/// <summary>Path of the collection the grid lists (a CompList ID or a property path).</summary>
		public string ContentBoundComponent
		{
			get { return ControlSupport.Get(ViewState, "ContentBoundComponent", ""); }
			set { ViewState["ContentBoundComponent"] = value; }
		}

		/// <summary>Same as ContentBoundComponent (markup attribute content).</summary>
		public string Content
		{
			get { return ControlSupport.Get(ViewState, "Content", ""); }
			set { ViewState["Content"] = value; }
		}

		/// <summary>Rows per page (accepted; all rows are shown).</summary>
		public int PageSize { get; set; }

		/// <summary>The ID of the key column, or the property path of the row key.</summary>
		public string PrimaryKey { get; set; }

		/// <summary>Rule posted by a double click on a row, with the row key as argument.</summary>
		public string RowDoubleClickRuleId
		{
			get { return ControlSupport.Get(ViewState, "RowDoubleClickRuleId", ""); }
			set { ViewState["RowDoubleClickRuleId"] = value; }
		}

		/// <summary>Rule posted by the grid's Add button.</summary>
		public string AddRuleId
		{
			get { return ControlSupport.Get(ViewState, "AddRuleId", ""); }
			set { ViewState["AddRuleId"] = value; }
		}

		/// <summary>Rule posted by the grid's Delete button (the ticked rows are DeletedKeys).</summary>
		public string DeleteRuleId
		{
			get { return ControlSupport.Get(ViewState, "DeleteRuleId", ""); }
			set { ViewState["DeleteRuleId"] = value; }
		}

		/// <summary>Rule posted by the Save button of edited cells (UpdatedRows).</summary>
		public string RowUpdatedRuleId
		{
			get { return ControlSupport.Get(ViewState, "RowUpdatedRuleId", ""); }
			set { ViewState["RowUpdatedRuleId"] = value; }
		}

		/// <summary>Rule posted by the Add button of the new row (AddedRows).</summary>
		public string RowAddedRuleId
		{
			get { return ControlSupport.Get(ViewState, "RowAddedRuleId", ""); }
			set { ViewState["RowAddedRuleId"] = value; }
		}

		/// <summary>"SingleRow" ticks one row at a time; anything else ticks many.</summary>
		public string GridSelectMode { get; set; }

		public bool CanAdd
		{
			get { return ControlSupport.Get(ViewState, "CanAdd", true); }
			set { ViewState["CanAdd"] = value; }
		}

		public bool CanEdit
		{
			get { return ControlSupport.Get(ViewState, "CanEdit", true); }
			set { ViewState["CanEdit"] = value; }
		}

		public bool CanDelete
		{
			get { return ControlSupport.Get(ViewState, "CanDelete", true); }
			set { ViewState["CanDelete"] = value; }
		}

		/// <summary>The message shown under the grid for this request.</summary>
		public string ValidationMessage { get; set; }

		/// <summary>The rows.</summary>
		public GridState State
		{
			get { return state; }
		}

		/// <summary>A grid is not bound through BoundProperty (see ContentBoundComponent).</summary>
		public string BoundProperty
		{
			get { return ""; }
		}

		/// <summary>The GridState.</summary>
		public object Value
		{
			get { return state; }
			set
			{
				GridState given = value as GridState;
				if (given != null && given != state)
				{
					state.Load(given.Save());
				}
			}
		}

		/// <summary>The shown columns.</summary>
		internal List<GridColumn> Columns
		{
			get
			{
				List<GridColumn> columns = new List<GridColumn>();
				foreach (Control control in Controls)
				{
					if (control is GridColumn)
					{
						columns.Add((GridColumn)control);
					}
				}
				return columns;
			}
		}

		/// <summary>The path of the row key: PrimaryKey (a column ID or a path), the PrimaryKey column, or "".</summary>
		internal string KeyPath
		{
			get
			{
				foreach (GridColumn column in Columns)
				{
					if (column.PrimaryKey || (!string.IsNullOrEmpty(PrimaryKey) && string.Equals(column.ID, PrimaryKey, StringComparison.OrdinalIgnoreCase)))
					{
						return string.IsNullOrEmpty(column.BoundProperty) ? column.ID : column.BoundProperty;
					}
				}
				return PrimaryKey ?? "";
			}
		}

		private string ContentPath
		{
			get { return string.IsNullOrEmpty(ContentBoundComponent) ? Content : ContentBoundComponent; }
		}
		#endregion

		#region Rows (same as GridState)
		public string AddRow(object key)
		{
			return state.AddRow(key);
		}

		public Result SetCellData(string rowID, string columnID, object value)
		{
			return state.SetCellData(rowID, columnID, value);
		}

		public Result SetRowForeground(string rowID, System.Drawing.Color color)
		{
			return state.SetRowForeground(rowID, color);
		}

		public Result AddData(Welririx.Core.Data.DataTablePager data, bool flag)
		{
			return state.AddData(data, flag);
		}
		#endregion

		#region Binding
		/// <summary>Re-reads the bound collection into the rows (nothing when the grid is not bound or the path is unknown).</summary>
		internal Result ReadBoundCollection()
		{
			Result result = Result.Success;
			if (string.IsNullOrEmpty(ContentPath))
			{
				return result;
			}
			IEnumerable collection = ControlSupport.ResolveBoundValue(this, ContentPath) as IEnumerable;
			if (collection == null || collection is string)
			{
				return result;
			}
			Hashtable selected = state.GetSelectedList();
			List<GridColumn> columns = Columns;
			string keyPath = KeyPath;
			state.ClearData();
			foreach (object item in collection)
			{
				object key;
				if (!string.IsNullOrEmpty(keyPath))
				{
					key = ControlSupport.GetPath(item, keyPath);
				}
				else if (item is IComponent)
				{
					key = ((IComponent)item).PrimaryKey;
				}
				else
				{
					key = state.Rows.Count;
				}
				string rowID = state.AddRow(key);
				GridState.GridRow row = state.FindRow(rowID);
				row.Selected = selected.ContainsKey(key ?? "");
				foreach (GridColumn column in columns)
				{
					row.Cells.Set(column.ID, ControlSupport.GetPath(item, string.IsNullOrEmpty(column.BoundProperty) ? column.ID : column.BoundProperty));
				}
			}
			return result;
		}

		/// <summary>The data column matching a path (exactly, then its last step, then with '.' as '_'), or null.</summary>
		internal string FindDataColumn(DataTable table, string path)
		{
			if (table == null || string.IsNullOrEmpty(path))
			{
				return null;
			}
			string[] candidates = { path, path.Replace('.', '_'), path.Substring(path.LastIndexOf('.') + 1) };
			foreach (string candidate in candidates)
			{
				if (table.Columns.Contains(candidate))
				{
					return table.Columns[candidate].ColumnName;
				}
			}
			return null;
		}
		#endregion

		#region Posting
		/// <summary>Reads the ticks (DeletedKeys, selection), edited cells (UpdatedRows) and the new row (AddedRows).</summary>
		public void LoadPostedValue(NameValueCollection form)
		{
			if (form == null || form[UniqueID + "$present"] == null)
			{
				return;
			}
			string[] ticked = form.GetValues(UniqueID + "$sel") ?? new string[0];
			ArrayList deleted = new ArrayList();
			List<GridState.GridRow> updated = new List<GridState.GridRow>();
			List<GridColumn> columns = Columns;
			foreach (GridState.GridRow row in state.Rows)
			{
				row.Selected = Array.IndexOf(ticked, row.KeyText) >= 0;
				if (row.Selected && row.Key != null)
				{
					deleted.Add(row.Key);
				}
				bool changed = false;
				foreach (GridColumn column in columns)
				{
					string posted = form[UniqueID + "$c$" + row.KeyText + "$" + column.ID];
					GridState.GridCell cell = row.Cells[column.ID];
					if (posted != null && posted != ControlSupport.Format(cell == null ? null : cell.Value))
					{
						row.Cells.Set(column.ID, posted);
						changed = true;
					}
				}
				if (changed)
				{
					updated.Add(row);
				}
			}
			List<GridState.GridRow> added = new List<GridState.GridRow>();
			GridState.GridRow newRow = state.NewDetachedRow();
			bool any = false;
			foreach (GridColumn column in columns)
			{
				string posted = form[UniqueID + "$new$" + column.ID];
				if (!string.IsNullOrEmpty(posted))
				{
					any = true;
				}
				if (posted != null)
				{
					newRow.Cells.Set(column.ID, posted);
				}
			}
			if (any)
			{
				added.Add(newRow);
			}
			state.SetPostResults(deleted, updated.ToArray(), added.ToArray());
		}
		#endregion

		#region View state
		protected override void LoadViewState(object savedState)
		{
			Pair pair = savedState as Pair;
			base.LoadViewState(pair != null ? pair.First : savedState);
			if (pair != null)
			{
				state.Load(pair.Second);
			}
		}

		protected override object SaveViewState()
		{
			return new Pair(base.SaveViewState(), state.Save());
		}
		#endregion

		#region Rendering
		protected override void OnPreRender(EventArgs e)
		{
			ReadBoundCollection();
			base.OnPreRender(e);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			List<GridColumn> columns = Columns.FindAll(c => c.IsShown);
			bool enabled = Enabled;
			bool editCells = enabled && CanEdit && !string.IsNullOrEmpty(RowUpdatedRuleId);
			bool addRow = enabled && CanAdd && !string.IsNullOrEmpty(RowAddedRuleId);
			bool single = string.Equals(GridSelectMode, "SingleRow", StringComparison.OrdinalIgnoreCase);
			string name = ControlSupport.Attr(UniqueID);

			writer.Write("<div class=\"wx-grid\" id=\"" + ControlSupport.Attr(ClientID) + "\">");
			writer.Write("<input type=\"hidden\" name=\"" + name + "$present\" value=\"1\" />");
			writer.Write("<table border=\"1\" cellspacing=\"0\" cellpadding=\"2\"><thead><tr><th></th>");
			foreach (GridColumn column in columns)
			{
				writer.Write("<th>" + ControlSupport.Html(string.IsNullOrEmpty(column.HeaderText) ? column.ID : column.HeaderText) + "</th>");
			}
			writer.Write("</tr></thead><tbody>");
			foreach (GridState.GridRow row in state.Rows)
			{
				string key = row.KeyText;
				writer.Write("<tr data-key=\"" + ControlSupport.Attr(key) + "\"");
				if (!string.IsNullOrEmpty(row.Foreground))
				{
					writer.Write(" style=\"color:" + ControlSupport.Attr(row.Foreground) + "\"");
				}
				if (enabled && !string.IsNullOrEmpty(RowDoubleClickRuleId))
				{
					writer.Write(" ondblclick=\"" + ControlSupport.Attr(ControlSupport.RuleScript(this, RowDoubleClickRuleId, key)) + "\"");
				}
				writer.Write("><td><input type=\"checkbox\" name=\"" + name + "$sel\" value=\"" + ControlSupport.Attr(key) + "\"" + (row.Selected ? " checked=\"checked\"" : "")
					+ (enabled ? "" : " disabled=\"disabled\"")
					+ (single ? " onclick=\"var b=document.getElementsByName(this.name);for(var i=0;i&lt;b.length;i++){if(b[i]!=this)b[i].checked=false;}\"" : "") + " /></td>");
				foreach (GridColumn column in columns)
				{
					GridState.GridCell cell = row.Cells[column.ID];
					string text = ControlSupport.Format(cell == null ? null : cell.Value);
					writer.Write("<td>");
					if (editCells && column.CanEdit && !column.PrimaryKey)
					{
						writer.Write("<input type=\"text\" name=\"" + name + "$c$" + ControlSupport.Attr(key) + "$" + ControlSupport.Attr(column.ID) + "\" value=\"" + ControlSupport.Attr(text) + "\" />");
					}
					else
					{
						writer.Write(ControlSupport.Html(text));
					}
					writer.Write("</td>");
				}
				writer.Write("</tr>");
			}
			if (addRow)
			{
				writer.Write("<tr class=\"wx-newrow\"><td>+</td>");
				foreach (GridColumn column in columns)
				{
					writer.Write("<td>" + (column.CanAdd ? "<input type=\"text\" name=\"" + name + "$new$" + ControlSupport.Attr(column.ID) + "\" value=\"\" />" : "") + "</td>");
				}
				writer.Write("</tr>");
			}
			writer.Write("</tbody></table>");
			FieldControl.RenderValidationMessage(writer, ValidationMessage);
			if (enabled)
			{
				if (CanAdd && !string.IsNullOrEmpty(AddRuleId))
				{
					Button.RenderButton(writer, this, ClientID + "_add", "Add", "", AddRuleId, "", true);
				}
				if (CanDelete && !string.IsNullOrEmpty(DeleteRuleId))
				{
					Button.RenderButton(writer, this, ClientID + "_delete", "Delete", "Delete the ticked rows", DeleteRuleId, "", true);
				}
				if (editCells)
				{
					Button.RenderButton(writer, this, ClientID + "_save", "Save rows", "", RowUpdatedRuleId, "", true);
				}
				if (addRow)
				{
					Button.RenderButton(writer, this, ClientID + "_addrow", "Add row", "", RowAddedRuleId, "", true);
				}
			}
			writer.Write("</div>");
		}
		#endregion
	}
}
