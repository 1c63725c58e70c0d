using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using static Welririx.UI.Web.Controls.Button;
using Welririx.UI.Web.Events;

namespace Welririx.MetaData
{
	/// <summary>
	/// Child applet that is used to display, add, edit, and remove columns from an index.
	/// </summary>
	public class ColumnIndexLinkApplet : ChildVisualApplet
	{
		private const string ColumnClass = "Welririx.MetaData.Column";
		private const string ColumnIndexLinkClass = "Welririx.MetaData.ColumnIndexLink";
		private const string IndexClass = "Welririx.MetaData.Index";
		private const string TableClass = "Welririx.MetaData.Table";
		private const string TableCollectionClass = "Welririx.MetaData.TableCollection";
		private const string ColumnSelectorAppletMoniker = "Welririx.MetaData.ColumnSelectorApplet";

		private const string ColumnIndexLinkID = "ColumnIndexLink";
		private const string DisplayColumnID = "DisplayColumn";
		private const string ColumnEditBoxID = "ColumnEditBox";

		private const string IndexKeySVID = "IndexKey";
		private const string ColumnKeySVID = "ColumnKey";
		private const string IsAddDialogSVID = "IsAddDialog";

		private const string AddDialogTitle = "Create Column-Index Link";
		private const string EditDialogTitle = "Edit Column-Index Link";

		private const int WindowWidth = 400;
		private const int WindowHeight = 400;

		private bool isAddDialog = true;

		private const int NullPrimaryKey = 1;
		private const int DefaultColumnOrder = 1;

		private const int ColumnModificationFeature = 1807;

		public ColumnIndexLinkApplet() : base()
		{
		}
		/// <summary>
		/// Opens a modal window containing the applet interface.
		/// </summary>
		/// <param name="isAddDialog">Indicates whether the dialog adds a new link or edits an existing one.</param>
		/// <param name="columnIndexLink">Column-index link to display.</param>
		/// <returns>Result from opening the modal window.</returns>
		public Result InitView(bool isAddDialog, IColumnIndexLink columnIndexLink)
		{
			// Each load adds its result into this one, so a failed column load still lets the
			// dialog open and is reported with the window result.
			Result result = Result.Success;

			// Kept in a field so SaveStateSettings can store it; RetrieveStateSettings restores it
			// on later requests.
			this.isAddDialog = isAddDialog;

			// Load column component
			if (!isAddDialog)
			{
				// Only an existing link's column is loaded here; in the add dialog the column is
				// chosen later through the column selector.
				result += columnIndexLink.Column.LoadByKey();
			}

			AddComponent(columnIndexLink, ColumnIndexLinkID);

			// Add display column that is used to keep table and column widgets in sync
			IColumn column = (IColumn)ServerApplication.NewComponent(ColumnClass, null, CurrentUser);
			// The display column is a separate component from the link's column. SetColumn may
			// load it from the column's domain, so the widgets can show domain data without
			// touching the link's own column.
			AddComponent(column, DisplayColumnID);

			// Open the modal window
			string dialogTitle = null;

			if (isAddDialog)
			{
				dialogTitle = AddDialogTitle;
			}
			else
			{
				dialogTitle = EditDialogTitle;
			}

			result += OpenModalWindow(PageUrl, WindowWidth, WindowHeight, dialogTitle);

			return result;
		}

		/// <summary>
		/// Page URL to display for modal view.
		/// </summary>
		protected override string PageUrl
		{
			get
			{
				return PagePath + "/ColumnIndexLinkPage.aspx";
			}
		}

