using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web.Applet;
using Welririx.UI.Web.Controls;

namespace Welririx.MetaData
{
    /// <summary>
    /// Summary description for TableCheckConstraintApplet.
    /// </summary>
    public class TableCheckConstraintApplet : InfoViewerApplet
    {
        #region Welririx Code

        private const string CheckConstraintClass = "Welririx.MetaData.CheckConstraint";
        private const string TableClass = "Welririx.MetaData.Table";
        
        /// <summary>
        /// ColumnCheckConstraint ID for the component list
        /// </summary>
        private const string CheckConstraintID = "TableCheckConstraint";

        /// <summary>
        /// Table ID for the component list
        /// </summary>
        private const string TableID = "Table";

        /// <summary>
        /// Add mode
        /// </summary>
        private const string AddDialogTitle = "Create Table Check Constraint";

        /// <summary>
        /// Edit mode
        /// </summary>
        private const string EditDialogTitle = "Edit Table Check Constraint";

        /// <summary>
        /// CheckConstraintKey state variable ID
        /// </summary>
        private const string CheckConstraintKeySVID = "TableCheckConstraintKey";

        /// <summary>
        /// TableKey state variable ID
        /// </summary>
        private const string TableKeySVID = "TableKey";

        /// <summary>
        /// IsAddDialog state variable ID
        /// </summary>
        private const string IsAddDialogSVID = "IsAddDialog";

        private const int DevelopmentAccessID = 1807;
        #endregion

        /// <summary>
        /// Gets the ColumnCheckConstraint page relative path.
        /// </summary>
        protected override string PageUrl
        {
            get { return PagePath + "/TableCheckConstraintAddEditPage.aspx"; }
        }

        #region Welririx Code

        /// <summary>
        /// Keys start at -1 until InitView or the restored state supplies them.
        /// </summary>
        private int tableKey = -1;
        private int checkConstraintKey = -1;
        private bool isAddDialog = true;

        /// <summary>
        /// The Constructor
        /// </summary>
        public TableCheckConstraintApplet()
            : base()
        {
        }

        /// <summary>
        /// Initialize view.
        /// </summary>
        /// <param name="isAddDialog">A bool indicating weither the applet has been opened in add mode.</param>
        /// <param name="tableKey">The table key.</param>
        /// <param name="checkConstraintKey">The CheckConstraint key.</param>
        public Result InitView(bool isAddDialog, int tableKey, int checkConstraintKey)
        {
            Result result = Result.Success;

            this.isAddDialog = isAddDialog;

            this.tableKey = tableKey;

            this.checkConstraintKey = checkConstraintKey;

            // In add mode the key is assigned but not loaded; the constraint is saved later
            // through Add.
            ICheckConstraint checkConstraint = (ICheckConstraint)ServerApplication.NewComponent(CheckConstraintClass, null, CurrentUser);
            checkConstraint.PrimaryKey = checkConstraintKey;
            
            // if we're not in the "add" context - we dispay the currently edited column which has a key and should be loaded
            if (!isAddDialog)
            {
                result += checkConstraint.LoadByKey();
            }

            AddComponent(checkConstraint, CheckConstraintID);

            // We always display the table that owns the check constraint so we need to load it
            // whether we're in the "add" context or not because it's NOT the current edited comp
            Table table = (Table)ServerApplication.NewComponent(TableClass, null, CurrentUser);
            table.PrimaryKey = tableKey;

            // The owning table is always loaded, because ApplyUserPermissions reads its product
            // family owner.
            result += table.LoadByKey();

            AddComponent(table, TableID);

            result += this.OpenWindow(PagePath + "/TableCheckConstraintAddEditPage.aspx", 900, 476);
            result += this.InitInfoViewer(checkConstraintKey, CheckConstraintID);

            return result;
        }

        /// <summary>
        /// Initial loading of the page.
        /// In add mode the save button runs the add rule.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = base.InitialLoad();
            if (result.HasFailed)
            {
                return result;
            }

            if (isAddDialog)
            {
                TableCheckConstraintAddEditPage page = Page as TableCheckConstraintAddEditPage;
                // In add mode the first navigation button runs AddData instead of the default save
                // rule.
                page.NavBar[0].ClickRuleId = "AddData";
            }

            result += ApplyUserPermissions();

            return result;
        }

        /// <summary>
        /// Sets the default values for any new page if any.
        /// </summary>			
        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;

            result = base.SetDefaultValues();

            if (result.IsSuccess)
            {
                CompList.Clear();
            }

            // Load Stuff
            if (result.IsSuccess)
            {
                result = base.SetDefaultValues();
            }

