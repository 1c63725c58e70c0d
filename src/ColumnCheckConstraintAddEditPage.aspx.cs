/*
 * Declares the controls of a form for one column check constraint (column, name, common ID,
 * description, statement, enumeration collection), alongside a check constraint grid and a
 * navigation bar, and exposes most of them through internal read-only properties. Initialization
 * also sets the page ID and subscribes an empty Load handler.
 */
using System;
using System.Web;
using System.Web.UI;
using Welririx.Core;
using Welririx.UI.Web.Controls;
using Welririx.Core.Data;
using Welririx.MetaData;
using Welririx.Core.Business;

namespace Welririx.MetaData
{
	/// <summary>
	/// Summary description for ColumnCheckConstraintAddEditPage.
	/// </summary>
	public class ColumnCheckConstraintAddEditPage : Welririx.UI.Web.Controls.Page
	{
		protected Welririx.UI.Web.Controls.GroupBox ColumnPropertiesGroupBox;
		protected Welririx.UI.Web.Controls.Grid CheckConstraintsGrid;
		protected Welririx.UI.Web.Controls.GridColumn CommonIDColumn;
		protected Welririx.UI.Web.Controls.GridColumn descriptionColumn;
		protected Welririx.UI.Web.Controls.GridColumn EnumCollectionColumn;
		protected Welririx.UI.Web.Controls.GridColumn AddedByColumn;
		protected Welririx.UI.Web.Controls.GridColumn DateAddedColumn;
		protected Welririx.UI.Web.Controls.GridColumn ModifiedByColumn;
		protected Welririx.UI.Web.Controls.GridColumn ModifiedDateTimeColumn;
		/// <summary>
		/// The group box and grid columns above have no wrapper property; each edit box from here
		/// on has one.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox ColumnEditBox;
		protected Welririx.UI.Web.Controls.EditBox DescriptionEditBox;
		protected Welririx.UI.Web.Controls.EditBox NameEditBox;
		protected Welririx.UI.Web.Controls.EditBox CommonIDEditBox;
		protected Welririx.UI.Web.Controls.EditBox StatementEditBox;
		protected Welririx.UI.Web.Controls.EditBox EnumCollectionEditBox;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar;

		internal NavigationBar NavBar
		{
			get { return NavigationBar; }
		}

		/// <summary>
		/// Named EnumCollectionControl rather than following the EditBoxControl pattern of the
		/// other wrappers, but it still returns EnumCollectionEditBox.
		/// </summary>
		internal Welririx.UI.Web.Controls.EditBox EnumCollectionControl
		{
			get { return EnumCollectionEditBox; }
		}

		/// <summary>
		/// Returns the grid field itself, which is null when the markup has no control with the ID
		/// CheckConstraintsGrid.
		/// </summary>
		internal Welririx.UI.Web.Controls.Grid CheckConstraintsGridControl
		{
			get { return CheckConstraintsGrid; }
		}

		internal Welririx.UI.Web.Controls.EditBox ColumnEditBoxControl
		{
			get { return ColumnEditBox; }
		}

		internal Welririx.UI.Web.Controls.EditBox DescriptionEditBoxControl
		{
			get { return DescriptionEditBox; }
		}

		internal Welririx.UI.Web.Controls.EditBox NameEditBoxControl
		{
			get { return NameEditBox; }
		}

		internal Welririx.UI.Web.Controls.EditBox CommonIDEditBoxControl
		{
			get { return CommonIDEditBox; }
		}

		internal Welririx.UI.Web.Controls.EditBox StatementEditBoxControl
		{
			get { return StatementEditBox; }
		}

	
		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs first so the page ID is set and Page_Load is subscribed before
		/// base.OnInit raises Init.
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
			this.ID = "ColumnCheckConstraintAddEditPage";
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// With an empty body, loading the page changes no control.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
        }
    }
}
