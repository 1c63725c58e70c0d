/*
 * Code-behind for the page that FiltersEditPopupApplet opens as its edit popup. It declares fields
 * for the filter's name, description, table, enabled flag and definition, and the RolesGrid whose
 * state that applet reads to delete and refresh roles; Page_Load does nothing.
 */
using System;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core;
using System.Web;
using System.Web.UI;

namespace Welririx.MetaData
{
	public class FilterEditPopup : Welririx.UI.Web.Controls.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form2;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.EditBox FilterName;
		protected Welririx.UI.Web.Controls.EditBox FilterDescription;
		protected Welririx.UI.Web.Controls.EditBox FilterTable;
		protected Welririx.UI.Web.Controls.CheckBox FilterEnabled;
		protected Welririx.UI.Web.Controls.EditBox FilterDefinition;
		protected Welririx.UI.Web.Controls.Label Label2;
		protected Welririx.UI.Web.Controls.Grid RolesGrid;
		protected Welririx.UI.Web.Controls.GridColumn Key;
		protected Welririx.UI.Web.Controls.GridColumn Role;
	
		protected void Page_Load(object sender, System.EventArgs e)
		{

		}

	}
}