		/// <summary>
		/// Initializes the modal view to an add or edit dialog. The initial view has been set by the calling applet.
		/// </summary>
		/// <returns>Result indicating success or failure.</returns>
		protected override Result InitialLoad()
		{
			Result result = base.InitialLoad();

			if (result.HasFailed)
			{
				return result;
			}

			IColumnIndexLink columnIndexLink = (IColumnIndexLink)this.CompList.GetByID(ColumnIndexLinkID);
			IColumn column = (IColumn)this.CompList.GetByID(DisplayColumnID);
			// -1 leaves the display column pointing at no record until SetColumn picks a key.
			column.PrimaryKey = -1;
			// Provisional value only; AddData replaces it through AssignColOrder before the link
			// is stored.
			if (isAddDialog)
			{
				columnIndexLink.ColumnOrder = DefaultColumnOrder;
			}

			// Set navigation bar button click rules
			if (isAddDialog)
			{
				ColumnIndexLinkPage page = this.Page as ColumnIndexLinkPage;
				// Only the add dialog routes the first navigation button to AddData; the edit
				// dialog keeps the button's existing rule.
				page.NavBar[0].ClickRuleId = "AddData";
			}

			if (!isAddDialog)
			{
				// Get the current column
				result += SetColumn((int)columnIndexLink.Column.PrimaryKey);
			}

			// Permissions run last because they remove and disable controls that the steps above
			// fill in.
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
				// Clearing between the two base calls drops components from an earlier view, so
				// nothing carries over into this dialog.
				this.CompList.Clear();
			}

			// Do it again to set widget click rules
			if (result.IsSuccess)
			{
				// The second base call runs on the now empty list and sets the widget click rules
				// again.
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
				// Direct cast: the value must have been saved by SaveStateSettings first, or a
				// missing value makes this throw.
				isAddDialog = (bool)GetStateValue(IsAddDialogSVID);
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

			SaveStateValue(IsAddDialogSVID, isAddDialog);
		}

		/// <summary>
		/// Removes state from the session.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();

			ClearStateValue(IsAddDialogSVID);
		}

		/// <summary>
		/// Saves the currently selected data and closes the modal view.
		/// </summary>
		/// <returns>Result indicating success or failure.</returns>
		public Result SaveData()
		{
			Result result = Result.Success;

			if (isAddDialog)
			{
				// Adding stores the link and closes the window itself, so it returns early.
				// Editing stores nothing here and only closes the view.
				result = AddData();
				return result;
			}

			if (result.IsSuccess)
			{
				// Closes with true in edit mode even though nothing is written in this method.
				result += CloseModalView(true);
			}

			return result;
		}

		/// <summary>
		/// Adds the store column-index link to the server and closes the modal view.
		/// </summary>
		/// <returns>Result indicating success or failure.</returns>
		public Result AddData()
		{
			Result result = Result.Success;

			IColumnIndexLink columnIndexLink = (IColumnIndexLink)CompList.GetByID(ColumnIndexLinkID);
			IIndex thisIndex = columnIndexLink.Index;

			// The order must be set before the link joins the collection, or the scan would count
			// the new link itself.
			AssignColOrder(columnIndexLink);

			// The window stays open when the add fails, so the user can correct the entry.
			result += thisIndex.ColumnIndexLinks.Add(columnIndexLink);

			if (result.IsSuccess)
			{
				result += CloseModalView(true);
			}

			return result;
		}

		/// <summary>
		/// Assigns the column index
		/// </summary>
		/// <param name="oColIndexLink">Column-index link that receives the next column order.</param>
		private void AssignColOrder(IColumnIndexLink oColIndexLink)
		{
			Result result = Result.Success;
			IIndex index = oColIndexLink.Index;
			short colOrder = DefaultColumnOrder;
			// The result is one more than the highest existing order, with 1 as the minimum.
			// Example: orders 1, 2, 5 give 6; no links gives 1; only order 1 gives 2.
			foreach (IColumnIndexLink colIndexLink in index.ColumnIndexLinks)
			{
				if ((colIndexLink.ColumnOrder >= colOrder))
				{
					// Converting to Int16 keeps the order in short range; an order of 32767 plus
					// one does not fit in a short.
					colOrder = Converter.ConvertToInt16(colIndexLink.ColumnOrder + 1);
				}
			}
			oColIndexLink.ColumnOrder = colOrder;
		}

