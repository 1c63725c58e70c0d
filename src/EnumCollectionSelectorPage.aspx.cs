using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using Welririx.UI.Web.Controls;

namespace Welririx.MetaData
{
    /// <summary>
    /// Modal page that holds the enumeration collection tree and its navigation bar.
    /// </summary>
    public class EnumCollectionSelectorPage: Welririx.UI.Web.Controls.Page
    {
        protected Tree EnumCollectionTree;
        protected Label EnumCollectionListLabel;
        protected GroupBox EnumCollectionSelectorGroupBox;
        protected NavigationBar NavigationBar;
        /// <summary>
        /// Gives the applet access to the protected navigation bar.
        /// </summary>
        internal NavigationBar NavBar
        {
            get { return NavigationBar; }
        }

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Put user code to initialize the page here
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
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ID = "ColumnCheckConstraintAddEditPage";

            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion
    }
}
