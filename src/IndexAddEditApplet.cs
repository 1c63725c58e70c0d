/*
 * Drives a dialog that adds or edits a database index on a table, along with its ordered list of
 * linked columns. InitView loads the index (with its links when editing) and the owning table into
 * the component list under fixed IDs, then opens the page. Later requests restore the table key,
 * index key and add flag from saved state. The linked-columns grid is built from the index's
 * links. Child dialogs and deletions change those links in memory, and removed links are kept in a
 * separate collection. Saving first rejects a column set, name or CommonID that another index of
 * the table already uses, then writes the index and its links in one transaction and stamps the
 * table's change date.
 */
using System;
using System.Collections;
using Welririx.UI.Web;
using Welririx.UI.Web.Applet;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Internal;
using Welririx.Core.Code;
using Welririx.UI.Web.Events;

namespace Welririx.MetaData
{
	/// <summary>
	/// The index, the table and the deleted links live in CompList under IndexID, TableID and
	/// DeletedColumnIndexLinksID, so every handler reads them back by ID rather than from fields.
	/// </summary>
	public class IndexAddEditApplet : InfoViewerApplet
	{

        public IndexAddEditApplet()
		{
		}

        #region Constants

        private const string ColumnIndexLinkClass = "Welririx.MetaData.ColumnIndexLink";
        private const string ColumnIndexLinkCollectionClass = "Welririx.MetaData.ColumnIndexLinkCollection";
        private const string IndexClass = "Welririx.MetaData.Index";
        private const string TableClass = "Welririx.MetaData.Table";
        /// <summary>
        /// Both monikers name the same applet; the first argument passed to it, true for add and
        /// false for edit, selects the mode.
        /// </summary>
        private const string ColumnIndexLinkAddAppletMoniker = "Welririx.MetaData.ColumnIndexLinkApplet";
        private const string ColumnIndexLinkEditAppletMoniker = "Welririx.MetaData.ColumnIndexLinkApplet";
        private const string IndexID = "Index";
        private const string TableID = "Table";
        private const string DeletedColumnIndexLinksID = "DeletedColumnIndexLinks";
        private const string LinkedColumnsGridID = "LinkedColumnsGrid";
        private const string AddDialogTitle = "Add Index";
        private const string EditDialogTitle = "Edit Index";
        private const int WindowWidth = 800;
        private const int WindowHeight = 550;
        private const string TableKeySVID = "TableKey";
        private const string IndexKeySVID = "IndexKey";
        private const string IsAddDialogSVID = "IsAddDialog";
        /// <summary>
        /// A column whose domain key is above this value takes its grid row key and name from its
        /// domain; at or below it, the column's own key and name are used.
        /// </summary>
        private const int NullPrimaryKey = 1;

        #endregion

        #region Member Variables

        /// <summary>
        /// These three fields are carried across requests by SaveStateSettings and
        /// RetrieveStateSettings under the SVID keys.
        /// </summary>
        private int tableKey = -1;
        private int indexKey = -1;
        private bool isAddDialog = true;

        #endregion

        /// <summary>
        /// Called to open the dialog. When editing, the index row and its links are loaded by key;
        /// when adding, the new index only receives the given key. The table is loaded in both
        /// modes. Each step's Result is added to the total, so a failed load does not stop the
        /// window from opening.
        /// </summary>
        public Result InitView(bool isAddDialog, int tableKey, int indexKey)
        {
            Result result = Result.Success;
            this.isAddDialog = isAddDialog;
            this.tableKey = tableKey;
            this.indexKey = indexKey;

            IIndex index = (IIndex)ServerApplication.NewComponent(IndexClass, null, CurrentUser);
            index.PrimaryKey = indexKey;

            if (!isAddDialog)
            {
                result += index.LoadByKey();
                result += index.ColumnIndexLinks.Load(false);
            }
            
            AddComponent(index, IndexID);
            
            ITable table = (ITable)ServerApplication.NewComponent(TableClass, null, CurrentUser);
            table.PrimaryKey = tableKey;
            result += table.LoadByKey();
            AddComponent(table, TableID);

            // Both components are registered before the window opens, and InitialLoad reads them
            // back by ID.
            result += this.OpenWindow(PageUrl, WindowWidth, WindowHeight, WindowOptions.None);
            result += InitInfoViewer(indexKey, IndexID);

            return result;
        }

        #region Custom Functions/Properties

