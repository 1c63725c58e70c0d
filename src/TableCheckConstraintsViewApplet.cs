using System;
using System.Collections;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.Search;
using Welririx.MetaData;

namespace Welririx.MetaData {
/// <summary>
/// Summary description for TableCheckConstraintsViewApplet.
/// </summary>

    public class TableCheckConstraintsViewApplet : ContainedVisualApplet {
#region Constructor

        /// <summary>
        /// Constructor for the TableCheckConstraintsViewApplet component.
        /// </summary>
        public TableCheckConstraintsViewApplet() {
        }
#endregion
        #region Member Variables
        private const string CheckConstraintClass = "Welririx.MetaData.CheckConstraint";
        private const string CheckConstraintCollectionClass = "Welririx.MetaData.CheckConstraintCollection";
        private const string TableClass = "Welririx.MetaData.Table";
    
        private const string TableCheckConstraintsGridID = "TableCheckConstraintsGrid";

        private const string CheckConstraintsID = "TableCheckConstraints";

        /// <summary>
        /// The add and edit paths open the same child applet and differ only in the arguments they
        /// pass.
        /// </summary>
        private const string CheckConstraintEditAppletMoniker = "Welririx.MetaData.TableCheckConstraintApplet";
        private const string CheckConstraintAddAppletMoniker = "Welririx.MetaData.TableCheckConstraintApplet";

        private const string TableKeySVID = "TableKey";

      

        /// <summary>
        /// -1 means no table has been chosen yet; ShowAppletView sets the real key.
        /// </summary>
        int tableKey = -1;

        #endregion
#region Public Methods
        /// <summary>
        /// The public interface to the TableCheckConstraintsViewApplet component.
        /// </summary>
        public override Result InitView() {
            Result result = Result.Success;

            return result;
        }
#endregion
#region Protected Methods
        /// <summary>
        /// The URL of the web page that this applet owns.
        /// </summary>
        protected override string PageUrl {
            get {
                return PagePath + "/TableCheckConstraintsView.ascx";
            }
        }

        /// <summary>
        /// Allows for the override of the initial load sequence
        /// </summary>
        protected override Result InitialLoad() {
            Result result = base.InitialLoad();
            if(result.HasFailed) {
                return result;
            }

            //Get Collections
            ICheckConstraintCollection checkConstraints = (ICheckConstraintCollection) ServerApplication.NewComponent(CheckConstraintCollectionClass, null, CurrentUser);
            ITable table = (ITable) ServerApplication.NewComponent(TableClass,null, CurrentUser);
            // The collection created above is replaced by the table's own CheckConstraints once
            // the table is loaded, so the grid lists only this table's constraints.
            table.PrimaryKey = tableKey;
            table.LoadByKey();
            checkConstraints = table.CheckConstraints;


            //Add and Disable any necessary components
            AddComponent(checkConstraints, CheckConstraintsID);

            // Permissions are applied after the collection is registered, so the grid is locked
            // down on first display.
            result += ApplyUserPermissions();

            return result;
        }

        /// <summary>
        /// Allows for the application of default values after a component collection has been created.
        /// </summary>
        protected override Result SetDefaultValues() {
            Result result = Result.Success;
            result = base.SetDefaultValues();

            if(result.IsSuccess) {
                // The component list is cleared between the two base calls, so the defaults are
                // applied a second time to an empty list.
                CompList.Clear();
            }

            if(result.IsSuccess) {
                result = base.SetDefaultValues();
            }

            return result;
        }
#endregion
#region State Settings
        protected override Result RetrieveStateSettings() {
            Result result = base.RetrieveStateSettings();
            if(result.IsSuccess) {
                // tableKey is carried across postbacks in state. This cast assumes
                // SaveStateSettings has stored an int under TableKeySVID, which happens after
                // ShowAppletView sets the key.
                tableKey = (int) GetStateValue(TableKeySVID);
          }
            return result;
        }

        protected override void SaveStateSettings(bool final) {
            base.SaveStateSettings (final);
            SaveStateValue(TableKeySVID, tableKey);
        }

