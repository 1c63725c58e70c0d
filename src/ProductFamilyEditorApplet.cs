/*
 * Loads one product family into a contained editing view and saves a renamed family back.
 * ShowAppletView clears the component list, loads the family by key and stores it under
 * ProductFamilyID. It then swaps in the view and shows only the last dot-separated segment of the
 * name. DisplayText, SaveData, ValidatePageControls and ApplyUserPermissions all read the family
 * back from that list. SaveData validates the page, joins the entered segment onto the stored
 * prefix, checks the segment against spacing, reserved-word and numeric rules, and updates the
 * record inside a transaction.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;

using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;


namespace Welririx.MetaData
{
	/// <summary>
	/// Summary description for ProductFamilyEditor.
	/// </summary>
	public class ProductFamilyEditorApplet : ContainedVisualApplet
	{
		#region Constants
		
		/// <summary>
		/// Class moniker handed to ServerApplication.NewComponent when ShowAppletView creates the
		/// family component.
		/// </summary>
		private const string ProductFamilyClass =				   "Welririx.MetaData.ProductFamily";

		/// <summary>
		/// Key under which the loaded family sits in CompList; every method that reads the family
		/// looks it up with this ID, so ShowAppletView must have run first.
		/// </summary>
		private const string ProductFamilyID =					   "ProductFamily";

		private const string ProductFamilyNameEditBoxID =		   "ProductFamilyName";

		private const string ProductFamilyOwnerEditBoxID =		   "ProductFamilyOwner";

		private const string NoWelririxValidationMessage =		   "Product Family Name cannot be \"Welririx\"";

		private const string NoPeriodValidationMessage =		   "Product Family Name cannot contain a \".\"";

		/// <summary>
		/// Error code carried by the Invalid results that SaveData returns when validation rejects
		/// the input.
		/// </summary>
		private const int ValidationError = 1;


		#endregion Constants



		#region Indexers
		#endregion Indexers

		#region Getters/Setters

		public string DisplayText
		{
			get
			{
				string returnValue      = "";
				// Returns an empty string while no family is registered, for example before
				// ShowAppletView has loaded one.
				IProductFamily product  = (IProductFamily)CompList.GetByID(ProductFamilyID);
		
				if (product != null)
				{
                    returnValue = product.Name;
				}

				return returnValue;	

			}
		}

		public MetaDataTreeNodeType NodeType
		{

			get
			{
				// returns the node type that this Applet is associated with.

				return MetaDataTreeNodeType.ProductFamilyNode;
			}

		}

        public bool CouldHaveChildren
        {
            get { return true; }
        }
	
		#endregion Getters/Setters

		#region Fields

        /// <summary>
        /// Holds the key last passed to ShowAppletView and stays -1 until a family has been shown.
        /// </summary>
        private int productFamilyKey = -1;

		#endregion Fields

		#region Methods
		public ProductFamilyEditorApplet()
		{
		}

		public override Result InitView()
		{
			Result result = Result.Success;
		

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
				return PagePath + "/ProductFamilyEditor.ascx";
			}
		}

		/// <summary>
		/// Permissions are applied only after the base load succeeds, because ApplyUserPermissions
		/// reads the family from CompList and sends commands to the page.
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
		/// Runs the base defaults, empties the component list, then runs the base defaults again on
		/// the empty list; each later step runs only if the step before it succeeded.
		/// </summary>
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

		public Result ShowAppletView(int productFamilyKey)
		{
			Result result = Result.Success;

			// Clearing the list and resetting defaults first drops any family shown earlier, so
			// only the newly loaded one is found under ProductFamilyID.
			CompList.Clear();
			result += SetDefaultValues();
            
            this.productFamilyKey = productFamilyKey;
			

			IProductFamily product = (IProductFamily)ServerApplication.NewComponent(ProductFamilyClass, null, CurrentUser);
			product.ProductFamilyKey = productFamilyKey;
			product.LoadByKey();

			AddComponent(product, ProductFamilyID);


			result += SwapView("MetaDataView", PagePath + "/ProductFamilyEditor.ascx");


			string productName = product.Name;

			// Only the text after the last period is editable; for example "Sales.Orders" shows
			// "Orders", while a name with no period is shown whole.
			productName = productName.IndexOf(".") > -1 ? productName.Substring(productName.LastIndexOf(".") + 1) : productName;
			SetControlValueContaining(ProductFamilyNameEditBoxID, productName);

			return result;
		}

		public Result SaveData()
		{
			Result result			= Result.Success;


			// A failed page validation returns before the component is touched, so the family name
			// is left unchanged.
			if (!ValidatePageControls())
			{
				return new Result(this, ValidationError, ResultSeverity.Invalid, "The page could not be validated.");
			}

	
			IProductFamily productFamily	= (IProductFamily)CompList.GetByID(ProductFamilyID);

			
			/////////////////////////////////////////////////////////////////////////
			// Set the new product family name to the component
			/////////////////////////////////////////////////////////////////////////
			string productFamilyName = SetNewProductFamilyName(productFamily);			


			//
			// Look for unsupported characters in the Product Family Name: for e.g. spaces, reserved key-words
			//
			result = ValidateProductFamilyName(productFamilyName);



			// ValidateProductFamilyName rejects a name by returning NoDataFound, not a failure, so
			// both flags are tested. On rejection the component's Name has already been changed in
			// memory by SetNewProductFamilyName, but it is not written to the database.
			if (result.IsSuccess && !result.IsNoDataFound)
			{
				/////////////////////////////////////////////////////////////////////////
				// Enhancement owned by 'Welririx' cannot be removed from permission controls
				/////////////////////////////////////////////////////////////////////////
				if (productFamily.IsEnhancementFamily && productFamily.Owner.ToUpper() == "WELRIRIX")
				{
					// An enhancement family owned by the reserved owner name is refused: the
					// message goes on the owner box and an Invalid result with no text is
					// returned.
					SetValidationMessage(GetDecoratedName(ProductFamilyOwnerEditBoxID), "Invalid Owner.");
					result = new Result(this, ValidationError, ResultSeverity.Invalid, string.Empty);
				}
				else
				{
					// The update is committed only when Update reports success and is rolled back
					// on a failed result or an exception; an exception also opens the error box
					// and adds an Error result.
					productFamily.BeginTransaction();

					try
					{
						result = productFamily.Update();
						if (result.IsSuccess)
							productFamily.CommitTransaction();
						else
							productFamily.RollBackTransaction();
					}
					catch (Exception e)
					{
						productFamily.RollBackTransaction();
						OpenErrorBox(e);
						result += new Result(0L, ResultSeverity.Error, string.Empty);
					}
				}
			}
			else
			{
				//
				// check for validations to display tootltip and 'Update' spinner
				//
				if (productFamilyName.Trim().IndexOf(" ") != -1)
				{
					// Picks one message in the same order that ValidateProductFamilyName checks.
					// Trim lets leading and trailing spaces pass, so "Order Items" is flagged here
					// but " Orders " is not.
					SetValidationMessage(GetDecoratedName(ProductFamilyNameEditBoxID), "No spaces allowed.");
				}
				else if (Regex.IsMatch(productFamilyName,"^[0-9 ]+$"))
				{
					// Reached only by names with no inner space, such as "123" or " 42 ", which
					// are all digits and spaces.
					SetValidationMessage(GetDecoratedName(ProductFamilyNameEditBoxID), "Product Family Name should have at least one character.");
				}
				else if (Char.IsNumber(productFamilyName[0]))
				{
					// Catches names like "9Lives"; Char.IsNumber also accepts non-ASCII numeric
					// characters.
					SetValidationMessage(GetDecoratedName(ProductFamilyNameEditBoxID), "Product Family Name cannot begin with a number.");
				}
				else
				{
					// The last remaining cause of rejection is a reserved word from either list
					// checked by MetaDataApplet.
					SetValidationMessage(GetDecoratedName(ProductFamilyNameEditBoxID), "No database reserved words allowed.");
				}
			}
				
			return result;
		}

        #endregion Overrides

        #endregion Private Methods

        #region Public Methods

		/// <summary>
		/// We append the "Product Family Name" from page with the "Owning Product Family Name" to 
		/// get the "Fully-Qualifed Product Family Name"
		/// </summary>
		/// <param name="productFamily"></param>
		private string SetNewProductFamilyName(IProductFamily productFamily)
		{
			string enteredProductFamilyName					= GetControlValContaining<string>(ProductFamilyNameEditBoxID);
			string productFamilyName						= productFamily.Name;   // we have to get this from the base record... not the data record
			string updatedOrInsertedProductFamilyName		= enteredProductFamilyName;

			if (productFamilyName.IndexOf(".") > -1)
			{
				// Keeps the stored prefix and replaces only the last segment: stored
				// "Parent.Child" with entered "New" becomes "Parent.New", while a stored name with
				// no period becomes just "New".
				updatedOrInsertedProductFamilyName = string.Format("{0}.{1}", productFamilyName.Substring(0, productFamilyName.LastIndexOf(".")), enteredProductFamilyName);
			}

			productFamily.Name = updatedOrInsertedProductFamilyName;

			// Returns the entered segment rather than the full name, so the rules in
			// ValidateProductFamilyName apply to the segment only.
			return enteredProductFamilyName;
		}

        public Result OnDataChanged()
		{
			Result result				= Result.Success;

			// Any data change asks the parent applet to enable its save button.
			CallParentDelegate("EnableSaveButton", true);

			return result;
		}

		public Result OnSystemLicensePopup()
		{
			Result  result		= Result.Success;

			string  controlName	= GetDecoratedName("SystemLicenseEditBox");
			string  text		= "";


			//
			// Pass the current license text rather than a null string to the Multi-license applet.
			if (!controlName.Equals(string.Empty))
			{
                // Reads the license text posted by the client under the control's decorated name,
                // so the popup opens with the current value.
                text = (string)VContext.ControlValues[controlName];
			}

            // When the popup closes, OnSystemLicensePopupClosed receives its return values.
            result = CallChildApplet("Welririx.Metadata.MultiLicensePopupApplet",
                                     new EventDelegate(OnSystemLicensePopupClosed),
                                     text);

			return result;
		}

		public Result OnSystemLicensePopupClosed(params object[] args)
		{
			Result      result             = Result.Success;

			// Writes back only when the first argument is a string, and writes to the control that
			// raised the event; otherwise result stays Success.
			if (args.Length > 0 && args[0] is string)
			{
                result = SetControlValue(VContext.SourceID, (string)args[0]);
			}
			if (result.IsSuccess)
			{
				// Focus returns to the source control only if writing the value succeeded.
				result = Page.AddCommand(
                            new Welririx.UI.Web.Controls.CmdSetFocus(VContext.SourceID));
			}

			return result;
		}

		#endregion Public Methods

		#region Validation

        /// <summary>
        /// The two name checks run only after the base validation passes; each sets its own
        /// message, so both can appear at once.
        /// </summary>
        protected bool ValidatePageControls()
        {
            bool result = true;

            if (base.ValidatePageControls())
            {
            
                IProductFamily product	= (IProductFamily)CompList.GetByID(ProductFamilyID);
	            
                // Users without the enhancement-family access item may not use the name "WELRIRIX"
                // in any letter case.
                if (!CurrentUser.HasAccess(Welririx.Security.AccessItem.CreateNonPublishedEnhancementFamilies) 
                    && GetControlValContaining<string>(ProductFamilyNameEditBoxID).ToUpper().Equals("WELRIRIX"))
                {
                    // The name is upper-cased and compared whole, so the reserved name in any
                    // letter case fails, while a longer name that contains it passes.
                    SetValidationMessage(ControlDecorator + ProductFamilyNameEditBoxID, NoWelririxValidationMessage);
                    result = false;
                }

                //
                // Validation for product family name may not contain a period.
                //
                string prodFamilyName = GetControlValContaining<string>(ProductFamilyNameEditBoxID);
                // A period is barred because the family name uses its last period to split the
                // prefix from the editable segment; a period in the entered text would move that
                // split.
                if (prodFamilyName.IndexOf(".") >= 0)
                {
                    SetValidationMessage(ControlDecorator + ProductFamilyNameEditBoxID, NoPeriodValidationMessage);
                    result = false;
                }
            }
            else
            {
                result = false;
            }

            return result;
        }

		#endregion Validation
       
		#region Permissions

		/// <summary>
		/// Changes controls only for users who lack the enhancement-family access item; users who
		/// have it keep every control as it is.
		/// </summary>
		protected Result ApplyUserPermissions()
		{
			Result result = Result.Success;

			IProductFamily productFamily	= (IProductFamily)CompList.GetByID(ProductFamilyID);
	

			// For families owned by "WELRIRIX", users without the access item get the name and
			// owner boxes disabled, and the license popup is suppressed while disabled.
			if (productFamily.Owner.ToUpper().CompareTo("WELRIRIX") == 0 &&
				!CurrentUser.HasAccess(Welririx.Security.AccessItem.CreateNonPublishedEnhancementFamilies))
			{
				result += Page.AddCommand(
                    new Welririx.UI.Web.Controls.CmdSetControlAttribute(
                        ControlDecorator + ProductFamilyNameEditBoxID, "enabled", false));
				result += Page.AddCommand(
                    new Welririx.UI.Web.Controls.CmdSetControlAttribute(
                        ControlDecorator + ProductFamilyOwnerEditBoxID, "enabled", false));


                EditBox systemLicenseTypeEditBox = (EditBox)FindControl("SystemLicenseEditBox");
                if (systemLicenseTypeEditBox != null)
                {
                    systemLicenseTypeEditBox.ShowPopupWhenDisabled = false;
                }
			}

			// For families with any other owner, users without the access item do not get the
			// license box at all.
			if (productFamily.Owner.ToUpper().CompareTo("WELRIRIX") != 0 &&
				!CurrentUser.HasAccess(Welririx.Security.AccessItem.CreateNonPublishedEnhancementFamilies) )
			{
				EditBox systemLicenseTypeEditBox = (EditBox)FindControl("SystemLicenseEditBox");
				if (systemLicenseTypeEditBox != null)
				{
					systemLicenseTypeEditBox.Visible = false;
				}
			}
			return result;
		}

        #endregion Permissions

        /// <summary>
        /// Signals rejection with Result.NoDataFound. The space check returns at once, and the
        /// later checks can only overwrite the result with NoDataFound. For example, "1abc" passes
        /// the space and reserved-word checks but fails the leading-digit test.
        /// </summary>
        private Result ValidateProductFamilyName(string prodFamName)
        {
            Result result = Result.Success;

            //
            // Look for unsupported characters in the Product Family Name: for e.g. spaces, reserved key-words
            //
            // Look for spaces in the name
            if (prodFamName.Trim().IndexOf(" ") != -1)
            {
                result = Result.NoDataFound;
                return result;
            }

            bool IsReservedWord = false;
            IsReservedWord = MetaDataApplet.IsReservedWord(prodFamName) ||
                MetaDataApplet.IsCSharpReservedWord(prodFamName);


            if (IsReservedWord)
            {
                result = Result.NoDataFound;
            }

            //
            // Check if the string is all numeric or begins with a number
            //
            if (Regex.IsMatch(prodFamName, "^[0-9 ]+$") || Char.IsNumber(prodFamName[0]))
            {
                result = Result.NoDataFound;
            }
        
            return result;
        }

        #endregion Methods

    }
}