            return result;
        }

        /// <summary>
        /// Retrieves the state settings.
        /// </summary>
        protected override Result RetrieveStateSettings()
        {
            Result result = base.RetrieveStateSettings();

            if (result.IsSuccess)
            {
                checkConstraintKey = (int)GetStateValue(CheckConstraintKeySVID);
                tableKey = (int)GetStateValue(TableKeySVID);
                // All three values must exist in state; the unboxing casts throw otherwise.
                isAddDialog = (bool)GetStateValue(IsAddDialogSVID);
            }

            return result;
        }

        /// <summary>
        /// Saves all the applet's info required for the state.
        /// </summary>
        protected override void SaveStateSettings(bool final)
        {
            base.SaveStateSettings(final);

            SaveStateValue(CheckConstraintKeySVID, checkConstraintKey);
            SaveStateValue(TableKeySVID, tableKey);
            SaveStateValue(IsAddDialogSVID, isAddDialog);
        }

        /// <summary>
        /// Cleans up the state settings.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            ClearStateValue(CheckConstraintKeySVID);
            ClearStateValue(TableKeySVID);
            ClearStateValue(IsAddDialogSVID);
        }

        /// <summary>
        /// Save the data.
        /// </summary>
        public Result SaveData()
        {
            Result result = Result.Success;
            if (isAddDialog)
            {
                // AddData validates, saves and closes the view by itself, so the update path is
                // skipped.
                result = AddData();

                // we don't need the rest of the code because inside the AddData() we close the view.
                return result;
            }

            if (ValidatePageControls() == true)
            {
                ICheckConstraint checkConstraint = (ICheckConstraint)CompList.GetByID(CheckConstraintID);
                checkConstraint.Name = checkConstraint.Name.ToUpper();

                result += checkConstraint.BeginTransaction();

                try
                {
                    result += checkConstraint.Update();

                    if (result.IsSuccess)
                    {
                        // if we succeed at updating the CheckConstraint we also update the table's modified date time..
                        result += SetTableModified();

                        result += checkConstraint.CommitTransaction();
                    }
                    else
                    {
                        result += checkConstraint.RollBackTransaction();
                    }
                }
                catch (Exception ex)
                {
                    result += checkConstraint.RollBackTransaction();
                    result += new Result(0L, ResultSeverity.Error, string.Empty);
                    OpenErrorBox(ex);
                }

                if (result.IsSuccess)
                {
                    result += this.CloseView(checkConstraintKey);
                }
            }

            return result;
        }

        /// <summary>
        /// Add the data.
        /// </summary>
        public Result AddData()
        {
            Result result = Result.Success;

            if (ValidatePageControls() == true)
            {
                // A fresh copy of the table is loaded and linked as the constraint's owner.
                Table table = (Table)ServerApplication.NewComponent(TableClass, null, CurrentUser);
                table.PrimaryKey = tableKey;
                table.LoadByKey();

                ICheckConstraint checkConstraint = (ICheckConstraint)CompList.GetByID(CheckConstraintID);
                checkConstraint.Table = table;

                checkConstraint.Name = checkConstraint.Name.ToUpper();

                result += checkConstraint.BeginTransaction();

                try
                {
                    result += checkConstraint.Add();

                    if (result.IsSuccess)
                    {
                        // if we succeed at updating the CheckConstraint we also update the table's modified date time..
                        result += SetTableModified();

                        result += checkConstraint.CommitTransaction();
                        // Key is read after commit so CloseView returns the persisted key.
                        checkConstraintKey = (int)checkConstraint.PrimaryKey;
                    }
                    else
                    {
                        result += checkConstraint.RollBackTransaction();
                    }
                }
                catch (Exception ex)
                {
                    result += checkConstraint.RollBackTransaction();
                    result += new Result(0L, ResultSeverity.Error, string.Empty);
                    OpenErrorBox(ex);
                }

                if (result.IsSuccess)
                {
                    result += this.CloseView(checkConstraintKey);
                }
            }

            return result;
        }

        /// <summary>
        /// Name rules.  To Upper case.
        /// </summary>
        public Result OnNameChanged()
        {
            Result result = Result.Success;

            ICheckConstraint checkConstraint = (ICheckConstraint)CompList.GetByID(CheckConstraintID);

            checkConstraint.Name = checkConstraint.Name.ToUpper();

            return result;
        }

        /// <summary>
        /// Sets the LatestChangeDate property of the table from a passed Table Key.
        /// </summary>
        protected Result SetTableModified()
        {
            Result result = Result.Success;

            Table table = (Table)ServerApplication.NewComponent(TableClass, null, CurrentUser);
            table.PrimaryKey = tableKey;
            table.LoadByKey();

            // we need to update the table's date time..
            DateTime dateNow = ServerApplication.GetDateNow();
            // Uses the server's date, not the client's clock.
            table.LatestChangeDate = dateNow;

            try
            {
                // An exception here is shown but does not change the result, so the caller still
                // commits.
                result += table.Update();
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }

            return result;
        }

        /// <summary>
        /// Apply's all UI changes related to user permissions.
        /// </summary>
        protected Result ApplyUserPermissions()
        {
            Result result = Result.Success;

            Table table = (Table)CompList.GetByID(TableID);

            // Constraints of tables owned by "WELRIRIX" are read-only for users without development
            // access.
            if (table.ProductFamily.Owner.ToUpper().CompareTo("WELRIRIX") == 0 &&
                !CurrentUser.HasAccess(DevelopmentAccessID))                // The applet doesn't have access rights
            {
                TableCheckConstraintAddEditPage TableCheckConstraintAddEditPage = Page as TableCheckConstraintAddEditPage;

                // only perform for Edit dialog which removes the first button i.e. Save.
                TableCheckConstraintAddEditPage.NavBar.Items.RemoveAt(0);
                // After RemoveAt(0) the indices shift, so the former second button is now at index
                // 0 and index 1 is the one after it.
                TableCheckConstraintAddEditPage.NavBar[1].PredefinedType = Button.PredefinedButtons.Close; // change the cancel button's 'Cancel' to 'Close'
                TableCheckConstraintAddEditPage.DescriptionEditBoxControl.Enabled = false;
                TableCheckConstraintAddEditPage.NameEditBoxControl.Enabled = false;
                TableCheckConstraintAddEditPage.CommonIDEditBoxControl.Enabled = false;
                TableCheckConstraintAddEditPage.StatementEditBoxControl.Enabled = false;
                TableCheckConstraintAddEditPage.TableEditBoxControl.Enabled = false;
            }

            return result;
        }

        public bool ValidatePageControls()
        {
            bool validated = base.ValidatePageControls();
            if (validated)
            {
                Result result = Result.Success;
                ICheckConstraint checkConstraint = (ICheckConstraint)CompList.GetByID(CheckConstraintID);
                if (checkConstraint != null)
                {
                    Table table = (Table)ServerApplication.NewComponent(TableClass, null, CurrentUser);
                    table.PrimaryKey = tableKey;
                    table.LoadByKey();

                    DBOperativeCollection dbocol = new DBOperativeCollection();
                    ICheckConstraintCollection checkConstraintCollection = (ICheckConstraintCollection)NewComponent("Welririx.MetaData.CheckConstraintCollection", CurrentUser);
                    if (checkConstraintCollection != null)
                    {
                        // Statement duplicates are checked within the same table, excluding the
                        // constraint itself, so an unchanged edit passes.
                        dbocol.Add(new IDOperativeByCommonID("MetaData", "CheckConstraint.Table.Key", ComparisonOperator.Equal, table.Key));
                        dbocol.Add(new IDOperativeByCommonID("MetaData", "CheckConstraint.Key", ComparisonOperator.NotEqual, checkConstraint.Key));
                        result = checkConstraintCollection.Load(dbocol);
                        if (result.IsSuccess)
                        {
                            foreach (CheckConstraint cc in checkConstraintCollection)
                            {
								// Comparison ignores case and spaces; for example "a > 0" matches
								// "A>0".
								if (cc.CheckStatement.ToUpper().Replace(" ", "") == checkConstraint.CheckStatement.ToUpper().Replace(" ", ""))
								{
                                    SetValidationMessage("StatementEditBox", "Duplicate Statement found.");
									validated = false;
									break;
								}
                            }
                        }

                        if (result.IsSuccess)
                        {
                            dbocol.Clear();
                            // Name uniqueness is checked across all tables, not only this one.
                            dbocol.Add(new IDOperativeByCommonID("MetaData", "CheckConstraint.Name", ComparisonOperator.Equal, checkConstraint.Name));
                            dbocol.Add(new IDOperativeByCommonID("MetaData", "CheckConstraint.Key", ComparisonOperator.NotEqual, checkConstraint.Key));
                            result = checkConstraintCollection.Load(dbocol);
                            // Any result other than no data found, including a load error, marks
                            // the name as a duplicate.
                            if (!result.IsNoDataFound)
                            {
                                SetValidationMessage("NameEditBox", "Duplicate name found.");
                                validated = false;
                            }

                            if (result.IsSuccess)
                            {
                                dbocol.Clear();
                                dbocol.Add(new IDOperativeByCommonID("MetaData", "CheckConstraint.Table.Key", ComparisonOperator.Equal, table.Key));
                                // CommonID must be unique only within the owning table.
                                dbocol.Add(new IDOperativeByCommonID("MetaData", "CheckConstraint.CommonID", ComparisonOperator.Equal, checkConstraint.CommonID));
                                dbocol.Add(new IDOperativeByCommonID("MetaData", "CheckConstraint.Key", ComparisonOperator.NotEqual, checkConstraint.Key));
                                result = checkConstraintCollection.Load(dbocol);
                                if (!result.IsNoDataFound)
                                {
                                    SetValidationMessage("CommonIDEditBox", "Duplicate CommonID found.");
                                    validated = false;
                                }
                            }
                        }

                        // A failed load blocks the save and shows a message, apart from any
                        // duplicate messages.
                        if (!result.IsSuccess)
                        {
                            validated = false;
                            this.OpenMessageBox("Problem occurred when loading with Table Check constraint data.");
                        }
                    }
                }
            }

            return validated;
        }
        #endregion
    }
}
