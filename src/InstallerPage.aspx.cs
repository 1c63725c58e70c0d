/*
 * Web Forms page that hosts the installer view. It declares its controls, including the product
 * family tree that InstallerApplet fills and reads, and sets the header title during init. It also
 * exposes the physical folder of the application root through getMapPath.
 */
namespace Welririx.MetaData
{
	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.UI.Web.Events;

	public class InstallerPage : Welririx.UI.Web.Controls.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm InstallerApplet;
		protected Welririx.UI.Web.Controls.MenuCommand menuCommand1;
		protected Welririx.UI.Web.Controls.GridColumn ProductFamily;
		protected Welririx.UI.Web.Controls.Grid ProductFamilies;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		protected Welririx.UI.Web.Controls.Button button1;
		protected Welririx.UI.Web.Controls.Button button2;
		protected Welririx.UI.Web.Controls.Button btnUpdateMD;
		protected Welririx.UI.Web.Controls.Button btnTables;
		protected Welririx.UI.Web.Controls.Button btnNullRecs;
		protected Welririx.UI.Web.Controls.Button btnIndexes;
		/// <summary>
		/// Its id must match the "treeProductFamily" name InstallerApplet uses for adding nodes and
		/// reading the selection.
		/// </summary>
		protected Welririx.UI.Web.Controls.Tree treeProductFamily;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox2;

		#region Web Form Designer generated code

		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}

		#endregion

		#region Constructors

		public InstallerPage(){}

		#endregion

		#region Class Methods

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		protected override void OnInit(EventArgs e)
		{
			// CODEGEN: This call is required by the ASP.NET Web Forms Designer.
			InitializeComponent();
			// Set before base.OnInit runs.
			HeaderTitle = "Import MetaData";
			base.OnInit(e);
		}

		/// <summary>
		/// Resolves the virtual application root from the current request to its physical folder on
		/// the server.
		/// </summary>
		private string GetMapPath()
		{
			string requestPath = this.Request.ApplicationPath;
			string path = this.MapPath(requestPath);
			return path;
		}
		#endregion

		#region Properties

		/// <summary>
		/// InstallerApplet reads this on the initial load, so it needs a live request.
		/// </summary>
		internal string getMapPath
		{
			get 
			{
				return GetMapPath();
			}
		}
		#endregion
	}
}
