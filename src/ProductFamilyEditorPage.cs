using System;

namespace Welririx.MetaData
{
	/// <summary>
	///		Summary description for ProductFamilyEditorPage.
	/// </summary>
	public abstract class ProductFamilyEditorPage : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.EditBox ProductFamilyOwner;
    protected Welririx.UI.Web.Controls.EditBox SystemLicenseEditBox;
    protected Welririx.UI.Web.Controls.EditBox ProductFamilyName;

    private void Page_Load(object sender, System.EventArgs e)
		{
			
		}

    /// <summary>
    /// Lets code in the assembly reach the protected name box declared by the markup.
    /// </summary>
    internal Welririx.UI.Web.Controls.EditBox ProductFamilyNameEditBoxControl
    {
      get
      {
        return ProductFamilyName;
      }
    }
    /// <summary>
    /// Handlers are wired before base.OnInit so the Load event reaches Page_Load.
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
