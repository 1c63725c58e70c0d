/*
 * Runs a modal dialog that adds a sub-family beneath an existing product family identified by its
 * key. InitView loads the parent, blanks its name and registers that component in CompList as the
 * entry being edited. The parent key is kept across requests through the state-setting overrides.
 * ValidatePageControls applies a chain of name rules, including a 30-character limit on the
 * combined "parent.child" name. SaveData then validates the combined name, stores the family as
 * "parent.child" inside a transaction and closes the modal with the new key, while cancel closes
 * it with key -1.
 */
using System;
using Welririx.UI.Web;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Attributes;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using System.Text.RegularExpressions;

namespace Welririx.MetaData
{
  public class ProductFamilyAddChildApplet :  ChildVisualApplet
  {
    #region Constants

    /// <summary>
    /// Control IDs
    /// </summary>
    /// 
    private const string WelririxProductFamilyCheckBoxID = "WelririxProductFamilyCheckBoxID";
    private const string NewProductFamilyID = "ProductFamily";
    private const string ProductFamilyClass = "Welririx.MetaData.ProductFamily";
    private const string ProductFamilyNameEditBoxID = "ProductFamilyName";
    private const string NoWelririxValidationMessage = "Product Family Name cannot be \"Welririx\"";
    private const string NoPeriodValidationMessage = "Product Family Name cannot contain a \".\"";
    /// <summary>
    /// State key that carries productFamilyKey between requests.
    /// </summary>
    private const string ProductFamilyKeySVID = "ProductFamilyKey";
    #endregion


    #region Properties

    /// <summary>
    /// Name of the component being edited. After a successful save it holds the full "parent.child"
    /// name that CloseModalView passes back.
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
    /// Holds the parent key from InitView until SaveData replaces it with the new family's key
    /// after a committed insert. At -1, SaveData and the length check skip loading a parent.
    /// </summary>
    private int productFamilyKey = -1;
    /// <summary>
    /// Length of the parent family name as loaded in InitView.
    /// </summary>
    private int productFamilyNameLength;
    #endregion

    #region Member Functions


    /// <summary>
    /// The loaded parent component itself becomes the new entry, with only Owner and Name reset, so
    /// its other loaded values carry into the page. If the parent fails to load, nothing is
    /// registered, but the modal still opens and the failure result is returned.
    /// </summary>
    public Result InitView(int productFamilyKey)
    {
      Result result = Result.Success;

      this.productFamilyKey = productFamilyKey;

      //The parent product family
      IProductFamily iProductFamilyParentNode = (IProductFamily) ServerApplication.NewComponent(ProductFamilyClass, null, CurrentUser);

      if (iProductFamilyParentNode != null)
      {
        iProductFamilyParentNode.ProductFamilyKey = productFamilyKey;

        result = iProductFamilyParentNode.LoadByKey();

        if (result.IsSuccess)
        {
          productFamilyNameLength = iProductFamilyParentNode.Name.Length;

          iProductFamilyParentNode.Owner = Welririx.Core.ServerApplication.AgencyName;
          // Name is cleared so the user types only the child part; SaveData adds the parent prefix
          // later.
          iProductFamilyParentNode.Name = "";

          this.AddComponent(iProductFamilyParentNode, NewProductFamilyID);
        }
      }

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

      if (result.IsSuccess)
        result = base.SetDefaultValues();

      return result;
    }

