/*
 * Runs a modal dialog that adds a new top-level product family. InitView creates an empty
 * IProductFamily component owned by the current agency, registers it in CompList under
 * NewProductFamilyID and opens the page. ValidatePageControls, SaveData and DisplayText then fetch
 * that same component by that ID. SaveData applies the page checks first. It treats a NoDataFound
 * load as "name not taken", runs ValidateProductFamilyName and inserts the family inside a
 * transaction. On success, or on cancel, CloseModalView hands the family name and productFamilyKey
 * back to the caller.
 */
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using System;
using System.Text.RegularExpressions;

namespace Welririx.MetaData
{
  public class ProductFamilyAddApplet : ChildVisualApplet
  {
    #region Constants

    /// <summary>
    /// Control IDs
    /// </summary>
    /// 
    private const string WelririxProductFamilyCheckBoxID = "WelririxProductFamilyCheckBoxID";
    /// <summary>
    /// Key under which the component being added is stored in CompList; every lookup in this class
    /// uses it.
    /// </summary>
    private const string NewProductFamilyID = "ProductFamily";
    private const string ProductFamilyClass = "Welririx.MetaData.ProductFamily";
    private const string ProductFamilyNameEditBoxID = "ProductFamilyName";
    private const string NoWelririxValidationMessage = "Product Family Name cannot be \"Welririx\"";
    private const string NoPeriodValidationMessage = "Product Family Name cannot contain a \".\"";
    #endregion


    #region Properties

    /// <summary>
    /// Name of the component being added, which CloseModalView returns to the caller. It is an
    /// empty string when no component is registered, for example after SetDefaultValues has cleared
    /// CompList.
    /// </summary>
    public string DisplayText
    {
      get
      {
        string name = "";

        IProductFamily iProductFamilyAddNode = (IProductFamily)CompList.GetByID(NewProductFamilyID);
        if (iProductFamilyAddNode != null)
        {
          name = iProductFamilyAddNode.Name;
        }

        return name;
      }
    }


    public MetaDataTreeNodeType NodeType
    {
      get
      {
        return MetaDataTreeNodeType.ProductFamilyNode;
      }
    }
    #endregion


    #region Fields
    /// <summary>
    /// Primary key of the newly added family. It stays -1 until SaveData commits an insert, so a
    /// cancel before saving returns -1.
    /// </summary>
    private int productFamilyKey = -1;
    #endregion

    #region Member Functions

    public override Result InitView()
    {
      Result result = Result.Success;

      // Owner is set to the agency name before the component is registered, so the page opens with
      // it already filled in.
      IProductFamily iProductFamilyAddNode = (IProductFamily)ServerApplication.NewComponent(ProductFamilyClass, null, CurrentUser);
      iProductFamilyAddNode.Owner = Welririx.Core.ServerApplication.AgencyName;
      this.AddComponent(iProductFamilyAddNode, NewProductFamilyID);

      // Width 500 and height 211 size the modal window that shows PageUrl.
      this.OpenModalWindow(PageUrl, 500, 211, "Add Product Family");

      return result;
    }

    protected override String PageUrl
    {
      get
      {
        return PagePath + "/ProductFamilyAddPage.aspx";
      }
    }

    protected override Result InitialLoad()
    {
      Result result = base.InitialLoad();

      if (result.HasFailed)
      {
        return result;
      }

      // Permissions are applied only after the base load succeeded; a failed base result is
      // returned unchanged.
      result += this.ApplyUserPermissions();

      return result;

    }
    protected override Result SetDefaultValues()
    {
      Result result = Result.Success;

      result = base.SetDefaultValues();

      //Clears the Component list so the values are null.
      if (result.IsSuccess)
        CompList.Clear();

      // Base defaults run a second time against the emptied component list, and the second result
      // replaces the first.
      if (result.IsSuccess)
        result = base.SetDefaultValues();

      return result;
    }

