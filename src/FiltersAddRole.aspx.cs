/*
 * Page code-behind that declares a form, a navigation bar and a tree; its Page_Load adds no
 * behaviour.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;


namespace Welririx.MetaDataApplet
{
	public class FiltersAddRole : Welririx.UI.Web.Controls.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		protected Welririx.UI.Web.Controls.Tree Tree2;
		
		protected void Page_Load(object sender, System.EventArgs e)
		{

		}

	}
}
