/*
 * Lists metadata domains in a grid and handles adding, editing and deleting them. InitialLoad
 * loads the domain collection sorted by name and caches it under the Domains ID. Every event
 * handler after that reads the cached collection and the grid's state, changes them, and refreshes
 * the grid. New and edit requests open a child applet, and its results come back through
 * OnDomainAddDialogClose or OnDomainEditDialogClose, which patch the cached collection instead of
 * reloading it. Deletion first checks DBCOLUMN rows for the selected keys and deletes nothing if
 * any key is referenced; each delete then runs in its own transaction after stamping the tables
 * that use the domain as modified.
 */
using System;
using System.Collections;
using System.Data;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Configuration;
using Welririx.Core.Data;
using Welririx.Core.Security.Authentication;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.MetaData
{
    public class DomainsApplet : ContainedVisualApplet
    {
        #region Constructor

        public DomainsApplet()
        {

        }
        #endregion

        #region constants
        const string ColumnClass = "Welririx.MetaData.Column";
        const string ColumnCollectionClass = "Welririx.MetaData.ColumnCollection";
        const string TableCollectionClass = "Welririx.MetaData.TableCollection";
        const string DomainsGridID = "DomainsGrid";
        const string DomainsID = "Domains";
        /// <summary>
        /// Both monikers name the same applet; OnNewDomain and OnEditDomain differ only in the
        /// arguments and the close handler they pass to it.
        /// </summary>
        const string DomainEditAppletMoniker = "Welririx.MetaData.DomainAddEditApplet";
        const string DomainAddAppletMoniker = "Welririx.MetaData.DomainAddEditApplet";
        #endregion

        #region override method

        /// <summary>
        /// Does no work and reports success; the loading happens in InitialLoad.
        /// </summary>
        public override Result InitView()
        {
            Result result = Result.Success;
            return result;
        }

        protected override string PageUrl
        {
            get { return PagePath + "/DomainsView.ascx"; }
        }

        /// <summary>
        /// Base loading must succeed first; on failure nothing is cached and the failed result is
        /// returned unchanged.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = base.InitialLoad();
            if (result.HasFailed)
            {
                return result;
            }

            IColumnCollection domains = (IColumnCollection)ServerApplication.NewComponent(ColumnCollectionClass, null, CurrentUser);
            // The sort and load results are added into result, so a failure in either is returned
            // even though the collection is still cached and permissions are still applied.
            result += domains.SetOrderBy("Name", OrderByDirection.Ascending);

            // load client data
            result += domains.LoadDomains();
            // Later handlers look the collection up by DomainsID, so OnDeleteDomain and both
            // dialog-close handlers depend on this registration.
            AddComponent(domains, DomainsID);
            result += ApplyUserPermissions();
            return result;
        }

        /// <summary>
        /// If the first base call fails, the component list is neither cleared nor reloaded and
        /// that failure is returned; otherwise the second call's result replaces the first.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;

            // invalidate existing components
            result = base.SetDefaultValues();
            if (result.IsSuccess)
            {
                CompList.Clear();
            }
            // reload fresh copies of components
            if (result.IsSuccess)
            {
                result = base.SetDefaultValues();
            }

            return result;
        }

        protected override Result RetrieveStateSettings()
        {
            Result result = base.RetrieveStateSettings();

            return result;
        }
        
        protected override void SaveStateSettings(bool final)
        {
            base.SaveStateSettings(final);
        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
        }
        #endregion

        #region public method


        /// <summary>
        /// Clears the cached components, reruns default setup, and swaps the DomainsView control
        /// into the MetaDataView area.
        /// </summary>
        public Result ShowAppletView()
        {
            Result result = Result.Success;
            CompList.Clear();
            result += SetDefaultValues();
            // A failure from SetDefaultValues stays in the result along with the swap result.
            result += SwapView("MetaDataView", PageUrl);
            return result;
        }

        /// <summary>
        /// Create new Domain
        /// </summary>
        /// <returns></returns>
        public Result OnNewDomain()
        {
            Result result = Result.Success;
            // OnDomainAddDialogClose reads its first argument as the primary key of the added
            // domain, or -1 when there is none.
            result += CallChildApplet(DomainAddAppletMoniker, new EventDelegate(OnDomainAddDialogClose), new object[] { true, -1});

            return result;
        }

        /// <summary>
        /// Edit Domain
        /// </summary>
        /// <returns></returns>
        public Result OnEditDomain(object domainKey)
        {
            Result result = Result.Success;
            // domainKey must hold a boxed int; the unboxing cast throws for any other type,
            // including a boxed long.
            result += CallChildApplet(DomainEditAppletMoniker, new EventDelegate(OnDomainEditDialogClose), new object[] { false, (int)domainKey });

            return result;
        }

        /// <summary>
        /// Delete selected Domain records
        /// </summary>
        /// <returns></returns>
        public Result OnDeleteDomain()
        {
            Result result = Result.Success;
            DataSet ds = null;
            IColumnCollection domains;
            domains = (IColumnCollection)CompList.GetByID(DomainsID);
            GridState grid = GetControlValue(ControlDecorator + DomainsGridID) as GridState;
            ArrayList keys = grid.DeletedKeys;
            // Each deleted key is checked for using columns until one is used; an empty key list
            // throws here.
            int index = 0;
            do
            {
                ds = null;
                // Each pass looks for DBCOLUMN rows whose DOMAINKEY matches the current key.
                // Example: keys [5, 7], where 5 has no rows and 7 has two. The first pass finds
                // none and moves on; the second finds rows and ends the loop, so the message box
                // opens and neither key is deleted.
                string sql = "SELECT * FROM MetaData.DBCOLUMN WHERE DOMAINKEY LIKE " + Convert.ToInt32(keys[index]);
                // The assignment replaces result on each pass, so only the last query's outcome is
                // kept.
                result = DataServices.ExecSQL(CurrentUser.GetProvider(), sql, null, ref ds);
            }
            while (result.IsSuccess && ds.Tables[0].Rows.Count == 0 && ++index < keys.Count);
            // clear records
            if (result.IsSuccess)
            {
                // ds holds the last query's rows, so zero rows here means every key was checked
                // and none is referenced.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    // foreach unboxes each ArrayList entry to int, so the grid's deleted keys must
                    // be boxed ints.
                    foreach (int domainKey in keys)
                    {
                        // A failed delete is reported and leaves the row in the collection.
                        Result deleted = DeleteDomain(domainKey);
                        result += deleted;
                        if (!deleted.HasFailed)
                        {
                            // remove from collection so it won't reload on the next request
                            domains.RemoveByKey(domainKey);
                        }
                    }
                }
                else
                {
                    OpenMessageBox("DBColumn records reference this domain. Delete has been canceled.");
                }
            }
            // refresh grids
            grid.Refresh(true);
            // Reports the reference check and the outcome of the individual deletes.
            return result;
        }

        /// <summary>
        /// Method executed when the 'Event' method of the Domain Add/Edit dialog completes
        /// </summary>
        /// <param name="args">Result arguments</param>
        /// <returns>A result</returns>
        public Result OnDomainAddDialogClose(params object[] args)
        {
            Result result = Result.Success;
            // Get the data from the result of the dialog
            int primaryKey = (int)args[0];
            // -1 means no record came back, so nothing is added and the grid is not refreshed.
            if (primaryKey == -1)
            {
                return result;
            }
            IColumn column = (IColumn)ServerApplication.NewComponent(ColumnClass, null, CurrentUser);
            column.PrimaryKey = primaryKey;
            column.LoadByKey();
            // refresh client list
            IColumnCollection columncoll = (IColumnCollection)CompList.GetByID(DomainsID);
            // Appending the freshly loaded row to the cached collection shows it in the grid
            // without reloading every domain.
            columncoll.Add(column);

            // refresh list
            GridState grid = GetControlValue(ControlDecorator + DomainsGridID) as GridState;
            grid.Refresh(true);
            return result;
        }

        /// <summary>
        /// Method executed when the 'Event' method of the Domain Add/Edit dialog completes
        /// </summary>
        /// <param name="args">Result arguments</param>
        /// <returns>A result</returns>
        public Result OnDomainEditDialogClose(params object[] args)
        {
            Result result = Result.Success;
            // Get the data from the result of the dialog
            int id = (int)args[0];

            // Fetch par object from client's collection
            IColumn column = null;
            IComponent component = null;
            IColumnCollection DomainsColumnCollection = (IColumnCollection)CompList.GetByID(DomainsID);
            // FindByKey fills component through ref; if the key is not in the collection, component
            // stays null.
            DomainsColumnCollection.FindByKey(id, ref component);
            column = (IColumn)component;
            // Reloading the cached object in place carries the saved changes into the grid on
            // refresh.
            column.LoadByKey();

            GridState grid = GetControlValue(ControlDecorator + DomainsGridID) as GridState;
            grid.Refresh(true);
            return result;
        }
        #endregion

        #region protected method
        /// <summary>
        /// Remove exsiting Domains
        /// </summary>
        /// <param name="primaryKey">Domain primary key</param>
        /// <returns></returns>
        protected Result DeleteDomain(int primaryKey)
        {
            Result result = Result.Success;

            IColumn column = (IColumn)ServerApplication.NewComponent(ColumnClass, null, CurrentUser);

            column.PrimaryKey = primaryKey;
            result += column.LoadByKey();

            // A load failure returns before any transaction is opened.
            if (result.HasFailed)
            {
                return result;
            }

            // Whether the transaction is committed or rolled back depends on the combined result
            // of the table stamping and the delete.
            column.BeginTransaction();

            try
            {
                // Update table modified date while parent is not yet deleted
                result += SetTableModified((int)column.PrimaryKey);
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
            catch (Exception theException)
            {
                // An exception from either step rolls back, shows the error box, and adds an error
                // with an empty message so the caller sees a failure.
                column.RollBackTransaction();
                OpenErrorBox(theException);
                result += new Result(0L, ResultSeverity.Error, string.Empty);
            }

            return result;
        }

        /// <summary>
        /// Stamps the current server time on each table that uses the domain and saves it. Each
        /// table's update is tried on its own: an exception is shown and added as an error, and the
        /// loop goes on with the next table.
        /// </summary>
        protected Result SetTableModified(int domainKey)
        {
            Result result = Result.Success;

            IColumn domain = (IColumn)ServerApplication.NewComponent(ColumnClass, null, CurrentUser);
            domain.PrimaryKey = domainKey;
            result += domain.LoadByKey();

            ITableCollection tables = (ITableCollection)ServerApplication.NewComponent(TableCollectionClass, null, CurrentUser);
            tables.LoadTablesUsingDomain(domainKey);

            foreach (ITable table in tables)
            {
                DateTime latestChangedDate = ServerApplication.GetDateNow();
                table.LatestChangeDate = latestChangedDate;

                try
                {
                    result += table.Update();
                }
                catch (Exception e)
                {
                    OpenErrorBox(e);
                    result += new Result(0L, ResultSeverity.Error, string.Empty);
                }
            }

            return result;
        }

        protected Result ApplyUserPermissions()
        {
            Result result = Result.Success;

            // Without the ManageDomains right, adding and deleting in the grid are switched off
            // and editing is left as it is. The method always returns success.
            if (!CurrentUser.HasAccess((int)MetaDataAccessRights.ManageDomains))
            {
                Grid grid = (Grid)FindControl(DomainsGridID);
                grid.CanAdd = false;
                grid.CanDelete = false;
            }


            return result;
        }
        #endregion
    }
}
