// Stand-in for the Welririx framework (its assemblies are not in the repository): the rows of a grid and what a post did to them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// The rows of a Grid (its Value): keys, cells, colours and selections, kept across posts; plus what the last post did
	/// (DeletedKeys: the keys of the ticked rows, UpdatedRows, AddedRows). It is live: changes show when the page renders.
	/// </summary>
	public class GridState
	{
		#region Nested types
		/// <summary>One row: its key and its cells by column ID.</summary>
		public class GridRow
		{
			internal GridRow(GridState state, string rowID, object key)
			{
				RowID = rowID;
				Key = key;
				Cells = new GridCellCollection(state);
			}

			/// <summary>The row's ID (what AddRow returned).</summary>
			public string RowID { get; private set; }

			/// <summary>The row's key (posted back as DeletedKeys, selections and the double-click argument).</summary>
			public object Key { get; private set; }

			/// <summary>The cells by column ID (or by the column's BoundProperty).</summary>
			public GridCellCollection Cells { get; private set; }

			/// <summary>The row is ticked.</summary>
			public bool Selected { get; set; }

			/// <summary>The row's text colour (HTML), or "".</summary>
			public string Foreground { get; set; }

			/// <summary>The key as it is posted.</summary>
			internal string KeyText
			{
				get { return ControlSupport.Format(Key); }
			}
		}

		/// <summary>The cells of a row.</summary>
		public class GridCellCollection : IEnumerable
		{
			private readonly GridState state;
			private readonly Dictionary<string, GridCell> cells = new Dictionary<string, GridCell>(StringComparer.OrdinalIgnoreCase);

			internal GridCellCollection(GridState state)
			{
				this.state = state;
			}

			/// <summary>The cell of a column, by column ID or by the column's BoundProperty; null when the row has none.</summary>
			public GridCell this[string columnID]
			{
				get
				{
					GridCell cell;
					if (columnID != null && cells.TryGetValue(columnID, out cell))
					{
						return cell;
					}
					string mapped = state.ColumnIDFor(columnID);
					return mapped != null && cells.TryGetValue(mapped, out cell) ? cell : null;
				}
			}

			/// <summary>Sets a cell's value.</summary>
			internal void Set(string columnID, object value)
			{
				cells[columnID] = new GridCell(Normalize(value));
			}

			/// <summary>The column IDs that have cells.</summary>
			internal IEnumerable<string> ColumnIDs
			{
				get { return cells.Keys; }
			}

			public IEnumerator GetEnumerator()
			{
				return cells.Values.GetEnumerator();
			}

			/// <summary>Values kept across posts are plain: enums and other objects become their text.</summary>
			private static object Normalize(object value)
			{
				if (value == null || value == DBNull.Value)
				{
					return null;
				}
				if (value is Enum)
				{
					return value.ToString();
				}
				if (value is string || value is bool || value is DateTime || value is decimal || value.GetType().IsPrimitive)
				{
					return value;
				}
				return ControlSupport.Format(value);
			}
		}

		/// <summary>One cell.</summary>
		public class GridCell
		{
			internal GridCell(object value)
			{
				Value = value;
			}

			/// <summary>The cell's value (what the applet set, or the posted text of an edited cell).</summary>
			public object Value { get; private set; }
		}
		#endregion

		#region Fields
		private readonly List<GridRow> rows = new List<GridRow>();
		private int nextRowID;
		private bool canAdd = true;
		private bool canDelete = true;
		private ArrayList deletedKeys = new ArrayList();
		private GridRow[] updatedRows = new GridRow[0];
		private GridRow[] addedRows = new GridRow[0];
		#endregion

		#region Construction
		internal GridState(Grid owner)
		{
			Owner = owner;
		}
		#endregion

		#region Properties
		/// <summary>The grid this state belongs to.</summary>
		internal Grid Owner { get; private set; }

		/// <summary>The rows in order.</summary>
		internal List<GridRow> Rows
		{
			get { return rows; }
		}

		/// <summary>The user may add rows (the grid's CanAdd).</summary>
		public bool CanAdd
		{
			get { return Owner != null ? Owner.CanAdd : canAdd; }
			set { if (Owner != null) Owner.CanAdd = value; else canAdd = value; }
		}

		/// <summary>The user may delete rows (the grid's CanDelete).</summary>
		public bool CanDelete
		{
			get { return Owner != null ? Owner.CanDelete : canDelete; }
			set { if (Owner != null) Owner.CanDelete = value; else canDelete = value; }
		}

		/// <summary>The keys of the rows ticked when the form was posted.</summary>
		public ArrayList DeletedKeys
		{
			get { return deletedKeys; }
		}

		/// <summary>The rows whose cells the post changed.</summary>
		public GridRow[] UpdatedRows
		{
			get { return updatedRows; }
		}

		/// <summary>The rows the post added (the grid's new-row fields).</summary>
		public GridRow[] AddedRows
		{
			get { return addedRows; }
		}
		#endregion

		#region Rows
		/// <summary>Adds a row with a key at the end; returns the row's ID for SetCellData.</summary>
		public string AddRow(object key)
		{
			nextRowID++;
			GridRow row = new GridRow(this, "r" + nextRowID, key);
			rows.Add(row);
			return row.RowID;
		}

		/// <summary>Sets the value a row shows in a column.</summary>
		public Result SetCellData(string rowID, string columnID, object value)
		{
			Result result = Result.Success;
			GridRow row = FindRow(rowID);
			if (row == null)
			{
				result += new Result(-1, ResultSeverity.Error, "The grid has no row " + rowID + ".");
				return result;
			}
			row.Cells.Set(columnID, value);
			return result;
		}

		/// <summary>Sets the text colour of a row.</summary>
		public Result SetRowForeground(string rowID, System.Drawing.Color color)
		{
			Result result = Result.Success;
			GridRow row = FindRow(rowID);
			if (row == null)
			{
				result += new Result(-1, ResultSeverity.Error, "The grid has no row " + rowID + ".");
				return result;
			}
			row.Foreground = System.Drawing.ColorTranslator.ToHtml(color);
			return result;
		}

		/// <summary>Removes every row.</summary>
		public void ClearData()
		{
			rows.Clear();
		}

		/// <summary>
		/// Replaces the rows with the rows of a data table (the row key is the grid's PrimaryKey column, else the first
		/// data column); ticked keys stay ticked. The flag is not needed here.
		/// </summary>
		public Result AddData(Welririx.Core.Data.DataTablePager data, bool flag)
		{
			Result result = Result.Success;
			DataTable table = ToDataTable(data);
			Hashtable selected = GetSelectedList();
			rows.Clear();
			if (table == null)
			{
				return result;
			}
			string keyColumn = Owner == null ? null : Owner.FindDataColumn(table, Owner.KeyPath);
			foreach (DataRow dataRow in table.Rows)
			{
				object key = keyColumn != null ? dataRow[keyColumn] : (table.Columns.Count > 0 ? dataRow[0] : rows.Count);
				string rowID = AddRow(key == DBNull.Value ? null : key);
				GridRow row = FindRow(rowID);
				row.Selected = selected.ContainsKey(row.KeyText);
				if (Owner != null)
				{
					foreach (GridColumn column in Owner.Columns)
					{
						string dataColumn = Owner.FindDataColumn(table, string.IsNullOrEmpty(column.BoundProperty) ? column.ID : column.BoundProperty)
							?? Owner.FindDataColumn(table, column.ID);
						if (dataColumn != null)
						{
							row.Cells.Set(column.ID, dataRow[dataColumn]);
						}
					}
				}
				else
				{
					foreach (DataColumn dataColumn in table.Columns)
					{
						row.Cells.Set(dataColumn.ColumnName, dataRow[dataColumn]);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Re-reads the collection the grid is bound to (ContentBoundComponent / content), keeping the ticks of the keys
		/// that are still there; a grid filled by the applet keeps its rows.
		/// </summary>
		public Result Refresh(bool flag)
		{
			Result result = Result.Success;
			if (Owner != null)
			{
				result += Owner.ReadBoundCollection();
			}
			return result;
		}
		#endregion

		#region Selections
		/// <summary>Clears every tick.</summary>
		public void ClearSelections()
		{
			foreach (GridRow row in rows)
			{
				row.Selected = false;
			}
		}

		/// <summary>The ticked rows: key -> row.</summary>
		public Hashtable GetSelectedList()
		{
			Hashtable selected = new Hashtable();
			foreach (GridRow row in rows)
			{
				if (row.Selected && row.Key != null && !selected.ContainsKey(row.Key))
				{
					selected.Add(row.Key, row);
				}
			}
			return selected;
		}

		/// <summary>Ticks or clears the rows with a key (compared as text).</summary>
		public void SelectRowByKey(object key, bool selected)
		{
			string text = ControlSupport.Format(key);
			foreach (GridRow row in rows)
			{
				if (row.KeyText == text)
				{
					row.Selected = selected;
				}
			}
		}
		#endregion

		#region Internals
		internal GridRow FindRow(string rowID)
		{
			return rows.Find(r => r.RowID == rowID);
		}

		/// <summary>The ID of the column bound to a property path, or null.</summary>
		internal string ColumnIDFor(string boundProperty)
		{
			if (Owner == null || boundProperty == null)
			{
				return null;
			}
			foreach (GridColumn column in Owner.Columns)
			{
				if (string.Equals(column.BoundProperty, boundProperty, StringComparison.OrdinalIgnoreCase))
				{
					return column.ID;
				}
			}
			return null;
		}

		/// <summary>Sets what the post did.</summary>
		internal void SetPostResults(ArrayList deleted, GridRow[] updated, GridRow[] added)
		{
			deletedKeys = deleted;
			updatedRows = updated;
			addedRows = added;
		}

		/// <summary>A new row not in the grid (for AddedRows).</summary>
		internal GridRow NewDetachedRow()
		{
			return new GridRow(this, "new", null);
		}

		/// <summary>Rows as plain arrays for view state.</summary>
		internal object Save()
		{
			ArrayList saved = new ArrayList();
			foreach (GridRow row in rows)
			{
				ArrayList cells = new ArrayList();
				foreach (string columnID in row.Cells.ColumnIDs)
				{
					cells.Add(columnID);
					cells.Add(row.Cells[columnID].Value);
				}
				saved.Add(new object[] { row.RowID, row.Key, row.Selected, row.Foreground ?? "", cells.ToArray() });
			}
			return new object[] { nextRowID, saved.ToArray() };
		}

		/// <summary>Rows back from view state.</summary>
		internal void Load(object state)
		{
			object[] saved = state as object[];
			if (saved == null || saved.Length != 2)
			{
				return;
			}
			rows.Clear();
			nextRowID = (int)saved[0];
			foreach (object[] fields in (object[])saved[1])
			{
				GridRow row = new GridRow(this, (string)fields[0], fields[1]);
				row.Selected = (bool)fields[2];
				row.Foreground = (string)fields[3];
				object[] cells = (object[])fields[4];
				for (int i = 0; i + 1 < cells.Length; i += 2)
				{
					row.Cells.Set((string)cells[i], cells[i + 1]);
				}
				rows.Add(row);
			}
		}

		/// <summary>The DataTable inside a pager (a DataTable itself, or one it holds).</summary>
		private static DataTable ToDataTable(object data)
		{
			if (data == null)
			{
				return null;
			}
			if (data is DataTable)
			{
				return (DataTable)data;
			}
			foreach (PropertyInfo property in data.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (typeof(DataTable).IsAssignableFrom(property.PropertyType) && property.GetIndexParameters().Length == 0)
				{
					return property.GetValue(data, null) as DataTable;
				}
			}
			return null;
		}
		#endregion
	}
}