    /// <summary>
    /// Saving the value of the properties from the page.
    /// </summary>
    /// <returns></returns>
    public Result SaveData()
    {
      Result result = Result.Success;

      // Failed page validation still returns Success. The messages already set are what the user
      // sees, and the modal stays open because CloseModalView is never reached.
      if (!this.ValidatePageControls())
      {
        return Result.Success;
      }

      IProductFamily iProductFamilyAddNode = (IProductFamily)CompList.GetByID(NewProductFamilyID);

      //if product family not existed
      result = iProductFamilyAddNode.Load();
      // Load is used as an existence test: NoDataFound means no family with this name is stored
      // yet, and any other outcome falls through to the "already existed" message.
      if (result.IsNoDataFound)
      {
        result = ValidateProductFamilyName(iProductFamilyAddNode.Name);
        // For any agency other than WELRIRIX, compared without case, the family is flagged as an
        // enhancement family.
        if (Welririx.Core.ServerApplication.AgencyName.ToUpper() != "WELRIRIX")
        {
          iProductFamilyAddNode.IsEnhancementFamily = true;
        }
        // ValidateProductFamilyName reports every rejection as NoDataFound, so this branch runs
        // only when it returned plain success.
        if (result.IsSuccess && !result.IsNoDataFound)
        {
          result += iProductFamilyAddNode.BeginTransaction();

          try
          {
            result = iProductFamilyAddNode.Add();

            if (result.IsSuccess)
            {
              result += iProductFamilyAddNode.CommitTransaction();

              // The key is read only after the commit and is passed with DisplayText to
              // CloseModalView, so the caller receives the new name and key.
              productFamilyKey = (int)iProductFamilyAddNode.PrimaryKey;

              if (result.IsSuccess)
              {
                result = result + CloseModalView(true, DisplayText, productFamilyKey);
              }
            }
            else
            {
              result += iProductFamilyAddNode.RollBackTransaction();
            }
          }
          catch (Exception ex)
          {
            // Any exception rolls back, shows the error box and adds an error-severity Result, so
            // the caller sees a failure even if the rollback succeeded.
            result += iProductFamilyAddNode.RollBackTransaction();

            OpenErrorBox(ex);
            result += new Result(0L, ResultSeverity.Error, string.Empty);
          }
        }
        else if (iProductFamilyAddNode.Name.Trim().IndexOf(" ") != -1)
        {
          // The else-if chain re-checks the name to pick a message, in the same order as
          // ValidateProductFamilyName. "ab cd" hits the inner space check, "123" the
          // all-digits-or-spaces pattern and "9ab" the leading-number check; any other rejected
          // name gets the reserved-word message.
          SetValidationMessage(GetDecoratedName(ProductFamilyNameEditBoxID), LoadLocalString("No_Space_Validation_Message"));
        }
        else if (System.Text.RegularExpressions.Regex.IsMatch(iProductFamilyAddNode.Name, @"^[0-9 ]+$"))
        {
          SetValidationMessage(GetDecoratedName(ProductFamilyNameEditBoxID), LoadLocalString("ContainAtLeastOneCharacter"));
        }
        else if (Char.IsNumber(iProductFamilyAddNode.Name[0]))
        {
          SetValidationMessage(GetDecoratedName(ProductFamilyNameEditBoxID), LoadLocalString("No_Leading_Numbers_Validation"));
        }
        else
        {
          SetValidationMessage(GetDecoratedName(ProductFamilyNameEditBoxID), LoadLocalString("NoDatabaseReservedWords"));
        }
      }
      else
      {
        SetValidationMessage(GetDecoratedName(ProductFamilyNameEditBoxID), "Product family already existed.");
      }

      return result;
    }


    // CR 9.2 - Cancel button should close the window
    public override Result DefaultCancelRule()
    {
      //Close the popup window.
      return CloseModalView(true, DisplayText, productFamilyKey);

    }

    /// <summary>
    /// Opens the license picker child applet, seeded with the license edit box's current posted
    /// value, and registers OnSystemLicensePopupClosed as its callback.
    /// </summary>
    public Result OnSystemLicensePopup()
    {

      Result result = Result.Success;
      string sourceEditBox;
      string sourceValue;

      // find which edit box is this search for
      sourceEditBox = GetDecoratedName("SystemLicenseEditBox");
      if (!sourceEditBox.Equals(""))
      {

        // Find the current value in the edit box
        sourceValue = "";
        // When the box's value was not posted, the picker starts with an empty string.
        if (VContext.ControlValues.ContainsKey(sourceEditBox))
          sourceValue = (string)VContext.ControlValues[sourceEditBox];

        result = CallChildApplet("Welririx.Metadata.MultiLicensePopupApplet",
                              new EventDelegate(OnSystemLicensePopupClosed),
                              sourceValue
                             );

      }

      return result;
    }

