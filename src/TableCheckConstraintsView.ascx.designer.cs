namespace Welririx.MetaData {
    /// <summary>
    /// This is the TableCheckConstraintsView class.
    /// </summary>
    ///
    public abstract class TableCheckConstraintsView : System.Web.UI.UserControl {
        protected Welririx.UI.Web.Controls.GridColumn CheckConstraintKeyColumn;
        protected Welririx.UI.Web.Controls.GridColumn CommonIDColumn;
        protected Welririx.UI.Web.Controls.GridColumn DescriptionColumn;
        protected Welririx.UI.Web.Controls.GridColumn NameColumn;
        protected Welririx.UI.Web.Controls.GridColumn StatementColumn;
        protected Welririx.UI.Web.Controls.GridColumn AddedByColumn;
        protected Welririx.UI.Web.Controls.GridColumn DateAddedColumn;
        protected Welririx.UI.Web.Controls.GridColumn LastModifiedByColumn;
        protected Welririx.UI.Web.Controls.GridColumn DateLastModifiedColumn;
        protected Welririx.UI.Web.Controls.Grid TableCheckConstraintsGrid;
        protected Welririx.UI.Web.Controls.GridColumn OldKeyColumn;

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
            this.Load += new System.EventHandler(this.Page_Load);
        }
    }
}
