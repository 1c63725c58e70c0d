/*
 * Code-behind for the page that EnumerationValueApplet opens. Its edit boxes carry the IDs the
 * applet validates, and the internal properties let the applet reach the navigation bar and two
 * edit boxes.
 */
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.MetaData
{
	
	public class EnumerationValuePage : Page
	{
		protected EditBox DescriptionEditBox;
		protected GroupBox EnumerationGroupingPropertiesGroupBox;
		protected EditBox CommonIDEditBox;
		protected EditBox EnumerationGroupingEditBox;
		protected EditBox EnumerationValueEditBox;
		protected NavigationBar NavigationBar;

		internal NavigationBar NavBar
		{
			get
			{
				return NavigationBar;
			}
		}
			
		internal EditBox CommonIDEditBoxControl
		{
			get
			{
				return CommonIDEditBox;
			}
		}
		
		internal EditBox DescriptionEditBoxControl
		{
			get
			{
				return DescriptionEditBox;
			}
		}
		
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		
		override protected void OnInit(System.EventArgs e)
		{
			// The Load handler is wired before the base OnInit runs.
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}

	} // class

} // namespace
