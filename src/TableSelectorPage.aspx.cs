using System;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.MetaData
{
 	public class TableSelectorPage: Welririx.UI.Web.Controls.Page
	{
		// Declare protected variables here to match the names used in the the associated 
		// aspx file. These declarations are used to map ClientSide references to the 
		// UI elements with serverside definitions. This section has been modified by the 
		// Code Generation tool.
		protected Tree TableTree;
        protected GroupBox TableSelectorGroupBox;
        protected NavigationBar NavigationBar;
        
        internal NavigationBar NavBar
        {
            get { return NavigationBar; }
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
			ID = "ColumnCheckConstraintAddEditPage";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
