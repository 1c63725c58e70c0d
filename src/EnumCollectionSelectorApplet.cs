/*
 * Modal picker that lists enumeration groupings in a tree and returns the chosen grouping's
 * primary key to the caller. InitView records whether a --None-- entry is wanted, loads all
 * groupings sorted by name into the component list, and opens the page window. InitialLoad later
 * turns that cached list into flat root nodes. The none flag lasts across requests through the
 * state value written in SaveStateSettings and read back in RetrieveStateSettings. Selecting a
 * node enables the Select button, whose handler closes the window with the node's key.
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
    public class EnumCollectionSelectorApplet : ChildVisualApplet
    {

        public EnumCollectionSelectorApplet()
        {
        }

        #region constants
        const string EnumCollectionClass = "Welririx.MetaData.EnumerationGrouping";
        const string EnumCollectionCollectionClass = "Welririx.MetaData.EnumerationGroupingCollection";
        const string EnumCollectionListID = "EnumCollectionList";
        const string EnumCollectionListLabelID = "EnumCollectionListLabel";
        const string EnumCollectionTreeID = "EnumCollectionTree";
        const string WindowTitle = "Select an Enum Collection";

       
        const int WindowWidth = 300;
        const int WindowHeight = 520;

        const string NoneOptionText = "--None--";            // text to display for none option
        const string NoneOptionEnabledSVID = "NoneOption";   // key to retrieve stored enabled state
        /// <summary>
        /// Key given to the none node, so the caller receives -1 when --None-- is picked.
        /// </summary>
        const int NoneOptionPrimaryKey = -1;
        private bool noneOptionEnabled = false;             // indicates if none option should be displayed
 
        #endregion

        #region public methods

        public Result InitView(bool noneOptionEnabled)
        {
            Result result = Result.Success;

            this.noneOptionEnabled = noneOptionEnabled;

            IEnumerationGroupingCollection enumColl = (IEnumerationGroupingCollection)ServerApplication.NewComponent(EnumCollectionCollectionClass, null, CurrentUser);
            result += enumColl.SetOrderBy("Name", OrderByDirection.Ascending);
            result += enumColl.Load();
            AddComponent(enumColl, EnumCollectionListID);

            result += OpenModalWindow(PageUrl, WindowWidth, WindowHeight, WindowTitle);

            return result;
        }
        #endregion
        #region override methods

        protected override string PageUrl
        {
            get { return PagePath + "/EnumCollectionSelectorPage.aspx"; }
        }

        protected override Result InitialLoad()
        {
            Result result = base.InitialLoad();

            if (result.HasFailed)
            {
                return result;
            }

            IEnumerationGroupingCollection enumColl = (IEnumerationGroupingCollection)CompList.GetByID(EnumCollectionListID);

            // The none node is added before the groupings, so it sits at the top of the tree.
            if (noneOptionEnabled)
            {
                TreeNodeWeb noneOption = new TreeNodeWeb((NoneOptionPrimaryKey).ToString(), NoneOptionText);
                noneOption.IconUrl = "none";
                noneOption.MightHaveChildren = false;

                result += Page.AddCommand(new CmdAddRootTreeNode(EnumCollectionTreeID, noneOption));
            }

            foreach (IEnumerationGrouping enumCol in enumColl)
            {
                // Node IDs are primary keys as text; OnSelectButtonClicked parses them back to
                // int.
                TreeNodeWeb node = new TreeNodeWeb(enumCol.PrimaryKey.ToString(), enumCol.Name);
                node.IconUrl = "none";
                node.MightHaveChildren = false;

                result += Page.AddCommand(new CmdAddRootTreeNode(EnumCollectionTreeID, node));
            }

            return result;
        }

        /// <summary>
        /// If the first base call fails, the list is neither cleared nor reloaded and that failure
        /// is returned.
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

            if (result.IsSuccess)
            {
                // The cast expects the bool stored by SaveStateSettings; a missing value throws
                // when it is unboxed.
                noneOptionEnabled = (bool)GetStateValue(NoneOptionEnabledSVID);
            }

            return result;
        }

        protected override void SaveStateSettings(bool final)
        {
            base.SaveStateSettings(final);
            SaveStateValue(NoneOptionEnabledSVID, noneOptionEnabled);
        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            ClearStateValue(NoneOptionEnabledSVID);
        }
        #endregion
        #region Public Methoods--Events

        public Result OnSelectButtonClicked()
        {

            Result result = Result.Success;

            TreeSelectionState treeSel = GetControlValue(EnumCollectionTreeID) as TreeSelectionState;
            string strKey = treeSel.ActionNodeId;

            // int.Parse throws when the ID is null or not numeric; the none node yields -1.
            result += CloseModalView(true, int.Parse(strKey));
            return result;
        }

        public Result OnSelectionChanged()
        {
            Result result = Result.Success;
            // Passing false clears the disabled state, so Select can be pressed once a node is
            // chosen.
            result += Page.AddCommand(new CmdSetInternalButtonDisabled("NavigationBar", "SelectButton", false));
            return result;
        }
        #endregion
    }
}
