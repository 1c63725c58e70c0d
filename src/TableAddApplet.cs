using System;
using Welririx.Core;
using Welririx.Core.ConfigurationNew.Derived.Welririx8;
using Welririx.Core.Data;
using Welririx.UI.Web.Applet;
using Welririx.UI.Web.Controls;
using Welririx.Utilities.DescriptionGeneration;
using Welririx.Core.Business;

namespace Welririx.MetaData
{
	/// <summary>
	/// The table add applet.
	/// Handles all business logic for adding a new table.
	/// </summary>
	public class TableAddApplet : Welririx.UI.Web.ChildVisualApplet
	{		
		#region Welririx Code

		/// <summary>
		/// The component list key under which the table being built is stored; DisplayText,
		/// SaveData and validation all look it up by this ID.
		/// </summary>
		private const string NewTableID = "Table";
		private const string DeploymentCheckBoxID = "DeploymentCheckBox";
		private const string NullRecCheckBoxID = "NullRecCheckBox";
		private const string TypeDropDownBoxID = "TypeDropDownBox";
		private const string SLCheckBoxID = "RequiresLicenseCheckBox";
		private const string TableKeySVID = "TableKey";
		private const string ProductFamilyKeySVID = "ProductFamilyKey";
		/// <summary>
		/// Access right that separates development users from others; it gates window size, type
		/// choices, the deployment flag and the license flag.
		/// </summary>
		private const int DevelopmentAccessID = 1807;

		private const int WindowWidth = 575;
		private const int WindowHeight = 480;
		private const int DevelopmentWindowWidth = 590;
		private const int DevelopmentWindowHeight = 600;
		private const string WindowTitle = "Add Table Definition";

		/// <summary>
		/// Stays -1 until a successful add commits and the new primary key is read back.
		/// </summary>
		private int tableKey = -1;
		private int productFamilyKey = -1;
		/// <summary>
		/// Bit flag inside TableStatus; it is set or cleared with bitwise operators so other status
		/// bits are kept.
		/// </summary>
		private const MetaDataTableStatus DeploymentFlag = MetaDataTableStatus.Deployed;

		/// <summary>
		/// Sets the display text. (Required property)
		/// The text that displays when the node is selected in the tree.
		/// </summary>
		public string DisplayText
		{
			get
			{
				string result = "";

				// Returns an empty string when no table is in the component list, so the close
				// call never gets null text.
				Table newTable = (Table) CompList.GetByID(NewTableID);
				if(newTable != null)
				{
					result = newTable.Name;
				}

				return result;
			}
		}

		/// <summary>
		/// Sets the type of the node. (Required property)
		/// </summary>
		public MetaDataTreeNodeType NodeType
		{
			get
			{
				return MetaDataTreeNodeType.TableNode;
			}
		}

		/// <summary>
		/// The constructor.	
		/// </summary>
		public TableAddApplet() : base()
		{
		}

		/// <summary>
		/// Initialization params required to initialize the view.
		/// </summary>
		public Result InitView(int productFamilyKey)
		{
			Result result = Result.Success;

			this.productFamilyKey = productFamilyKey;

			//Create a new Table comp
			Table newTable = (Table) ServerApplication.NewComponent("Welririx.MetaData.Table", null, CurrentUser);
			// New tables start as Configuration; InitialLoad later pushes this value into the type
			// drop-down.
			newTable.Type = TableType.Configuration;
			AddComponent(newTable, NewTableID);

			// Different window sizes for Welririx and non-Welririx users
			if(CurrentUser.HasAccess(DevelopmentAccessID))
			{
				// Development users get a taller window to fit the extra development group box.
				result += this.OpenModalWindow(PageUrl, DevelopmentWindowWidth, DevelopmentWindowHeight, WindowTitle);
			}
			else
			{
				result += this.OpenModalWindow(PageUrl, WindowWidth, WindowHeight, WindowTitle);
			}

			return result;
		}

		/// <summary>
		/// Gets the console page path.
		/// </summary>
		protected override string PageUrl
		{
			get
			{
				return PagePath + "/TableAddPage.aspx";
			}
		}

