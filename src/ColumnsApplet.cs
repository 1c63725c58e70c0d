using System;
using System.Collections;
using System.Data.OracleClient;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Exceptions;
using Welririx.UI;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using static Welririx.UI.Web.Controls.Button;
using Welririx.UI.Web.Events;

namespace Welririx.MetaData
{
	/// <summary>
	/// Contained applet that lists the columns of a table.
	/// </summary>
	public class ColumnsApplet : ContainedVisualApplet
	{
		private const string ColumnClass = "Welririx.MetaData.Column";
		private const string ColumnCollectionClass = "Welririx.MetaData.ColumnCollection";
		private const string TableClass = "Welririx.MetaData.Table";

		private const string ColumnsGridID = "ColumnsGrid";
		private const string ColumnsID = "TableColumns";
		private const string TableID = "Table";

		private const string ColumnEditAppletMoniker = "Welririx.MetaData.ColumnAddEditApplet";
		private const string ColumnAddAppletMoniker = "Welririx.MetaData.ColumnAddEditApplet";

		/// <summary>
		/// Rows drawn in this color mark columns that IsMandatoryColumn finds for the table's type.
		/// </summary>
		private static readonly System.Drawing.Color RequiredColumnRowColor = System.Drawing.Color.Red;

		/// <summary>
		/// Names are matched exactly and case-sensitively by Array.IndexOf, so "addby" does not
		/// match "ADDBY".
		/// </summary>
		public static readonly string[] MandatoryCodeTableColumnNames = new string[] {"ADDBY", "ADDDTTM", "CODE", "DESCRIPT", "EFFDATE", "EXPDATE", "MODBY", "MODDTTM"};
		public static readonly string[] MandatoryTableColumnNames = new string[] {"ADDBY", "ADDDTTM", "MODBY", "MODDTTM"};
		public static readonly string[] MandatoryLinkTableColumnNames = new string[] { "ADDBY", "ADDDTTM", "MODBY", "MODDTTM" };

		private int tableKey = -1;
		private const string TableKeySVID = "TableKey";

		/// <summary>
		/// At most 300 columns load into the grid; a table with more columns shows only the first
		/// 300 by name.
		/// </summary>
		private const int ColumnCollectionMaxSize = 300;

		private const int NullPrimaryKey = 1;

		private const int ColumnModificationFeature = 1807;

		public ColumnsApplet() : base()
		{
		}

		/// <summary>
		/// Returns successful
		/// </summary>
		/// <returns>Result indicating success.</returns>
		public override Result InitView()
		{
			Result result = Result.Success;

			return result;
		}

		/// <summary>
		/// Page URL to display for applet view.
		/// </summary>
		protected override string PageUrl
		{
			get
			{
				return PagePath + "/ColumnsView.ascx";
			}
		}

		/// <summary>
		/// Displays the applet view. Must pass the key of the selected table.
		/// </summary>
		/// <returns>Result indicating success or failure.</returns>
		protected override Result InitialLoad()
		{
			Result result = base.InitialLoad();

			if (result.HasFailed)
			{
				return result;
			}

			// Get the collection of columns related to this table
			IColumnCollection columns = (IColumnCollection)ServerApplication.NewComponent(ColumnCollectionClass, null, CurrentUser);
			result = result + columns.SetOrderBy("Name", OrderByDirection.Ascending);
			columns.MaxCollectionRecords = ColumnCollectionMaxSize;
			// tableKey must already be restored from state, or -1 loads no columns.
			result += columns.LoadAllWithDomains(tableKey);
			AddComponent(columns, ColumnsID);

			// Add the table component that is related to this view
			ITable table = (ITable)ServerApplication.NewComponent(TableClass, null, CurrentUser);

			table.PrimaryKey = tableKey;
			table.LoadByKey();

			// The table must be in the component list before the loop, because IsMandatoryColumn
			// reads its type from there.
			AddComponent(table, TableID);

			// Set the row values for the columns grid (ie. adding names for each dom type)
			Grid grid = FindControl(ControlDecorator + ColumnsGridID) as Grid;

			foreach (IColumn column in columns)
			{
				result += column.CheckConstraints.Load();
				string rowID = grid.AddRow(column.PrimaryKey);
				result += grid.SetCellData(rowID, "NameColumn", column.Name);
				result += grid.SetCellData(rowID, "CommonIDColumn", column.CommonID);
				result += grid.SetCellData(rowID, "CheckConstraintsColumn", column.CheckConstraints.Count);
				result += grid.SetCellData(rowID, "DescriptionColumn", column.Description);
				result += grid.SetCellData(rowID, "SqlTypeColumn", column.SqlType);
				result += grid.SetCellData(rowID, "LengthColumn", column.Length);
				result += grid.SetCellData(rowID, "RequiredColumn", column.IsRequired);
				result += grid.SetCellData(rowID, "RemarksColumn", column.Remarks);
				result += grid.SetCellData(rowID, "DefaultValueColumn", column.DefaultValue);
				result += grid.SetCellData(rowID, "AddedByColumn", column.AddedBy);
				result += grid.SetCellData(rowID, "AddedDateTimeColumn", column.AddedDateTime);
				result += grid.SetCellData(rowID, "LastModifiedByColumn", column.LastModifiedBy);
				result += grid.SetCellData(rowID, "LastModifiedDateTimeColumn", column.LastModifiedDateTime);
				result += grid.SetCellData(rowID, "OldKeyColumn", column.OldV7Column);

				// Marking uses the column's own name only; the edit dialog's mandatory flag uses
				// the domain name when there is a domain.
				if (IsMandatoryColumn(column.Name))
				{
					result += grid.SetRowForeground(rowID, RequiredColumnRowColor);
				}
			}

			result += ApplyUserPermissions();

			return result;
		}

