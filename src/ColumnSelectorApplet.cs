using System.Collections;

using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.MetaData;

namespace Welririx.MetaData
{
	/// <summary>
	/// Modal applet that lets the user select a column of a table.
	/// </summary>
	public class ColumnSelectorApplet : ChildVisualApplet
	{
		/// <summary>
		/// Class names resolved by ServerApplication.NewComponent at run time; a typo here fails
		/// only when the component is created, not at compile time.
		/// </summary>
		private const string ColumnClass = "Welririx.MetaData.Column";
		private const string ColumnCollectionClass = "Welririx.MetaData.ColumnCollection";
		private const string ConstraintClass = "Welririx.MetaData.Constraint";
		private const string TableClass = "Welririx.MetaData.Table";

		private const string ColumnListID = "ColumnList";
		private const string ColumnListLabelID = "ColumnListLabel";
		private const string ColumnTreeID = "ColumnTree";
		private const string WindowTitle = "Select a Column";
		private const int WindowWidth = 300;
		private const int WindowHeight = 520;
		private const string PrimaryKeyColumnsOnlySVID = "PrimaryKeyColumnsOnly";
		private const string TableKeySVID = "TableKey";

		private bool primaryKeyColumnsOnly;
		/// <summary>
		/// -1 marks that InitView has not set a table yet; RetrieveStateSettings overwrites it from
		/// saved state on each later post.
		/// </summary>
		private int tableKey = -1;

		/// <summary>
		/// Constructor - set visible component parameters
		/// </summary>
		public ColumnSelectorApplet()
		{
		}

		/// <summary>
		/// Initialize the component.
		/// </summary>
		public Result InitView(int tableKey, bool primaryKeyColumnsOnly, ArrayList excludedColumns)
		{
			Result result = Result.Success;

			// set the class and member values

			this.tableKey = tableKey;
			// Both values are kept in fields so SaveStateSettings can carry them across posts; the
			// column list itself is carried as a registered component instead.
			this.primaryKeyColumnsOnly = primaryKeyColumnsOnly;

			// Add a column list
			IColumnCollection columnList = (IColumnCollection)ServerApplication.NewComponent(ColumnCollectionClass, null, CurrentUser);
			// Both branches apply the same ordering, so the tree always lists columns by name
			// ascending before any exclusions are removed.
			result += columnList.Clear();
			if(primaryKeyColumnsOnly)
			{
				result += columnList.SetOrderBy("Name", OrderByDirection.Ascending);
				result += columnList.LoadPrimaryKeyColumns(tableKey);
			}
			else
			{
				result += columnList.SetOrderBy("Name", OrderByDirection.Ascending);
				result += columnList.LoadAllWithDomains(tableKey);
			}
			// Registered under ColumnListID so InitialLoad can fetch the same collection with
			// CompList.GetByID; changing the ID in one place breaks the other.
			this.AddComponent(columnList, ColumnListID);

			// Remove each excluded column from the list
			if(excludedColumns != null)
			{
				// Each entry is unboxed to int, so a non-int element in excludedColumns throws
				// InvalidCastException. A null list skips exclusion.
				foreach(int columnKey in excludedColumns)
				{
					columnList.RemoveByKey(columnKey);
				}
			}

            // Open the window
            result += OpenModalWindow(this.PageUrl, WindowWidth, WindowHeight, WindowTitle);

			return result;
		}

		/// <summary>
		/// Used to define a default page 
		/// </summary>
		protected override string PageUrl
		{
			// Relative to PagePath, so the page must sit beside this applet's other pages.
			get{ return PagePath + "/ColumnSelectorPage.aspx"; }
		}

