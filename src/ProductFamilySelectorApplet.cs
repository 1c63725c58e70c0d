/*
 * Shows a modal tree dialog for choosing a product family and returns the chosen key to the
 * caller. InitView stores two display flags and opens the window. Those flags are saved into
 * applet state and read back on later requests, and RetrieveStateSettings also creates the tree
 * helper there. InitialLoad builds the tree through the helper, leaving out the reserved-owner
 * families in agency-only mode. Selecting a node whose ID starts with "Family_" enables the Select
 * button. Clicking it closes the dialog with that node's key. Adding a family opens a child applet
 * and inserts the new node under the root that matches its owner.
 */
using System;

using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.MetaData
{
	/// <summary>
	/// Summary description for ProductFamilySelector.
	/// </summary>
	public class ProductFamilySelectorApplet : ChildVisualApplet
	{
		#region Constants

		// Applet State settings
		private const string AgencyProductFamiliesOnlySVID =		"AgencyProductFamiliesOnly";
        /// <summary>
        /// State key for showFamiliesOnly, saved, read and cleared together with
        /// AgencyProductFamiliesOnlySVID.
        /// </summary>
        private const string ShowProductFamiliesOnlySVID =          "ShowProductFamiliesOnly";

		// Controls
		private const string ProductFamilyTreeID =					"MetaDataTree";
		/// <summary>
		/// Tree root for families whose owner matches the reserved name;
		/// OnProductFamilyAddDialogClose adds new nodes under one of these two roots.
		/// </summary>
		private const string ProductFamiliesRootNodeID_Welririx =		"WelririxProductFamilies";
		private const string ProductFamiliesRootNodeID_Agency =		"AgencyProductFamilies";



		// Product Family Tree Related Classes 
		private const string ProductFamilyCollectionClass =			"Welririx.MetaData.ProductFamilyCollection";
		private const string ProductFamilyAddAppletMoniker =		"Welririx.MetaData.ProductFamilyAddApplet";

        private const string ProductFamilyClass = "Welririx.MetaData.ProductFamily";


		// Window Properties
		private const string WindowTitle =							"Select a Product Family";
		private const int WindowWidth =								300;
		private const int WindowHeight =							520;

        // fields
        private ProductFamilySelectorAppletHelper helper;
		private bool agencyProductFamiliesOnly;
        /// <summary>
        /// Defaults to true, and the one-argument InitView also passes true.
        /// </summary>
        private bool showFamiliesOnly = true;
		#endregion Constants

		#region Fields
		#endregion Fields

		#region Properties
		#endregion Properties

		#region Getters/Setters
		#endregion Getters/Setters

		#region Methods
		public ProductFamilySelectorApplet()
		{
		}
		public Result InitView(bool agencyFamiliesOnly)
		{
			// The one-argument form always shows families only.
			return this.InitView(agencyFamiliesOnly, true);
		}

		public Result InitView(bool agencyFamiliesOnly, bool familiesOnly)
		{
			Result result					= Result.Success;
			
			this.agencyProductFamiliesOnly	= agencyFamiliesOnly;
		    this.showFamiliesOnly           = familiesOnly;

			// The flags are set before the window opens, so SaveStateSettings can carry them into
			// the requests that load the page.
			result += OpenModalWindow(PageUrl, WindowWidth, WindowHeight, WindowTitle);

			return result;
		}

		#region State Management
		#endregion State Management
	
		#region Private Methods

		#region Overrides

		protected override string PageUrl
		{
			get
			{
				return PagePath + "/ProductFamilySelectorPage.aspx";
			}
		}


		protected override Result InitialLoad()
		{
			Result result = base.InitialLoad();

			if (result.HasFailed)
			{
				return result;
			}


		    // Agency-only mode builds the tree without the "Welririx" families.
		    if (agencyProductFamiliesOnly)
		    {
                // The second argument is always the opposite of agencyProductFamiliesOnly, the
                // same value PopulateNodeChildren passes when nodes are expanded.
                result += helper.ConstructInitialTree(showFamiliesOnly, false);

            }
		    else
		    {
                result += helper.ConstructInitialTree(showFamiliesOnly, true);
            }

			return result;
		}

		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;

			result = base.SetDefaultValues();
			if (result.IsSuccess)
			{
				CompList.Clear();
			}			

			if (result.IsSuccess)
			{
				result = base.SetDefaultValues();
			}
	
			return result;
			
		}

		/// <summary>
		/// The helper is rebuilt here on every request, whether or not the state values could be
		/// read, because InitialLoad, PopulateNodeChildren and OnSelectButtonClicked all use it.
		/// </summary>
		protected override Result RetrieveStateSettings()
		{
			Result result = base.RetrieveStateSettings();

			if (result.IsSuccess)
			{
				// The casts expect both values to have been saved by SaveStateSettings in an
				// earlier request.
				this.agencyProductFamiliesOnly					= (bool)GetStateValue(AgencyProductFamiliesOnlySVID);
				this.showFamiliesOnly							= (bool)GetStateValue(ShowProductFamiliesOnlySVID);
			}

			this.helper										= new ProductFamilySelectorAppletHelper(Context);

			return result;
		}

		/// <summary>
		/// Any new state value must be added here, in RetrieveStateSettings and in
		/// CleanUpStateSettings.
		/// </summary>
		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);

			SaveStateValue(AgencyProductFamiliesOnlySVID,   this.agencyProductFamiliesOnly);
            SaveStateValue(ShowProductFamiliesOnlySVID, this.showFamiliesOnly);
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();

			ClearStateValue(AgencyProductFamiliesOnlySVID);
            ClearStateValue(ShowProductFamiliesOnlySVID);
		}

	
		#endregion Overrides

		#endregion Private Methods

        #region Handlers

        public Result OnSelectionChanged()
        {
            Result result = Result.Success;

            TreeSelectionState  treeSelectionState = GetControlValue(ProductFamilyTreeID) as TreeSelectionState;
            string              actionNodeID = treeSelectionState.ActionNodeId;
            // Only family nodes, whose IDs use the "Family_" prefix built in
            // OnProductFamilyAddDialogClose, enable Select; roots and other nodes disable it.
            if (actionNodeID.StartsWith("Family_"))
            {
                Page.AddCommand(new CmdSetInternalButtonDisabled("NavigationBar", "SelectButton", false));
            }
            else
            {
                Page.AddCommand(new CmdSetInternalButtonDisabled("NavigationBar", "SelectButton", true));
            }

            return result;
        }


        public Result PopulateNodeChildren()
        {
            // Expanding a node includes the reserved-owner families unless the dialog is in
            // agency-only mode.
            return helper.PopulateNodeChildren(true, !agencyProductFamiliesOnly);
        }


        public Result OnSelectButtonClicked()
        {
            Result result = Result.Success;

            MetaDataApplet md = new MetaDataApplet();
            md.Context = Context;


            TreeSelectionState treeSelectionState = GetControlValue(ProductFamilyTreeID) as TreeSelectionState;
            string actionNodeID = treeSelectionState.ActionNodeId;

            // The key taken from the acted-on node ID is returned to the caller as the modal
            // result.
            int productFamilyKey = helper.ExtractPrimaryKey(actionNodeID);

            result += CloseModalView(true, productFamilyKey);

            return result;
        }

        protected Result ShowTableView(string tableNodeID)
        {
            Result result = Result.Success;

            return result;
        }

        public Result OnAddProductFamily()
        {
            Result result = Result.Success;

            // When the add dialog closes, OnProductFamilyAddDialogClose is called with its
            // results.
            result += CallChildApplet(ProductFamilyAddAppletMoniker, 
                new EventDelegate(OnProductFamilyAddDialogClose));
            return result;
        }


        public Result OnProductFamilyAddDialogClose(params object[] args)
        {
            Result result = Result.Success;

            // Expects the new name as a string and the new key as an int; a key of -1 means
            // nothing was added.
            string productFamilyName = (string)args[0];
            int productFamilyKey = (int)args[1];

            if (productFamilyKey != -1)
            {
                IProductFamily pf = (IProductFamily)ServerApplication.NewComponent(
                ProductFamilyClass, null, CurrentUser);

                pf.ProductFamilyKey = productFamilyKey;
                // The owner comes from the reloaded record, so a node is added only when that load
                // succeeds.
                result = pf.LoadByKey();

                if (result.IsSuccess)
                {
                    string nodeID = "Family_" + productFamilyKey;
                    // A new family is placed under the "Welririx" root or the agency root according
                    // to its owner, compared case-insensitively.
                    if (pf.Owner.ToUpper().Equals("WELRIRIX"))
                    {
                        // The third argument repeats the branch test, so it is true here and false
                        // in the agency branch.
                        result += Page.AddCommand(new CmdAddTreeNode(ProductFamilyTreeID, ProductFamiliesRootNodeID_Welririx,
                        ConstructProductFamilyNode(nodeID, productFamilyName, pf.Owner.ToUpper().Equals("WELRIRIX"), true)));
                    }
                    else
                    {
                        result += Page.AddCommand(new CmdAddTreeNode(ProductFamilyTreeID, ProductFamiliesRootNodeID_Agency,
                        ConstructProductFamilyNode(nodeID, productFamilyName, pf.Owner.ToUpper().Equals("WELRIRIX"), true)));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a family node and hides its expand button only when the family has no tables and
        /// no family named with its name plus a period. For "Sales", the collection looks for names
        /// LIKE "Sales.%". If the family itself cannot be loaded, the node keeps its default expand
        /// state.
        /// </summary>
        protected TreeNodeWeb ConstructProductFamilyNode(string productFamilyID, string productFamilyName,
            bool welririxProductFamily, bool showProdOnly)
        {
            TreeNodeWeb result                  = new TreeNodeWeb(productFamilyID, productFamilyName);
            result.IconUrl                      = Page.ImagePath + "MetaData/20x20_ProductFamily.gif";
            MetaDataApplet app                  = new MetaDataApplet();
            Result loadResult                   = Result.Success;
            DBOperativeCollection collectionKeys = new DBOperativeCollection();
            
            //
            // Fetch just enough data to figure out whether we'll show the expand button for Family
            //
            IProductFamily prod                 = (IProductFamily)ServerApplication.NewComponent(ProductFamilyClass, null, CurrentUser);
            prod.ProductFamilyKey               = app.ExtractPrimaryKey(productFamilyID);
            prod.ProcessCollectionsRecursively  = true;

            loadResult                          = prod.LoadByKey();

            if ((!loadResult.IsNoDataFound) && loadResult.IsSuccess)
            {
                collectionKeys.Add(
                    new IDOperativeByCommonID("MetaData", "ProductFamily.Name", ComparisonOperator.Like, prod.Name + ".%"));
                

                IProductFamilyCollection productFamilyCollection =
                    (IProductFamilyCollection)ServerApplication.NewComponent(ProductFamilyCollectionClass, null, CurrentUser);
                
                
                loadResult += productFamilyCollection.Load(collectionKeys);
    
                if (loadResult.IsNoDataFound && prod.Tables.Count == 0)
                {
                    result.MightHaveChildren = false;
                }
            }
            return result;
        }

        #endregion Handlers

        #endregion Methods
	}
}
