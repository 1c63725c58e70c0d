using System; 
using System.Collections;
using Welririx.Core; 
using Welririx.Core.Security;
using Welririx.Core.Business; 
using Welririx.UI.Web; 
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.MetaData
{
	/// <summary>
	/// A Welririx.Core.Business.Applet is a Business-Oriented process running on an ApplicationServer. The main role of an Applet is to marshall
	/// engine processes (primarily Welririx.Core.Business.Components) that a client application requires to do its work.
	/// Welririx.Core.Business.Applets can be considered at a level above Welririx.Core.Business.Components and below that of Welririx.Core.Business.Applications. 
	/// An applet is not specific to a client-side application and in fact, could be called by many different front-end applications. 
	/// On a practical level, a Welririx.Core.Business.Applet will perform a certain process that is business oriented by combining various 
	/// lower level Welririx.Core.Business.Components to do the work. In particular, an Welririx.Core.Business.Applet represents a 'unit-of-work' 
	/// from the perspective of the business. The internals of a Business Applet are specific to an implementation of a client application.
	/// Client-side Applications are usually given a moniker (string identifier) that tells the application where to find the Applet procedures in a library
	/// </summary>
	public class ColumnConstraintLinkApplet : ChildVisualApplet
	{
		#region Private Constants

		private const string ColumnClass = "Welririx.MetaData.Column";
		private const string ColumnConstraintLinkClass = "Welririx.MetaData.ColumnConstraintLink";
		private const string ConstraintClass = "Welririx.MetaData.Constraint";
		private const string ProductFamilyCollectionClass = "Welririx.MetaData.ProductFamilyCollection";
		private const string TableClass = "Welririx.MetaData.Table";
		private const string TableCollectionClass = "Welririx.MetaData.TableCollection";
		
		private const string ColumnSelectorAppletMoniker = "Welririx.MetaData.ColumnSelectorApplet";
		private const string TableSelectorAppletMoniker = "Welririx.MetaData.TableSelectorApplet";

		private const string ColumnConstraintLinkID = "ColumnConstraintLink";
		private const string DisplayColumnID = "DisplayColumn";
		private const string DisplayReferencedTableID = "DisplayReferencedTable";
		private const string DisplayReferencedColumnID = "DisplayReferencedColumn";
		
		private const string ColumnEditBoxID = "ColumnEditBox";
		private const string ColumnOrderEditBoxID = "ColumnOrderEditBox";
		private const string ReferencedTableEditBoxID = "ReferencedTableEditBox";
		private const string ReferencedColumnEditBoxID = "ReferencedColumnEditBox";

		private const string ConstraintKeySVID = "ConstraintKey";
		private const string ColumnKeySVID = "ColumnKey";
		private const string IsAddDialogSVID = "IsAddDialog";
		private const string IsPrimaryOrUniqueKeyConstraintSVID = "PrimaryKeyConstraint";
		private const string InitialLinkCountSVID = "InitialLinkCount";
		private const string ColumnOrderSVID = "ColumnOrder";

		private const string AddDialogTitle = "Create Column-Constraint Link";
		private const string EditDialogTitle = "Edit Column-Constraint Link";

		private const int WindowWidth = 400;
		private const int WindowHeight = 400;

		private const int NullPrimaryKey = 1;
		private const int DefaultColumnOrder = 1;

		#endregion

		#region Private Fields

		private int m_iInitialLinkCount;
		private bool isAddDialog = true;
		//True if the constraint is a primary or unique key constraint, false if it's a foreign key constraint
		private bool isPrimaryOrUniqueKeyConstraint = true;

		#endregion

		/// <summary>
		/// default ctor 
		/// </summary>
		public ColumnConstraintLinkApplet()
		{
		}

		/// <summary>
		/// Required default designer method that sets up the Visual Applet
		/// </summary>
		/// <returns></returns>
		public Result InitView(bool isAddDialog, bool isPrimaryOrUniqueKeyConstraint, IColumnConstraintLink columnConstraintLink, int iInitialLinkCount)
		{
			Result result = Result.Success;

			this.isAddDialog = isAddDialog;
			this.isPrimaryOrUniqueKeyConstraint = isPrimaryOrUniqueKeyConstraint;
			m_iInitialLinkCount = iInitialLinkCount;
	
			// add component to the CompList to simplify access, that way this applet doesn't have to know how to create the business object.
			base.AddComponent(columnConstraintLink, ColumnConstraintLinkID);
			IColumn displayColumn = (IColumn)ServerApplication.NewComponent(ColumnClass, null, base.CurrentUser);
			base.AddComponent(displayColumn, DisplayColumnID);
			ITable displayReferencedTable = (ITable)ServerApplication.NewComponent(TableClass, null, base.CurrentUser);
			base.AddComponent(displayReferencedTable, DisplayReferencedTableID);
			IColumn displayReferencedColumn = (IColumn)ServerApplication.NewComponent(ColumnClass, null, base.CurrentUser);
			base.AddComponent(displayReferencedColumn, DisplayReferencedColumnID);

			string dialogTitle = null;
			if(isAddDialog)
			{
				dialogTitle = AddDialogTitle;
			}
			else
			{
				dialogTitle = EditDialogTitle;
			}

			result = result + base.OpenModalWindow(PageUrl, WindowWidth, WindowHeight, dialogTitle);

			return result;
		} 

		/// <summary>
		/// URL of the page for this visual applet
		/// </summary>
		protected override string PageUrl
		{
			get
			{
				return base.PagePath + "/ColumnConstraintLinkPage.aspx";
			}
		} 

		/// <summary>
		///  Do here anything that you want to do the first time the applet loads
		/// </summary>
		/// <returns></returns>
		protected override Result InitialLoad()
		{
			Result result = base.InitialLoad();

			if(result.HasFailed) 
			{
				return result;
			}

			// Get component(s) and load description
			IColumnConstraintLink columnConstraintLink = (IColumnConstraintLink)base.CompList.GetByID(ColumnConstraintLinkID);

			// Get the columns and tables for the 2 popups
			IColumn displayColumn = (IColumn)base.CompList.GetByID(DisplayColumnID);
			ITable displayReferencedTable = (ITable)base.CompList.GetByID(DisplayReferencedTableID);
			IColumn displayReferencedColumn = (IColumn)base.CompList.GetByID(DisplayReferencedColumnID);
			// -1 marks the display components as having no loaded record until a Set* method
			// assigns a real key.
			displayColumn.PrimaryKey = -1;
			displayReferencedTable.PrimaryKey = -1;
			displayReferencedColumn.PrimaryKey = -1;

			// Set the column order to be 1 if the component is being added
			if(isAddDialog)
			{
				columnConstraintLink.ColumnOrder = DefaultColumnOrder;
			}
			
			if(isAddDialog)
			{
				ColumnConstraintLinkPage page = (ColumnConstraintLinkPage) Page;
				page.NavBar[0].ClickRuleId = "AddData";

				// Attempt to fill in the table and columns on the panel if the condition is met
				IColumnConstraintLinkCollection columnConstraintLinks = columnConstraintLink.Constraint.ColumnConstraintLinks;
				// When the constraint already has links, the referenced table comes from the first
				// link and the table popup is locked, so every column of one key refers to the
				// same table.
				if(columnConstraintLink.Constraint.ColumnConstraintLinks.Count > 0)
				{
					//There are already colunns constrainted on this constraint, display new columns on the same table
					page.ReferencedTableEditBoxControl.ShowPopupWhenDisabled = false;
					int resultTablePK = (int)((IColumnConstraintLink)columnConstraintLinks[0]).ReferencedColumn.Table.PrimaryKey;
					result = result + SetReferencedTable(resultTablePK);
					page.ReferencedColumnEditBoxControl.ShowPopupWhenDisabled = true;
				}
				else
				{
					//No columns are constrained, let them choose the table and column
					page.ReferencedTableEditBoxControl.ShowPopupWhenDisabled = true;
					page.ReferencedColumnEditBoxControl.ShowPopupWhenDisabled = false;
				}
			}

			if(!isAddDialog)
			{
				SaveStateValue(ColumnOrderSVID, columnConstraintLink.ColumnOrder);
				result = result + SetColumn((int)columnConstraintLink.Column.PrimaryKey);
				result = result + SetReferencedTable((int)columnConstraintLink.ReferencedColumn.Table.PrimaryKey);
				result = result + SetReferencedColumn((int)columnConstraintLink.ReferencedColumn.PrimaryKey);

				ColumnConstraintLinkPage page = (ColumnConstraintLinkPage) Page;

				// The table can be changed only when this link is the sole one on the constraint.
				if(columnConstraintLink.Constraint.ColumnConstraintLinks.Count > 1)
				{
					//If there are multiple columns constraints, do not allow changing the table that the foreign key is on
					page.ReferencedTableEditBoxControl.ShowPopupWhenDisabled = false;
				}
				else
				{
					page.ReferencedTableEditBoxControl.ShowPopupWhenDisabled = true;
				}
			}

			if(isPrimaryOrUniqueKeyConstraint)
			{
				ColumnConstraintLinkPage page = (ColumnConstraintLinkPage) Page;
				page.ReferencedTableEditBoxControl.Visible = false;
				page.ReferencedColumnEditBoxControl.Visible = false;
			}
			else
			{
				ColumnConstraintLinkPage page = (ColumnConstraintLinkPage) Page;
				page.ReferencedTableEditBoxControl.Required = true;
				page.ReferencedColumnEditBoxControl.Required = true;
			}

			// An empty family and an empty table name mean no table is chosen, so the box is
			// blanked instead of showing a lone ".".
			if(displayReferencedTable.ProductFamily.Name == "" && displayReferencedTable.Name == "")
			{
				SetControlValue(ReferencedTableEditBoxID, "");
			}
			else
			{
				SetControlValue(ReferencedTableEditBoxID, displayReferencedTable.ProductFamily.Name + '.' + displayReferencedTable.Name);
			}

			result = result + ApplyUserPermissions();

			return result;
		} 

		/// <summary>
		/// Default values for each entity are retrieved from the query by calling the GetDefaultNameValues function and then are used to 
		/// initialize the components and screen with SetDefaultValues function.  The idea is that if you want other default values you can
		/// override this function.
		/// </summary>
		/// <returns></returns>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;

			result = base.SetDefaultValues();

			if(result.IsSuccess)
			{
				// The first base call runs, then the component list is emptied, then the base runs
				// again to fill the list afresh. The second call runs only if the first succeeded.
				CompList.Clear();
			}
		
			if(result.IsSuccess)
			{
				result = base.SetDefaultValues();
			}

			return result;
		} 

		/// <summary>
		/// When you navigate back to a visual applet, this retrieves the old state
		/// </summary>
		/// <returns></returns>
		protected override Result RetrieveStateSettings()
		{
			Result result = base.RetrieveStateSettings();

			if(result.IsSuccess) 
			{
				// These casts assume SaveStateSettings stored all three values. A missing entry
				// would make the unboxing fail.
				isAddDialog = (bool) GetStateValue(IsAddDialogSVID);
				isPrimaryOrUniqueKeyConstraint = (bool) GetStateValue(IsPrimaryOrUniqueKeyConstraintSVID);
				m_iInitialLinkCount = (int) GetStateValue(InitialLinkCountSVID);
			}

			return result;
		} 

		/// <summary>
		/// Save the state settings of the applet. This is useful for when the user navigates back to us
		/// you can restore the state the applet was maintaining.
		/// </summary>
		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);

			SaveStateValue(IsAddDialogSVID, isAddDialog);
			SaveStateValue(IsPrimaryOrUniqueKeyConstraintSVID, isPrimaryOrUniqueKeyConstraint);
			SaveStateValue(InitialLinkCountSVID, m_iInitialLinkCount);
		}

		/// <summary>
		/// Remember to call base implementation - which remove all the state settings that this class has generated.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();

			ClearStateValue(IsAddDialogSVID);
			ClearStateValue(IsPrimaryOrUniqueKeyConstraintSVID);
			ClearStateValue(InitialLinkCountSVID);
		}

		#region Data Manipulation

		/// <summary>
		/// Save the screen data. If successful, close the DCE window.
		/// </summary>
		/// <returns></returns>
		public Result SaveData()
		{                
		    Result result = Result.Success;                

			//Add data if visual applet is a Add Dialog
			if(isAddDialog)
			{
				result = AddData();
				return result;
			}

			// A failed validation returns Success so the dialog stays open with its messages shown
			// instead of reporting an error.
			if(!ValidatePageControls())
			{
				return Result.Success;
			}

			//Modify column orders
			result = result + ModifyColumnOrders();

			if(result.IsSuccess)
			{
				result = result + CloseModalView(true);
			}

			return result;
		}

		/// <summary>
		/// Pass the new link to the parent applet and close the DCE window
		/// </summary>
		/// <returns></returns>
		public Result AddData()
		{
			Result result = Result.Success;

			if(!ValidatePageControls())
			{
				return Result.Success;
			}

			IColumnConstraintLink columnConstraintLink = (IColumnConstraintLink)base.CompList.GetByID(ColumnConstraintLinkID);

			//Modify column orders
			result = result + ModifyColumnOrders();

			if(result.IsSuccess)
			{
				//Call event proc to add link in ConstraintAddEditPage
				VisualContext childContext = new VisualContext(VContext.InstanceId, VContext.Page, null, this.ParentDelegate.AppletID, 
					this.ParentDelegate.Moniker, null, null);
				result = VisualApplet.CallEventProc(childContext, "AddColumnConstraintLink", null, columnConstraintLink);

				if(result.IsSuccess)
				{
					result = result + CloseModalView(true);
				}
			}

			return result;
		}

		#endregion

		#region Button Event Handling Methods

		/// <summary>
		/// Call the ColumnSelectorApplet
		/// </summary>
		/// <returns></returns>
		public Result OnColumnPopup()
		{
			Result result = Result.Success;

			IColumnConstraintLink columnConstraintLink = (IColumnConstraintLink)base.CompList.GetByID(ColumnConstraintLinkID);
			ArrayList filterColumnKeys = new ArrayList();

			// Columns already linked to this constraint are passed as a filter so the selector can
			// leave them out.
			IColumnConstraintLinkCollection columnConstraintLinks = columnConstraintLink.Constraint.ColumnConstraintLinks;
			foreach(IColumnConstraintLink columnConstraintLinkIter in columnConstraintLinks)
			{
				filterColumnKeys.Add(columnConstraintLinkIter.Column.PrimaryKey);
			}

			result = result + base.CallChildApplet(ColumnSelectorAppletMoniker, 
				new EventDelegate(OnColumnPopupClose),
				new object[] {columnConstraintLink.Constraint.Table.PrimaryKey, false, filterColumnKeys});

			return result;
		}

		/// <summary>
		/// Call the TableSelectorApplet
		/// </summary>
		/// <returns></returns>
		public Result OnReferencedTablePopup()
		{
			Result result = Result.Success;

			result = result + base.CallChildApplet(TableSelectorAppletMoniker, 
				new EventDelegate(OnReferencedTablePopupClose));

			return result;
		}

		/// <summary>
		/// handle when the referenced table editbox's textboxchanged event is fired
		/// </summary>
		/// <returns></returns>
		public Result OnReferencedTableChanged()
		{
			Result result = Result.Success;

			// If the collection is empty (table written by the user - they can't filter it), clear the column
			if(ValidateTableName())
			{
				result = result + SetReferencedColumn(NullPrimaryKey);
				result = result + Page.AddCommand(new CmdSetControlAttribute(ReferencedColumnEditBoxID, "ShowPopupWhenDisabled", true));
				result = result + Page.AddCommand(new CmdSetControlAttribute(ReferencedColumnEditBoxID, "enabled", false));
			}
			else
			{
				result = result + SetReferencedColumn(NullPrimaryKey);
				result = result + Page.AddCommand(new CmdSetControlAttribute(ReferencedColumnEditBoxID, "ShowPopupWhenDisabled", false));
				result = result + Page.AddCommand(new CmdSetControlAttribute(ReferencedColumnEditBoxID, "enabled", false));
			}

			return result;
		}

		/// <summary>
		/// Call the ColumnSelectorApplet to pick the referenced column
		/// </summary>
		/// <returns></returns>
		public Result OnReferencedColumnPopup()
		{
			Result result = Result.Success;

			ITable referencedTable = (ITable)base.CompList.GetByID(DisplayReferencedTableID);
			bool isPrimaryKeyConstraint = false;
			IColumnConstraintLink columnConstraintLink = (IColumnConstraintLink)base.CompList.GetByID(ColumnConstraintLinkID);
			IConstraint constraint = columnConstraintLink.Constraint;
			// Only a PrimaryKey constraint sets this flag. A unique constraint passes false.
			if(constraint.Type == ConstraintType.PrimaryKey)
			{
				isPrimaryKeyConstraint = true;
			}

			result = result + base.CallChildApplet(ColumnSelectorAppletMoniker, 
				new EventDelegate(OnReferencedColumnPopupClose),
				new object[] {referencedTable.PrimaryKey, isPrimaryKeyConstraint, new ArrayList()});

			return result;
		}
		#endregion

		#region Event Handling Methods

		/// <summary>
		/// Event fired by the column selector on close
		/// </summary>
		/// <returns></returns>
		public Result OnColumnPopupClose(params object[] args)
		{
			Result result = Result.Success;

			int columnKey = (int)args[0];

			result = result + SetColumn(columnKey);

			return result;
		}

		/// <summary>
		/// Event fired by the table selector on close
		/// </summary>
		/// <returns></returns>
		public Result OnReferencedTablePopupClose(params object[] args)
		{
			Result result = Result.Success;

			int tableKey = (int)args[0];

			result = result + SetReferencedTable(tableKey);

			//Clear referenced column after a new table has been selected
			result = result + SetReferencedColumn(NullPrimaryKey);
			result = result + Page.AddCommand(new CmdSetControlAttribute(ReferencedColumnEditBoxID, "ShowPopupWhenDisabled", true));
			result = result + Page.AddCommand(new CmdSetControlAttribute(ReferencedColumnEditBoxID, "enabled", false));

			return result;
		}

		/// <summary>
		/// Event fired by the column selector on close
		/// </summary>
		/// <returns></returns>
		public Result OnReferencedColumnPopupClose(params object[] args)
		{
			Result result = Result.Success;

			int columnKey = (int)args[0];

			result = result + SetReferencedColumn(columnKey);

			return result;
		}
		#endregion

		#region Support Methods

		/// <summary>
		/// Set the column by the given primary key. Also loads the table (useful for linkcomponents)
		/// </summary>
		/// <param name="columnKey"></param>
		/// <returns></returns>
		protected Result SetColumn(int columnKey)
		{
			Result result = Result.Success;

			IColumnConstraintLink columnConstraintLink = (IColumnConstraintLink)base.CompList.GetByID(ColumnConstraintLinkID);

			columnConstraintLink.Column.PrimaryKey = columnKey;
			result = result + columnConstraintLink.Column.LoadByKey();

			IColumn displayColumn = (IColumn)base.CompList.GetByID(DisplayColumnID);
			// A column whose domain key is not NullPrimaryKey is displayed through its domain
			// record instead of its own record.
			if((int)columnConstraintLink.Column.Domain.PrimaryKey != NullPrimaryKey) //If the column has a non-Default(NULL) domain...
			{
				//...display the domain name
				displayColumn.PrimaryKey = columnConstraintLink.Column.Domain.PrimaryKey;
			}
			else //Otherwise...
			{
				//...display the column name
				displayColumn.PrimaryKey = columnConstraintLink.Column.PrimaryKey;
			}
			result = result + displayColumn.LoadByKey();

			return result;
		}
	
		/// <summary>
		/// Set the referenced table by primary key
		/// </summary>
		/// <param name="tableKey"></param>
		/// <returns></returns>
		protected Result SetReferencedTable(int tableKey)
		{
			Result result = Result.Success;

			ITable displayReferencedTable = (ITable)base.CompList.GetByID(DisplayReferencedTableID);
			displayReferencedTable.PrimaryKey = tableKey;
			result = result + displayReferencedTable.LoadByKey();

			//Set out the referenced column since a new referenced table was selected
			IColumn displayReferencedColumn = (IColumn)base.CompList.GetByID(DisplayReferencedColumnID);
			// Changing the table invalidates any displayed referenced column, so it is reset to -1
			// and reloaded.
			displayReferencedColumn.PrimaryKey = -1;
			result = result + displayReferencedColumn.LoadByKey();

			if(displayReferencedTable.ProductFamily.Name == "" && displayReferencedTable.Name == "")
			{
				SetControlValue(ReferencedTableEditBoxID, "");
			}
			else
			{
				SetControlValue(ReferencedTableEditBoxID, displayReferencedTable.ProductFamily.Name + '.' + displayReferencedTable.Name);
			}

			return result;
		}

		/// <summary>
		/// Set the referenced column by primary key
		/// </summary>
		/// <param name="columnKey"></param>
		/// <returns></returns>
		protected Result SetReferencedColumn(int columnKey)
		{
			Result result = Result.Success;

			IColumnConstraintLink columnConstraintLink = (IColumnConstraintLink)base.CompList.GetByID(ColumnConstraintLinkID);

			// Clearing first stops fields from the previously referenced column from surviving
			// into the newly loaded one.
			result = result + columnConstraintLink.ReferencedColumn.Clear();

			columnConstraintLink.ReferencedColumn.PrimaryKey = columnKey;
			result = result + columnConstraintLink.ReferencedColumn.LoadByKey();

			IColumn displayReferencedColumn = (IColumn)base.CompList.GetByID(DisplayReferencedColumnID);
			result = result + displayReferencedColumn.Clear();

			if((int)columnConstraintLink.ReferencedColumn.Domain.PrimaryKey != NullPrimaryKey) //If the column has a non-Default(NULL) domain...
			{
				//...display the domain name
				displayReferencedColumn.PrimaryKey = columnConstraintLink.ReferencedColumn.Domain.PrimaryKey;
			}
			else //Otherwise...
			{
				//...display the column name
				displayReferencedColumn.PrimaryKey = columnConstraintLink.ReferencedColumn.PrimaryKey;
			}
			result = result + displayReferencedColumn.LoadByKey();

			return result;
		}

		/// <summary>
		/// Enforce all validation in this method so that non-material changes are not triggered
		/// </summary>
		/// <returns></returns>
		protected bool ValidatePageControls()
		{
			bool isPageValid = true;

			IColumnConstraintLink columnConstraintLink = (IColumnConstraintLink)base.CompList.GetByID(ColumnConstraintLinkID);
			int columnOrder = columnConstraintLink.ColumnOrder;
			// The bounds use the link count captured when the dialog opened, not the live
			// collection count.
			int numberOfColumns = m_iInitialLinkCount;

			//Display and error is the column order is not between the bounds of (1, NumberOfColumnConstraint) if updating or (1, NumebrOfColumnConstraints+1) is adding
			if(isAddDialog || columnOrder < 1 || columnOrder > numberOfColumns)
			{
				if(!isAddDialog || columnOrder < 1 || columnOrder > (numberOfColumns + 1))
				{
					if(isAddDialog)
					{
						base.SetValidationMessage(ColumnOrderEditBoxID, "The column order needs to be a number between 1 and " + (numberOfColumns + 1));
					}
					else
					{
						base.SetValidationMessage(ColumnOrderEditBoxID, "The column order needs to be a number between 1 and " + numberOfColumns);
					}
					isPageValid = false;
				}
			}

			return isPageValid;
		}

		/// <summary>
		/// Validate that the table name entered by the user is valid
		/// </summary>
		/// <returns></returns>
		protected bool ValidateTableName()
		{
			bool isTableValid = true;

			//Parse the table name for product family and table
			string userEnteredTableName = (string)GetControlValue(ReferencedTableEditBoxID);
			string tableName = "";
			string productFamilyName = "";
			// LastIndexOf splits on the final period, so "A.B.C" gives family "A.B" and table "C".
			// A leading period leaves the family empty, and a trailing period leaves the table
			// name empty.
			int periodIndex = userEnteredTableName.LastIndexOf('.');
			if(periodIndex != -1 && periodIndex < userEnteredTableName.Length)
			{
				if(periodIndex > 0)
				{
					productFamilyName = userEnteredTableName.Substring(0, periodIndex);
				}

				tableName = userEnteredTableName.Substring(periodIndex + 1);
			}
			else
			{
				isTableValid = false;
				SetValidationMessage(ReferencedTableEditBoxID, "The table name must be written in the form 'ProductFamily.Table'");
			}

			//Attempt to load the table by name and alert the user if a table can not be found by the given name
			if(isTableValid)
			{
				Result result = Result.Success;

				ITable displayReferencedTable = (ITable)base.CompList.GetByID(DisplayReferencedTableID);

				ITable inputTable = (ITable)ServerApplication.NewComponent(TableClass, null, base.CurrentUser);
				inputTable.ProductFamily.Name = productFamilyName;
				inputTable.Name = tableName;

				// Any result other than exactly Result.Success counts as "not found".
				result = result + inputTable.LoadByName();

				if(result != Result.Success)
				{
					isTableValid = false;
					displayReferencedTable.Name = "";
					SetValidationMessage(ReferencedTableEditBoxID, "\"" + userEnteredTableName + "\" is not a valid table.");
				}
				else
				{
					// On success the loaded table replaces the display component under the same
					// ID, so later reads of DisplayReferencedTableID see the table the user typed.
					base.CompList.RemoveByID(DisplayReferencedTableID);
					base.AddComponent(inputTable, DisplayReferencedTableID);
				}
			}

			return isTableValid;
		}

		/// <summary>
		/// Modify the column orders based on the order currently specified and already exsiting column constraints
		/// </summary>
		/// <returns></returns>
		protected Result ModifyColumnOrders()
		{
			Result result = Result.Success;

			IColumnConstraintLink columnConstraintLink = (IColumnConstraintLink)base.CompList.GetByID(ColumnConstraintLinkID);
			IColumnConstraintLinkCollection columnConstraintLinks = columnConstraintLink.Constraint.ColumnConstraintLinks;

			int inputColumnOrder = columnConstraintLink.ColumnOrder;
			int existingColumnOrder = -1;
			// In add mode the old slot is taken as Count + 1, one past the end, so only the
			// "lower" branch can run and it opens a gap at the chosen position.
			if(isAddDialog)
			{
				//In an add dialog, it will always be added to the end of the list
				existingColumnOrder = columnConstraintLinks.Count + 1;
			}
			else
			{
				//If not an add dialog, the link is in the list with its new order: take the order it had when the dialog opened
				existingColumnOrder = (int)GetStateValue(ColumnOrderSVID);
			}

			//If the new column order is higher, lower the existing by 1
			if(inputColumnOrder > existingColumnOrder)
			{
				foreach(IColumnConstraintLink columnConstraintLinkIter in columnConstraintLinks)
				{
					if(columnConstraintLinkIter != columnConstraintLink && columnConstraintLinkIter.ColumnOrder > existingColumnOrder
						&& columnConstraintLinkIter.ColumnOrder <= inputColumnOrder)
					{
						columnConstraintLinkIter.ColumnOrder -= 1;
					}
				}
			}

			// Lowering a link's position: every sibling from the new slot up to but not including
			// the old slot moves forward by one. Example: old 4, new 2 gives siblings at 2 and 3
			// becoming 3 and 4.
			if(inputColumnOrder < existingColumnOrder)
			{
				foreach(IColumnConstraintLink columnConstraintLinkIter in columnConstraintLinks)
				{
					if(columnConstraintLinkIter != columnConstraintLink && columnConstraintLinkIter.ColumnOrder >= inputColumnOrder
						&& columnConstraintLinkIter.ColumnOrder < existingColumnOrder)
					{
						columnConstraintLinkIter.ColumnOrder += 1;
					}
				}
			}

			return result;
		}
		
		/// <summary>
		/// Customers should not be able to modify 
		/// components that are owned by Welririx. The customer is only to change customer components but not the Welririx components.
		/// If the usergroup of the constraint is owned by "WELRIRIX", the attributes of the constraint should be disable for modification
		/// if the user do not have the access right 1807				
		/// </summary>
		/// <returns></returns>
		protected Result ApplyUserPermissions()
		{
			Result result = Result.Success;

			IColumnConstraintLink columnConstraintLink = (IColumnConstraintLink)base.CompList.GetByID(ColumnConstraintLinkID);
			IConstraint constraint = columnConstraintLink.Constraint;
			// The owner is trimmed and compared case-insensitively. The form is locked only when
			// the item is vendor-owned and the user lacks access right 1807.
			if(constraint.Table.ProductFamily.Owner.Trim().ToUpper().CompareTo("WELRIRIX") == 0
				&& !base.CurrentUser.HasAccess((int)Security.ClassAceessRights.CanEditWelririxTables))
			{
				ColumnConstraintLinkPage columnConstraintLinkPage = (ColumnConstraintLinkPage) Page;
				// After RemoveAt(0) the remaining buttons shift down one place, so index 1 refers
				// to the button that was third before the removal.
				columnConstraintLinkPage.NavBar.Items.RemoveAt(0);
				columnConstraintLinkPage.NavBar[1].PredefinedType = Button.PredefinedButtons.Cancel;

				columnConstraintLinkPage.ConstraintEditBoxControl.Enabled = false;
				columnConstraintLinkPage.TableEditBoxControl.Enabled = false;
				columnConstraintLinkPage.ColumnOrderEditBoxControl.Enabled = false;
				columnConstraintLinkPage.ColumnEditBoxControl.Enabled = false;
				columnConstraintLinkPage.ColumnEditBoxControl.HasPopupButton = false;
				columnConstraintLinkPage.ReferencedColumnEditBoxControl.Enabled = false;
				columnConstraintLinkPage.ReferencedColumnEditBoxControl.HasPopupButton = false;
				columnConstraintLinkPage.ReferencedTableEditBoxControl.Enabled = false;
				columnConstraintLinkPage.ReferencedTableEditBoxControl.HasPopupButton = false;
			}

			return result;
		}

		#endregion
	}
}
