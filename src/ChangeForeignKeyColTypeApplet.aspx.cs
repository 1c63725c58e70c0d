using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.MetaData
{
	/// <summary>
	/// Page behind the dialog asking whether to change a foreign key column's type; the Yes and No
	/// buttons are handled by the applet.
	/// </summary>
	public class ChangeForeignKeyColType : Welririx.UI.Web.Controls.Page
	{
		protected Welririx.UI.Web.Controls.Label lblMessage;
		protected Welririx.UI.Web.Controls.Button btnYes;
		protected Welririx.UI.Web.Controls.Button btnNo;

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
			// InitializeComponent runs first so Page_Load is hooked before the base class raises
			// Load.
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
