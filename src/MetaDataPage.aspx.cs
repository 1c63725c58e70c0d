/*
 * Code-behind for the page titled "Schema Manager". Its controls are declared in the markup and
 * bound to the protected fields by ID. The page exposes its navigation bar to other code and its
 * mapped physical path to code in the same assembly, and does no work of its own on load.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Core.Data.XmlStructures;
using Welririx.Core.Data.Providers;

using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Controls.Item;

using Welririx.MetaData;
using Welririx.MetaData.XmlStructures;

using Welririx.MD.Applet;
using Welririx.MD.Generation;

namespace Welririx.MetaData
{
	/// <summary>
	/// Summary description for MetaDataPage.
	/// </summary>
	public class MetaDataPage : Welririx.UI.Web.Controls.Page
	{
		protected Welririx.UI.Web.Controls.TreeNodeWeb treeNodeWeb1;
		protected Welririx.UI.Web.Controls.TreeNodeWeb treeNodeWeb2;
		protected Welririx.UI.Web.Controls.TreeNodeWeb ProductFamiliesRoot;

		protected Welririx.UI.Web.Controls.UserControlContainer MetaDataView;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox2;
		protected Welririx.UI.Web.Controls.Button SaveButton;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar;

		protected Welririx.UI.Web.Controls.Tree MetaDataTree;
		protected Welririx.UI.Web.Controls.Splitter Splitter1;
		protected Welririx.UI.Web.Controls.MenuCommand menuCommand1;
		protected Welririx.UI.Web.Controls.MenuCommand menuCommand2;
		protected Welririx.UI.Web.Controls.Button button1;

		/// <summary>
		/// Gives outside code read access to the protected NavigationBar field, which ASP.NET fills
		/// from the markup control with the same ID.
		/// </summary>
		public NavigationBar NavBar
		{
			get
			{
				return NavigationBar;
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// Assigned after InitializeComponent and before base.OnInit runs, so the base page's
			// Init processing already sees the title.
			HeaderTitle = "Schema Manager";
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

		private string GetMapPath()
		{
			// Passes null to the page's MapPath, so no relative path is appended to the resolved
			// physical location.
			return this.MapPath(null);
		}

		/// <summary>
		/// Internal wrapper so code in the same assembly can read the mapped path without calling
		/// the private method.
		/// </summary>
		internal string getMapPath
		{
			get
			{
				return GetMapPath();
			}
		}

	}
}
