// Stand-in for the Welririx framework (its assemblies are not in the repository): the place a contained applet's view shows.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// Shows the user control (.ascx) of the contained applet the page's applet put there (SwapView with this ID). The
	/// view is loaded again in Init on every request, so its controls keep their view state and posted values.
	/// </summary>
	public class UserControlContainer : WebControl, INamingContainer
	{
		#region Properties
		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		/// <summary>The URL of the view shown, or null.</summary>
		public string ViewUrl { get; private set; }
		#endregion

		#region Methods
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			Page page = Page as Page;
			string url;
			string viewID;
			if (page != null && page.TryGetView(ID, out url, out viewID))
			{
				try
				{
					LoadView(url, viewID);
				}
				catch (Exception exception)
				{
					Controls.Clear();
					Controls.Add(new LiteralControl("<div class=\"wx-message\">" + System.Web.HttpUtility.HtmlEncode(
						"The view " + url + " cannot be loaded: " + exception.Message) + "</div>"));
				}
			}
		}

		/// <summary>
		/// Shows a user control in place of the one shown; its controls get a new naming scope (viewID).
		/// </summary>
		public void LoadView(string url, string viewID)
		{
			Control view = Page.LoadControl(url);
			view.ID = viewID;
			Controls.Clear();
			Controls.Add(view);
			ViewUrl = url;
		}
		#endregion
	}
}
