using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web.Controls;

namespace Welririx.MetaData
{
	/// <summary>
	///		Summary description for ProductFamilyAddPage.
	/// </summary>
	public class ProductFamilyAddPage : Welririx.UI.Web.Controls.Page
	{
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.EditBox ProductFamilyName;
		protected Welririx.UI.Web.Controls.EditBox ProductFamilyOwner;
		protected Welririx.UI.Web.Controls.EditBox SystemLicenseEditBox;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar;

    /// <summary>
    /// Gives the applets access to the protected owner box, to enable it or disable it.
    /// </summary>
    internal EditBox WelririxProductFamilyOwnerControl
    {
      get
      {
        return ProductFamilyOwner;
      }
    }
		private void Page_Load(object sender, System.EventArgs e)
		{
		
		}

    /// <summary>
    /// InitializeComponent must run before base.OnInit so Page_Load is attached before the Load
    /// event fires.
    /// </summary>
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
}
}
