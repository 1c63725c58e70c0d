using System;
using System.Linq;
using System.Web.UI;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using System.Web.UI.WebControls;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.MetaData
{
	/// <summary>
	/// This is the class for the applet used by the column check constraint add/edit dialog.
	/// </summary>
	public class ColumnCheckConstraintApplet : ChildVisualApplet
	{
		/// <summary>
		/// Component class names passed to ServerApplication.NewComponent; they must match the
		/// registered class names exactly.
		/// </summary>
		const string CheckConstraintClass = "Welririx.MetaData.CheckConstraint";
		const string ColumnClass = "Welririx.MetaData.Column";
		const string EnumerationGroupingClass = "Welririx.MetaData.EnumerationGrouping";
		const string CheckConstraintCollectionClass = "Welririx.MetaData.CheckConstraintCollection";

		/// <summary>
		/// IDs under which components are stored in CompList; SaveData, the popup handlers and
		/// validation all look them up by these same IDs.
		/// </summary>
		const string CheckConstraintID = "ColumnCheckConstraint";
		const string ColumnID = "Column";
		const string SelectedEnumCollectionID = "SelectedEnumCollection";

		// the Moniker used to call its child 
		private const string EnumCollectionSelectorAppletMoniker = "Welririx.MetaData.EnumCollectionSelectorApplet";
		private const string EnumCollectionEditBoxID = "EnumCollectionEditBox";

		private const string AddDialogTitle = "Create Column Check Constraint";
		private const string EditDialogTitle = "Edit Column Check Constraint";
		private const string NoneEnumCollectionName = "--None--";

		private const string IsAddDialogSVID = "IsAddDialog";
		/// <summary>
		/// Primary key value 1 marks the "--None--" enumeration collection, meaning no collection
		/// is picked; SaveData stores null for it instead of the grouping.
		/// </summary>
		private const int NullPrimaryKey = 1;		
		/// <summary>
		/// Permission action checked for write access to vendor-owned products.
		/// </summary>
		private const int MetadataDesignerAction = 1807;

		private bool isAddDialog = true;

		/// <summary>
		/// Default constructor
		/// </summary>
		public ColumnCheckConstraintApplet()
            : base()
        {

        }

		/// <summary>
		/// The flag value whether it is of an add new operation or not.
		/// </summary>
		public Welririx.Core.Result InitView(bool isAddDialog, ICheckConstraint checkConstraint)
		{
			Result result = Result.Success;
			this.isAddDialog = isAddDialog;			
	
			AddComponent(checkConstraint, CheckConstraintID);

			IColumn column = (IColumn)ServerApplication.NewComponent(
				ColumnClass, null, this.CurrentUser);
		
			// This new instance is always replaced below; only the component from one of the two
			// branches is added.
			Welririx.MetaData.IEnumerationGrouping enumCollection = (IEnumerationGrouping)ServerApplication.NewComponent(
				EnumerationGroupingClass, null, this.CurrentUser);
			// Assumes checkConstraint.EnumerationGrouping is never null here; a null value would
			// throw before the placeholder is chosen.
			if ((int)checkConstraint.EnumerationGrouping.PrimaryKey == NullPrimaryKey)
			{
				enumCollection = CreateNoneEnumCollection();
			}
			else
			{
				enumCollection = checkConstraint.EnumerationGrouping;
			}

			AddComponent(enumCollection, SelectedEnumCollectionID);

			// Open modal dialog.
			string title = null;
			if (isAddDialog)
			{
				title = ColumnCheckConstraintApplet.AddDialogTitle;				
			}
			else
			{
				title = ColumnCheckConstraintApplet.EditDialogTitle;				
			}

			// Dialog is opened 900 by 476; PageUrl returns the same page path.
			result += OpenModalWindow(this.PagePath + "/ColumnCheckConstraintAddEditPage.aspx", 900, 476, title);			
			return result;
		}

		#region Properties

		protected override string PageUrl
		{
			get
			{
				return this.PagePath + "/ColumnCheckConstraintAddEditPage.aspx";
			}
		}

		#endregion

		#region Override Methods

		/// <summary>
		/// Permissions are applied only after a successful base load, because ApplyUserPermissions
		/// reads the constraint from CompList.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result result = base.InitialLoad();
			if (result.HasFailed)
			{
				return result;
			}
			
			result += ApplyUserPermissions();
			
			return result;			
		}

		/// <summary>
		/// Override this to set applet component's default values.
		/// For example, you may need to set default foreign keys.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;

			result = base.SetDefaultValues();

			// Cleaup the list.
			if (result.IsSuccess)
			{
				// The list is cleared and the base defaults are run a second time so CompList
				// holds only components with their defaults set.
				CompList.Clear();
			}

			if (result.IsSuccess)
			{
				// Add to CompList after setting its values.				
				result = base.SetDefaultValues();
			}

			return result;
		}

		/// <summary>
		/// Override this to retrieve saved component ids from StateValues. This is called - from LoadApplet() at FormServer level.
		/// </summary>
		protected override Result RetrieveStateSettings()
		{
			Result result = base.RetrieveStateSettings();
			if (result.IsSuccess)
			{
				// Casts straight to bool, so the state value must have been saved by
				// SaveStateSettings; a missing value throws on unboxing.
				this.isAddDialog = (bool)this.GetStateValue(ColumnCheckConstraintApplet.IsAddDialogSVID);
				return result;
			}
			return result;
		}

		/// <summary>
		/// Override this to save state settings in this applet's StateValues.
		/// This is called from SaveApplet_ ONLY if this applet is dirty.
		/// You need to save component ids in the applet in order to retrieve later.
		/// </summary>
		/// <param name="final"></param>
		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);
			
			// isAddDialog is kept in state so SaveData still knows whether to call
			// AddCheckConstraint after a postback.
			this.SaveStateValue(ColumnCheckConstraintApplet.IsAddDialogSVID, this.isAddDialog);
		}

		/// <summary>
		/// Override this to clear affected state values.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			this.ClearStateValue(ColumnCheckConstraintApplet.IsAddDialogSVID);
		}


		#endregion

		#region Public Methods - UI Events

		public Result SaveData()
		{
			Result result = Result.Success;
			if (ValidatePageControls())
			{
				ICheckConstraint checkConstraint = (ICheckConstraint)CompList.GetByID(CheckConstraintID);		
				IEnumerationGrouping enumCollection = (IEnumerationGrouping)CompList.GetByID(SelectedEnumCollectionID);
			
				// The placeholder collection is never written to the constraint; key 1 becomes a
				// null grouping.
				if((int)enumCollection.PrimaryKey != NullPrimaryKey)
				{
					checkConstraint.EnumerationGrouping = enumCollection;					
				}
				else
				{
					checkConstraint.EnumerationGrouping = null;
				}

				// Display the name in upper case
                checkConstraint.Name = checkConstraint.Name.ToUpper();

				if (result.IsSuccess)
				{
					// Only new constraints are passed to the parent applet; edits change the
					// existing component in place.
					if (isAddDialog)
					{
						VisualContext vc = new VisualContext(VContext.InstanceId, this.VContext.Page, null, this.ParentDelegate.AppletID, this.ParentDelegate.Moniker, null, null);
						result = VisualApplet.CallEventProc(vc, "AddCheckConstraint", null, checkConstraint);
					}
					if (result.IsSuccess)
					{
						result += CloseModalView(true);
					}
				}
			}
			return result;
		}

		public Result OnEnumCollectionPopup()
		{
			Result result = Result.Success;
			result += CallChildApplet(EnumCollectionSelectorAppletMoniker, 
				new EventDelegate(OnEnumCollectionPopupClose), true);
			
			return result;
		}

		public Result OnEnumCollectionPopupClose(params object[] args)
		{
			Result result = Result.Success;
			// The selector returns -1 when no collection is chosen, which resets the selection to
			// the "--None--" placeholder.
			int primaryKeyValue = (int)args[0];
			
			// Cleanup old EnumerationGrouping
			IEnumerationGrouping enumCollection = (IEnumerationGrouping)CompList.GetByID(SelectedEnumCollectionID);			

			//After Popup Closed.
			if (primaryKeyValue == -1)
			{
				CompList.RemoveByID(SelectedEnumCollectionID);
				enumCollection = CreateNoneEnumCollection();
				
				// Add the name to the AppletContext
				AddComponent(enumCollection, SelectedEnumCollectionID);
			}
			else
			{
				// The existing component is reloaded under the new key instead of being replaced,
				// so its CompList entry stays the same.
				Welririx.Core.Business.IComponent component = enumCollection;

				component.PrimaryKey = primaryKeyValue;
				result += component.LoadByKey();	
			}

			return result;
		}
		
		// Display the name in upper case
		public Result OnNameChanged()
		{
			Result result = Result.Success;

			ICheckConstraint checkConstraint = (ICheckConstraint)CompList.GetByID(CheckConstraintID);
            // Names are kept in upper case on every change as well as on save, so the duplicate
            // check compares upper-case names.
            checkConstraint.Name = checkConstraint.Name.ToUpper();

			return result;
		}

		#endregion

		protected IEnumerationGrouping CreateNoneEnumCollection()
		{
			IEnumerationGrouping enumCollection = (IEnumerationGrouping)ServerApplication.NewComponent(EnumerationGroupingClass, null, this.CurrentUser);

			enumCollection.PrimaryKey = NullPrimaryKey;
            enumCollection.Name = NoneEnumCollectionName;
			enumCollection.Load();
			
			return enumCollection;
		}

		/// <summary>
		/// Get all specific applet property.
		/// </summary>
		/// <returns></returns>
		protected Result ApplyUserPermissions()
		{
			Result result = Result.Success;

			ICheckConstraint checkConstraint = 
				(ICheckConstraint)this.CompList.GetByID(ColumnCheckConstraintApplet.CheckConstraintID);
			IColumn column = checkConstraint.Column;

			ColumnCheckConstraintAddEditPage page = this.Page as ColumnCheckConstraintAddEditPage ;
           
			page.ColumnEditBoxControl.Text = column.Name;

			// Check if the current user has a write permission for the Metadata Designer.
			if ( !(column.Table.ProductFamily.Owner.ToUpper().CompareTo("WELRIRIX") == 0 && !CurrentUser.HasAccess(MetadataDesignerAction)))
			{
				return result;
			}

			// Disable buttons and all edit controls.
			page.NavBar.Items.RemoveAt(0);
			page.NavBar[1].PredefinedType = Welririx.UI.Web.Controls.Button.PredefinedButtons.Back;		

			page.EnumCollectionControl.Enabled = false;
			page.EnumCollectionControl.HasPopupButton = false;
			page.ColumnEditBoxControl.Enabled = false;
			page.DescriptionEditBoxControl.Enabled = false;

			page.NameEditBoxControl.Enabled = false;
			page.CommonIDEditBoxControl.Enabled = false;
			page.StatementEditBoxControl.Enabled = false;

			return result;
		}

		// This is an internal validation method.
		public new bool ValidatePageControls()
		{						
			bool isValid = base.ValidatePageControls();
			if (isValid)
			{
				Result result = Result.Success;
				ICheckConstraint checkConstraint = 
					(ICheckConstraint)CompList.GetByID(ColumnCheckConstraintApplet.CheckConstraintID);

				DBOperativeCollection operativeCollection;
				
				if (checkConstraint != null)
				{
					//Check for null values
					operativeCollection = new DBOperativeCollection();			
					ICheckConstraintCollection ccCollection = 
						(ICheckConstraintCollection)this.NewComponent(CheckConstraintCollectionClass, this.CurrentUser);				
				
					if (ccCollection != null)
					{
                        operativeCollection.Clear();
                        // Looks for another constraint with the same name and a different key, so
                        // the constraint being edited does not match itself.
                        operativeCollection.Add(new IDOperativeByCommonID("MetaData", "CheckConstraint.Name", ComparisonOperator.Equal, checkConstraint.Name));
                        operativeCollection.Add(new IDOperativeByCommonID("MetaData", "CheckConstraint.Key", ComparisonOperator.NotEqual, checkConstraint.Key));						
                        result = ccCollection.Load(operativeCollection);
                        // Any result other than no-data-found counts as a duplicate, including a
                        // load failure, which also shows the message box.
                        if (!result.IsNoDataFound)
                        {
                            SetValidationMessage("NameEditBox", "Duplicate name found.");
                            isValid = false;
                        }
                        if (!result.IsSuccess)
                        {
                            isValid = false;
                            OpenMessageBox("Problem occurred when loading with Table Check constraint data.");
                        }
					}
				}

			}
			return isValid;
		}
	}
}