    /// <summary>
    /// The key is restored only when the base retrieval succeeded. SaveStateSettings and
    /// CleanUpStateSettings write and clear the same state key, so the value set in InitView is
    /// seen by later SaveData and ValidatePageControls calls.
    /// </summary>
    protected override Result RetrieveStateSettings()
    {
      Result result = base.RetrieveStateSettings();

      if (result.IsSuccess)
      {
        productFamilyKey = (int)GetStateValue(ProductFamilyKeySVID);
      }

      return result;
    }
    protected override void SaveStateSettings(bool final)
    {
      base.SaveStateSettings(final);

      SaveStateValue(ProductFamilyKeySVID, productFamilyKey);
    }
    protected override void CleanUpStateSettings()
    {
      base.CleanUpStateSettings();

      ClearStateValue(ProductFamilyKeySVID);
    }
    /// <summary>
    /// Saving the value of the properties from the page.
    /// </summary>
    /// <returns></returns>
    public Result SaveData()
    {
      Result result = Result.Success;
      string prodFamGroupName = "";

      if (!this.ValidatePageControls())
      {
        return Result.Success;
      }

      IProductFamily iProductFamilyParentNode;
      // The parent is reloaded by key rather than taken from CompList, because the registered
      // component now holds the child name.
      if (productFamilyKey != -1)
      {
        iProductFamilyParentNode = (IProductFamily)ServerApplication.NewComponent(ProductFamilyClass, null, CurrentUser);
        iProductFamilyParentNode.ProductFamilyKey = productFamilyKey;
        result = iProductFamilyParentNode.LoadByKey();
        //if product family not existed
        if ((!result.IsSuccess) && (result == Result.NoDataFound))
        {
          OpenMessageBox("Error add sub Product Family.");
          return result;
        }

        prodFamGroupName = iProductFamilyParentNode.Name;
      }

      // The name is validated as the parent name with periods turned into underscores, then "_",
      // then the child name. Parent "Sales.East" and child "Retail" are checked as
      // "Sales_East_Retail"; with key -1 the parent part is empty and "_Retail" is checked.
      IProductFamily iProductFamilyAddNode = (IProductFamily)CompList.GetByID(NewProductFamilyID);

      //if product family not existed
      result = ValidateProductFamilyName(prodFamGroupName.Replace('.', '_') + "_" + iProductFamilyAddNode.Name);
      // For agencies other than WELRIRIX, compared without case, the new entry is flagged as an
      // enhancement family. This happens before the validation result is tested, so the flag is
      // set even when the name is rejected.
      if (Welririx.Core.ServerApplication.AgencyName.ToUpper() != "WELRIRIX")
      {
        iProductFamilyAddNode.IsEnhancementFamily = true;
      }

      // ValidateProductFamilyName reports every rejection as NoDataFound, so only a plain success
      // reaches the insert.
      if (result.IsSuccess && !result.IsNoDataFound)
      {

        //Appending the product family group name to the beginning of the product family name.
        iProductFamilyAddNode.Name = prodFamGroupName + "." + iProductFamilyAddNode.Name;

        // Load on the full name is an existence test, so in the example "Sales.East.Retail" is
        // looked up. NoDataFound means the name is free; anything else yields the "already
        // existed" message.
        result = iProductFamilyAddNode.Load();
        if (result.IsNoDataFound)
        {
          result += iProductFamilyAddNode.BeginTransaction();

          try
          {
            result = iProductFamilyAddNode.Add();

            if (result.IsSuccess)
            {
              result += iProductFamilyAddNode.CommitTransaction();

              // The new key overwrites the parent key in the field, so CloseModalView and the
              // saved state now carry the new family's key.
              productFamilyKey = (int)iProductFamilyAddNode.PrimaryKey;
            }
            else
            {
              result += iProductFamilyAddNode.RollBackTransaction();
            }
          }
          catch (Exception ex)
          {
            // Any exception rolls back, shows the error box and appends an error-severity Result,
            // which also stops the close below.
            result += iProductFamilyAddNode.RollBackTransaction();

            OpenErrorBox(ex);
            result += new Result(0L, ResultSeverity.Error, string.Empty);
          }

          // The modal closes only after a committed insert; on failure it stays open with the
          // error shown.
          if (result.IsSuccess)
          {
            result = result + CloseModalView(true, DisplayText, productFamilyKey);
          }
        }
        else
        {
          SetValidationMessage(GetDecoratedName(ProductFamilyNameEditBoxID), "Product family already existed.");
        }
      }
      else if (iProductFamilyAddNode.Name.Trim().IndexOf(" ") != -1)
      {
        // These branches test the child name alone, in the same order as
        // ValidateProductFamilyName: an inner space, then only digits and spaces, then a leading
        // number. Any other rejection is reported as a reserved word.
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

      return result;
    }


    // CR 9.2 - Cancel button should close the window
    public override Result DefaultCancelRule()
    {
      //Close the popup window.
      return CloseModalView(true, DisplayText, -1);

    }

    /// <summary>
    /// Hands the license picker to SystemPopupSearch with this class name and the
    /// SystemLicenseValue property path. The picked value comes back through
    /// OnSystemLicensePopupClosed.
    /// </summary>
    public Result OnSystemLicensePopup()
    {
      Result result = Result.Success;
      result += SystemPopupSearch(ProductFamilyClass, "ProductFamily.SystemLicenseValue", new EventDelegate(OnSystemLicensePopupClosed));
      return result;
    }

    public Result OnSystemLicensePopupClosed(params object[] args)
    {
      Result result = Result.Success;

      // The picker's returned arguments are passed unchanged to SystemPopupClosed.
      result += SystemPopupClosed(args);

      return result;

    }

    /// <summary>
    /// After the base checks pass, the rules run in order, and each later one is skipped once
    /// isValid is false, so only the first broken rule sets a message. Messages come from local
    /// resources; if a string fails to load, the check still fails but no message is set.
    /// </summary>
    protected bool ValidatePageControls()
    {
      bool isValid = true;
      Result result = Result.Success;
      String msg = null;
      if (base.ValidatePageControls())
      {
        IProductFamily iProductFamilyAddNode = (IProductFamily)CompList.GetByID(NewProductFamilyID);

        if (!CurrentUser.HasAccess(1807) &&
          iProductFamilyAddNode.Name.ToUpper().Equals("WELRIRIX"))
        {
          result = LoadLocalString(ref msg, "No_Welririx_Validation_Message");
          if (result.IsSuccess)
          {
            SetValidationMessage(ProductFamilyNameEditBoxID, msg);
          }
          isValid = false;
        }

        if (isValid)
        {
          //Make sure the name does not contain a period.
          int periodIndex = iProductFamilyAddNode.Name.IndexOf(".");

          if (periodIndex >= 0)
          {
            result = LoadLocalString(ref msg, "No_Period_Validation_Message");
            if (result.IsSuccess)
            {
              SetValidationMessage(ProductFamilyNameEditBoxID, msg);
            }
            isValid = false;
          }
        }

        //Check that the product Family name contains no spaces
        if (isValid)
        {
          Regex regEx;
          regEx = new Regex("[ ]+");
          // The name is not trimmed here, unlike in ValidateProductFamilyName, so a leading or
          // trailing space also fails.
          if (regEx.IsMatch(iProductFamilyAddNode.Name))
          {
            result = LoadLocalString(ref msg, "No_Space_Validation_Message");
            if (result.IsSuccess)
            {
              SetValidationMessage(ProductFamilyNameEditBoxID, msg);
            }

            isValid = false;
          }
        }

        //Check the name starts with a number.
        if (isValid)
        {
          Regex regEx;
          // Only an ASCII digit 0-9 at the start matches, as in "2Sales".
          regEx = new Regex(@"^[0-9]");

          if (regEx.IsMatch(iProductFamilyAddNode.Name))
          {
            result = LoadLocalString(ref msg, "No_Leading_Numbers_Validation");
            if (result.IsSuccess)
            {
              SetValidationMessage(ProductFamilyNameEditBoxID, msg);
            }
            isValid = false;
          }
        }

        //Check to make sure the prod fam name doesn't contain a <letter><digit>_ or <letter><digit>- pattern
        if (isValid)
        {
          Regex regEx;
          // The pattern is unanchored, so a letter, a digit and an underscore or hyphen in
          // sequence anywhere fail the name. "X9_Core" matches on "X9_", while "Core_X9" does not.
          // The failure message is the literal "Not Valid" rather than a resource string.
          regEx = new Regex(@"([A-Za-z][0-9][_-])+");

          if (regEx.IsMatch(iProductFamilyAddNode.Name))
          {
            //InvalidPFName is Not Valid
            SetValidationMessage(ProductFamilyNameEditBoxID, "Not Valid");
            isValid = false;
          }
        }

        //SR100346197 - Check that prodFamName + namespace<30 chars
        if (isValid && (productFamilyKey != -1))
        {
          // The parent is loaded again to measure the full name. Parent "Sales" (5) plus "." plus
          // a 24-character child gives 30 and passes, while a 25-character child gives 31 and
          // fails. If the parent load fails, the length check is skipped.
          IProductFamily iProductFamilyParentNode = (IProductFamily)ServerApplication.NewComponent(ProductFamilyClass, null, CurrentUser);

          iProductFamilyParentNode.ProductFamilyKey = productFamilyKey;

          result = iProductFamilyParentNode.LoadByKey();

          if (result.IsSuccess)
          {
            String namespaceName = iProductFamilyParentNode.Name + "." + iProductFamilyAddNode.Name;
            if (namespaceName.Length > 30)
            {
              //Message = Name of the product family must not exceed 30 characters
              result = LoadLocalString(ref msg, "Product_Family_Name_To_Long");
              if (result.IsSuccess)
              {
                SetValidationMessage(ProductFamilyNameEditBoxID, msg);
              }
              isValid = false;
            }
          }
        }
      }
      else
      {
        isValid = false;
      }

      return isValid;
    }

    /// <summary>
    /// Access right 1807 enables the owner box. Without it, the owner box is disabled and the
    /// system license box, if found, is hidden.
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
    /// The resource id serves both as the key and as the starting value of the ref string that
    /// LoadLocalString fills.
    /// </summary>
    private string GetLocalString(string ResourceId)
    {
      string rStr = ResourceId;
      LoadLocalString(ref rStr, rStr);

      return rStr;
    }

    /// <summary>
    /// Validate the product family name
    /// </summary>
    /// <param name="prodFamName">product family name</param>
    /// <returns>if name is valid</returns>
    private Result ValidateProductFamilyName(string prodFamName)
    {
      Result result = Result.Success;
      // Here the input is the combined underscore name built in SaveData. Outer spaces are trimmed
      // before the search, and an inner space rejects the name at once with NoDataFound.
      if (prodFamName.Trim().IndexOf(" ") != -1)
      {
        result = Result.NoDataFound;
        return result;
      }

      bool isReservedWord = false;

      // A hit in either reserved-word list rejects the name. The digit check below runs anyway and
      // can only keep NoDataFound.
      isReservedWord = MetaDataApplet.IsReservedWord(prodFamName) || MetaDataApplet.IsCSharpReservedWord(prodFamName);

      if (isReservedWord)
      {
        result = Result.NoDataFound;
      }


      //If the product name starts with a number then it is invalid.
      if (System.Text.RegularExpressions.Regex.IsMatch(prodFamName, @"^[0-9 ]+$") || Char.IsNumber(prodFamName[0]))
      {
        // The name is rejected when it is made only of digits and spaces, or when its first
        // character is numeric. With a parent prefix, that first character comes from the parent
        // name.
        result = Result.NoDataFound;
      }

      return result;
    }
    #endregion
  }
}