        protected override string PageUrl
        {
            get
            {
                return PagePath + @"/IndexAddEditPage.aspx";
            }
        }

        #region Viewstate Functions

        /// <summary>
        /// Runs on the page's first load and stops if the base load fails. In add mode, the first
        /// navigation button gets the AddData rule and the name is preset. The index is then tied
        /// to the table, the grid gets one row per link, and in edit mode the permission check may
        /// lock the page.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = base.InitialLoad();
            if (result.HasFailed)
                return result;
            
            IndexAddEditPage page;
            
            if (isAddDialog)
            {
                page = base.Page as IndexAddEditPage;
                page.NavBar[0].ClickRuleId = "AddData";
            }

            IIndex index = (IIndex)CompList.GetByID(IndexID);
            ITable table = (ITable)CompList.GetByID(TableID);

            if (isAddDialog)
                index.Name = "NDX_?";

            index.Table = table;

            // Each row key is the domain key when that key exceeds NullPrimaryKey, otherwise the
            // column key. OnEditColumnIndexLink and OnDeleteColumnIndexLink look links up by the
            // same rule, and PopulateColumnIndexLinkGrid repeats it.
            Grid linkedColumnsGrid = FindControl(LinkedColumnsGridID) as Grid;
            string rowKey;
            foreach (IColumnIndexLink columnIndexLink in index.ColumnIndexLinks)
            {
                rowKey = null;
                 if(columnIndexLink.Column.Domain.Key > NullPrimaryKey)
                 {    
                   rowKey = linkedColumnsGrid.AddRow(columnIndexLink.Column.Domain.PrimaryKey);
                   result += linkedColumnsGrid.SetCellData(rowKey,"ColumnNameColumn",columnIndexLink.Column.Domain.Name);
                 }else
                 {
                   rowKey = linkedColumnsGrid.AddRow(columnIndexLink.Column.PrimaryKey);
                   result += linkedColumnsGrid.SetCellData(rowKey,"ColumnNameColumn",columnIndexLink.Column.Name);
                 }
                result += linkedColumnsGrid.SetCellData(rowKey,"ColumnOrderColumn",columnIndexLink.ColumnOrder);
             }

            if(!isAddDialog)
                result +=  ApplyUserPermissions();
            
            return result;
        }

        /// <summary>
        /// Runs the base defaults and, only if that succeeds, empties CompList and runs the base
        /// defaults once more, so the returned Result is that of the second call.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;

            result = base.SetDefaultValues();
			
            if (result.IsSuccess)
                CompList.Clear();

            if (result.IsSuccess)
                result = base.SetDefaultValues();
            