        protected override void CleanUpStateSettings() {
            base.CleanUpStateSettings();
            ClearStateValue(TableKeySVID);
        }
#endregion
#region Applet Methods
        /// <summary>
        /// Shows the check constraints view for the given table.
        /// </summary>
        /// <param name="tableKey">The primary key of the table whose check constraints are shown.</param>
        /// <returns>A Result object indicating the success or failure of the method call.</returns>
        public Result ShowAppletView(int tableKey) {
            Result result = Result.Success;
            CompList.Clear();

            result += SetDefaultValues();

            // The key is set before SwapView, so the view's load and the permission check work
            // against this table.
            this.tableKey = tableKey;

            result += SwapView("MetaDataView",this.PagePath + "/TableCheckConstraintsView.ascx");


            return result;
        }
#endregion

#region Event Handlers
        /// <summary>
        /// This method handles the new grid button click event, opening a dialog window.
        /// </summary>
        /// <returns>A Result object indiciating the success or failure of the method call.</returns>
        public Result OnNewCheckConstraint() {
            Result result = Result.Success;
            // The new-dialog call passes -1 as the constraint key because no constraint exists
            // yet; the true flag is the only other difference from the edit call.
            result += CallChildApplet( CheckConstraintAddAppletMoniker, new EventDelegate(OnCheckConstraintAddDialogClose), true, this.tableKey, -1 );
            return result;
        }

        /// <summary>
        /// This method handles the edit grid button click event, opening a dialog window.
        /// </summary>
        /// <param name="checkConstraintKey">The primary key of the check constraint to edit.</param>
        /// <returns>A Result object indiciating the success or failure of the method call.</returns>
        public Result OnEditCheckConstraint(object checkConstraintKey) {
            Result result = Result.Success;
            result += CallChildApplet( CheckConstraintEditAppletMoniker, 
                                       new  EventDelegate(OnCheckConstraintEditDialogClose), false,
                                       this.tableKey, (int) checkConstraintKey );
            return result;
        }

        /// <summary>
        /// This method handles the delete grid event.
        /// </summary>
        /// <returns>A Result object indiciating the success or failure of the method call.</returns>
        public Result OnDeleteCheckConstraint() {
            Result result = Result.Success;

            ICheckConstraintCollection checkConstraints = (ICheckConstraintCollection) CompList.GetByID(CheckConstraintsID);

            GridState state = GetControlValue(ControlDecorator + TableCheckConstraintsGridID) as GridState;
            ArrayList deletedKeys = state.DeletedKeys;
            // Each key is deleted from storage and then removed from the cached collection. A
            // failed delete is added to result but does not stop the loop, so later keys are still
            // tried; its cached entry is kept.
            foreach(int key in deletedKeys) {
                Result deleteResult = DeleteCheckConstraint(key);
                result += deleteResult;
                if(!deleteResult.HasFailed) {
                    result += checkConstraints.RemoveByKey(key);
                }
            }
            // The grid is refreshed once after all deletions, so it shows the collection with
            // every removed key gone.
            state.Refresh(true);
            return result;
        }
#endregion

#region Dialog Event Handlers
        /// <summary>
        /// This method handles the close of the new or copy applet dialog.
        /// </summary>
        /// <param name="args">An Array of objects, which represent the contect passed to the dialog window.</param>
        /// <returns>A Result object indiciating the success or failure of the method call.</returns>
        public Result OnCheckConstraintAddDialogClose(params object[] args) {
            Result result = Result.Success;

            // The dialog reports a saved constraint with at least two arguments, the first being
            // its key. With fewer arguments the dialog is treated as cancelled and nothing is
            // added.
            if (args.Length > 1) {
                int checkConstraintKey = (int) args[0];

                ICheckConstraint checkConstraint = (ICheckConstraint) ServerApplication.NewComponent(CheckConstraintClass, null, CurrentUser);
                checkConstraint.PrimaryKey = checkConstraintKey;
                checkConstraint.LoadByKey();

                ICheckConstraintCollection checkConstraints = (ICheckConstraintCollection) CompList.GetByID(CheckConstraintsID);
                // The freshly loaded constraint is appended to the cached collection so the grid
                // shows it without reloading the table.
                checkConstraints.Add(checkConstraint);

                GridState state = GetControlValue(ControlDecorator + TableCheckConstraintsGridID) as GridState;
                state.Refresh(true);
            }

            return result;
        }

