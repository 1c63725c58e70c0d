/*
 * User control that FiltersApplet swaps in as /FiltersView.ascx. Its FiltersGrid, with key, name
 * and description columns, supplies the GridState that the applet reads for deleted keys and
 * refreshes.
 */
using Welririx.Core;
using Welririx.Core.AccessControl;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


namespace Welririx.MetaData
{
	public class FiltersView : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.Grid FiltersGrid;
		protected Welririx.UI.Web.Controls.GridColumn Key;
		protected Welririx.UI.Web.Controls.GridColumn NameColumn;
		protected Welririx.UI.Web.Controls.GridColumn DescriptionColumn;
	

		protected void Page_Load(object sender, System.EventArgs e)
		{

		}
	}
}
