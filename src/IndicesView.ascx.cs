namespace Welririx.MetaData
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.UI.Web.Events;



	/// <summary>
	/// The code-behind only declares the grid and its columns; all data and commands come from
	/// IndicesApplet.
	/// </summary>
	public abstract class IndicesView : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.GridColumn NameColumn;
		protected Welririx.UI.Web.Controls.GridColumn IndexKeyColumn;
		protected Welririx.UI.Web.Controls.GridColumn CommonIDColumn;
		protected Welririx.UI.Web.Controls.GridColumn DescriptionColumn;
		protected Welririx.UI.Web.Controls.GridColumn UniqueColumn;
		protected Welririx.UI.Web.Controls.GridColumn AddedByColumn;
		protected Welririx.UI.Web.Controls.GridColumn AddedDateColumn;
		protected Welririx.UI.Web.Controls.GridColumn LastModifiedByColumn;
		protected Welririx.UI.Web.Controls.GridColumn LastModifiedDateColumn;
		protected Welririx.UI.Web.Controls.Grid IndicesGrid;
		protected Welririx.UI.Web.Controls.GridColumn OldKeyColumn;


		/// <summary>
		/// The handler is empty on purpose; loading and grid state are managed by the applet, not
		/// by the control.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// InitializeComponent must run before base.OnInit so the Load handler is attached before
		/// the control's init events fire.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Forms Designer.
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
	}
}