        /// <summary>
        /// This method handles the close of the edit applet dialog.
        /// </summary>
        /// <param name="args">An Array of objects, which represent the contect passed to the dialog window.</param>
        /// <returns>A Result object indiciating the success or failure of the method call.</returns>
        public Result OnCheckConstraintEditDialogClose(params object[] args) {
            Result result = Result.Success;

            // As with the add dialog, fewer than two arguments means nothing was saved.
            if (args.Length > 1) {
                int checkConstraintKey = (int) args[0];

                ICheckConstraint checkConstraint = null;
                IComponent tempComponent = null;

                ICheckConstraintCollection checkConstraints = (ICheckConstraintCollection) CompList.GetByID(CheckConstraintsID);
                // The edited constraint is looked up in the cached collection and reloaded in
                // place, so the grid shows the saved values.
                checkConstraints.FindByKey(checkConstraintKey, ref tempComponent);
                checkConstraint = (ICheckConstraint) tempComponent;
                // This assumes the key is already in the collection; tempComponent stays null
                // otherwise.
                checkConstraint.LoadByKey();

                GridState state = GetControlValue(ControlDecorator + TableCheckConstraintsGridID) as GridState;
                state.Refresh(true);
            }
            return result;
        }
#endregion

#region Protected Methods
        /// <summary>
        /// This method initiates the delete workflow process.
        /// </summary>
        /// <returns>A Result object indiciating the success or failure of the method call.</returns>
        protected Result DeleteCheckConstraint(int primaryKey) {
            Result result = Result.Success;
            
            ICheckConstraint checkConstraint = (ICheckConstraint) ServerApplication.NewComponent(CheckConstraintClass, null, CurrentUser);
            checkConstraint.PrimaryKey = primaryKey;
      
            result += checkConstraint.LoadByKey();
            if(result.HasFailed) {
                return result;
            }
            
            // The table stamp and the delete share this constraint's transaction, so a failed
            // delete rolls back the LatestChangeDate change as well.
            result += checkConstraint.BeginTransaction();

            try {
                // The stamp runs before the delete, so the table is marked changed inside the same
                // transaction that removes the constraint.
                result += this.SetTableModified();
                result += checkConstraint.Delete();

                // Any failure collected so far, including from SetTableModified, makes this a
                // rollback instead of a commit.
                if(result.IsSuccess) {
                    result += checkConstraint.CommitTransaction();
                } else {
                    result += checkConstraint.RollBackTransaction();
                }

            } catch(Exception ex) {
                result += checkConstraint.RollBackTransaction();
                result += new Result( 0L, ResultSeverity.Error, string.Empty );
                OpenErrorBox( ex );
            }

            return result;
        }
#endregion

#region Protected Methods
        /// <summary>
        /// This method sets the Table LatestChangeDate as part of the insert or update transaction.
        /// </summary>
        /// <returns>A Result object indiciating the success or failure of the method call.</returns>
        protected Result SetTableModified() {
            Result result = Result.Success;

            //Create Component
            ITable table = (ITable) ServerApplication.NewComponent(TableClass, null, CurrentUser);
            table.PrimaryKey = this.tableKey;

            //Load Component
            table.LoadByKey();

            //Change Values as needed
            DateTime now = ServerApplication.GetDateNow();
            // The server's clock is used for LatestChangeDate, not the web host's.
            table.LatestChangeDate = now;

            try {
                // An exception from Update is shown in an error box and fails the result, so
                // callers roll back.
                result += table.Update();
            } catch(Exception ex) {
                OpenErrorBox(ex);
                result += new Result(0L, ResultSeverity.Error, string.Empty);
            }

            return result;
        }

        /// <summary>
        /// This method applys the current user permissions edit/delete for the applet.
        /// </summary>
        /// <returns>A Result object indiciating the success or failure of the method call.</returns>
        protected Result ApplyUserPermissions() {
            Result result = Result.Success;

            ITable table = (ITable) ServerApplication.NewComponent(TableClass, null, CurrentUser);
            table.PrimaryKey = tableKey;
            
            result += table.LoadByKey();

            // Add and delete are switched off only when the owning product family's owner matches
            // "WELRIRIX" case-insensitively and the user lacks access right 1807; editing stays
            // available either way. The table is loaded from tableKey, so RetrieveStateSettings
            // must have run before this.
            if(table.ProductFamily.Owner.ToUpper().CompareTo("WELRIRIX") == 0 && !CurrentUser.HasAccess(TableEditorApplet.WelririxDevelopmentPermissionID)) {
                Grid grid = (Grid) FindControl(ControlDecorator + TableCheckConstraintsGridID);
                grid.CanAdd = false;
                grid.CanDelete = false;
            }
         
            return result;
        }

#endregion
    }
}
