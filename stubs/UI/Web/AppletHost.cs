// Stand-in for the Welririx framework (its assemblies are not in the repository): the handler that starts applets.
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
	/// <summary>
	/// Applet.axd. With "?Moniker=&lt;full class name&gt;" it starts that applet (default values, InitView()) and sends
	/// the browser to the page the applet chose (SetViewPage / OpenWindow; else its PageUrl) with "AppletID=&lt;id&gt;".
	/// With "?AppletID=&lt;id&gt;" it shows an applet whose view is a user control (.ascx) in a page of its own.
	/// </summary>
	public class AppletHost : IHttpHandler, IRequiresSessionState
	{
		#region Constants
		/// <summary>The handler's path under the application root.</summary>
		public const string HandlerPath = "Applet.axd";
		/// <summary>The query-string key naming the applet to start.</summary>
		public const string MonikerKey = "Moniker";
		/// <summary>The ID of the container showing a .ascx view on the host's own page.</summary>
		public const string ViewContainerID = "AppletView";
		#endregion

		#region Properties
		public bool IsReusable
		{
			get { return true; }
		}

		/// <summary>The app-relative URL of the host's page for .ascx views.</summary>
		internal static string ViewPageUrl
		{
			get { return "~/" + HandlerPath; }
		}
		#endregion

		#region Methods
		public void ProcessRequest(HttpContext context)
		{
			string moniker = context.Request.QueryString[MonikerKey];
			string appletID = context.Request.QueryString[VisualApplet.AppletIDKey];
			if (!string.IsNullOrEmpty(moniker))
				Start(context, moniker);
			else if (!string.IsNullOrEmpty(appletID) && AppletRuntime.GetRecord(appletID) != null)
			{
				AppletViewPage page = new AppletViewPage();
				page.AppRelativeVirtualPath = ViewPageUrl;
				page.ProcessRequest(context);
			}
			else
				Write(context, 404, "No applet", "No applet runs here. Start one with " + HandlerPath + "?" + MonikerKey + "=&lt;applet class&gt;.");
		}

		/// <summary>
		/// Makes the applet by moniker, calls SetDefaultValues and InitView(), stores it and sends the browser to its page.
		/// </summary>
		public static Result Start(HttpContext context, string moniker)
		{
			Result result = Result.Success;
			VisualApplet applet;
			try
			{
				applet = AppletRuntime.Create(moniker, null);
				result += applet.RunSetDefaultValues();
				bool found;
				result += AppletRuntime.Invoke(applet, "InitView", new object[0], out found);
			}
			catch (ResultException exception)
			{
				result += exception.Result;
				Write(context, 404, "No applet", HttpUtility.HtmlEncode(exception.Result.Description));
				return result;
			}
			catch (Exception exception)
			{
				result += new Result(-1, ResultSeverity.Error, exception.Message);
				Write(context, 500, "Applet error", HttpUtility.HtmlEncode(moniker + ": " + (exception.InnerException ?? exception).Message));
				return result;
			}
			AppletRecord record = applet.record;
			if (string.IsNullOrEmpty(record.PageUrl))
			{
				string url = applet.RunPageUrl;
				if (!string.IsNullOrEmpty(url) && url.EndsWith(".ascx", StringComparison.OrdinalIgnoreCase))
				{
					record.ViewUrl = url;
					record.ViewGeneration++;
					record.PageUrl = ViewPageUrl;
				}
				else
					record.PageUrl = url;
			}
			if (result.HasFailed && !string.IsNullOrEmpty(result.Description))
				record.Messages.Add(result.Description);
			applet.RunSave();
			if (string.IsNullOrEmpty(record.PageUrl))
			{
				Write(context, 500, "Applet error", HttpUtility.HtmlEncode(moniker + " shows no page."));
				return result;
			}
			string target = VirtualPathUtility.ToAbsolute(record.PageUrl);
			context.Response.Redirect(target + (target.IndexOf('?') >= 0 ? "&" : "?") + VisualApplet.AppletIDKey + "=" + record.Id, false);
			return result;
		}

		private static void Write(HttpContext context, int status, string title, string html)
		{
			context.Response.StatusCode = status;
			context.Response.ContentType = "text/html";
			context.Response.Write("<!DOCTYPE html><html><head><title>" + title + "</title></head><body><p>" + html + "</p></body></html>");
		}
		#endregion
	}

	/// <summary>
	/// The page the host shows a .ascx view in: a form holding the container "AppletView".
	/// </summary>
	internal class AppletViewPage : Welririx.UI.Web.Controls.Page
	{
		protected override void FrameworkInitialize()
		{
			base.FrameworkInitialize();
			Controls.Add(new LiteralControl("<!DOCTYPE html>\n<html>\n"));
			Controls.Add(new HtmlHead());
			Controls.Add(new LiteralControl("<body>\n"));
			HtmlForm form = new HtmlForm { ID = "AppletForm" };
			form.Controls.Add(new UserControlContainer { ID = AppletHost.ViewContainerID });
			Controls.Add(form);
			Controls.Add(new LiteralControl("\n</body>\n</html>"));
		}
	}
}
