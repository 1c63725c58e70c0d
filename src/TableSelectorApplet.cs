using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.Core.AccessControl;

namespace Welririx.MetaData
{
	/// <summary>
	/// Modal child applet that shows product families in a tree, loads family children lazily and
	/// returns the primary key of the chosen table when the dialog closes.
	/// </summary>
	public class TableSelectorApplet:ChildVisualApplet
	{
        private const string ProductFamilyClass = "Welririx.MetaData.ProductFamily";
        private const string ProductFamilyCollectionClass = "Welririx.MetaData.ProductFamilyCollection";
        private const string TableClass = "Welririx.MetaData.Table";

        /// <summary>
        /// These display texts also pick which root a call works on, so they must stay distinct
        /// from each other.
        /// </summary>
        private const string ProductFamiliesRootNodeText_Welririx = "Contoso Product Families";
        private const string ProductFamiliesRootNodeText_Agency = "Enhancement Product Families";
        private const string ProductFamilyNodePrefix = "Family_";

        // ID's of tree node for the Product Families root node and its child nodes
        private const string TableTreeID = "TableTree";
        /// <summary>
        /// Root node IDs are chosen from the display text in ConstructProductFamiliesRootNode, and
        /// CmdResetNode and CmdTreeReplaceNode use them directly.
        /// </summary>
        private const string ProductFamiliesRootNodeID_Welririx = "ProductFamiliesRootNodeWelririx";
        private const string ProductFamiliesRootNodeID_Agency = "ProductFamiliesRootNodeAgency";
        /// <summary>
        /// Node IDs take the form prefix plus primary key, for example "Table_42" or "Family_7".
        /// ExtractPrimaryKey relies on the first '_' ending the prefix.
        /// </summary>
        private const string TableNodePrefix = "Table_";
        private const string ProductFamiliesRootNodeID = "ProductFamiliesRootNode";

        // Other Constants
        private const string WindowTitle = "Select a Table";
        private const int WindowWidth = 300;
        private const int WindowHeight = 520;

        #region Constructor 
        public TableSelectorApplet()
        {
        }
		#endregion		

        #region Initialization

		/// <summary>
		/// Provides the base class with the necessary information to allow the base class 
		/// to open the web page.
		/// </summary>
		/// <returns></returns>
		public Result InitView()
		{
            Result result = Result.Success;
            result += OpenModalWindow(PageUrl, WindowWidth, WindowHeight, WindowTitle);
			return result;
		}

		/// <summary>
		/// Provides the relative path for the associated .aspx file.
		/// </summary>
		override protected string PageUrl
		{
			get {return PagePath + "/TableSelectorPage.aspx";}
		}

		/// <summary>
		/// Executed only the first time the Applet/page is loaded
		/// </summary>
		/// <returns></returns>
		override protected Result InitialLoad()
		{
			Result result = base.InitialLoad();
			if (result.HasFailed)
			{
				return result;
			}

            // Add root node for the vendor Product Families and build its tree
            result += Page.AddCommand(new CmdAddRootTreeNode(TableTreeID, ConstructProductFamiliesRootNode(ProductFamiliesRootNodeText_Welririx)));
            result += PopulateProductFamiliesRootNode(ProductFamiliesRootNodeText_Welririx);

            // Add root node for Enhancement Product Families and build its tree
            result += Page.AddCommand(new CmdAddRootTreeNode(TableTreeID, ConstructProductFamiliesRootNode(ProductFamiliesRootNodeText_Agency)));
            result += PopulateProductFamiliesRootNode(ProductFamiliesRootNodeText_Agency);
			
			return result;
		}

        override protected Result SetDefaultValues()
        {
            Result result = Result.Success;
            result = base.SetDefaultValues();
            if (result.IsSuccess)
            {
                CompList.Clear();
                // The base defaults are applied a second time after CompList is cleared.
                result = base.SetDefaultValues();
            }
            return result;
        }
        
        #endregion

        #region State Settings

        /// <summary>
		/// Retrieves all of the state settings known to this Applet and initializes itself to the 
		/// settings that were retrieved.
		/// </summary>
		/// <returns>A Result representing the success/failure of the operation.</returns>
		override protected Result RetrieveStateSettings()
		{
			Result result = base.RetrieveStateSettings();
			return result;
		}

