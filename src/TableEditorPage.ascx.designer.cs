using System;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.MetaData {
    /// <summary>
    /// This is the TableEditorPage class.
    /// </summary>
    ///
    public abstract class TableEditorPage : System.Web.UI.UserControl {
        protected Welririx.UI.Web.Controls.EditBox NameEditBox;
        protected Welririx.UI.Web.Controls.EditBox CommonIDEditBox;
        protected Welririx.UI.Web.Controls.DropDownBox TypeDropDownBox;
        protected Welririx.UI.Web.Controls.EditBox DescriptionBox;
        protected Welririx.UI.Web.Controls.EditBox RemarksBox;
        protected Welririx.UI.Web.Controls.CheckBox DeploymentCheckBox;
        protected Welririx.UI.Web.Controls.CheckBox RequiresLicenseCheckBox;
        protected Welririx.UI.Web.Controls.EditBox SystemLicenseEditBox;
        protected Welririx.UI.Web.Controls.CheckBox NullRecCheckBox;
        protected Welririx.UI.Web.Controls.CheckBox ReadyForReleaseCheckBox;
        protected Welririx.UI.Web.Controls.EditBox TableSystemLicenseEditBox;

        private void Page_Load(object sender, System.EventArgs e) {
        }

        /// <summary>
        /// This method overrides System.Web.UI.UserControl
        /// </summary>
        protected override void OnInit(System.EventArgs e) {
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
        private void InitializeComponent() {
            this.Load += new EventHandler(this.Page_Load);
        }
    }
}
