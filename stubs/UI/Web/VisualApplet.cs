// Stand-in for the Welririx framework (its assemblies are not in the repository): the base of every applet.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
	/// <summary>
	/// An applet: server-side logic behind a page. It is made by its moniker (full class name) for every request,
	/// gets its state values and components back from the session (RetrieveStateSettings), runs the rule the page
	/// posts, and stores its state again (SaveStateSettings(false)).
	/// </summary>
	public abstract class VisualApplet
	{
		#region Constants
		/// <summary>The query-string key naming the applet a page shows.</summary>
		public const string AppletIDKey = "AppletID";
		private const string RequiredMessage = "A value is required.";
		#endregion

		#region Fields
		internal AppletRecord record;
		private Welririx.UI.Web.Controls.Page page;
		private VisualContext vcontext;
		private Context context;
		#endregion

		#region Runtime
		/// <summary>
		/// Joins the applet to its record and the page of this request.
		/// </summary>
		internal void Attach(AppletRecord appletRecord, Welririx.UI.Web.Controls.Page currentPage)
		{
			record = appletRecord;
			page = currentPage;
		}

		internal string Id
		{
			get { return record.Id; }
		}

		internal Result RunRetrieve()
		{
			return RetrieveStateSettings();
		}

		internal void RunSave()
		{
			if (!record.Closed)
			{
				SaveStateSettings(false);
				AppletRuntime.PutRecord(record);
			}
		}

		/// <summary>
		/// Ends the applet without callback (its view was replaced).
		/// </summary>
		internal void Dismiss()
		{
			CleanUpStateSettings();
			record.Closed = true;
			AppletRuntime.RemoveRecord(record.Id);
		}

		internal Result RunSetDefaultValues()
		{
			return SetDefaultValues();
		}

		internal Result RunInitialLoad()
		{
			return InitialLoad();
		}

		internal string RunPageUrl
		{
			get { return PageUrl; }
		}

		/// <summary>The applet whose page shows this applet (itself unless it is contained).</summary>
		internal AppletRecord HostRecord
		{
			get { return AppletRuntime.GetRecord(record.HostId) ?? record; }
		}

		/// <summary>The container showing this applet's view, when it is contained.</summary>
		internal UserControlContainer Container
		{
			get { return page == null || record == null || record.ContainerId == null ? null : page.FindContainer(record.ContainerId); }
		}
		#endregion

		#region Lifecycle (overridden by applets)
		/// <summary>
		/// Called once when the applet is started; applets with arguments declare InitView overloads that the
		/// runtime finds by argument count and types.
		/// </summary>
		public virtual Result InitView()
		{
			return Result.Success;
		}

		/// <summary>Fills the page when the applet's view is first shown.</summary>
		protected virtual Result InitialLoad()
		{
			return Result.Success;
		}

		/// <summary>Sets the applet's starting values, before InitView.</summary>
		protected virtual Result SetDefaultValues()
		{
			return Result.Success;
		}

		/// <summary>Reads the applet's fields back from its state values.</summary>
		protected virtual Result RetrieveStateSettings()
		{
			return Result.Success;
		}

		/// <summary>Writes the applet's fields to its state values.</summary>
		protected virtual void SaveStateSettings(bool final)
		{
		}

		/// <summary>Clears the applet's state values when it closes.</summary>
		protected virtual void CleanUpStateSettings()
		{
		}

		/// <summary>The page or user control that shows the applet.</summary>
		protected virtual string PageUrl
		{
			get { return ""; }
		}
		#endregion

		#region Properties
		/// <summary>What the applet runs in (the user).</summary>
		public Context Context
		{
			get { return context ?? (context = new Context { Applet = this }); }
			set
			{
				context = value;
				// An applet made with new and given another applet's context works on that applet's page.
				if (page == null && value != null && value.Applet != null)
					page = value.Applet.page;
			}
		}

		/// <summary>The request: its page, posted control values and the control that posted.</summary>
		protected VisualContext VContext
		{
			get
			{
				if (vcontext == null)
				{
					HttpContext http = HttpContext.Current;
					vcontext = new VisualContext(http != null && http.Session != null ? http.Session.SessionID : "", page, null,
						record == null ? "" : record.Id, record == null ? GetType().FullName : record.Moniker, null, null);
					if (page != null)
					{
						foreach (DictionaryEntry entry in page.ControlValues)
							vcontext.ControlValues[entry.Key] = entry.Value;
						vcontext.SourceID = page.SourceID ?? "";
					}
					else if (record != null)
					{
						foreach (DictionaryEntry entry in record.ControlValues)
							vcontext.ControlValues[entry.Key] = entry.Value;
					}
				}
				return vcontext;
			}
		}

		protected IAccessUser CurrentUser
		{
			get { return Context.CurrentUser; }
		}

		/// <summary>
		/// The folder of the applets' pages: the application root ("~"), or the "PagePath" setting.
		/// </summary>
		protected string PagePath
		{
			get { return (ConfigurationManager.AppSettings["PagePath"] ?? "~").TrimEnd('/'); }
		}

		/// <summary>The page of this request.</summary>
		protected Welririx.UI.Web.Controls.Page Page
		{
			get { return page; }
		}

		/// <summary>The applet's components by ID; kept in the session.</summary>
		protected ComponentList CompList
		{
			get { return record.Components; }
		}
		#endregion

		#region Components and state values
		protected void AddComponent(IComponent component, string id)
		{
			record.Components.Add(id, component);
		}

		protected object GetStateValue(string id)
		{
			return record.State[id];
		}

		protected void SaveStateValue(string id, object value)
		{
			record.State[id] = value;
		}

		protected void ClearStateValue(string id)
		{
			record.State.Remove(id);
		}
		#endregion

		#region Controls
		/// <summary>
		/// The control with that ID (bare or decorated) in this applet's part of the page; null when absent.
		/// </summary>
		protected object FindControl(string controlID)
		{
			return ResolveControl(controlID);
		}

		/// <summary>
		/// Finds a control for this applet; applets with their own naming rules extend it.
		/// </summary>
		internal virtual Control ResolveControl(string controlID)
		{
			if (page == null || string.IsNullOrEmpty(controlID))
				return null;
			UserControlContainer container = Container;
			if (container != null)
			{
				Control found = page.FindIn(container, controlID);
				if (found != null)
					return found;
			}
			return page.FindWelririxControl(controlID);
		}

		/// <summary>
		/// The value of a control (IStatefulControl.Value: string, bool, GridState, TreeSelectionState...); when the
		/// control is not on the page, its last known value.
		/// </summary>
		protected object GetControlValue(string controlID)
		{
			IStatefulControl control = ResolveControl(controlID) as IStatefulControl;
			if (control != null)
				return control.Value;
			return LastValue(controlID);
		}

		/// <summary>
		/// The value of the first control whose ID contains the text.
		/// </summary>
		protected object GetControlValueContaining(string controlID)
		{
			IStatefulControl control = FindContaining(controlID);
			if (control != null)
				return control.Value;
			foreach (DictionaryEntry entry in VContext.ControlValues)
				if (((string)entry.Key).Contains(controlID))
					return entry.Value;
			return null;
		}

		protected T GetControlValContaining<T>(string controlID)
		{
			object value = GetControlValueContaining(controlID);
			object converted;
			if (value is T)
				return (T)value;
			return value != null && AppletRuntime.TryConvert(value, typeof(T), out converted) && converted is T ? (T)converted : default(T);
		}

		/// <summary>
		/// Sets a control's value; a bound control's component property is set too, so that the value stays when the
		/// page shows the components.
		/// </summary>
		protected Result SetControlValue(string controlID, object value)
		{
			Result result = Result.Success;
			IStatefulControl control = ResolveControl(controlID) as IStatefulControl;
			if (control == null)
			{
				result += new Result(-1, ResultSeverity.Warning, "There is no control \"" + controlID + "\".");
				return result;
			}
			result += SetValueOf(control, value);
			return result;
		}

		internal Result SetValueOf(IStatefulControl control, object value)
		{
			Result result = Result.Success;
			object current = control.Value;
			object converted = value;
			if (current != null && value != null && !current.GetType().IsInstanceOfType(value))
				AppletRuntime.TryConvert(value, current.GetType(), out converted);
			control.Value = converted;
			if (!string.IsNullOrEmpty(control.BoundProperty))
			{
				VisualApplet owner = page == null ? this : page.OwnerOf((Control)control) ?? this;
				AppletRuntime.TrySetPath(owner.CompList, control.BoundProperty, value);
			}
			if (page != null)
				page.NoteValue((Control)control);
			return result;
		}

		internal IStatefulControl FindContaining(string text)
		{
			if (page == null)
				return null;
			UserControlContainer container = Container;
			IEnumerable<IStatefulControl> controls = container != null ? page.StatefulControls(container) : page.StatefulControls(null);
			return controls.FirstOrDefault(c => c.ID != null && c.ID.Contains(text))
				?? page.StatefulControls(null).FirstOrDefault(c => c.ID != null && c.ID.Contains(text));
		}

		private object LastValue(string controlID)
		{
			Hashtable values = VContext.ControlValues;
			if (values.ContainsKey(controlID))
				return values[controlID];
			string decorated = GetDecoratedName(controlID);
			return values.ContainsKey(decorated) ? values[decorated] : null;
		}

		/// <summary>
		/// The control's ID as the page addresses it: for a contained applet with its ControlDecorator prefix.
		/// </summary>
		protected string GetDecoratedName(string controlID)
		{
			string decorator = Decorator;
			if (string.IsNullOrEmpty(decorator) || controlID.StartsWith(decorator))
				return controlID;
			return decorator + controlID;
		}

		/// <summary>The prefix of this applet's control IDs ("" unless contained).</summary>
		internal virtual string Decorator
		{
			get { return record != null && record.ContainerId != null ? record.ContainerId + "_" : ""; }
		}

		/// <summary>
		/// Puts a validation message on a control; the page shows it and ValidatePageControls fails.
		/// </summary>
		protected void SetValidationMessage(string controlID, string message)
		{
			if (page != null)
				page.SetValidationMessage(this, controlID, message);
		}

		/// <summary>
		/// Checks the required controls of this applet's part of the page (empty visible required boxes get a
		/// message); false when any control has a validation message.
		/// </summary>
		protected bool ValidatePageControls()
		{
			return CheckRequiredControls();
		}

		/// <summary>
		/// Puts a message on each empty visible required box of this applet's part of the page (a disabled box counts
		/// when a picker fills it); false when any control has a validation message.
		/// </summary>
		internal bool CheckRequiredControls()
		{
			if (page == null)
				return true;
			foreach (IStatefulControl control in page.StatefulControls(Container))
			{
				Control webControl = (Control)control;
				if (!webControl.Visible || page.OwnerOf(webControl) != this)
					continue;
				System.Web.UI.WebControls.WebControl web = webControl as System.Web.UI.WebControls.WebControl;
				if (web != null && !web.Enabled && !(web is EditBox && ((EditBox)web).HasPopupButton))
					continue;
				System.Reflection.PropertyInfo required = webControl.GetType().GetProperty("Required");
				if (required != null && required.PropertyType == typeof(bool) && (bool)required.GetValue(webControl, null)
					&& string.IsNullOrWhiteSpace(AppletRuntime.ToText(control.Value)))
				{
					SetValidationMessage(control.ID, RequiredMessage);
				}
			}
			return !page.HasValidationMessages(this);
		}
		#endregion

		#region Windows and child applets
		/// <summary>
		/// Shows the applet on a page (the browser goes there with the applet's ID); no popups: the page replaces the
		/// caller's and shows the title.
		/// </summary>
		protected Result OpenModalWindow(string url, int width, int height, string title)
		{
			record.Title = title;
			return SetViewPage(url);
		}

		/// <summary>
		/// Shows the applet on its page: a .aspx, or a .ascx shown by the host in a page of its own.
		/// </summary>
		protected Result SetViewPage(string url)
		{
			Result result = Result.Success;
			if (string.IsNullOrEmpty(url))
			{
				result += new Result(-1, ResultSeverity.Error, "No page given.");
				return result;
			}
			if (url.EndsWith(".ascx", StringComparison.OrdinalIgnoreCase))
			{
				record.ViewUrl = url;
				record.ViewGeneration++;
				record.PageUrl = AppletHost.ViewPageUrl;
			}
			else
				record.PageUrl = url;
			if (page != null)
				page.NavigateTo(record);
			return result;
		}

		/// <summary>
		/// Starts a child applet: it is made by moniker, gets its default values, then its InitView with these
		/// arguments (the overload matching their count and types); when it closes, the callback runs on this applet
		/// with the values it closes with.
		/// </summary>
		protected Result CallChildApplet(string moniker, EventDelegate callback, params object[] args)
		{
			Result result = Result.Success;
			VisualApplet child;
			try
			{
				child = AppletRuntime.Create(moniker, page);
			}
			catch (ResultException exception)
			{
				return exception.Result;
			}
			child.record.ParentId = record.Id;
			child.record.Callback = callback == null ? null : callback.Method.Name;
			try
			{
				result += child.SetDefaultValues();
				bool found;
				result += AppletRuntime.Invoke(child, "InitView", args, out found);
				if (!found)
					result += new Result(-1, ResultSeverity.Error, "The applet \"" + moniker + "\" has no InitView for these arguments.");
			}
			catch (AppletException exception)
			{
				OpenErrorBox(exception.InnerException);
				result += new Result(-1, ResultSeverity.Error, exception.Message);
			}
			if (result.HasFailed)
			{
				AppletRuntime.Live.Remove(child.Id);
				return result;
			}
			child.RunSave();
			return result;
		}

		/// <summary>
		/// The rule of a Cancel/Close button: closes the applet; the browser goes back to the page of the applet that
		/// started it, whose callback does not run (a dialog that hands values back closes with CloseModalView).
		/// </summary>
		public virtual Result DefaultCancelRule()
		{
			Result result = Result.Success;
			AppletRecord parent = AppletRuntime.GetRecord(record.ParentId);
			CleanUpStateSettings();
			record.Closed = true;
			AppletRuntime.RemoveRecord(record.Id);
			if (Page != null)
				Page.ReturnTo(parent);
			return result;
		}

		/// <summary>
		/// Calls a method of the applet named in the context (its ID and moniker) with the arguments.
		/// </summary>
		public static Result CallEventProc(VisualContext context, string eventName, object arg, params object[] args)
		{
			VisualApplet target = AppletRuntime.Activate(context.AppletID, context.Page);
			if (target == null)
				return new Result(-1, ResultSeverity.Error, "The applet \"" + context.Moniker + "\" is not running.");
			bool found;
			Result result = AppletRuntime.Invoke(target, eventName, args, out found);
			if (!found)
				result += new Result(-1, ResultSeverity.Error, "The applet \"" + context.Moniker + "\" has no method " + eventName + ".");
			return result;
		}

		/// <summary>
		/// Makes (or finds, when it is already shown) the contained applet with that moniker that shows its view on
		/// this applet's page; call its ShowAppletView by reflection to show it.
		/// </summary>
		protected ContainedVisualApplet CreateContainedApplet(string moniker)
		{
			AppletRecord host = HostRecord;
			foreach (string id in host.Contained.Values.ToList())
			{
				VisualApplet shown = AppletRuntime.Activate(id, page);
				if (shown != null && shown.record.Moniker == moniker)
					return shown as ContainedVisualApplet;
			}
			Type type = AppletRuntime.FindType(moniker);
			if (type == null || !typeof(ContainedVisualApplet).IsAssignableFrom(type))
				return null;
			ContainedVisualApplet applet = (ContainedVisualApplet)AppletRuntime.Create(moniker, page);
			applet.record.HostId = host.Id;
			applet.record.ParentId = record.Id;
			return applet;
		}
		#endregion

		#region Messages and strings
		/// <summary>Shows the exception's message on the page.</summary>
		protected void OpenErrorBox(Exception e)
		{
			Exception inner = e;
			while (inner != null && (inner is System.Reflection.TargetInvocationException || inner is AppletException) && inner.InnerException != null)
				inner = inner.InnerException;
			AddMessage("Error: " + (inner == null ? "" : inner.Message));
		}

		/// <summary>Shows a message on the page.</summary>
		protected void OpenMessageBox(string message)
		{
			AddMessage(message);
		}

		internal void AddMessage(string message)
		{
			if (page != null)
				page.AddMessage(message);
			else
				record.Messages.Add(message);
		}

		/// <summary>
		/// The text of a local string: the setting "LocalString.&lt;key&gt;" when there is one, else the key; the
		/// arguments are formatted into its {0}, {1}... or, without placeholders, added after it.
		/// </summary>
		protected string LoadLocalString(string key, params object[] args)
		{
			string text = ConfigurationManager.AppSettings["LocalString." + key] ?? key;
			if (args == null || args.Length == 0)
				return text;
			if (text.Contains("{0"))
			{
				try
				{
					return string.Format(text, args);
				}
				catch (FormatException)
				{
				}
			}
			return text + ": " + string.Join(", ", args.Select(a => AppletRuntime.ToText(a)));
		}
		#endregion
	}
}
