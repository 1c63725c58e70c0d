using System;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Core.AccessControl;

namespace Welririx.MetaData
{
	/// <summary>
	/// The page of CloneTableApplet: the source table's name, the clone's name, its family and its CommonID.
	/// </summary>
	public class CloneTablePage : Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// Field names must match the control IDs that the applet uses, such as "ebClonedName".
		/// </summary>
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar;
		protected Welririx.UI.Web.Controls.GroupBox CloneTableGroupBox;
		protected Welririx.UI.Web.Controls.EditBox ebInitialTableName;
		protected Welririx.UI.Web.Controls.EditBox ebClonedName;
		protected Welririx.UI.Web.Controls.DropDownBox FamilyDropDownBox;
		protected Welririx.UI.Web.Controls.EditBox ebCommonID;

		/// <summary>
		/// The family drop-down lists every product family by name; its value is the family's key.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			if (FamilyDropDownBox.Items.Count == 0)
			{
				IProductFamilyCollection families = (IProductFamilyCollection)ServerApplication.NewComponent("Welririx.MetaData.ProductFamilyCollection", null, AccessUser.Current);
				families.SetOrderBy("Name", OrderByDirection.Ascending);
				families.Load();
				FamilyDropDownBox.AddItem(new DropDownItem("", "0", null));
				foreach (IProductFamily family in families)
				{
					FamilyDropDownBox.AddItem(new DropDownItem(family.Name, family.ProductFamilyKey.ToString(), null));
				}
			}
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