		/// <summary>
		/// This is the whole initial loading code for this class.
		/// If any changes need to be done during the first load, 
		/// make sure to do it in this function.
		/// </summary>
		protected override Result InitialLoad()
		{
			// Get the method execution result
			Result result = base.InitialLoad();
			if(result.HasFailed)
			{
				return result;
			}

			// "None" is never offered as a table type.
			result += Page.AddCommand(new CmdRemoveDropDownSelection(TypeDropDownBoxID, "None"));

			// Non-Welririx users cannot user the following types
			if(!CurrentUser.HasAccess(DevelopmentAccessID))
			{
				// These types are removed only for users without development access.
				result += Page.AddCommand(new CmdRemoveDropDownSelection(TypeDropDownBoxID, "Equipment Asset"));
				result += Page.AddCommand(new CmdRemoveDropDownSelection(TypeDropDownBoxID, "Transaction Core"));
				result += Page.AddCommand(new CmdRemoveDropDownSelection(TypeDropDownBoxID, "Mainline Asset"));
				result += Page.AddCommand(new CmdRemoveDropDownSelection(TypeDropDownBoxID, "Segment Asset"));
				result += Page.AddCommand(new CmdRemoveDropDownSelection(TypeDropDownBoxID, "Compound Asset"));
				result += Page.AddCommand(new CmdRemoveDropDownSelection(TypeDropDownBoxID, "Linear Asset"));
				result += Page.AddCommand(new CmdRemoveDropDownSelection(TypeDropDownBoxID, "Simple Asset"));
			}

			Table NewTable = (Table) CompList.GetByID(NewTableID);
			
			string strTableType = Converter.CastToString(NewTable.Type);

			result += Page.AddCommand(new CmdSetControlValue(TypeDropDownBoxID, strTableType));
		
			// A new table defaults to having a null record.
			NewTable.HasANullRec = true;
			result += ApplyUserPermissions();

			// In studio mode change the deployed flag to not visible
			if(ServerApplication.SysConfig.RuntimeMode == Welririx8Config.RuntimeModes.Studio)
			{
				// In studio mode the deployment box is hidden; SaveData then always sets the
				// deployed flag.
				ChangeControlVisibility(DeploymentCheckBoxID, false);
			}

			return result;
		}

		/// <summary>
		/// Set the visible property of the specified control
		/// </summary>
		private void ChangeControlVisibility(string ControlID, bool Visible)
		{
			// Only CheckBox and EditBox controls are handled; any other control type is left as it
			// is.
			if(FindControl(ControlID) is CheckBox)
			{
				((CheckBox) FindControl(ControlID)).IsVisible = Visible;
			}
			else if(FindControl(ControlID) is EditBox)
			{
				((EditBox) FindControl(ControlID)).Visible = Visible;
			}
		}

		/// <summary>
		/// Sets the default values for any new page if any.
		/// </summary>			
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;
			result = base.SetDefaultValues();

			if(result.IsSuccess)
			{
				// The component list is cleared between the two base calls, so the second call
				// loads defaults into an empty list.
				CompList.Clear();
			}
			
			// Load Stuff
			if(result.IsSuccess)
			{
				result = base.SetDefaultValues();
			}

			return result;
		}

		/// <summary>
		/// Retrieves the State settings from the server if any.
		/// </summary>
		protected override Result RetrieveStateSettings()
		{
			Result result = base.RetrieveStateSettings();

			if(result.IsSuccess)
			{
				// Both keys must have been saved by SaveStateSettings, because the unboxing casts
				// throw on a missing or non-int value.
				tableKey = (int)GetStateValue(TableKeySVID);
				productFamilyKey = (int) GetStateValue(ProductFamilyKeySVID);
			}

			return result;
		}

