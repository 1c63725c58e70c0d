using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using Welririx.UI.Web.Controls;

namespace Welririx.MetaData
{
    /// <summary>
    /// Add and edit page for an enumeration collection; its controls are bound by ID from the
    /// markup.
    /// </summary>
    public class EnumerationGroupingPage : Welririx.UI.Web.Controls.Page
    {
        protected EditBox DescriptionEditBox;
        protected GroupBox EnumerationGroupingPropertiesGroupBox;
        /// <summary>
        /// The validation messages target these controls by the IDs "NameEditBox" and
        /// "CommonIDEditBox".
        /// </summary>
        protected EditBox NameEditBox;
        protected EditBox CommonIDEditBox;
        protected NavigationBar NavigationBar;

        /// <summary>
        /// EnumerationGroupingApplet uses NavBar[0] to point the first button at AddData in add
        /// mode.
        /// </summary>
        internal NavigationBar NavBar
        {
            get { return NavigationBar; }
        }

        internal EditBox CommonIDEditBoxControl
        {
            get { return CommonIDEditBox; }
        }

        internal EditBox DescriptionEditBoxControl
        {
            get { return DescriptionEditBox; }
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
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion
    }
}