		/// <summary>
		/// Saves state settings for this Applet. This method expects an AppletState object to 
		/// have already been set, as this Applet is assumed to have been already created.
		/// </summary>
		/// <param name="final"></param>
		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);
		}

		/// <summary>
		/// Removes any data that was saved between Page requests.
		/// This should be overriden by Applets that have custom serialized state settings.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
		}
		#endregion

		#region Events

        public Result OnSelectionChanged()
        {
            Result result = Result.Success;

            TreeSelectionState state = GetControlValue(TableTreeID) as TreeSelectionState;
            string nodeID = state.ActionNodeId;
            // Only table nodes enable Select; family and root nodes disable it.
            if (nodeID.StartsWith(TableNodePrefix))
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
            Result result = Result.Success;
            TreeSelectionState state = GetControlValue(TableTreeID) as TreeSelectionState;
            string nodeID = state.ActionNodeId;
            // Only family nodes load their children on demand; tables are leaves and roots are
            // filled when the page first loads.
            if (nodeID.StartsWith(ProductFamilyNodePrefix))
            {
                result = PopulateProductFamilyNode(nodeID);
            }
            return result;
        }

        public Result OnSelectButtonClicked()
        {
            Result result = Result.Success;
            TreeSelectionState state = GetControlValue(TableTreeID) as TreeSelectionState;
            string nodeID = state.ActionNodeId;
            // This assumes a table node is selected, since Select is enabled only for those. A
            // root ID with no numeric part after '_' makes int.Parse throw.
            int primaryKey = ExtractPrimaryKey(nodeID);
            result = result + CloseModalView(true, primaryKey);
            return result;
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Loads the top-level families for one root, filtered by IsEnhancementFamily: 'Y' for the
        /// enhancement root and 'N' for the vendor root. It then replaces that root node in the
        /// tree.
        /// </summary>
        protected Result PopulateProductFamiliesRootNode(string ProductFamiliesRootNodeText)
        {
            Result result = Result.Success;

            // Go to the database for the Product Family data
            // (no tables are shown)
            IProductFamilyCollection productFamilies = (IProductFamilyCollection)ServerApplication.NewComponent(
                ProductFamilyCollectionClass, null, CurrentUser);

			// Restricts the product families by whether they are enhancement families
			DBOperativeCollection restrict;
            restrict = new DBOperativeCollection();

            // Create a criteria line on the attribute "IsEnhancementFamily":
            // "Y" for enhancement families, "N" otherwise
            if (ProductFamiliesRootNodeText == ProductFamiliesRootNodeText_Agency)
            {
                restrict.Add(new IDOperativeByCommonID("MetaData", "ProductFamily.IsEnhancementFamily", ComparisonOperator.Equal, 'Y'));
            }
            else
            {
                restrict.Add(new IDOperativeByCommonID("MetaData", "ProductFamily.IsEnhancementFamily", ComparisonOperator.Equal, 'N'));
            }

			// Sorts the loaded product families by name, so that they 
			// no longer appear in a random order in the tree
			DBOperativeCollection sortByName;
			sortByName = new DBOperativeCollection();
			sortByName.Add(new IDOperativeByCommonID("MetaData", "ProductFamily.Name", OrderByDirection.Ascending));

	              result += productFamilies.Load(null, restrict, sortByName);
	              

            // Create the root node object to store the Product Families
            TreeNodeWeb productFamiliesRootNode;

            // Addresses the Enhancement Family and Product Family
            // separately
            if (ProductFamiliesRootNodeText == ProductFamiliesRootNodeText_Agency)
            {
                result += Page.AddCommand(new CmdResetNode(TableTreeID, ProductFamiliesRootNodeID_Agency));
                productFamiliesRootNode = ConstructProductFamiliesRootNode(ProductFamiliesRootNodeText);
                productFamiliesRootNode.IsInitiallyExpanded = true;

                // Add a family node for each product family
                foreach (IProductFamily productFamily in productFamilies)
                {
                      bool doesNodeExist = false;
                      string nodeText = productFamily.Name;
                      // Dotted names collapse to their first segment, for example "Finance.Ledger"
                      // becomes "Finance". Only the first family with a given segment gets a node,
                      // and its key is used.
                      if (nodeText.IndexOf(".") != -1)
                      {
                          nodeText = nodeText.Substring(0, nodeText.IndexOf("."));

                      }
                      for (int i = 0; i != productFamiliesRootNode.Children.Count && !doesNodeExist; i++)
                      {
                          if (nodeText == productFamiliesRootNode.Children[i].DisplayText)
                          {
                              doesNodeExist = true;
                          }
                      }
                      if (!doesNodeExist)
                      {
                          string productFamilyNodeID = ProductFamilyNodePrefix + productFamily.PrimaryKey;
                          TreeNodeWeb productFamilyNode = ConstructProductFamilyNode(productFamilyNodeID, nodeText);
                          productFamiliesRootNode.Children.Add(productFamilyNode);
                      }
                }
                result += Page.AddCommand(new CmdTreeReplaceNode(TableTreeID, ProductFamiliesRootNodeID_Agency, productFamiliesRootNode));
            }
            else
            {
                result += Page.AddCommand(new CmdResetNode(TableTreeID, ProductFamiliesRootNodeID_Welririx));
                productFamiliesRootNode = ConstructProductFamiliesRootNode(ProductFamiliesRootNodeText);
                productFamiliesRootNode.IsInitiallyExpanded = true;

                // Add a family node for each product family
                foreach (IProductFamily productFamily in productFamilies)
                {
                    bool doesNodeExist = false;
                    string nodeText = productFamily.Name;
                    if (nodeText.IndexOf(".") != -1)
                    {
                        nodeText = nodeText.Substring(0, nodeText.IndexOf("."));
                        // On the vendor root a dotted name is marked as existing, so dotted
                        // families never get a top-level node here. They appear only as
                        // subfamilies under their parent.
                        doesNodeExist = true;

                    }
                    for (int i = 0; i != productFamiliesRootNode.Children.Count && !doesNodeExist; i++)
                    {
                        if (nodeText == productFamiliesRootNode.Children[i].DisplayText)
                        {
                            doesNodeExist = true;
                        }
                    }
                    if (!doesNodeExist)
                    {

                        string productFamilyNodeID = ProductFamilyNodePrefix + productFamily.PrimaryKey;
                        TreeNodeWeb productFamilyNode = ConstructProductFamilyNode(productFamilyNodeID, nodeText);
                        productFamiliesRootNode.Children.Add(productFamilyNode);
                    }
                }
                result += Page.AddCommand(new CmdTreeReplaceNode(TableTreeID, ProductFamiliesRootNodeID_Welririx, productFamiliesRootNode));
            }

            return result;
        }

        /// <summary>
        /// Clears the family node and marks it complete, then adds direct subfamilies and tables.
        /// The subfamily commands go in before the table commands.
        /// </summary>
        protected Result PopulateProductFamilyNode(string productFamilyNode)
        {
            Result result = Result.Success;

            result += Page.AddCommand(new CmdResetNode(TableTreeID, productFamilyNode));
            // CmdNoMoreTreeNodes is sent before children are added, presumably so the tree stops
            // asking for more children of this node.
            result += Page.AddCommand(new CmdNoMoreTreeNodes(TableTreeID, productFamilyNode));

            // Extract ID of product family from the node name
            int productFamilyKey = ExtractPrimaryKey(productFamilyNode);

            // Instantiate an empty product family to hold the requested data
            IProductFamily productFamily = (IProductFamily)ServerApplication.NewComponent(
                ProductFamilyClass, null, CurrentUser);

            // Ensure that the product family exists
            if (productFamily != null)
            {
                // Load the product family
                productFamily.PrimaryKey = productFamilyKey;
                result += productFamily.LoadByKey();

                // Instantiate an empty product family collection to 
                // store sorted subproduct families
                IProductFamilyCollection subProductFamilies = (IProductFamilyCollection)ServerApplication.NewComponent(
                    ProductFamilyCollectionClass, null, CurrentUser);

                // Sort the collection by name
                result = result + subProductFamilies.SetOrderBy("Name", OrderByDirection.Ascending);

                // Load the sorted subproduct family colleciton
                result += subProductFamilies.Load();

                // Add all subproduct families
                string currentProductFamilyName = productFamily.Name;
                ArrayList familyNames = new ArrayList();
                foreach (IProductFamily subProductFamily in subProductFamilies)
                {
                    // The trailing "." keeps "Fin" from matching "Finance". Deeper levels collapse
                    // to the next segment, for example "A.B.C" under "A" shows as "B".
                    if (subProductFamily.Name.StartsWith(currentProductFamilyName + "."))
                    {
                        bool doesFamilyAlreadyHaveANode = false;
                        string subProductFamilyNodeText = 
                            subProductFamily.Name.Substring(currentProductFamilyName.Length + 1);
                        if (subProductFamilyNodeText.IndexOf(".")!= -1)
                        {
                            subProductFamilyNodeText = subProductFamilyNodeText.Substring(0, subProductFamilyNodeText.IndexOf("."));
                        }
                        // This deduplicates by display text, so the node for a segment carries the
                        // key of the first family sorted by name that has it.
                        for (int i = 0; i != familyNames.Count && !doesFamilyAlreadyHaveANode; i++)
                        {
                                if (subProductFamilyNodeText == (string)familyNames[i])
                                {
                                    doesFamilyAlreadyHaveANode = true;
                                }
                        }
                        if (!doesFamilyAlreadyHaveANode)
                        {
                            familyNames.Add (subProductFamilyNodeText);
                            string subProductFamilyNode = ProductFamilyNodePrefix + subProductFamily.PrimaryKey;
                            result += Page.AddCommand(new CmdAddTreeNode(TableTreeID, productFamilyNode,
                            ConstructProductFamilyNode(subProductFamilyNode, subProductFamilyNodeText)));
                        }
                    }
                }

                // Add all tables
                result += productFamily.Tables.SetOrderBy("CommonID", OrderByDirection.Ascending);
                foreach (ITable table in productFamily.Tables)
                {
                    // Exclude the TableName table
                    if ((int)table.PrimaryKey != Table.NoTableKey)
                    {
                        result += Page.AddCommand(new CmdAddTreeNode(TableTreeID, productFamilyNode, ConstructTableNode(
                            TableNodePrefix + table.PrimaryKey, table.CommonID + " (" + table.Name + ")")));
                    }
                }
            }
            return result;
        }

        protected TreeNodeWeb ConstructProductFamiliesRootNode(string ProductFamiliesRootNodeText)
        {
            // Create the root node for the product families tree
            string ProductFamiliesRootNodeID = "";
            if (ProductFamiliesRootNodeText == ProductFamiliesRootNodeText_Welririx)
            {
                ProductFamiliesRootNodeID = ProductFamiliesRootNodeID_Welririx;
            }
            else
            {
                ProductFamiliesRootNodeID = ProductFamiliesRootNodeID_Agency;
            }
            TreeNodeWeb root_node = new TreeNodeWeb(ProductFamiliesRootNodeID, ProductFamiliesRootNodeText);
            root_node.IconUrl = "none";
            // The tree sorts children by text itself, so the order of insertion does not matter.
            root_node.IsSortedByText = true;
            return root_node;
        }

        protected TreeNodeWeb ConstructProductFamilyNode(string productFamilyID, string productFamilyName)
        {
            TreeNodeWeb node = new TreeNodeWeb(productFamilyID, productFamilyName);
            node.IconUrl = "folder";
            return node;
        }

        protected TreeNodeWeb ConstructTableNode(string tableID, string tableName)
        {
            TreeNodeWeb node = new TreeNodeWeb(tableID, tableName);
            node.IconUrl = "page";
            // Tables are leaves, so the tree never asks PopulateNodeChildren to expand them.
            node.MightHaveChildren = false;
            return node;
        }

        protected int ExtractPrimaryKey(string nodeID)
        {
            int primaryKey = -1;
            // Removes everything up to and including the first '_', for example "Family_7" gives
            // 7. An ID without '_' keeps the whole string, and int.Parse then throws.
            primaryKey = int.Parse(nodeID.Remove(0, nodeID.IndexOf('_') + 1));
            return primaryKey;
        }

        protected string ExtractPrefix(string nodeID)
        {
            string prefix = "";
            // Returns the prefix including '_'. An ID without '_' gives an empty string.
            prefix = nodeID.Substring(0, nodeID.IndexOf('_') + 1);
            return prefix;
        }
        #endregion
	}

    public enum MetaDataTreeNodeType
    {
        ProductFamilyRootNode,
        ProductFamilyNode,
        TableNode
    }
}
