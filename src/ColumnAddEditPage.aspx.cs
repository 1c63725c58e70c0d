/*
 * Holds the server controls of a form for a database column's properties (name, SQL type, length,
 * scale, precision, default, nullability) and its display properties, plus a grid of check
 * constraints and a navigation bar. Most controls are re-exposed through internal read-only
 * properties, so other types in the same assembly can read and set them without going through the
 * protected fields. Initialization only subscribes an empty Load handler, so the page itself fills
 * no control and validates nothing.
 */
using System;
using System.Web;
using System.Web.UI;
using Welririx.Core;
using Welririx.UI.Web.Controls;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.MetaData;

namespace Welririx.MetaData
{
	/// <summary>
	/// Summary description for ColumnAddEditPage.
	/// </summary>
	public class ColumnAddEditPage : Welririx.UI.Web.Controls.InfoViewerPage
	{
		/// <summary>
		/// ASP.NET assigns each of these protected fields from the markup control whose ID matches
		/// the field name; a field with no matching control stays null, and so does the property
		/// that returns it.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox NameEditBox;
		protected Welririx.UI.Web.Controls.EditBox CommonIDEditBox;
		protected Welririx.UI.Web.Controls.DropDownBox SqlTypeDropDownBox;
		protected Welririx.UI.Web.Controls.EditBox LengthEditBox;
		protected Welririx.UI.Web.Controls.EditBox DefaultValueEditBox;
		protected Welririx.UI.Web.Controls.EditBox DescriptionEditBox;
		protected Welririx.UI.Web.Controls.EditBox RemarksEditBox;
		protected Welririx.UI.Web.Controls.CheckBox RequiredCheckBox;
		protected Welririx.UI.Web.Controls.GroupBox ColumnPropertiesGroupBox;
		protected Welririx.UI.Web.Controls.GroupBox DisplayPropertiesGroupBox;
		protected Welririx.UI.Web.Controls.DropDownBox DomainDropDownBox;
		protected Welririx.UI.Web.Controls.EditBox ShortTitleEditBox;
		protected Welririx.UI.Web.Controls.EditBox LongTitleEditBox;
		protected Welririx.UI.Web.Controls.EditBox DisplayDescriptionEditBox;
		protected Welririx.UI.Web.Controls.EditBox CriteriaSearchOrderEditBox;
		protected Welririx.UI.Web.Controls.EditBox GridSearchOrderEditBox;
		/// <summary>
		/// Only the grid has an internal wrapper, CheckConstraintsControl; none of the grid column
		/// fields declared here is exposed by a property in this class.
		/// </summary>
		protected Welririx.UI.Web.Controls.Grid CheckConstraintsGrid;
		protected Welririx.UI.Web.Controls.GridColumn CommonIDColumn;
		protected Welririx.UI.Web.Controls.GridColumn descriptionColumn;
		protected Welririx.UI.Web.Controls.GridColumn EnumCollectionColumn;
		protected Welririx.UI.Web.Controls.GridColumn AddedByColumn;
		protected Welririx.UI.Web.Controls.GridColumn DateAddedColumn;
		protected Welririx.UI.Web.Controls.GridColumn ModifiedByColumn;
		protected Welririx.UI.Web.Controls.GridColumn ModifiedDateTimeColumn;
		/// <summary>
		/// DataScaleEditBox, DataPrecisionEditBox, button1, button2 and lbPrecsion get no internal
		/// property in this class, unlike the other edit boxes and check boxes.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox DataScaleEditBox;
		protected Welririx.UI.Web.Controls.EditBox DataPrecisionEditBox;
		protected Welririx.UI.Web.Controls.CheckBox NullableCheckBox;
		protected Welririx.UI.Web.Controls.CheckBox DeploymentCheckBox;
		protected Welririx.UI.Web.Controls.Button button1;
		protected Welririx.UI.Web.Controls.Button button2;
		protected Welririx.UI.Web.Controls.Label lbPrecsion;
    protected NavigationBar NavigationBar;

		/// <summary>
		/// Each internal property returns its field directly and has no setter, so callers get the
		/// page's own control instance and can change its state, but cannot replace the control.
		/// </summary>
		internal NavigationBar NavBar
		{
			get { return NavigationBar; }
		}

		internal Welririx.UI.Web.Controls.Grid CheckConstraintsControl
		{
			get { return CheckConstraintsGrid; }
		}

		internal Welririx.UI.Web.Controls.DropDownBox DomainDropDownBoxControl
		{
			get { return DomainDropDownBox; }
		}

		internal Welririx.UI.Web.Controls.EditBox NameEditBoxControl
		{
			get { return NameEditBox; }
		}

		internal Welririx.UI.Web.Controls.EditBox CommonIDEditBoxControl
		{
			get { return CommonIDEditBox; }
		}

		internal Welririx.UI.Web.Controls.DropDownBox SqlTypeDropDownBoxControl
		{
			get { return SqlTypeDropDownBox; }
		}

		internal Welririx.UI.Web.Controls.EditBox LengthEditBoxControl
		{
			get { return LengthEditBox; }
		}

		internal Welririx.UI.Web.Controls.EditBox DefaultValueEditBoxControl
		{
			get { return DefaultValueEditBox; }
		}

		internal Welririx.UI.Web.Controls.EditBox DescriptionEditBoxControl
		{
			get { return DescriptionEditBox; }
		}

		internal Welririx.UI.Web.Controls.EditBox RemarksEditBoxControl
		{
			get { return RemarksEditBox; }
		}

		internal Welririx.UI.Web.Controls.CheckBox RequiredCheckBoxControl
		{
			get { return RequiredCheckBox; }
		}
 
		internal Welririx.UI.Web.Controls.EditBox ShortTitleEditBoxControl
		{
			get { return ShortTitleEditBox; }
		}

		internal Welririx.UI.Web.Controls.EditBox LongTitleEditBoxControl
		{
			get { return LongTitleEditBox; }
		}

		internal Welririx.UI.Web.Controls.EditBox DisplayDescriptionEditBoxControl
		{
			get { return DisplayDescriptionEditBox; }
		}

		internal Welririx.UI.Web.Controls.EditBox CriteriaSearchOrderEditBoxControl
		{
			get { return CriteriaSearchOrderEditBox; }
		}

		internal Welririx.UI.Web.Controls.EditBox GridSearchOrderEditBoxControl
		{
			get { return GridSearchOrderEditBox; }
		}
		internal Welririx.UI.Web.Controls.CheckBox NullableCheckBoxControl
		{
			get { return NullableCheckBox; }
		}
		internal Welririx.UI.Web.Controls.CheckBox DeploymentCheckBoxControl
		{
			get { return DeploymentCheckBox; }
		}
	
		#region Web Form Designer generated code
		/// <summary>
		/// Calls InitializeComponent before base.OnInit so that Page_Load is subscribed to Load
		/// before the base page raises Init and moves on to later stages.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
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

		/// <summary>
		/// With an empty body, the Load event leaves every control as the markup or its callers set
		/// it.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
        }
        
	}
}
