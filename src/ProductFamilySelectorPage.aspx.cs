using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core;

namespace Welririx.MetaData
{
	/// <summary>
	/// Summary description for ProductFamilySelectorPage.
	/// </summary>
	public class ProductFamilySelectorPage : Welririx.UI.Web.Controls.Page
	{
	    protected Welririx.UI.Web.Controls.GroupBox ProductFamilySelectorGroupBox;
		protected Welririx.UI.Web.Controls.Tree ProductFamilyTree;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar;

		#region Properties
		internal NavigationBar NavBar
		{
			get { return this.NavigationBar;}
		}

		#endregion Properties

	
		#region Windows Form Designer Event Handlers
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		#endregion
		#region Designer Generated Code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{

            //
            //CODEGEN: This call is required by the ASP.NET Web Form Designer.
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
			this.ID	= "ColumnCheckConstraintAddEditPage";
		    this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion


	}
}
