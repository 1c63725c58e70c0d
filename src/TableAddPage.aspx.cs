/*
 * Exposes the add-table dialog's controls to TableAddApplet, which holds all the behaviour; the
 * page has no logic of its own and its Load handler is empty. The applet reaches most controls by
 * string ID, through page commands and FindControl. It reaches the two group boxes through the
 * internal properties after casting Page to this type.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web;
using Welririx.UI.Web.Applet;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.MetaData;

namespace Welririx.MetaData
{
	/// <summary>
	/// Summary description for TableAddPage.
	/// </summary>
	public class TableAddPage : Welririx.UI.Web.Controls.Page
	{


		/// <summary>
		/// ASP.NET binds these fields to markup controls with the same IDs, and the applet uses the
		/// same IDs as strings, so changing an ID means changing the markup, the field and the
		/// applet.
		/// </summary>
		protected Welririx.UI.Web.Controls.CheckBox DeploymentCheckBox;
		protected Welririx.UI.Web.Controls.CheckBox NullRecCheckBox;
		protected Welririx.UI.Web.Controls.DropDownBox TypeDropDownBox;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar;
		protected Welririx.UI.Web.Controls.EditBox CommonIDEditBox;
		protected Welririx.UI.Web.Controls.EditBox RemarksBox;
		protected Welririx.UI.Web.Controls.EditBox DescriptionBox;
		protected Welririx.UI.Web.Controls.GroupBox TableGroupBox;
		protected Welririx.UI.Web.Controls.GroupBox WelririxDevelopmentGroupBox;
		protected Welririx.UI.Web.Controls.CheckBox RequiresLicenseCheckBox;
		protected Welririx.UI.Web.Controls.EditBox NameEditBox;

		internal Welririx.UI.Web.Controls.CheckBox DeploymentCheckBoxControl
		{
			get { return DeploymentCheckBox; }
		}

		/// <summary>
		/// ApplyUserPermissions shows this group only to users with the development access right,
		/// and then stops the table group from following the bottom edge.
		/// </summary>
		internal Welririx.UI.Web.Controls.GroupBox WelririxDevelopmentGroupBoxControl
		{
			get { return WelririxDevelopmentGroupBox; }
		}

		internal Welririx.UI.Web.Controls.GroupBox TableGroupBoxControl
		{
			get { return TableGroupBox; }
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer Generated Code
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
