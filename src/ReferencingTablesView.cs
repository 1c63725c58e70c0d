namespace Welririx.MetaData
{
	using System;
	using System.Web.UI.WebControls;
	using System.Web.UI;
	using Welririx.UI.Web.Controls;

	/// <summary>
	///		Summary description for ReferencingTablesView.
	/// </summary>
	public abstract class ReferencingTablesView : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.GridColumn CommonIDColumn;
		protected Welririx.UI.Web.Controls.GridColumn ColumnKeyColumn;
		protected Welririx.UI.Web.Controls.GridColumn gridColumn1;
		protected Welririx.UI.Web.Controls.GridColumn CheckConstraintsColumn;
		protected Welririx.UI.Web.Controls.GridColumn ColumnDescription;
		protected Welririx.UI.Web.Controls.GridColumn SqlTypeColumn;
		protected Welririx.UI.Web.Controls.GridColumn LengthColumn;
		protected Welririx.UI.Web.Controls.GridColumn RequiredColumn;
		protected Welririx.UI.Web.Controls.GridColumn RemarksColumn;
		protected Welririx.UI.Web.Controls.GridColumn DefaultValueColumn;
		protected Welririx.UI.Web.Controls.GridColumn AddedByColumn;
		protected Welririx.UI.Web.Controls.GridColumn AddDateTimeColumn;
		protected Welririx.UI.Web.Controls.GridColumn LastModifiedColumn;
		protected Welririx.UI.Web.Controls.GridColumn LastModifiedDateTimeColumn;
		protected Welririx.UI.Web.Controls.GridColumn OldKeyColumn;
		protected Welririx.UI.Web.Controls.GridColumn NullRecordColumn;
		protected Welririx.UI.Web.Controls.Grid Grid;

		private void Page_Load(object sender, System.EventArgs e)
		{}
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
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
	}
}
