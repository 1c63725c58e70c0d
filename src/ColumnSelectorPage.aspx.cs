using System;
using System.Drawing.Printing;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;

namespace Welririx.MetaData
{
	/// <summary>
	/// Page hosting the column selector.
	/// </summary>
	public class ColumnSelectorPage : Welririx.UI.Web.Controls.Page
	{
		#region AutoProperties
		internal Welririx.UI.Web.Controls.NavigationBar NavBar
		{
			get{ return this.NavigationBar; }
		}

		/// <summary>
		/// Internal accessor so the applet can set the label text without reaching the protected
		/// control field.
		/// </summary>
		internal Welririx.UI.Web.Controls.Label ColumnLabel
		{
			get{ return this.ColumnListLabel; }
		}
		#endregion

		#region Control Declarations

		/// <summary>
		/// Field names must match the control IDs in the markup, or ASP.NET leaves these fields
		/// null.
		/// </summary>
		protected Welririx.UI.Web.Controls.Tree ColumnTree;
		protected Welririx.UI.Web.Controls.Label ColumnListLabel;
		protected Welririx.UI.Web.Controls.GroupBox ColumnSelectorGroupBox;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar;

		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{

		}

		#region Web Form Designer generated code
		/// <summary>
		/// Raises the Init event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit so the Load handler is attached before
			// the Init phase completes.
			base.OnInit(e);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ID = "ColumnCheckConstraintAddEditPage";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