            return result;
        }

        /// <summary>
        /// Restores the three fields on later requests; the casts rely on SaveStateSettings having
        /// stored them, and the fields stay unchanged if the base call fails.
        /// </summary>
        protected override Result RetrieveStateSettings()
        {
            Result result = base.RetrieveStateSettings();
            if (result.IsSuccess)
            {
                tableKey = (int)GetStateValue(TableKeySVID);
                indexKey = (int)GetStateValue(IndexKeySVID);
                isAddDialog = (bool)GetStateValue(IsAddDialogSVID);
            }
            return result;
        }

        /// <summary>
        /// Stores the fields on every save so the next request can rebuild the dialog's mode and
        /// keys.
        /// </summary>
        protected override void SaveStateSettings(bool final)
        {
            base.SaveStateSettings(final);

            SaveStateValue(TableKeySVID, tableKey);
            SaveStateValue(IndexKeySVID, indexKey);
            SaveStateValue(IsAddDialogSVID, isAddDialog);
        }

        /// <summary>
        /// Removes the same three state values that SaveStateSettings writes.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            ClearStateValue(TableKeySVID);
            ClearStateValue(IndexKeySVID);
            ClearStateValue(IsAddDialogSVID);
        }

        #endregion

        #endregion

        #region Event Handlers

        /// <summary>
        /// In add mode this hands off to AddData. In edit mode it saves only if no other index has
        /// the same columns in the same order, there is no name or CommonID clash, and at least one
        /// link remains. Deleted links are removed and the index is updated, its links included
        /// since ProcessCollectionsRecursively is set, inside one transaction; the table's change
        /// date is stamped before commit. On success the view closes with the index key.
        /// </summary>
        public Result SaveData()
        {
            Result result = Result.Success;

            if (isAddDialog)
            {
                result = AddData();
                return result;
            }
          if(CheckForDuplicate()==true)
          {
              // CheckForSameName sets its own validation messages, so this method shows nothing
              // more when it fails.
              if(CheckForSameName()==true) 
              { 
                IIndex index = (IIndex)CompList.GetByID(IndexID);
               if (index.ColumnIndexLinks.Count > 0)
                {
                    index.ProcessCollectionsRecursively = true;
                    result += index.BeginTransaction();
                    try
                    {
                        IColumnIndexLinkCollection deletedColumnIndexLinks = (IColumnIndexLinkCollection)CompList.GetByID(DeletedColumnIndexLinksID);
                        // The collection exists only after OnDeleteColumnIndexLink has run in this
                        // dialog.
                        if (deletedColumnIndexLinks != null)
                        {
                            foreach (IColumnIndexLink columnIndexLink in deletedColumnIndexLinks)
                            {
                                // A link added and removed again in this dialog has no row, so
                                // its delete finds nothing and is no failure.
                                Result deleteResult = columnIndexLink.Delete();
                                if (!deleteResult.IsNoDataFound)
                                    result += deleteResult;
                            }
                        }

                        result += index.Update();
                        // Any failure so far, including a failed delete, rolls the whole change
                        // back.
                        if (result.IsSuccess)
                        {
                            result += SetTableModified();
                            result += index.CommitTransaction();
                        }
                        else
                        {
                            result += index.RollBackTransaction();
                        }
                    }
                    catch (Exception ex)
                    {
                        result += index.RollBackTransaction();
                        // An error Result is added so the later success check fails and the view
                        // stays open after an exception.
                        result += new Result(0L, ResultSeverity.Error, string.Empty);
                        OpenErrorBox(ex);
                    }

                    if (result.IsSuccess)
                        result += CloseView(indexKey);
                }
                else
                {
                    SetValidationMessage(LinkedColumnsGridID, "At least one linked column is required.");
                }
              }
          }
          else
          {
              SetValidationMessage(LinkedColumnsGridID, "Duplicate set of index existed.");
          }

            return result;
        }

        /// <summary>
        /// Applies the same checks as SaveData, then inserts the index and its links in one
        /// transaction against a freshly loaded table, stamps the table's change date and commits.
        /// </summary>
        public Result AddData()
        {
            Result result = Result.Success;
            if(CheckForDuplicate()==true)
            {
                if(CheckForSameName() == true)
                {
                    ITable table = (ITable)ServerApplication.NewComponent(TableClass, null, CurrentUser);
                    table.PrimaryKey = tableKey;
                    table.LoadByKey();

                    IIndex index = (IIndex)CompList.GetByID(IndexID);

                    if (index.ColumnIndexLinks.Count > 0)
                    {
                        index.Table = table;
                        index.ProcessCollectionsRecursively = true;

                        result += index.BeginTransaction();

                        try
                        {
                            result += index.Add();
                            if (result.IsSuccess)
                            {
                                result += SetTableModified();
                                result += index.CommitTransaction();
                                // The new key is read after commit so CloseView and the saved
                                // state get it.
                                indexKey = (int)index.PrimaryKey;
                            }
                            else
                            {
                                result += index.RollBackTransaction();
                            }
                        }
                        catch (Exception ex)
                        {
                            result += index.RollBackTransaction();
                            result += new Result(0L, ResultSeverity.Error, string.Empty);
                            OpenErrorBox(ex);
                        }

                        if (result.IsSuccess)
                            result += CloseView(indexKey);
                    }
                    else
                    {
                        SetValidationMessage(LinkedColumnsGridID, "At least one lnked column is required.");
                    }
                }
                else
                {
                    // The name clash is reported on the name box, unlike the column checks, which
                    // report on the grid.
                    SetValidationMessage("NameEditBox", "Duplicate name found in the same table.");
                }
            }
            else
            {
                SetValidationMessage(LinkedColumnsGridID, "Duplicate set of index existed.");
            }

            return result;
        }

        /// <summary>
        /// Creates an unsaved link tied to the index and opens the link dialog in add mode; when it
        /// closes, OnColumnIndexLinkAddDialogClose redraws the grid from the index's links.
        /// </summary>
        public Result OnNewColumnIndexLink()
        {
            Result result = Result.Success;
            IColumnIndexLink columnIndexLink = (IColumnIndexLink)ServerApplication.NewComponent(ColumnIndexLinkClass, null, CurrentUser);
            IIndex index = (IIndex)CompList.GetByID(IndexID);
            columnIndexLink.Index = index;
            result += CallChildApplet(ColumnIndexLinkAddAppletMoniker, new EventDelegate(OnColumnIndexLinkAddDialogClose), new object[] { true, columnIndexLink });
            return result;
        }

        /// <summary>
        /// columnKey is a grid row key. It is matched to a link by the same domain-or-column rule
        /// used to build the rows, and the first match is opened in edit mode.
        /// </summary>
        public Result OnEditColumnIndexLink(object columnKey)
        {
            Result result = Result.Success;
            IIndex index = (IIndex)CompList.GetByID(IndexID);

            IColumnIndexLink columnIndexLink = null;

            foreach (IColumnIndexLink tempColumnIndexLink in index.ColumnIndexLinks)
            {
                // Rows are keyed by the domain key when one is set, else by the column key, as the
                // grid is built.
                if ((int)(tempColumnIndexLink.Column.Domain.Key > NullPrimaryKey ? tempColumnIndexLink.Column.Domain.PrimaryKey : tempColumnIndexLink.Column.PrimaryKey) == (int)columnKey)
                {
                    columnIndexLink = tempColumnIndexLink;
                    break;
                }
            }

            return result + CallChildApplet(ColumnIndexLinkEditAppletMoniker, new EventDelegate(OnColumnIndexLinkEditDialogClose), new object[] { false, columnIndexLink });
        }

        /// <summary>
        /// Moves each link whose row the grid reports as deleted from the index into the deleted
        /// collection, which is created on first use and later read by SaveData. The remaining
        /// orders are compacted after each removal, then the grid is rebuilt and refreshed.
        /// </summary>
        public Result OnDeleteColumnIndexLink()
        {
            Result result = Result.Success;
            IIndex index = (IIndex)CompList.GetByID(IndexID);
            IColumnIndexLinkCollection deletedColumnIndexLinks = (IColumnIndexLinkCollection)CompList.GetByID(DeletedColumnIndexLinksID);

            if (deletedColumnIndexLinks == null)
            {
                deletedColumnIndexLinks = (IColumnIndexLinkCollection)ServerApplication.NewComponent(ColumnIndexLinkCollectionClass, null, CurrentUser);
                AddComponent(deletedColumnIndexLinks, DeletedColumnIndexLinksID);
            }

            GridState gridState = GetControlValue(LinkedColumnsGridID) as GridState;
            ArrayList keys = gridState.DeletedKeys;

            int startOrderValue = 0;
            int columnKey;
            IColumnIndexLink foundColumnIndexLink;
            foreach (object keyObj in keys)
            {
                columnKey = (int)keyObj;
                foundColumnIndexLink = null;
                foreach (IColumnIndexLink columnIndexLink in index.ColumnIndexLinks)
                {
                    if (columnIndexLink.Column.Domain.Key > NullPrimaryKey)
                    {
                        if ((int)columnIndexLink.Column.Domain.PrimaryKey == columnKey)
                        {
                            foundColumnIndexLink = columnIndexLink;
                            break;
                        }
                    }
                    else
                    {                        
                        if ((int)columnIndexLink.Column.PrimaryKey == columnKey)
                        {
                            foundColumnIndexLink = columnIndexLink;
                            break;
                        }
                    }
                }
                // A key with no matching link is skipped.
                if (foundColumnIndexLink != null)
                {
                    result += index.ColumnIndexLinks.Remove(foundColumnIndexLink);
                    result += deletedColumnIndexLinks.Add(foundColumnIndexLink);

                    // The links after each removed link move up by one. If orders 2 and 4 of 1..5
                    // are removed, 3 becomes 2 and 5 becomes 3.
                    startOrderValue = foundColumnIndexLink.ColumnOrder;

                    foreach (IColumnIndexLink columnIndexLink in index.ColumnIndexLinks)
                    {
                        if (columnIndexLink.ColumnOrder > startOrderValue)
                        {
                            columnIndexLink.ColumnOrder -= 1;
                        }
                    }
                }
            }

            result += PopulateColumnIndexLinkGrid();
            gridState.Refresh(true);

            return result;
        }

        /// <summary>
        /// Both close handlers ignore their arguments and rebuild the grid from the index's links,
        /// so whatever the child dialog changed in them is shown.
        /// </summary>
        public Result OnColumnIndexLinkAddDialogClose(params object[] args)
        {
            Result result = Result.Success;
            result += PopulateColumnIndexLinkGrid();
            GridState gridState = GetControlValue(LinkedColumnsGridID) as GridState;
            gridState.Refresh(true);
            return result;
        }

        public Result OnColumnIndexLinkEditDialogClose(params object[] args)
        {
            Result result = Result.Success;
            result += PopulateColumnIndexLinkGrid();
            GridState gridState = GetControlValue(LinkedColumnsGridID) as GridState;
            gridState.Refresh(true);
            return result;
        }

        /// <summary>
        /// Stores the name in upper case; CheckForSameName compares upper-cased names as well.
        /// </summary>
        public Result OnNameChanged()
        {
            Result result = Result.Success;
            IIndex index = (IIndex)CompList.GetByID(IndexID);
            index.Name = index.Name.ToUpper();
            return result;
        }

        /// <summary>
        /// The grid is not bound to the record, so after the base moves to another record its rows
        /// are reloaded.
        /// </summary>
        public override Result InfoNextButtonClicked(object val, bool windowClosed)
        {
            Result result = base.InfoNextButtonClicked(val, windowClosed);
            result += RefreshNonBoundItems();
            return result;
        }

        public override Result InfoPreviousButtonClicked(object val, bool windowClosed)
        {
            Result result = base.InfoPreviousButtonClicked(val, windowClosed);
            result += RefreshNonBoundItems();
            return result;
        }

        /// <summary>
        /// Loads a separate table instance and sets its change date to the server's current date.
        /// An exception from Update is shown in an error box and adds nothing to the returned
        /// Result.
        /// </summary>
        protected Result SetTableModified()
        {
            Result result = Result.Success;
            ITable table = (ITable)ServerApplication.NewComponent(TableClass, null, CurrentUser);
            table.PrimaryKey = tableKey;
            table.LoadByKey();

            DateTime datetime = ServerApplication.GetDateNow();
            table.LatestChangeDate = datetime;

            try
            {
                result += table.Update();
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }

            return result;
        }

        /// <summary>
        /// Clears the grid state and adds one row per link with its name and order, keyed as in
        /// InitialLoad; callers refresh the grid afterwards.
        /// </summary>
        protected Result PopulateColumnIndexLinkGrid()
        {
            Result result = Result.Success;
            
            IIndex index = (IIndex)CompList.GetByID(IndexID);

            GridState gridState = GetControlValue(LinkedColumnsGridID) as GridState;
            gridState.ClearData();

            string rowKey;
            foreach (IColumnIndexLink columnIndexLink in index.ColumnIndexLinks)
            {
                rowKey = null;
                if(columnIndexLink.Column.Domain.Key > NullPrimaryKey)
                {    
                    rowKey = gridState.AddRow(columnIndexLink.Column.Domain.PrimaryKey);
                    result += gridState.SetCellData(rowKey,"ColumnNameColumn",columnIndexLink.Column.Domain.Name);
                }else
                {
                    rowKey = gridState.AddRow(columnIndexLink.Column.PrimaryKey);
                    result += gridState.SetCellData(rowKey,"ColumnNameColumn",columnIndexLink.Column.Name);
                }
                result += gridState.SetCellData(rowKey,"ColumnOrderColumn",columnIndexLink.ColumnOrder);
            }
            return result;
        }

		/// <summary>
		/// Called only in edit mode. When the table's product family owner is WELRIRIX in any
		/// letter case and the user lacks the MaintainWelririxIndex right, the page becomes
		/// read-only.
		/// </summary>
		protected Result ApplyUserPermissions()
		{
			Result result = Result.Success;
            
			ITable table = (ITable)CompList.GetByID(TableID);

            /* If table belongs to Welririx and user does not have maintain index right, disable index editing. */
			if((table.ProductFamily.Owner.ToUpper().CompareTo("WELRIRIX")==0) && !CurrentUser.HasAccess((int)UserRight.MaintainWelririxIndex))
			{
				IndexAddEditPage page = base.Page as IndexAddEditPage;
				// After item 0 is removed the remaining items shift down, so index 1 on the next
				// line is what was the third item.
				page.NavBar.Items.RemoveAt(0);
				page.NavBar[1].PredefinedType = Button.PredefinedButtons.OK;

				page.DescriptionEditBoxControl.Enabled = false;
				page.TableEditBoxControl.Enabled = false;
				page.NameEditBoxControl.Enabled = false;
				page.CommonIDEditBoxControl.Enabled = false;
				page.UniqueFlagCheckBoxControl.Enabled = false;
                
				page.LinkedColumnsControl.Enabled = false;
				page.LinkedColumnsControl.CanAdd = false;
				page.LinkedColumnsControl.CanEdit = false;
			}

			return result;
		}
      
        /// <summary>
        /// Refresh non-bounded items(LinkedColumns GridControl) after Next/Previous buttons are clicked.
        /// </summary>
        /// <returns></returns>
        protected Result RefreshNonBoundItems()
        {
            Result result = Result.Success;
            IIndex index = (IIndex)CompList.GetByID(IndexID);
            
            // Reloads the links of the record now shown before the grid is rebuilt from them.
            index.ColumnIndexLinks.Load(false);
            result += PopulateColumnIndexLinkGrid();
            
            return result;
        }

        /// <summary>
        /// Returns false when another index of the table has the same number of links and every new
        /// link matches one of its links on both order and column key. For example, new (A,1),(B,2)
        /// duplicates an existing (A,1),(B,2) but not (B,1),(A,2). The index itself is skipped by
        /// key. If the table cannot be loaded, a message box is shown and true is returned.
        /// </summary>
        private bool CheckForDuplicate()
        {
            bool checkResult = true;

            Result result = Result.Success;
            
            ITable table = (ITable)ServerApplication.NewComponent(TableClass, null, CurrentUser);
            table.PrimaryKey = tableKey;
            result = table.LoadByKey();

            if (result.IsSuccess)
            {
                IIndex newIndex = (IIndex)CompList.GetByID(IndexID);

                foreach (IIndex existIndex in table.Indices)
                {
                    if (newIndex.ColumnIndexLinks.Count == existIndex.ColumnIndexLinks.Count
                        && newIndex.Key != existIndex.Key)
                    {
                        bool columnIsSame = true;
                        foreach (IColumnIndexLink newColumnIndexLink in newIndex.ColumnIndexLinks)
                        {
                            bool columnIsSameForOne = false;
                            foreach (IColumnIndexLink existCoumnIndexLink in existIndex.ColumnIndexLinks)
                            {
                                if (newColumnIndexLink.ColumnOrder == existCoumnIndexLink.ColumnOrder
                                    && newColumnIndexLink.Column.Key == existCoumnIndexLink.Column.Key)
                                    columnIsSameForOne = true;
                            }

                            if (columnIsSameForOne == false)
                            {
                                columnIsSame = false;
                                break;
                            }
                        }

                        if (columnIsSame)
                            checkResult = false;
                    }
                }
            }
            else
            {
                OpenMessageBox("Couldn\'t load table key.");
            }
            return checkResult;
        }

        /// <summary>
        /// Returns false when another index of the table has the same name or, if the CommonID is
        /// not blank, the same CommonID, ignoring case. The loop stops at the first index with any
        /// clash, so both messages appear only when that one index clashes on both.
        /// </summary>
        private bool CheckForSameName()
        {
            bool checkResult = true;

            Result result = Result.Success;

            ITable table = (ITable)ServerApplication.NewComponent(TableClass, null, CurrentUser);
            table.PrimaryKey = tableKey;
            result = table.LoadByKey();
            
            bool existName = false,existCommonID=false;
            if (result.IsSuccess)
            {
                IIndex newIndex = (IIndex)CompList.GetByID(IndexID);

                foreach (IIndex existIndex in table.Indices)
                {
                    if (newIndex.Name.ToUpper() == existIndex.Name.ToUpper()
                        && newIndex.Key != existIndex.Key)
                    {
                        checkResult = false;
                        existName = true;
                    }
                    if (newIndex.CommonID.ToUpper() == existIndex.CommonID.ToUpper()
                        && newIndex.Key != existIndex.Key && newIndex.CommonID.Trim() != "")
                    {
                        checkResult = false;
                        existCommonID = true;
                    }
                        if (checkResult == false)
                        break;
                }

                if (existName)
                    SetValidationMessage("NameEditBox", "Duplicate name exists.");
                if (existCommonID)
                    SetValidationMessage("CommonIDEditBox", "Duplicate commonid exists.");
            }
            else
            {
                OpenMessageBox("Couldn\'t load table key.");
            }
            return checkResult;
        }
		#endregion
    }
}
