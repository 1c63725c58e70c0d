/*
 * Code-behind for the domain add/edit page. ASP.NET fills the protected control fields from
 * controls with matching IDs in the page markup. The internal properties expose some of these
 * fields to DomainAddEditApplet in the same assembly, which uses them to disable inputs, restrict
 * the check constraint grid and rework the navigation bar. The page holds no logic of its own:
 * Page_Load is empty, and OnInit only attaches it.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web.Services;

namespace Welririx.MetaData
{
	/// <summary>
	/// DomainAddEditApplet casts its Page to this type in InitialLoad and ApplyUserPermissions
	/// before using the accessors below.
	/// </summary>
	public class DomainAddEditPage : Welririx.UI.Web.Controls.Page
	{
		protected Welririx.UI.Web.Controls.EditBox NameEditBox;
		protected Welririx.UI.Web.Controls.EditBox CommonIDEditBox;
		protected Welririx.UI.Web.Controls.DropDownBox SqlTypeDropDownBox;
		protected Welririx.UI.Web.Controls.EditBox LengthEditBox;
		protected Welririx.UI.Web.Controls.EditBox DefaultValueEditBox;
		protected Welririx.UI.Web.Controls.EditBox DescriptionEditBox;
		protected Welririx.UI.Web.Controls.EditBox RemarksEditBox;
		protected Welririx.UI.Web.Controls.CheckBox RequiredCheckBox;
		protected Welririx.UI.Web.Controls.GroupBox DisplayPropertiesGroupBox;
		protected Welririx.UI.Web.Controls.EditBox ShortTitleEditBox;
		protected Welririx.UI.Web.Controls.EditBox LongTitleEditBox;
		protected Welririx.UI.Web.Controls.EditBox DisplayDescriptionEditBox;
		protected Welririx.UI.Web.Controls.EditBox CriteriaSearchOrderEditBox;
		protected Welririx.UI.Web.Controls.EditBox GridSearchOrderEditBox;
		protected Welririx.UI.Web.Controls.Grid CheckConstraintsGrid;
		protected Welririx.UI.Web.Controls.GridColumn CommonIDColumn;
		protected Welririx.UI.Web.Controls.GridColumn descriptionColumn;
		protected Welririx.UI.Web.Controls.GridColumn EnumCollectionColumn;
		protected Welririx.UI.Web.Controls.GridColumn AddedByColumn;
		protected Welririx.UI.Web.Controls.GridColumn DateAddedColumn;
		protected Welririx.UI.Web.Controls.GridColumn ModifiedByColumn;
		protected Welririx.UI.Web.Controls.GridColumn ModifiedDateTimeColumn;
		protected Welririx.UI.Web.Controls.EditBox DataPrecisionEditBox;
		protected Welririx.UI.Web.Controls.EditBox DataScaleEditBox;
		protected Welririx.UI.Web.Controls.GroupBox DomainPropertiesGroupBox;
		/// <summary>
		/// The field name matches the lbPrecsion ID that the applet hides or shows depending on the
		/// selected type.
		/// </summary>
		protected Welririx.UI.Web.Controls.Label lbPrecsion;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar;
		/// <summary>
		/// The applet removes the first item of this bar and changes item 1 when the user lacks
		/// write access.
		/// </summary>
		internal Welririx.UI.Web.Controls.NavigationBar NavBar
		{
			get
			{
				return NavigationBar;
			}
		}
		/// <summary>
		/// Used by the applet to turn off add, edit and delete on the check constraint grid.
		/// </summary>
		internal Welririx.UI.Web.Controls.Grid CheckConstraintsControl
		{
			get
			{
				return CheckConstraintsGrid;
			}
		}
		/// <summary>
		/// This accessor and the ones after it return the inputs that ApplyUserPermissions disables
		/// for read-only users.
		/// </summary>
		internal Welririx.UI.Web.Controls.EditBox NameEditBoxControl
		{
			get
			{
				return NameEditBox;
			}
		}
		internal Welririx.UI.Web.Controls.EditBox CommonIDEditBoxControl
		{
			get
			{
				return CommonIDEditBox;
			}
		}
		internal Welririx.UI.Web.Controls.DropDownBox SqlTypeDropDownBoxControl
		{
			get
			{
				return SqlTypeDropDownBox;
			}
		}
		internal Welririx.UI.Web.Controls.EditBox LengthEditBoxControl
		{
			get
			{
				return LengthEditBox;
			}
		}
		internal Welririx.UI.Web.Controls.EditBox DefaultValueEditBoxControl
		{
			get
			{
				return DefaultValueEditBox;
			}
		}
		internal Welririx.UI.Web.Controls.EditBox DescriptionEditBoxControl
		{
			get
			{
				return DescriptionEditBox;
			}
		}
		internal Welririx.UI.Web.Controls.EditBox RemarksEditBoxControl
		{
			get
			{
				return RemarksEditBox;
			}
		}
		internal Welririx.UI.Web.Controls.CheckBox RequiredCheckBoxControl
		{
			get
			{
				return RequiredCheckBox;
			}
		}
		internal Welririx.UI.Web.Controls.EditBox ShortTitleEditBoxControl
		{
			get
			{
				return ShortTitleEditBox;
			}
		}
		internal Welririx.UI.Web.Controls.EditBox LongTitleEditBoxControl
		{
			get
			{
				return LongTitleEditBox;
			}
		}
		internal Welririx.UI.Web.Controls.EditBox DisplayDescriptionEditBoxControl
		{
			get
			{
				return DisplayDescriptionEditBox;
			}
		}
		internal Welririx.UI.Web.Controls.EditBox CriteriaSearchOrderEditBoxControl
		{
			get
			{
				return CriteriaSearchOrderEditBox;
			}
		}
		internal Welririx.UI.Web.Controls.EditBox GridSearchOrderEditBoxControl
		{
			get
			{
				return GridSearchOrderEditBox;
			}
		}

		/// <summary>
		/// Attached in InitializeComponent; it has no body.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs first, so the Load handler is attached before base
			// initialisation continues.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
