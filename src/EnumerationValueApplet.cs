/*
 * Backs a modal dialog that adds or edits one enumeration item inside a grouping. InitView stores
 * the add/edit flag and both keys, registers the item under EnumerationValueID and opens
 * EnumerationValuePage. The three fields are saved to and restored from applet state so that later
 * requests see them. SaveData sends add-mode saves to AddData and otherwise updates the registered
 * item; both validate first and wrap the write in a transaction. On success, or on cancel, the
 * dialog closes and returns DisplayText and both keys.
 */
using System;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.MetaData
{
	public class EnumerationValueApplet : ChildVisualApplet
	{
		#region Constants

		/// <summary>
		/// Component class names passed to ServerApplication.NewComponent; EnumerationValueID is
		/// also the key under which the edited item sits in CompList.
		/// </summary>
		private const string EnumerationGroupingClass = "Welririx.MetaData.EnumerationGrouping";
		private const string EnumerationValueClass = "Welririx.MetaData.EnumerationItem";
		private const string EnumerationValueID = "EnumerationValue";
		private const string CommonIDEditBoxID = "CommonIDEditBox";
		
		private const string AddDialogTitle = "Add Enumeration Value";
		private const string EditDialogTitle = "Edit Enumeration Value";
		
		private const int WindowWidth = 480;
		private const int WindowHeight = 380;

		private const string EnumerationGroupingKeySVID = "EnumerationGrouping";
		private const string EnumerationValueKeySVID = "EnumerationValueKey";
		private const string IsAddDialogSVID = "IsAddDialog";

		private const int NullPrimaryKey = 1;
		#endregion

		#region Fields

		private int EnumerationGroupingKey = -1;
		private int enumerationValueKey = -1;
		private bool isAddDialog = true;
		/// <summary>
		/// Common ID of the item registered under EnumerationValueID, or an empty string when no
		/// item is registered; it is passed back when the dialog closes.
		/// </summary>
		public string DisplayText
		{
			get
			{
				string result = "";
				IEnumerationItem enumValue = (IEnumerationItem)CompList.GetByID(EnumerationValueID);

				if (enumValue != null)
				{
					result = enumValue.CommonID;
				}
				return result;
			}
		}
		
		#endregion
        
        #region Init

		public Result InitView(bool isAddDialog, int EnumerationGroupingKey, int enumerationValueKey)
		{
			Result result = Result.Success;
			this.isAddDialog = isAddDialog;
			this.EnumerationGroupingKey = EnumerationGroupingKey;
            this.enumerationValueKey = enumerationValueKey;
			
			// A fresh component is made in both modes: in add mode it is left unloaded, and in
			// edit mode LoadByKey fills it from the given key.
			IEnumerationItem EnumerationValue = (IEnumerationItem)ServerApplication.NewComponent(EnumerationValueClass, null, CurrentUser);
			EnumerationValue.PrimaryKey = enumerationValueKey;
			
			if (!isAddDialog)
			{
				result += EnumerationValue.LoadByKey();
			}
			
			// Registering it lets DisplayText, SaveData, AddData and ValidatePageControls find
			// this same instance through CompList.
			AddComponent(EnumerationValue, EnumerationValueID);
			
			string CaptionText = null;
			
			if (isAddDialog)
			{
				CaptionText = AddDialogTitle;
			}
			else
			{
				CaptionText = EditDialogTitle;
			}
			
			result += OpenModalWindow(this.PageUrl, WindowWidth, WindowHeight, CaptionText);
			return result;
		}
		
		#endregion
		
		#region PageUrl 
			
		override protected string PageUrl
		{
			get { return PagePath + "/EnumerationValuePage.aspx"; }
		}
		
		#endregion
		
		#region InitialLoad 
		
		override protected Result InitialLoad()
		{
			Result result = base.InitialLoad();
			if (result.HasFailed) return result;
			
			// Relies on the hosting page being EnumerationValuePage; in add mode the first
			// navigation bar button is pointed at the AddData rule.
			EnumerationValuePage parentPage = this.Page as EnumerationValuePage;
			if (this.isAddDialog)
			{
				parentPage.NavBar[0].ClickRuleId = "AddData";
			}
			
			return result;
		}
		
		override protected Result SetDefaultValues()
		{
			Result result = Result.Success;
			
			result = base.SetDefaultValues();
			
			if (result.IsSuccess)
			{
				// Empties the component list, so the item registered by InitView is dropped before
				// the second base call.
				CompList.Clear();
			}
			
			// Loading the component again (after reset) to ensure that all controls are rebound to the 
			// new component 
			if (result.IsSuccess)
			{
				result = base.SetDefaultValues();
			}
	
			return result;
		}
		
		#endregion

		#region APPLET STATE

		override protected Result RetrieveStateSettings()
		{
			Result result = base.RetrieveStateSettings();
			
			if (result.IsSuccess)
			{
				// The casts expect SaveStateSettings to have stored these values; they are read
				// only when the base retrieval succeeds.
				EnumerationGroupingKey = (int)GetStateValue(EnumerationGroupingKeySVID);
				enumerationValueKey = (int)GetStateValue(EnumerationValueKeySVID);
				isAddDialog = (bool)GetStateValue(IsAddDialogSVID);
			}
			
			return result;	
		}	
		
		override protected void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);

			SaveStateValue(EnumerationGroupingKeySVID, EnumerationGroupingKey);
			SaveStateValue(EnumerationValueKeySVID, enumerationValueKey);
			SaveStateValue(IsAddDialogSVID, isAddDialog);
		}
		
		override protected void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			
			ClearStateValue(EnumerationGroupingKeySVID);
			ClearStateValue(EnumerationValueKeySVID);
			ClearStateValue(IsAddDialogSVID);
		}
				
		#endregion
       
        #region Public methods

		public Result SaveData()
		{
			Result RetVal = Result.Success;

			if (isAddDialog)
            {
                RetVal = AddData();
                return RetVal;
            }

			// Failed validation returns Success without saving and without calling CloseModalView,
			// leaving the messages set on the controls.
			if (ValidatePageControls() == false)
			{
				return Result.Success;
			}
			
			IEnumerationItem EnumerationValue = 
								(IEnumerationItem)CompList.GetByID(EnumerationValueID);

			// Update runs inside a transaction that is committed only while RetVal is still
			// successful; otherwise it is rolled back.
			RetVal += EnumerationValue.BeginTransaction();
			try
			{
				RetVal += EnumerationValue.Update();
				if (RetVal.IsSuccess)
				{
					RetVal += EnumerationValue.CommitTransaction();
				}
				else
				{
					RetVal += EnumerationValue.RollBackTransaction();
				}
			}
			catch (Exception e)
			{
				// Any exception rolls back, shows an error box and adds an error result, which
				// skips the close below.
				RetVal += EnumerationValue.RollBackTransaction();
				OpenErrorBox(e);
				RetVal += new Result(0L, ResultSeverity.Error, string.Empty);
			}
			
			if (RetVal.IsSuccess)
			{
				RetVal += CloseModalView(true, DisplayText, enumerationValueKey, EnumerationGroupingKey);
			}

			return RetVal;
		}
		
		public Result AddData()
		{
			Result RetVal = Result.Success;

			if (ValidatePageControls() == false)
			{
				return Result.Success;
			}
			
			IEnumerationItem EnumerationValue = 
								(IEnumerationItem)CompList.GetByID(EnumerationValueID);

			// The grouping is loaded fresh by key and attached before Add, so the item is created
			// under the grouping given to InitView.
			IEnumerationGrouping EnumerationGrouping = (IEnumerationGrouping)ServerApplication.NewComponent(EnumerationGroupingClass, null, CurrentUser);
			EnumerationGrouping.PrimaryKey = EnumerationGroupingKey;
			RetVal += EnumerationGrouping.LoadByKey();
			EnumerationValue.EnumerationGrouping = EnumerationGrouping;
			
			RetVal += EnumerationValue.BeginTransaction();
			try
			{
				RetVal += EnumerationValue.Add();
				if (RetVal.IsSuccess)
				{
					RetVal += EnumerationValue.CommitTransaction();
					// Add fills the primary key; copying it after commit lets CloseModalView
					// return the new item's key instead of the one given to InitView.
					enumerationValueKey = (int)EnumerationValue.PrimaryKey;
				}
				else
				{
					RetVal += EnumerationValue.RollBackTransaction();
				}
				
				
			}
			catch (Exception e)
			{
				RetVal += EnumerationValue.RollBackTransaction();
				OpenErrorBox(e);
				RetVal += new Result(0L, ResultSeverity.Error, string.Empty);
			}
			
			if (RetVal.IsSuccess)
			{
				RetVal += CloseModalView(true, DisplayText, enumerationValueKey, EnumerationGroupingKey);
			}

			return RetVal;
		}
		
		override public Result DefaultCancelRule()
		{
			// Cancel saves nothing and closes with the current Common ID and keys; in add mode the
			// key is still the one given to InitView.
			return CloseModalView(true, DisplayText, enumerationValueKey, EnumerationGroupingKey);
		}

		public bool ValidatePageControls()
		{
			bool RetVal = base.ValidatePageControls();
			// Matches any space or digit anywhere in the Common ID box, so "Red2" and "Dark Red"
			// are both rejected while "DarkRed" passes.
			System.Text.RegularExpressions.Regex Test = new System.Text.RegularExpressions.Regex("[ ]|[0-9]");
			if (Test.IsMatch((string)GetControlValue(CommonIDEditBoxID)))
			{
				SetValidationMessage(CommonIDEditBoxID, "An enumeration Common ID cannot contain spaces or numbers");
				RetVal = false;
			}

			if(RetVal)
			{
				// The remaining checks run only when the earlier ones passed and the grouping
				// loads by key; if loading fails, they are skipped.
				Result result = Result.Success;
				IEnumerationItem EnumerationValue = (IEnumerationItem)CompList.GetByID(EnumerationValueID);
				
				IEnumerationGrouping EnumerationGrouping = (IEnumerationGrouping)ServerApplication.NewComponent(EnumerationGroupingClass, null, CurrentUser);
				EnumerationGrouping.PrimaryKey = EnumerationGroupingKey;
				result += EnumerationGrouping.LoadByKey();

				if(result.IsSuccess)
				{
					// Only inner spaces count here: after Trim, "A B" is rejected while " AB " is
					// not.
					if (EnumerationValue.CommonID.Trim().IndexOf(" ") != -1)
					{
						SetValidationMessage(CommonIDEditBoxID, "No space allowed.");
						RetVal = false;
					}
					if (EnumerationValue.EnumItemVal.Trim().IndexOf(" ") != -1)
					{
						SetValidationMessage("EnumerationValueEditBox", "No space allowed.");
						RetVal = false;
					}

					// do not proceed if space already found
					if(RetVal)
					{
						// Siblings with the item's own Key are skipped, so an edited item is not
						// compared with itself. The loop checks Common ID before value and stops
						// at the first duplicate, so it sets at most one duplicate message.
						foreach (IEnumerationItem siblingItem in EnumerationGrouping.EnumerationItems)
						{
							if (siblingItem.Key != EnumerationValue.Key)
							{
								if (siblingItem.CommonID == EnumerationValue.CommonID)
								{
									string commonIDText = "Duplicate Common ID Found";
									// The English text is the default and is passed by ref, so
									// LoadLocalString can replace it with the string stored under
									// the given key.
									LoadLocalString(ref commonIDText, "DupCommonIDFound");
									SetValidationMessage(CommonIDEditBoxID, commonIDText);
									RetVal = false;
									break;
								}
								else if (RetVal && siblingItem.EnumItemVal == EnumerationValue.EnumItemVal)
								{	
									string valueText = "Duplicate Value Found";
									LoadLocalString(ref valueText, "DupValueFound");
									SetValidationMessage("EnumerationValueEditBox", valueText);
									RetVal = false;
									break;
								}
							}
						}
					}
				}
			}
			
			return RetVal;
		}
        #endregion 
    }
}
