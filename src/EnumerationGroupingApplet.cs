/*
 * Modal dialog for adding or editing one enumeration grouping. InitView caches a grouping
 * component under a single ID, loads it from the database only in edit mode, and opens the window.
 * The add-mode flag and the key are carried between requests as state values. SaveData and AddData
 * validate the page, write the cached component inside a transaction, and on success close the
 * window with true, the grouping's name and its key; cancelling closes with the same three values.
 * ValidatePageControls adds rules against spaces inside CommonID and Name and against duplicates
 * among the stored groupings.
 */
using System;
using System.Security.Cryptography;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.MetaData
{
    public class EnumerationGroupingApplet : ChildVisualApplet
    {

        public EnumerationGroupingApplet()
        {
        }



        #region constants
        const string EnumerationGroupingClass = "Welririx.MetaData.EnumerationGrouping";
        const string EnumerationGroupingID = "EnumerationGrouping";
        const string AddDialogTitle = "Add Enumeration Collection";
        const string EditDialogTitle = "Edit Enumeration Collection";
        const int WindowWidth = 480;
        const int WindowHeight = 350;

        const string EnumerationGroupingKeySVID = "EnumerationGroupingKey";
        const string IsAddDialogSVID = "IsAddDialog";
        const int NullPrimaryKey = 1;
        #endregion
        #region Calculated Properties

        /// <summary>
        /// Name of the cached grouping, or an empty string when the component list holds none under
        /// that ID.
        /// </summary>
        public string DisplayText
        {
            get
            {
                string retValue = "";
                IEnumerationGrouping group = (IEnumerationGrouping)CompList.GetByID(EnumerationGroupingID);
                if (group != null)
                {
                    retValue = group.Name; ;
                }
                return retValue;
            }
        }

        #endregion

        #region applet variables

        /// <summary>
        /// Starts at -1, is set by InitView, is replaced with the new key after a successful add,
        /// and is sent back on close.
        /// </summary>
        private int EnumerationGroupingKey = -1;
        private bool isAddDialog = true;
        #endregion

        #region public methods

        public Result InitView(bool isAddDialog, int EnumerationGroupingKey)
        {
            Result result = Result.Success;

            this.isAddDialog = isAddDialog;

			this.EnumerationGroupingKey = EnumerationGroupingKey;
			IEnumerationGrouping enumCol = (IEnumerationGrouping)ServerApplication.NewComponent(EnumerationGroupingClass, null, CurrentUser);
			// In add mode the passed key is assigned but nothing is loaded.
			enumCol.PrimaryKey = EnumerationGroupingKey;
			if (!isAddDialog)
			{
				result += enumCol.LoadByKey();
			}
			AddComponent(enumCol, EnumerationGroupingID);

			string windowTitle = null; 
				if(isAddDialog)
			{
				windowTitle = AddDialogTitle;
			} else{
				windowTitle = EditDialogTitle;
			}

			result += OpenModalWindow(PageUrl,WindowWidth,WindowHeight, windowTitle);

			return result;
        }
        #endregion

        #region override methods

        protected override string PageUrl
        {
            get { return PagePath + "/EnumerationGroupingPage.aspx"; }
        }

        protected override Result InitialLoad()
        {
            Result result = base.InitialLoad();

            if (result.HasFailed)
            {
                return result;
            }

            EnumerationGroupingPage page = Page as EnumerationGroupingPage;
            // In add mode the first navigation bar button is bound to the AddData rule; SaveData
            // also hands off to AddData in that mode.
            if (isAddDialog)
            {
                page.NavBar[0].ClickRuleId = "AddData";
            }
            return result;
        }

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

            if (result.IsSuccess)
            {
                // Both casts expect the values stored by SaveStateSettings; a missing value throws
                // when it is unboxed.
                EnumerationGroupingKey = (int)GetStateValue(EnumerationGroupingKeySVID);
                isAddDialog = (bool)GetStateValue(IsAddDialogSVID);
            }

            return result;
        }

        protected override void SaveStateSettings(bool final)
        {
            base.SaveStateSettings(final);
            SaveStateValue(EnumerationGroupingKeySVID, EnumerationGroupingKey);
            SaveStateValue(IsAddDialogSVID, isAddDialog);
        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            ClearStateValue(EnumerationGroupingKeySVID);
            ClearStateValue(IsAddDialogSVID);
        }
        #endregion

        #region Event methods

        /// <summary>
        /// Save button click event
        /// </summary>
        /// <returns></returns>
        public Result SaveData()
        {
            Result result = Result.Success;

            if (isAddDialog)
            {
                result = AddData();
                return result;
            }

            // A validation failure returns success without closing, so the window stays open with
            // its messages on the page controls.
            if (!ValidatePageControls())
            {
                return Result.Success;
            }

            IEnumerationGrouping changedEnumCollection = (IEnumerationGrouping)CompList.GetByID(EnumerationGroupingID);

            result += changedEnumCollection.BeginTransaction();
            try
            {
                // The update and commit results are added together; a failed update rolls back and
                // skips the close below.
                result += changedEnumCollection.Update();
                if (result.IsSuccess)
                {
                    result += changedEnumCollection.CommitTransaction();
                }
                else
                {
                    result += changedEnumCollection.RollBackTransaction();
                }
            }
            catch (Exception theException)
            {
                // After an exception the rollback, the error box and the added error result keep
                // the window open.
                result += changedEnumCollection.RollBackTransaction();
                OpenErrorBox(theException);
                result += new Result(0L, ResultSeverity.Error, string.Empty);
            }
            if (result.IsSuccess)
            {
                result += CloseModalView(true, DisplayText, EnumerationGroupingKey);
            }
            return result;
        }

        public Result AddData()
        {
            Result result = Result.Success;

            if (!ValidatePageControls())
            {
                return Result.Success;
            }
            IEnumerationGrouping newEnumCollection = (IEnumerationGrouping)CompList.GetByID(EnumerationGroupingID);

            result += newEnumCollection.BeginTransaction();
            try
            {
                result += newEnumCollection.Add();
                if (result.IsSuccess)
                {
                    result += newEnumCollection.CommitTransaction();
                    // The key is copied right after the commit so that the close below reports the
                    // new grouping's key.
                    EnumerationGroupingKey = (int)newEnumCollection.PrimaryKey;
                }
                else
                {
                    result += newEnumCollection.RollBackTransaction();
                }
            }
            catch (Exception theException)
            {
                result += newEnumCollection.RollBackTransaction();
                OpenErrorBox(theException);
                result += new Result(0L, ResultSeverity.Error, string.Empty);
            }

            if (result.IsSuccess)
            {
                result += CloseModalView(true, DisplayText, EnumerationGroupingKey);
            }
            return result;
        }


        /// <summary>
        /// Cancel button (X at top right of applet) click event
        /// </summary>
        /// <returns></returns>
        public override Result DefaultCancelRule()
        {
            // Cancelling closes with the same three values a successful save passes: true, the
            // current name and the stored key.
            return CloseModalView(true, DisplayText, EnumerationGroupingKey);
        }

        #endregion
        /// <summary>
        /// Runs the base checks first. The extra rules run only when those pass, a grouping is
        /// cached, and the full collection loads; if the load fails, the space and duplicate checks
        /// are skipped and the base result stands.
        /// </summary>
        public bool ValidatePageControls()
        {
            bool result = base.ValidatePageControls();
            if (result)
            {
                Result childResult = Result.Success;
                IEnumerationGrouping changedEnumCollection = (IEnumerationGrouping)CompList.GetByID(EnumerationGroupingID);
                if (changedEnumCollection != null)
                {
                    IEnumerationGroupingCollection enumColl = (IEnumerationGroupingCollection)ServerApplication.NewComponent("Welririx.MetaData.EnumerationGroupingCollection", null, CurrentUser);
                    childResult += enumColl.Load();

                    if (childResult.IsSuccess)
                    {
                        // Trim removes only outer spaces, so " AB " passes and "A B" fails. Both
                        // fields are checked, so both can show a message at once.
                        if (changedEnumCollection.CommonID.Trim().IndexOf(" ") != -1)
                        {
                            SetValidationMessage("CommonIDEditBox", "No space allowed.");
                            result = false;
                        }
                        if (changedEnumCollection.Name.Trim().IndexOf(" ") != -1)
                        {
                            SetValidationMessage("NameEditBox", "No space allowed.");
                            result = false;
                        }
                        if (result)
                        {
                            // Compares against every stored grouping except the one with the same
                            // Key, so an edit does not clash with its own row. For each grouping
                            // CommonID is checked before Name, and the loop stops at the first
                            // duplicate, so only one duplicate message appears.
                            foreach (IEnumerationGrouping enumGrp in enumColl)
                            {
                                if (enumGrp.Key != changedEnumCollection.Key)
                                {
                                    if (enumGrp.CommonID == changedEnumCollection.CommonID)
                                    {
                                        string strCommonIDRequest = "Duplicate Common ID Found";
                                        // The English text is the default; LoadLocalString
                                        // receives it by ref under the DupCommonIDFound key, and
                                        // the message shown is whatever text it leaves there.
                                        LoadLocalString(ref strCommonIDRequest, "DupCommonIDFound");
                                        SetValidationMessage("CommonIDEditBox", strCommonIDRequest);
                                        result = false;
                                        break;
                                    }

                                    if (result && enumGrp.Name == changedEnumCollection.Name)
                                    {
                                        string strNameRequest = "Duplicate Name Found";
                                        LoadLocalString(ref strNameRequest, "DupNameFound");
                                        SetValidationMessage("NameEditBox", strNameRequest);
                                        result = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
    }

}