		/// <summary>
		/// Saves all the state settings required to the server.
		/// </summary>
		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);

			SaveStateValue(TableKeySVID, tableKey);
			SaveStateValue(ProductFamilyKeySVID, productFamilyKey);
		}

		/// <summary>
		/// Cleans up all the MetaData Define State settings.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue(TableKeySVID);
			ClearStateValue(ProductFamilyKeySVID);
		}

		public Result SaveData()
		{
			Result result = Result.Success;
			ProductFamily family = (ProductFamily) ServerApplication.NewComponent("Welririx.MetaData.ProductFamily", null, CurrentUser);
			family.ProductFamilyKey = productFamilyKey;
			family.LoadByKey();

			Table newTable =  (Table)CompList.GetByID(NewTableID);

			// Defaults to deployed; only development users can change it through the check box.
			bool Deployment = true;
			// If user is a non-Welririx user, the default deployment flag will be deployed
			if(CurrentUser.HasAccess(DevelopmentAccessID))
			{
				Deployment = (bool) GetControlValue(DeploymentCheckBoxID);
			}

			// Studio mode forces the deployed bit whatever the check box says.
			if(Deployment == true || ServerApplication.SysConfig.RuntimeMode == Welririx8Config.RuntimeModes.Studio)
			{
				newTable.TableStatus |= DeploymentFlag;
			}
			else
			{
				newTable.TableStatus &= ~DeploymentFlag;
			}

			// SL Compatability is only for development users
			if(CurrentUser.HasAccess(DevelopmentAccessID))
			{
				// Users without development access keep the table's existing RequiresLicense
				// value.
				newTable.RequiresLicense = (bool)GetControlValue(SLCheckBoxID);
			}

			// The deployment and license flags above are written to the table even when validation
			// fails; nothing is saved in that case.
			if(ValidatePageControls() == true)
			{
				// Names are stored in upper case, the same as OnNameChanged does while typing.
				newTable.Name = newTable.Name.ToUpper();
				newTable.ProductFamily = family;
				
				// All tables in Unlocked DDs are set to be external
				if(newTable.ProductFamily.IsEnhancementFamily == true)
				{
					// Enhancement families overwrite the whole status, which clears the deployed
					// bit set just above.
					newTable.TableStatus = MetaDataTableStatus.None;
				}

				result += newTable.BeginTransaction();
		
				try
				{
					// The table and its required columns are added in one transaction, so if
					// either step fails both are rolled back.
					result += newTable.Add();

					// Set the required columns for the table
					if(result.IsSuccess)
					{
						result += MetaDataUtils.AddRequiredColumns(newTable, CurrentUser);
					}

					if(result.IsSuccess)
					{
						result += newTable.CommitTransaction();
						// The key is read only after a commit so the caller gets the persisted
						// key.
						tableKey = (int)newTable.PrimaryKey;
					}
					else
					{
						result += newTable.RollBackTransaction();
					}
				}
				catch(Exception ex)
				{
					// An exception rolls back and shows an error box; the window then stays open.
					result += newTable.RollBackTransaction();
					OpenErrorBox(ex);
					result += new Result(0L, ResultSeverity.Error, string.Empty);
				}

				if(result.IsSuccess)
				{
					// Set the retured values and close the window.
					result += CloseModalView(true, DisplayText, tableKey, productFamilyKey);
				}
			}

			return result;
		}

		/// <summary>
		/// Get the cancel rule for the page from the applet.
		/// Used for a default if no previous state is found.
		/// </summary>
		public override Result DefaultCancelRule()
		{
			// Cancel returns the same values as a save, so before any add the key is still -1.
			return CloseModalView(true, DisplayText, tableKey, productFamilyKey);
		}

		/// <summary>
		/// Name rules.  To Upper case.
		/// </summary>
		public Result OnNameChanged()
		{
			Result result = Result.Success;

			Table newTable = (Table) CompList.GetByID(NewTableID);

			newTable.Name = newTable.Name.ToUpper();

			return result;
		}

		/// <summary>
		/// Table type changed rules.
		/// </summary>
		public Result OnTableTypeChanged()
		{
			Result result = Result.Success;
			result += ApplyTableTypeSelection();
			return result;
		}

		/// <summary>
		/// Apply's all UI changes related to table type.
		/// </summary>
		protected Result ApplyTableTypeSelection()
		{
			Result result = Result.Success;
			Table newTable = (Table) CompList.GetByID(NewTableID);

			// Lookup tables must have a null record, so the check box is turned off to keep the
			// flag forced on.
			if(newTable.Type == TableType.LookupTable)
			{
				newTable.HasANullRec = true;
				result += Page.AddCommand(new CmdSetControlAttribute(NullRecCheckBoxID, "enabled", false));
			}
			else
			{
				result += Page.AddCommand(new CmdSetControlAttribute(NullRecCheckBoxID, "enabled", true));
			}

			return result;
		}

		/// <summary>
		/// Reset the view based on user permissions
		/// </summary>
		protected Result ApplyUserPermissions()
		{
			Result result = Result.Success;
			TableAddPage page = Page as TableAddPage;

			// Welririx users can set the SL, Deploy properties
			if(CurrentUser.HasAccess(DevelopmentAccessID))
			{
				// Tables group box stops stretching to the bottom when the development box takes
				// that space.
				page.WelririxDevelopmentGroupBoxControl.Visible = true;
				page.TableGroupBoxControl.FollowsBottomEdge = false;
			}
			else
			{
				page.WelririxDevelopmentGroupBoxControl.Visible = false;
				page.TableGroupBoxControl.FollowsBottomEdge = true;
			}

			return result;
		}

		/// <summary>
		/// Validates controls on the page
		/// If control's name is in the group box, it must be called 'GetDecoratedName'
		/// </summary>
		public bool ValidatePageControls()
		{
			bool validated = base.ValidatePageControls();
			if (validated)
			{
				Result result = Result.Success;
				Table newTable = (Table)CompList.GetByID(TableAddApplet.NewTableID);
				if (newTable != null)
				{
					// A name or CommonID containing a space fails validation; every check runs so
					// all messages show at once.
					if (newTable.Name.IndexOf(" ") != -1)
					{
                        SetValidationMessage(GetDecoratedName("NameEditBox"), "No space allowed.");
						validated = false; 
					}

					if (newTable.CommonID.IndexOf(" ") != -1)
					{
                        SetValidationMessage(GetDecoratedName("CommonIDEditBox"), "No space allowed.");
						validated = false;
					}

					if (!Validation.IsValidIdentifierWithoutUnderscore(newTable.CommonID))
					{
						SetValidationMessage(GetDecoratedName("CommonIDEditBox"), "Needs to start with a letter and only contain letters, underscores and numbers.");
						validated = false;
					}

					// Databse reserved words are not allowed for names
					bool invalid = false;
					// Reserved words are checked for both the name and the CommonID.
					invalid = MetaDataApplet.IsReservedWord(newTable.Name);
					if (invalid)
					{
						SetValidationMessage(GetDecoratedName("NameEditBox"), "No database reserved words allowed.");
						validated = false;
					}

					invalid = MetaDataApplet.IsReservedWord(newTable.CommonID);
					if (invalid)
					{
						SetValidationMessage(GetDecoratedName("CommonIDEditBox"), "No database reserved words allowed.");
						validated = false;
					}
				}
			}

			return validated;

		}
		#endregion
	}
}
