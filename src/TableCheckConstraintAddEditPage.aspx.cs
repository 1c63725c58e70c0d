/*
 * Code-behind for the check-constraint add/edit window that TableCheckConstraintApplet opens; the
 * applet holds the logic and reaches these controls through the internal properties. In add mode
 * the applet rebinds the first navigation-bar button to its AddData rule. For tables owned by
 * WELRIRIX, when the user lacks the development access right, it removes that button, sets another
 * to the Close type and disables the five edit boxes exposed below.
 */
using System;
using System.ComponentModel;
using Welririx.UI.Web;
using Welririx.UI.Web.Applet;
using Welririx.UI.Web.Controls;

namespace Welririx.MetaData
{
	/// <summary>
	/// Summary description for TableCheckConstraintAddEditPage.
	/// </summary>
	public class TableCheckConstraintAddEditPage : Welririx.UI.Web.Controls.InfoViewerPage
	{
		protected Welririx.UI.Web.Controls.GroupBox ColumnPropertiesGroupBox;
		protected Welririx.UI.Web.Controls.Grid CheckConstraintsGrid;
		protected Welririx.UI.Web.Controls.GridColumn CommonIDColumn;
		protected Welririx.UI.Web.Controls.GridColumn descriptionColumn;
		protected Welririx.UI.Web.Controls.GridColumn EnumCollectionColumn;
		protected Welririx.UI.Web.Controls.EditBox DescriptionEditBox;
		protected Welririx.UI.Web.Controls.GridColumn AddedByColumn;
		protected Welririx.UI.Web.Controls.GridColumn DateAddedColumn;
		protected Welririx.UI.Web.Controls.GridColumn ModifiedByColumn;
		protected Welririx.UI.Web.Controls.GridColumn ModifiedDateTimeColumn;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar;
		/// <summary>
		/// The applet's validation messages use the IDs NameEditBox, CommonIDEditBox and
		/// StatementEditBox as plain strings, so these IDs must stay as they are.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox NameEditBox;
		protected Welririx.UI.Web.Controls.EditBox CommonIDEditBox;
        protected Welririx.UI.Web.Controls.EditBox StatementEditBox;
		protected Welririx.UI.Web.Controls.EditBox TableEditBox;
        protected Welririx.UI.Web.Controls.Button button1;
        protected Welririx.UI.Web.Controls.Button button2;

		/// <summary>
		/// Index 0 is the Save button, which the applet either rebinds or removes; any later index
		/// refers to the list after that removal.
		/// </summary>
		internal NavigationBar NavBar
		{
			get { return NavigationBar; }
		}
		internal EditBox DescriptionEditBoxControl
		{
			get { return DescriptionEditBox; }
		}

		internal EditBox NameEditBoxControl
		{
			get { return NameEditBox; }
		}

		internal EditBox CommonIDEditBoxControl
		{
			get { return CommonIDEditBox; }
		}

        internal EditBox StatementEditBoxControl
		{
			get { return StatementEditBox; }
		}

		internal EditBox TableEditBoxControl
		{
			get { return TableEditBox; }
		}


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
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			StatementEditBox.TextChanged += new System.EventHandler(this.StatementEditBox_TextChanged);
			this.ID = "ColumnCheckConstraintAddEditPage";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

        /// <summary>
        /// Does nothing. Duplicate statements are caught by the applet's ValidatePageControls,
        /// which compares statements with case and spaces ignored.
        /// </summary>
        private void StatementEditBox_TextChanged(object sender, EventArgs e)
        {

        }
	}
}
