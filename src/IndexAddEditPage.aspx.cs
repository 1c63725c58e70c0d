/*
 * Serves as the code-behind of the index dialog page and exposes its controls through internal
 * properties, so IndexAddEditApplet can reach the grid, change the navigation bar and disable the
 * inputs.
 */
using System;
using Welririx.UI.Web.Controls;
using Welririx.Core;

namespace Welririx.MetaData
{
	/// <summary>
	/// The applet reaches this page through base.Page cast to this type, and relies on the
	/// properties below.
	/// </summary>
	public class IndexAddEditPage : Welririx.UI.Web.Controls.InfoViewerPage
	{

        protected Welririx.UI.Web.Controls.EditBox DescriptionEditBox;
        protected Welririx.UI.Web.Controls.EditBox TableEditBox;
        protected Welririx.UI.Web.Controls.EditBox NameEditBox;
        protected Welririx.UI.Web.Controls.EditBox CommonIDEditBox;
        protected Welririx.UI.Web.Controls.Grid LinkedColumnsGrid;
        protected Welririx.UI.Web.Controls.GridColumn ColumnOrderColumn;
        protected Welririx.UI.Web.Controls.GridColumn ColumnNameColumn;
        protected Welririx.UI.Web.Controls.GridColumn ColumnKeyColumn;
        protected Welririx.UI.Web.Controls.GridColumn ReferencedTableColumn;
        protected Welririx.UI.Web.Controls.GridColumn ReferencedColumnColumn;
        protected Welririx.UI.Web.Controls.GridColumn LinkKeyColumn;
        protected Welririx.UI.Web.Controls.CheckBox UniqueFlagCheckBox;
        protected Welririx.UI.Web.Controls.GroupBox IndexPropertiesGroupBox;
        protected Welririx.UI.Web.Controls.NavigationBar NavigationBar;
        protected Welririx.UI.Web.Controls.Button button1;
        protected Welririx.UI.Web.Controls.Button button2;

        /// <summary>
        /// The applet sets a click rule on item 0 of this bar in add mode, and removes that item
        /// when it locks the page.
        /// </summary>
        internal NavigationBar NavBar
        {
            get
            {
                return this.NavigationBar;
            }
        }

        internal Grid LinkedColumnsControl
        {
            get
            {
                return this.LinkedColumnsGrid;
            }
        }

        internal EditBox DescriptionEditBoxControl
        {
            get
            {
                return this.DescriptionEditBox;
            }
        }

        internal EditBox TableEditBoxControl
        {
            get
            {
                return this.TableEditBox;
            }
        }

        internal EditBox NameEditBoxControl
        {
            get
            {
                return this.NameEditBox;
            }
        }

        internal EditBox CommonIDEditBoxControl
        {
            get
            {
                return this.CommonIDEditBox;
            }
        }

        internal CheckBox UniqueFlagCheckBoxControl
        {
            get
            {
                return this.UniqueFlagCheckBox;
            }
        }

		#region Web Form Designer generated code

		/// <summary>
		/// Attached to Load by InitializeComponent and does nothing.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

        /// <summary>
        /// Attaches Page_Load to the Load event before the base init runs.
        /// </summary>
        override protected void OnInit(EventArgs e)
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
	}
}