		/// <summary>
		/// Does nothing but call the base to clear the component list. No defaults are set.
		/// </summary>
		/// <returns>Result indicating success or failure.</returns>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;

			result = base.SetDefaultValues();

			// Clear the component list (so it is not preserved)
			if (result.IsSuccess)
			{
				this.CompList.Clear();
			}

			// Do it again to set widget click rules
			if (result.IsSuccess)
			{
				result = base.SetDefaultValues();
			}

			return result;
		}

		/// <summary>
		/// Retrieves state settings from the server.
		/// </summary>
		/// <returns>Result indicating success or failure.</returns>
		protected override Result RetrieveStateSettings()
		{
			Result result = base.RetrieveStateSettings();

			if (result.IsSuccess)
			{
				tableKey = (int)GetStateValue(TableKeySVID);
			}

			return result;
		}

		/// <summary>
		/// Save settings on the server.
		/// </summary>
		/// <param name="final">Indicates whether this is the final save in the applet's life.</param>
		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);

			SaveStateValue(TableKeySVID, tableKey);
		}

		/// <summary>
		/// Removes state from the session.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();

			ClearStateValue(TableKeySVID);
		}

		/// <summary>
		/// Applet method to switch to the applet's 
		/// default view, and populate components.
		/// </summary>
		/// <param name="tableKey">Primary key of the parent table.</param>
		/// <returns>Result indicating success or failure.</returns>
		public Result ShowAppletView(int tableKey)
		{
			Result result = Result.Success;
			// This removes all the widgets previously loaded and re-inits the components
			CompList.Clear();
			result += base.SetDefaultValues();

			this.tableKey = tableKey;
			result += this.SwapView("MetaDataView", PagePath + "/ColumnsView.ascx");

			return result;
		}

		/// <summary>
		/// Displays a dialog to add a new column.
		/// </summary>
		/// <returns>Result indicating success or failure.</returns>
		public Result OnNewColumn()
		{
			Result result = Result.Success;

			// Arguments: add flag true, the table key, -1 as column key, and the mandatory flag
			// false.
			result = result + CallChildApplet(ColumnAddAppletMoniker, new EventDelegate(OnColumnAddDialogClose), true, tableKey, -1, false);
	
			return result;
		}

		/// <summary>
		/// Displays a dialog to edit an existing column.
		/// </summary>
		/// <param name="columnKey">Primary key of the selected column.</param>
		/// <returns>Result indicating success or failure.</returns>
		public Result OnEditColumn(object columnKey)
		{
			Result result = Result.Success;

			IColumn column = (IColumn)ServerApplication.NewComponent(ColumnClass, null, CurrentUser);

			column.PrimaryKey = columnKey;
			result += column.LoadByKey();
			bool IsMandatoryFlag = false;
			// Columns bound to a domain are judged by the domain name; NullPrimaryKey (1) means
			// there is no domain, so the column name is used.
			if ((int)column.Domain.PrimaryKey != NullPrimaryKey)
			{
				IsMandatoryFlag = IsMandatoryColumn(column.Domain.Name);
			}
			else
			{
				IsMandatoryFlag = IsMandatoryColumn(column.Name);
			}

			// The cast requires columnKey to be a boxed int.
			result = result + CallChildApplet(ColumnEditAppletMoniker, new EventDelegate(OnColumnEditDialogClose), false, tableKey, (int)columnKey, IsMandatoryFlag);

			return result;
		}

		/// <summary>
		/// Event for removing a column.
		/// </summary>
		/// <returns>Result indicating success or failure.</returns>
		public Result OnDeleteColumn()
		{
			Result result = Result.Success;
			IColumnCollection columns = (IColumnCollection)CompList.GetByID(ColumnsID);
			GridState grid = GetControlValue(ControlDecorator + ColumnsGridID) as GridState;

			ArrayList deleteRowsKey = grid.DeletedKeys;

			// Mandatory columns are skipped and a message box opens for each one; the other rows
			// are deleted one by one.
			foreach (int rowPrimaryKey in deleteRowsKey)
			{
				IComponent component = null;
				// A key missing from the collection leaves component null, and col.Name below then
				// throws.
				columns.FindByKey(rowPrimaryKey, ref component);
				IColumn col = (IColumn)component;

				if (!IsMandatoryColumn(col.Name))
				{
					Result deleteResult = DeleteColumn(rowPrimaryKey);
					result += deleteResult;
					// The row is dropped from the in-memory collection unless its delete
					// failed.
					if (!deleteResult.HasFailed)
					{
						result += columns.RemoveByKey(rowPrimaryKey);
					}
				}
				else
				{
					OpenMessageBox("This is an Entity.");
				}
			}

			// Populate grid
			grid.Refresh(true);
			// The grid is rebuilt from the collection, so rows of skipped mandatory columns show
			// up again.
			result += PopulateGrid();

			// Finished, return data where applicable
			return result;
		}

		/// <summary>
		/// Receive event to load changes after the column add dialog closes.
		/// </summary>
		/// <param name="args">Arguments passed from the add window. </param>
		/// <returns>Result indicating success or failure.</returns>
		public Result OnColumnAddDialogClose(params object[] args)
		{
			Result result = Result.Success;

			// A reload happens only when the dialog returns at least two arguments; fewer counts
			// as cancelled and leaves the grid as it is.
			if (args.Length > 1)
			{
				int primaryKey = (int)args[0];

				IColumnCollection columns = (IColumnCollection)CompList.GetByID(ColumnsID);
				columns.LoadAllWithDomains(tableKey);

				GridState grid = GetControlValue(ControlDecorator + ColumnsGridID) as GridState;
				grid.Refresh(true);
				result += PopulateGrid();
			}

			return result;
		}

		/// <summary>
		/// Receive event to load changes after the column edit dialog closes.
		/// </summary>
		/// <param name="args">Arguments passed from the edit window. </param>
		/// <returns>Result indicating success or failure.</returns>
		public Result OnColumnEditDialogClose(params object[] args)
		{
			Result result = Result.Success;

			if (args.Length > 1)
			{
				int primaryKey = (int)args[0];

				IColumnCollection columns = (IColumnCollection)CompList.GetByID(ColumnsID);
				columns.LoadAllWithDomains(tableKey);

				GridState grid = GetControlValue(ControlDecorator + ColumnsGridID) as GridState;
				grid.Refresh(true);

				result += PopulateGrid();
			}

			return result;
		}

		/// <summary>
		/// Does the actual work of removing a column from the server.
		/// </summary>
		/// <param name="primaryKey">Primary key of the column to remove.</param>
		/// <returns>Result indicating success or failure.</returns>
		protected Result DeleteColumn(int primaryKey)
		{
			Result result = Result.Success;

			// Delete the Column and its constraints
			IColumn column = (IColumn)ServerApplication.NewComponent(ColumnClass, null, CurrentUser);

			column.PrimaryKey = primaryKey;
			result += column.LoadByKey();

			if (result.HasFailed)
			{
				return result;
			}

			// The table's change date and the column delete share one transaction, so both commit
			// or both roll back.
			column.BeginTransaction();

			try
			{
				result += SetTableModified();
				result += column.Delete();
				if (result.IsSuccess)
				{
					column.CommitTransaction();
				}
				else
				{
					column.RollBackTransaction();
				}
			}
			catch (Exception e)
			{
                column.RollBackTransaction();
				OpenErrorBox(e);
				result += new Result(0L, ResultSeverity.Error, string.Empty);
			}

			return result;
		}

		/// <summary>
		/// Populate the grid.
		/// </summary>
		/// <returns>Result indicating success or failure.</returns>
		protected Result PopulateGrid()
		{
			Result result = Result.Success;

			IColumnCollection columns = (IColumnCollection)CompList.GetByID(ColumnsID);
			GridState grid = GetControlValue(ControlDecorator + ColumnsGridID) as GridState;

			// Old rows are cleared first so that rows are not added twice on a refresh.
			grid.ClearData();

			// Set the row values for the columns grid (ie. adding names for each dom type)
			foreach (IColumn column in columns)
			{
				result += column.CheckConstraints.Load();
				string rowID = grid.AddRow(column.PrimaryKey);
				result += grid.SetCellData(rowID, "NameColumn", column.Name);
				result += grid.SetCellData(rowID, "CommonIDColumn", column.CommonID);
				result += grid.SetCellData(rowID, "CheckConstraintsColumn", column.CheckConstraints.Count);
				result += grid.SetCellData(rowID, "DescriptionColumn", column.Description);
				result += grid.SetCellData(rowID, "SqlTypeColumn", column.SqlType);
				result += grid.SetCellData(rowID, "LengthColumn", column.Length);
				result += grid.SetCellData(rowID, "RequiredColumn", column.IsRequired);
				result += grid.SetCellData(rowID, "RemarksColumn", column.Remarks);
				result += grid.SetCellData(rowID, "DefaultValueColumn", column.DefaultValue);
				result += grid.SetCellData(rowID, "AddedByColumn", column.AddedBy);
				result += grid.SetCellData(rowID, "AddedDateTimeColumn", column.AddedDateTime);
				result += grid.SetCellData(rowID, "LastModifiedByColumn", column.LastModifiedBy);
				result += grid.SetCellData(rowID, "LastModifiedDateTimeColumn", column.LastModifiedDateTime);
				result += grid.SetCellData(rowID, "OldKeyColumn", column.OldV7Column);
		
				if (IsMandatoryColumn(column.Name))
				{
					result += grid.SetRowForeground(rowID, RequiredColumnRowColor);
				}
			}

			return result;
		}

		/// <summary>
		/// This method is used to check whether a column is one of the mandatory columns for the table's type.
		/// Tables of other types have no mandatory columns.
		/// </summary>
		/// <param name="columnName">Name of the column.</param>
		/// <returns>True if the column is mandatory.</returns>
		protected bool IsMandatoryColumn(string columnName)
		{
			bool isMandatory = false;
			ITable table = (ITable)CompList.GetByID(TableID);
			// Table types other than CodeTable, StandardTable and LinkTable fall through the switch with no
			// mandatory columns.
			switch (table.Type)
				{
					case TableType.CodeTable:
						if (Array.IndexOf(MandatoryCodeTableColumnNames, columnName) >= 0)
						{
							isMandatory = true;
						}
						break;
					case TableType.StandardTable:
						if (Array.IndexOf(MandatoryTableColumnNames,columnName) >= 0)
						{
							isMandatory = true;
						}
						break;
					case TableType.LinkTable:
						if (Array.IndexOf(MandatoryLinkTableColumnNames, columnName) >= 0)
						{
							isMandatory = true;
						}
						break;
				}
			return isMandatory;
		}

		/// <summary>
		/// Set the table component to modified state.
		/// </summary>
		/// <returns>Result indicating success or failure.</returns>
		protected Result SetTableModified()
		{
			Result result = Result.Success;
		   
			ITable table = (ITable)ServerApplication.NewComponent(TableClass, null, CurrentUser);
			table.PrimaryKey = tableKey;
			// The load result is not checked, so a failed load still goes on to Update.
			table.LoadByKey();

			DateTime dateNow = ServerApplication.GetDateNow();
			table.LatestChangeDate = dateNow;

			try
			{
				result += table.Update();
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
				result += new Result(0L, ResultSeverity.Error, string.Empty);
			}
			return result;
		}

		/// <summary>
		/// Applies user permissions to the applet and its widgets.
		/// </summary>
		/// <returns>Result indicating success or failure.</returns>
		protected Result ApplyUserPermissions()
		{
			Result result = Result.Success;
			ITable table = (ITable)ServerApplication.NewComponent(TableClass, null, CurrentUser);
			table.PrimaryKey = tableKey;
			result += table.LoadByKey();

			// The same owner check as the column-index link dialog: WELRIRIX tables become
			// read-only in the grid without feature 1807.
			if ((table.ProductFamily.Owner.Trim().ToUpper().CompareTo("WELRIRIX") == 0) &&
				(!CurrentUser.HasAccess(ColumnModificationFeature)))
			{
				Grid grid = (Grid)FindControl(ControlDecorator + ColumnsGridID);
				grid.CanAdd = false;
				grid.CanDelete = false;
			}

			return result;
		}
	}
}