    public Result OnSystemLicensePopupClosed(params object[] args)
    {
      Result result = Result.Success;

      // Only a string first argument is written back into the control that raised the event. Focus
      // is then returned to that control whenever the previous step succeeded, including when no
      // arguments came back.
      if ((args.Length > 0) && (args[0] is String))
      {
        result = SetControlValue(VContext.SourceID, (String)args[0]);
      }

      if (result.IsSuccess)
        result = Page.AddCommand(new CmdSetFocus(VContext.SourceID));

      return result;

    }

    /// <summary>
    /// Runs only after the base checks pass. Either rule failing sets its message on the name box
    /// and makes the method return false.
    /// </summary>
    protected bool ValidatePageControls()
    {
      bool isValid = true;

      if (base.ValidatePageControls())
      {
        IProductFamily iProductFamilyAddNode = (IProductFamily)CompList.GetByID(NewProductFamilyID);

        // Only users with access right 1807 may name a family WELRIRIX, compared without case.
        if (!CurrentUser.HasAccess(1807) &&
          iProductFamilyAddNode.Name.ToUpper().Equals("WELRIRIX"))
        {
          SetValidationMessage(ProductFamilyNameEditBoxID, NoWelririxValidationMessage);
          isValid = false;
        }

        //Make sure the name does not contain a period.
        int periodIndex = iProductFamilyAddNode.Name.IndexOf(".");

        // IndexOf returns -1 when no period is present, so a period at any position, including the
        // first, fails the check.
        if (periodIndex >= 0)
        {
          SetValidationMessage(ProductFamilyNameEditBoxID, NoPeriodValidationMessage);
          isValid = false;
        }

      }
      else
      {
        isValid = false;
      }

      return isValid;
    }
    /// <summary>
    /// Users with access right 1807 get an enabled owner box. Everyone else has the owner box
    /// disabled and the system license box hidden when it is found.
    /// </summary>
    protected Result ApplyUserPermissions()
    {
      Result result = Result.Success;

      ProductFamilyAddPage page = Page as ProductFamilyAddPage;

      //If the user has the welririx access right then I need to make the SystemLicenceValue edit box
      //editable, otherwise I need to hide it since you can then popup the list to view the different
      //system license values which we do not want.
      if (CurrentUser.HasAccess(1807))
      {
        page.WelririxProductFamilyOwnerControl.Enabled = true;
      }
      else
      {
        EditBox systemLicenseEditBox = (EditBox)FindControl("SystemLicenseEditBox");

        if (systemLicenseEditBox != null)
        {
          systemLicenseEditBox.Visible = false;
        }

        page.WelririxProductFamilyOwnerControl.Enabled = false;
      }

      return result;
    }

    /// <summary>
    /// Validate the product family name
    /// </summary>
    /// <param name="prodFamName">product family name</param>
    /// <returns>if name is valid</returns>
    private Result ValidateProductFamilyName(string prodFamName)
    {
      Result result = Result.Success;
      // Trim drops outer spaces first, so " Sales " passes here, while "A B" is rejected at once
      // with NoDataFound.
      if (prodFamName.Trim().IndexOf(" ") != -1)
      {
        result = Result.NoDataFound;
        return result;
      }

      bool isReservedWord = false;

      // A match in either reserved-word list rejects the name. The later check still runs but can
      // only keep the NoDataFound result.
      isReservedWord = MetaDataApplet.IsReservedWord(prodFamName) || MetaDataApplet.IsCSharpReservedWord(prodFamName);

      if (isReservedWord)
      {
        result = Result.NoDataFound;
      }


      //If the product name starts with a number then it is invalid.
      if (System.Text.RegularExpressions.Regex.IsMatch(prodFamName, @"^[0-9 ]+$") || Char.IsNumber(prodFamName[0]))
      {
        // A name made only of digits and spaces, or whose first character is numeric such as "4x",
        // is rejected.
        result = Result.NoDataFound;
      }

      return result;
    }
    #endregion
  }
}