		/// <summary>
		/// Opens the column selector to select a new column.
		/// </summary>
		/// <returns>Result indicating success or failure.</returns>
		public Result OnColumnPopup()
		{
			Result result = Result.Success;

			IColumnIndexLink columnIndexLink = (IColumnIndexLink)CompList.GetByID(ColumnIndexLinkID);
			ArrayList usedColumnKeys = new ArrayList();

			// Prepare a list of columns that should not be able to selected because they are already in this unique index.
			IColumnIndexLinkCollection columnIndexLinks = columnIndexLink.Index.ColumnIndexLinks;

			foreach (IColumnIndexLink tempColIndexLink in columnIndexLinks)
			{
				// Every column already in this index goes into the exclusion list, the link's own
				// column included, so the selector cannot pick a column twice.
				usedColumnKeys.Add(tempColIndexLink.Column.PrimaryKey);
			}

			// Arguments go to the selector in this order: table key, a false flag, then the
			// excluded keys.
			result = result + CallChildApplet(ColumnSelectorAppletMoniker, new EventDelegate(OnColumnPopupClose), columnIndexLink.Index.Table.PrimaryKey, false, usedColumnKeys);

			return result;
		}

		/// <summary>
		/// Return event from the column selector. Sets the column and display column values.
		/// </summary>
		/// <param name="args">Array of arguments, where index 0 is the column primary key.</param>
		/// <returns>Result indicating success or failure.</returns>
		public Result OnColumnPopupClose(params object[] args)
		{
			Result result = Result.Success;

			// The selector must return the chosen key as a boxed int in the first argument; any
			// other type fails this cast.
			int columnKey = (int)args[0];

			result += SetColumn(columnKey);

			return result;
		}

		/// <summary>
		/// Sets the column and the display column values based on the key.
		/// </summary>
		/// <param name="columnKey">Primary key value of the column.</param>
		/// <returns>Result indicating success or failure.</returns>
		protected Result SetColumn(int columnKey)
		{
			Result result = Result.Success;

			IColumnIndexLink columnIndexLink = (IColumnIndexLink)CompList.GetByID(ColumnIndexLinkID);

			// Set the column and the column widget
			columnIndexLink.Column.PrimaryKey = columnKey;

			// The column must load before its Domain is read below.
			result += columnIndexLink.Column.LoadByKey();

			IColumn displayColumn = (IColumn)CompList.GetByID(DisplayColumnID);

			// Keys of NullPrimaryKey (1) or below count as no domain, and the display falls back
			// to the column itself. Example: domain key 1 shows the column; domain key 7 shows
			// domain 7.
			if (columnIndexLink.Column.Domain.Key > NullPrimaryKey)
			{
				displayColumn.PrimaryKey = columnIndexLink.Column.Domain.PrimaryKey;
			}
			else
			{
				displayColumn.PrimaryKey = columnIndexLink.Column.PrimaryKey;
			}
			result += displayColumn.LoadByKey();

			return result;
		}

		/// <summary>
		/// Applies user permissions to the applet and its widgets.
		/// </summary>
		/// <returns>Result indicating success or failure.</returns>
		protected Result ApplyUserPermissions()
		{
			Result result = Result.Success;
			IColumnIndexLink columnIndexLink = (IColumnIndexLink)CompList.GetByID(ColumnIndexLinkID);
			IIndex thisIndex = columnIndexLink.Index;
			
			// Tables owned by WELRIRIX, compared trimmed and upper-cased, become read-only unless
			// the user has feature 1807.
			if ((thisIndex.Table.ProductFamily.Owner.Trim().ToUpper().CompareTo("WELRIRIX") == 0) &&
			    (!CurrentUser.HasAccess(ColumnModificationFeature)))
			{
				ColumnIndexLinkPage page = this.Page as ColumnIndexLinkPage;
				// After RemoveAt(0) the buttons shift down by one, so index 1 means the button
				// that was third before the removal.
				page.NavBar.Items.RemoveAt(0);
				page.NavBar[1].PredefinedType = PredefinedButtons.Cancel;
				page.TableEditBoxControl.Enabled = false;
				page.ColumnOrderEditBoxControl.Enabled = false;
				page.ColumnEditBoxControl.Enabled = false;
				page.ColumnEditBoxControl.HasPopupButton = false;
				page.IndexEditBoxControl.Enabled = false;
			}
			return result;
		}
	}
}