		/// <summary>
		/// Fills the column tree with the columns of the current table.
		/// </summary>
		protected override Welririx.Core.Result InitialLoad()
		{
			Result result = base.InitialLoad();
			if(result.HasFailed)
			{
				return result;
			}

			// Retrieve the current table
			ITable tableInstance = (ITable)ServerApplication.NewComponent(ColumnSelectorApplet.TableClass, null, CurrentUser);
			// Loads the table only to show its name in the label; tableKey must already be
			// restored from state at this point.
			tableInstance.PrimaryKey = tableKey;
			tableInstance.LoadByKey();

			// Set the column selector window label
			ColumnSelectorPage page = (this.Page as ColumnSelectorPage);
			// Cast with "as", so a host page of another type leaves page null and this line throws
			// NullReferenceException.
			page.ColumnLabel.Text = "Columns in Table '" + tableInstance.Name + "'";

			// Retrieve an instance of the Column list component.
			IColumnCollection columnList = (IColumnCollection)CompList.GetByID(ColumnSelectorApplet.ColumnListID);

			// Add a tree node to the tree control for each of the columns
            TreeNodeWeb treeNode;
            foreach (IColumn column in columnList)
            {
                // The node ID is the column key as text; OnSelectButtonClicked parses it back with
                // int.Parse, so IDs must stay numeric.
                treeNode = new TreeNodeWeb(column.PrimaryKey.ToString(), column.Name);
                treeNode.IconUrl = "none";
                treeNode.MightHaveChildren = false;
                // Results are accumulated, so one failed node command marks the whole load as
                // failed but the remaining nodes are still added.
                result += this.Page.AddCommand(new CmdAddRootTreeNode(ColumnSelectorApplet.ColumnTreeID, treeNode));
            }

			// Return the result
			return result;
		}

		/// <summary>
		/// Set default values in the local applet memory that is used to populate the controls.  Typically this code will
		/// call the domain object memory set code, and then rely upon the ResetView to do the population of the controls.
		/// </summary>
		/// <returns>Success if set was successful, Failure if any problem occurs</returns>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;

			// Set defaults in this component
			result = base.SetDefaultValues();
			// The component list is cleared only after base defaults succeed, and the base
			// defaults run a second time afterwards.
			if(result.IsSuccess)
			{
				// Reset the component list
				CompList.Clear();
			}

			// Set defaults in this component
			if(result.IsSuccess)
			{
				result = base.SetDefaultValues();
			}

			// Return the result
			return result;
		}

		/// <summary>
		/// Restores the state values saved on the previous post.
		/// </summary>
		/// <returns>Success if run was successful, Failure if any problem occurs</returns>
		protected override Result RetrieveStateSettings()
		{
			Result result = base.RetrieveStateSettings();
			if(result.IsSuccess)
			{
				// Restore state values
				tableKey = (int)GetStateValue(ColumnSelectorApplet.TableKeySVID);
				// Unboxing casts; the state values must have been saved by SaveStateSettings, or
				// the casts throw.
				primaryKeyColumnsOnly = (bool)GetStateValue(ColumnSelectorApplet.PrimaryKeyColumnsOnlySVID);
			}
			return result;
		}

		/// <summary>
		/// Perform operations that must occur on every Post.  
		/// </summary>
		/// <param name="final">Final is true if this is called before processing is terminated</param>
		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);
			this.SaveStateValue(ColumnSelectorApplet.TableKeySVID, tableKey);
			// Keys must match those read in RetrieveStateSettings and cleared in
			// CleanUpStateSettings.
			this.SaveStateValue(ColumnSelectorApplet.PrimaryKeyColumnsOnlySVID, primaryKeyColumnsOnly);
		}

		/// <summary>
		/// Clean up any state objects created in this object.  This method
		/// should be called only if the SaveStateSettings() is not going to be called.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			this.ClearStateValue(ColumnSelectorApplet.TableKeySVID);
			this.ClearStateValue(ColumnSelectorApplet.PrimaryKeyColumnsOnlySVID);
		}

		/// <summary>
		/// Event Handler for when the Select button is clicked
		/// </summary>
		/// <returns>A Result indicating success or failure</returns>
		public Result OnSelectButtonClicked()
		{
			Result result = Result.Success;
            TreeSelectionState selectedNode = GetControlValue(ColumnTreeID) as TreeSelectionState;
			// Assumes a node is selected; the Select button is enabled only from
			// OnSelectionChanged.
			string selectedColumnKey = selectedNode.ActionNodeId;

			// Close the window
			result += CloseModalView(true, int.Parse(selectedColumnKey));

			// Return result
			return result;
		}

		/// <summary>
		/// Event Handler when a new item is selected in Column Tree
		/// </summary>
		/// <returns>A Result indicating success or failure</returns>
		public Result OnSelectionChanged()
		{
			// Clears the disabled state of SelectButton in NavigationBar so a selection can be
			// confirmed.
			Result result = Result.Success;

			// Enable the select button
			result += this.Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetInternalButtonDisabled("NavigationBar", "SelectButton", false));

			// return result
			return result;
		}
	}
}
