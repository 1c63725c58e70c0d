// Stand-in for the Welririx framework (its assemblies are not in the repository): the page base that runs the applets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI;
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// A page showing an applet (its ID is in the query string, "AppletID"). On every request, in OnLoad: the applet
	/// (and the contained applets of the page's UserControlContainers) are made again and retrieve their state; posted
	/// control values are loaded and the changed bound values go into the components; waiting callbacks run; the rule
	/// posted in the hidden field __WXRULE runs with the argument in __WXARG; views shown for the first time get their
	/// InitialLoad; the components' values are shown in the bound controls; the applets save their state.
	/// </summary>
	public class Page : System.Web.UI.Page
	{
		#region Constants
		/// <summary>Hidden field: the rule (applet method) to run.</summary>
		public const string RuleField = "__WXRULE";
		/// <summary>Hidden field: the rule's argument (row key, node ID, answer...).</summary>
		public const string ArgumentField = "__WXARG";
		/// <summary>Hidden field: the ID of the HTML element that posted.</summary>
		public const string SourceField = "__WXSOURCE";
		/// <summary>Hidden field: the applet the rule is meant for (empty: found from the posting control).</summary>
		public const string AppletField = "__WXAPPLET";
		#endregion

		#region Fields
		private AppletRecord mainRecord;
		private bool recordResolved;
		private VisualApplet mainApplet;
		private readonly Hashtable controlValues = new Hashtable();
		private readonly List<string> messages = new List<string>();
		private readonly List<string> statusMessages = new List<string>();
		private readonly Dictionary<VisualApplet, int> validationCounts = new Dictionary<VisualApplet, int>();
		private readonly List<VisualApplet> viewsToLoad = new List<VisualApplet>();
		private string questionText;
		private string questionRule;
		private string questionApplet;
		private string redirectUrl;
		private NameValueCollection repostForm;
		private AppletRecord destination;
		private bool runPendingAgain;
		private string headerTitle = "";
		#endregion

		#region Properties
		/// <summary>The title shown at the top of the page (the applet's window title wins).</summary>
		public string HeaderTitle
		{
			get { return headerTitle; }
			set { headerTitle = value ?? ""; }
		}

		/// <summary>The folder of the images ("~/Images/" resolved, with a trailing slash).</summary>
		public string ImagePath
		{
			get { return ResolveUrl("~/Images/"); }
		}

		/// <summary>The applet this page shows (null when the query string names none that runs).</summary>
		internal AppletRecord MainRecord
		{
			get
			{
				if (!recordResolved)
				{
					recordResolved = true;
					mainRecord = AppletRuntime.GetRecord(Request.QueryString[VisualApplet.AppletIDKey]);
					if (mainRecord != null && mainRecord.Closed)
						mainRecord = null;
				}
				return mainRecord;
			}
		}

		/// <summary>The posted values of the controls, by ID (contained views' controls also by decorated ID).</summary>
		internal Hashtable ControlValues
		{
			get { return controlValues; }
		}

		/// <summary>The (decorated) ID of the control that posted the rule.</summary>
		internal string SourceID { get; private set; }
		#endregion

		#region Controls
		/// <summary>
		/// The JavaScript expression that posts the form with that rule and argument (for onclick, onchange, href="javascript:").
		/// </summary>
		public string RuleScript(string rule, string argument)
		{
			return "__wxRule('" + HttpUtility.JavaScriptStringEncode(rule ?? "") + "','" + HttpUtility.JavaScriptStringEncode(argument ?? "") + "',this)";
		}

		/// <summary>
		/// The JavaScript expression that posts a rule to a given applet.
		/// </summary>
		internal string RuleScript(string rule, string argument, string appletID)
		{
			return "__wxRule('" + HttpUtility.JavaScriptStringEncode(rule ?? "") + "','" + HttpUtility.JavaScriptStringEncode(argument ?? "") + "',this,'"
				+ HttpUtility.JavaScriptStringEncode(appletID ?? "") + "')";
		}

		/// <summary>
		/// The control with that ID anywhere on the page: first outside the containers, then in the views they show
		/// (by bare ID or by the decorated ID "&lt;container ID&gt;_&lt;ID&gt;"); null when there is none.
		/// </summary>
		public Control FindWelririxControl(string id)
		{
			if (string.IsNullOrEmpty(id))
				return null;
			Control found = FindById(this, id, true);
			if (found != null)
				return found;
			foreach (UserControlContainer container in Containers())
			{
				found = FindIn(container, id);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// The value at a bound property path ("Table.Name") of the components of the page's applets; null when none.
		/// </summary>
		public object ResolveBoundValue(string path)
		{
			foreach (VisualApplet applet in PageApplets())
			{
				object value;
				Type type;
				if (AppletRuntime.TryGetPath(applet.record.Components, path, out value, out type))
					return value;
			}
			return null;
		}

		/// <summary>
		/// The value at a bound property path of the components of the applet owning the control.
		/// </summary>
		public object ResolveBoundValue(Control control, string path)
		{
			VisualApplet owner = OwnerOf(control);
			object value;
			Type type;
			if (owner != null && AppletRuntime.TryGetPath(owner.record.Components, path, out value, out type))
				return value;
			return ResolveBoundValue(path);
		}

		/// <summary>
		/// Applies a command (one of the Cmd* classes) to its control at once.
		/// </summary>
		public Result AddCommand(object command)
		{
			Result result = Result.Success;
			Command cmd = command as Command;
			if (cmd == null)
			{
				result += new Result(-1, ResultSeverity.Error, "Not a command: " + command);
				return result;
			}
			try
			{
				result += cmd.Apply(this) ?? Result.Success;
			}
			catch (Exception exception)
			{
				result += new Result(-1, ResultSeverity.Error, exception.Message);
			}
			return result;
		}

		/// <summary>The container with that ID, or null.</summary>
		internal UserControlContainer FindContainer(string id)
		{
			return Containers().FirstOrDefault(c => c.ID == id);
		}

		/// <summary>The control in a container's view, by bare or decorated ID.</summary>
		internal Control FindIn(UserControlContainer container, string id)
		{
			Control found = FindById(container, id, false);
			string decorator = container.ID + "_";
			if (found == null && id.StartsWith(decorator) && id.Length > decorator.Length)
				found = FindById(container, id.Substring(decorator.Length), false);
			return found;
		}

		private static Control FindById(Control root, string id, bool skipContainers)
		{
			foreach (Control child in root.Controls)
			{
				if (child.ID == id || (child.ID != null && child.ClientID == id))
					return child;
				if (skipContainers && child is UserControlContainer)
					continue;
				Control found = FindById(child, id, skipContainers);
				if (found != null)
					return found;
			}
			return null;
		}

		private IEnumerable<UserControlContainer> Containers()
		{
			return AllControls(this).OfType<UserControlContainer>().ToList();
		}

		private static IEnumerable<Control> AllControls(Control root)
		{
			foreach (Control child in root.Controls)
			{
				yield return child;
				foreach (Control inner in AllControls(child))
					yield return inner;
			}
		}

		/// <summary>The controls with a value under a root (the whole page when null).</summary>
		internal IEnumerable<IStatefulControl> StatefulControls(Control root)
		{
			return AllControls(root ?? this).OfType<IStatefulControl>().ToList();
		}

		/// <summary>
		/// The applet a control belongs to: the contained applet of the container it sits in, else the page's applet.
		/// </summary>
		internal VisualApplet OwnerOf(Control control)
		{
			for (Control parent = control; parent != null; parent = parent.Parent)
			{
				UserControlContainer container = parent as UserControlContainer;
				string id;
				if (container != null && MainRecord != null && MainRecord.Contained.TryGetValue(container.ID, out id))
					return AppletRuntime.Activate(id, this);
			}
			return mainApplet;
		}

		/// <summary>The ID an applet uses for a control: decorated inside a contained view.</summary>
		private string AddressOf(Control control)
		{
			for (Control parent = control.Parent; parent != null; parent = parent.Parent)
				if (parent is UserControlContainer && MainRecord != null && MainRecord.Contained.ContainsKey(parent.ID))
					return parent.ID + "_" + control.ID;
			return control.ID;
		}

		/// <summary>Remembers a control's current value (after SetControlValue).</summary>
		internal void NoteValue(Control control)
		{
			IStatefulControl stateful = control as IStatefulControl;
			if (stateful == null || control.ID == null)
				return;
			controlValues[control.ID] = stateful.Value;
			controlValues[AddressOf(control)] = stateful.Value;
		}
		#endregion

		#region Views
		/// <summary>
		/// The view a container shows on this request (asked by the container in its Init): its URL and control ID.
		/// </summary>
		internal bool TryGetView(string containerID, out string url, out string viewID)
		{
			url = null;
			viewID = null;
			AppletRecord main = MainRecord;
			if (main == null || containerID == null)
				return false;
			string id;
			AppletRecord view = main.Contained.TryGetValue(containerID, out id) ? AppletRuntime.GetRecord(id) : null;
			if (view == null && containerID == AppletHost.ViewContainerID && !string.IsNullOrEmpty(main.ViewUrl))
				view = main;
			if (view == null || view.Closed || string.IsNullOrEmpty(view.ViewUrl))
				return false;
			url = view.ViewUrl;
			viewID = "V" + view.ViewGeneration;
			return true;
		}

		/// <summary>
		/// Loads a contained applet's view into its container now (SwapView); its InitialLoad runs after the rule.
		/// </summary>
		internal Result ShowView(VisualApplet applet)
		{
			Result result = Result.Success;
			UserControlContainer container = FindContainer(applet.record.ContainerId);
			if (container == null)
			{
				result += new Result(-1, ResultSeverity.Error, "The page has no container \"" + applet.record.ContainerId + "\".");
				return result;
			}
			try
			{
				container.LoadView(applet.record.ViewUrl, "V" + applet.record.ViewGeneration);
			}
			catch (Exception exception)
			{
				result += new Result(-1, ResultSeverity.Error, "The view " + applet.record.ViewUrl + " cannot be loaded: " + exception.Message);
				return result;
			}
			applet.Attach(applet.record, this);
			if (!viewsToLoad.Contains(applet))
				viewsToLoad.Add(applet);
			return result;
		}
		#endregion

		#region Messages, validation, questions
		/// <summary>Shows a message in the page's message area.</summary>
		internal void AddMessage(string message)
		{
			if (!string.IsNullOrEmpty(message))
				messages.Add(message);
		}

		/// <summary>Shows a progress message of a job.</summary>
		public void AddStatusMessage(string message)
		{
			statusMessages.Add(message);
		}

		/// <summary>
		/// Puts a validation message beside a control (its ValidationMessage), or in the message area.
		/// </summary>
		internal void SetValidationMessage(VisualApplet applet, string controlID, string message)
		{
			int count;
			validationCounts.TryGetValue(applet, out count);
			validationCounts[applet] = count + 1;
			Control control = applet.ResolveControl(controlID);
			PropertyInfo property = control == null ? null : control.GetType().GetProperty("ValidationMessage", typeof(string));
			if (property != null && property.CanWrite)
				property.SetValue(control, message, null);
			else
				AddMessage(message);
		}

		internal bool HasValidationMessages(VisualApplet applet)
		{
			int count;
			return validationCounts.TryGetValue(applet, out count) && count > 0;
		}

		/// <summary>Shows a question with Yes and No; the answer posts the callback rule to the applet.</summary>
		internal void AskQuestion(VisualApplet applet, string message, string callback)
		{
			questionText = message;
			questionRule = callback;
			questionApplet = applet.record.Id;
		}
		#endregion

		#region Navigation
		private string UrlOf(AppletRecord record)
		{
			string url = record.PageUrl ?? "";
			try
			{
				url = ResolveUrl(url);
			}
			catch (Exception)
			{
			}
			return url + (url.IndexOf('?') >= 0 ? "&" : "?") + VisualApplet.AppletIDKey + "=" + record.Id;
		}

		/// <summary>
		/// The browser goes to the page showing the applet (SetViewPage, OpenModalWindow); the form posted now is kept
		/// so that the page comes back as it was when the applet closes (with the control that opened it as the source).
		/// </summary>
		internal void NavigateTo(AppletRecord record)
		{
			if (MainRecord != null && record.Id == MainRecord.Id)
				return;
			if (MainRecord != null && Request.HttpMethod == "POST")
			{
				NameValueCollection form = new NameValueCollection(Request.Form);
				form[RuleField] = "";
				form[ArgumentField] = "";
				form[AppletField] = "";
				MainRecord.SavedForm = form;
			}
			redirectUrl = UrlOf(record);
			repostForm = null;
			destination = record;
		}

		/// <summary>
		/// A child has closed: the browser goes back to the page showing its caller (posting that page's form again),
		/// where the callback runs.
		/// </summary>
		internal void ReturnTo(AppletRecord parent)
		{
			AppletRecord host = parent == null ? null : (AppletRuntime.GetRecord(parent.HostId) ?? parent);
			if (host != null && MainRecord != null && host.Id == MainRecord.Id)
			{
				runPendingAgain = true;
				redirectUrl = null;
				repostForm = null;
				return;
			}
			destination = host;
			if (host == null)
			{
				redirectUrl = ResolveUrl("~/" + AppletHost.HandlerPath);
				return;
			}
			redirectUrl = UrlOf(host);
			repostForm = host.SavedForm;
			host.SavedForm = null;
		}
		#endregion

		#region Lifecycle
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			RunApplets();
			if (redirectUrl != null && repostForm == null)
				Response.Redirect(redirectUrl, false);
		}

		/// <summary>The applets of this page: its own and the contained ones shown in its containers.</summary>
		private List<VisualApplet> PageApplets()
		{
			List<VisualApplet> applets = new List<VisualApplet>();
			if (mainApplet != null)
				applets.Add(mainApplet);
			if (MainRecord != null)
			{
				foreach (string id in MainRecord.Contained.Values.ToList())
				{
					VisualApplet contained = AppletRuntime.Activate(id, this);
					if (contained != null && !applets.Contains(contained))
						applets.Add(contained);
				}
			}
			return applets;
		}

		private void RunApplets()
		{
			if (MainRecord == null)
			{
				AddMessage("No applet runs for this page; start one with " + AppletHost.HandlerPath + "?Moniker=<applet class>.");
				return;
			}
			bool post = Request.HttpMethod == "POST" && Request.Form[RuleField] != null;
			try
			{
				mainApplet = AppletRuntime.Activate(MainRecord.Id, this);
				if (mainApplet == null)
				{
					AddMessage("The applet " + MainRecord.Moniker + " cannot be made.");
					return;
				}
				List<VisualApplet> applets = PageApplets();
				foreach (VisualApplet applet in applets)
				{
					messages.AddRange(applet.record.Messages);
					applet.record.Messages.Clear();
				}

				// Posted values, the control that posted, the bound values that changed.
				foreach (IStatefulControl control in StatefulControls(null))
				{
					if (post)
						control.LoadPostedValue(Request.Form);
					NoteValue((Control)control);
				}
				SourceID = FindSource(Request.Form[SourceField], Request.Form[ArgumentField]);
				if (post)
					BindIn();

				if (!post)
				{
					foreach (VisualApplet applet in applets)
						Guard(applet, applet.RunInitialLoad);
				}
				RunPending(applets);
				if (post)
					RunRule(applets);
				if (runPendingAgain)
					RunPending(PageApplets());
				for (int i = 0; i < viewsToLoad.Count; i++)
				{
					if (!viewsToLoad[i].record.Closed)
						Guard(viewsToLoad[i], viewsToLoad[i].RunInitialLoad);
				}
				BindOut();
			}
			catch (Exception exception)
			{
				AddMessage("Error: " + (exception.InnerException ?? exception).Message);
			}
			finally
			{
				foreach (VisualApplet applet in AppletRuntime.Live.Values.ToList())
				{
					try
					{
						KeepValues(applet);
						applet.RunSave();
					}
					catch (Exception exception)
					{
						AddMessage("Error: " + exception.Message);
					}
				}
				if (destination != null && (redirectUrl != null || repostForm != null))
				{
					destination.Messages.AddRange(messages);
					messages.Clear();
				}
			}
		}

		/// <summary>Runs a step of an applet; a failure or an exception shows as a message.</summary>
		private void Guard(VisualApplet applet, Func<Result> step)
		{
			try
			{
				Result result = step();
				if (result != null && result.HasFailed && !string.IsNullOrEmpty(result.Description))
					AddMessage(result.Description);
			}
			catch (Exception exception)
			{
				Exception inner = exception;
				while ((inner is TargetInvocationException || inner is AppletException) && inner.InnerException != null)
					inner = inner.InnerException;
				AddMessage("Error: " + inner.Message);
			}
		}

		/// <summary>The callbacks waiting for the page's applets (children that closed) run now.</summary>
		private void RunPending(List<VisualApplet> applets)
		{
			runPendingAgain = false;
			foreach (VisualApplet applet in applets)
			{
				while (applet.record.Pending.Count > 0)
				{
					PendingCall call = applet.record.Pending[0];
					applet.record.Pending.RemoveAt(0);
					Guard(applet, () =>
					{
						bool found;
						Result result = AppletRuntime.Invoke(applet, call.Method, new object[] { call.Args }, out found);
						return found ? result : new Result(-1, ResultSeverity.Error, "The applet " + applet.record.Moniker + " has no callback \"" + call.Method + "\".");
					});
				}
			}
		}

		/// <summary>
		/// The key of the one row ticked in a single-row grid of the page; null when there is none.
		/// </summary>
		private object SingleSelectedKey()
		{
			foreach (Grid grid in AllControls(this).OfType<Grid>())
			{
				Hashtable selected = grid.State.GetSelectedList();
				if (string.Equals(grid.GridSelectMode, "SingleRow", StringComparison.OrdinalIgnoreCase) && selected.Count == 1)
				{
					foreach (object key in selected.Keys)
						return key;
				}
			}
			return null;
		}

		/// <summary>
		/// Runs the posted rule on the applet it is meant for (the named applet, else the owner of the posting control),
		/// falling back to the page's other applets when that one has no such method.
		/// </summary>
		private void RunRule(List<VisualApplet> applets)
		{
			string rule = Request.Form[RuleField];
			if (string.IsNullOrEmpty(rule))
				return;
			string argument = Request.Form[ArgumentField];
			List<VisualApplet> targets = new List<VisualApplet>();
			VisualApplet named = AppletRuntime.Activate(Request.Form[AppletField], this);
			if (named != null)
				targets.Add(named);
			Control source = SourceControl(Request.Form[SourceField]);
			if (source != null && OwnerOf(source) != null)
				targets.Add(OwnerOf(source));
			targets.AddRange(applets);
			// A grid row's key posts as text; a whole number goes on as an int, as the rules cast it ((int)key).
			int number;
			object posted = int.TryParse(argument, out number) ? (object)number : argument;
			// A rule posted without an argument (an "Edit" button) takes the row ticked in a single-row grid, if any.
			object selectedKey = string.IsNullOrEmpty(argument) ? SingleSelectedKey() : null;
			// A command that saves or confirms runs only with its applet's required boxes filled.
			VisualApplet commandApplet = CommandApplet(rule);
			if (commandApplet != null && !commandApplet.CheckRequiredControls())
				return;
			object[][] shapes = string.IsNullOrEmpty(argument)
				? new[] { new object[0], new object[] { selectedKey }, new object[] { selectedKey, false } }
				: new[] { new object[] { posted }, new object[0], new object[] { posted, false } };
			foreach (VisualApplet target in targets.Distinct())
			{
				foreach (object[] args in shapes)
				{
					bool found = false;
					Guard(target, () => AppletRuntime.Invoke(target, rule, args, out found));
					if (found)
						return;
				}
			}
			AddMessage("No applet on this page has the rule \"" + rule + "\".");
		}

		/// <summary>
		/// The applet of the button or navigation item that posts the rule, unless it is a Cancel or Close; null when no
		/// command posts it (pickers, grids, trees, changes).
		/// </summary>
		private VisualApplet CommandApplet(string rule)
		{
			foreach (Control control in AllControls(this))
			{
				Button button = control as Button;
				NavigationBar bar = control as NavigationBar;
				List<NavigationItem> items = bar == null ? new List<NavigationItem>() : bar.Items.OfType<NavigationItem>().ToList();
				if (button != null)
					items.Add(new NavigationItem { ClickRuleId = button.ClickRuleId, PredefinedType = button.PredefinedType, Text = button.Text });
				foreach (NavigationItem item in items)
				{
					if (Button.EffectiveRule(item.ClickRuleId, item.PredefinedType, item.Text) == rule)
						return Button.EffectiveRule("", item.PredefinedType, item.Text) == "DefaultCancelRule" ? null : OwnerOf(control);
				}
			}
			return null;
		}

		private Control SourceControl(string elementID)
		{
			if (string.IsNullOrEmpty(elementID))
				return null;
			Control best = null;
			foreach (Control control in AllControls(this))
			{
				if (control.ID == null)
					continue;
				string clientID = control.ClientID;
				if ((elementID == clientID || elementID.StartsWith(clientID + "_")) && (best == null || clientID.Length > best.ClientID.Length))
					best = control;
			}
			// The nearest control with a value.
			for (Control c = best; c != null; c = c.Parent)
				if (c is IStatefulControl)
					return c;
			return best;
		}

		private string FindSource(string elementID, string argument)
		{
			Control source = SourceControl(elementID);
			if (source == null && !string.IsNullOrEmpty(argument))
				source = FindWelririxControl(argument) as IStatefulControl as Control;
			return source == null ? "" : AddressOf(source);
		}

		/// <summary>The values the user changed go into the bound component properties.</summary>
		private void BindIn()
		{
			foreach (IStatefulControl control in StatefulControls(null))
			{
				if (string.IsNullOrEmpty(control.BoundProperty))
					continue;
				Control webControl = (Control)control;
				string text = AppletRuntime.ToText(control.Value);
				object rendered = MainRecord.RenderedValues[webControl.UniqueID];
				if (rendered != null && (string)rendered == text)
					continue;
				VisualApplet owner = OwnerOf(webControl);
				if (owner != null && !AppletRuntime.TrySetPath(owner.record.Components, control.BoundProperty, control.Value))
				{
					object value;
					Type type;
					if (AppletRuntime.TryGetPath(owner.record.Components, control.BoundProperty, out value, out type) && type != null
						&& !(type == typeof(string)) && text.Trim() != "")
					{
						SetValidationMessage(owner, control.ID, "\"" + text + "\" is not a valid value.");
					}
				}
			}
		}

		/// <summary>The components' values are shown in the bound controls.</summary>
		private void BindOut()
		{
			MainRecord.RenderedValues.Clear();
			foreach (IStatefulControl control in StatefulControls(null))
			{
				if (string.IsNullOrEmpty(control.BoundProperty))
					continue;
				Control webControl = (Control)control;
				VisualApplet owner = OwnerOf(webControl);
				object value;
				Type type;
				if (owner == null || !AppletRuntime.TryGetPath(owner.record.Components, control.BoundProperty, out value, out type))
					continue;
				object current = control.Value;
				object shown;
				if (current is bool || current is bool?)
					shown = AppletRuntime.TryConvert(value, typeof(bool), out shown) ? shown : false;
				else if (current != null && !(current is string) && current.GetType().IsInstanceOfType(value))
					shown = value;
				else
					shown = AppletRuntime.ToText(value);
				try
				{
					control.Value = shown;
				}
				catch (Exception)
				{
					continue;
				}
				MainRecord.RenderedValues[webControl.UniqueID] = AppletRuntime.ToText(control.Value);
				NoteValue(webControl);
			}
		}

		/// <summary>Keeps the values of an applet's controls with its record (for GetControlValue off its page).</summary>
		private void KeepValues(VisualApplet applet)
		{
			if (applet.record.Closed)
				return;
			foreach (IStatefulControl control in StatefulControls(null))
			{
				Control webControl = (Control)control;
				if (webControl.ID != null && OwnerOf(webControl) == applet)
				{
					applet.record.ControlValues[webControl.ID] = control.Value;
					applet.record.ControlValues[AddressOf(webControl)] = control.Value;
				}
			}
		}
		#endregion

		#region Rendering
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (redirectUrl != null || repostForm != null)
				return;
			string title = MainRecord != null && !string.IsNullOrEmpty(MainRecord.Title) ? MainRecord.Title : HeaderTitle;
			if (Header != null && !string.IsNullOrEmpty(title) && string.IsNullOrEmpty(Title))
				Title = title;
			if (Form == null)
				return;
			ClientScript.RegisterHiddenField(RuleField, "");
			ClientScript.RegisterHiddenField(ArgumentField, "");
			ClientScript.RegisterHiddenField(SourceField, "");
			ClientScript.RegisterHiddenField(AppletField, "");
			ClientScript.RegisterClientScriptBlock(typeof(Page), "WelririxRule",
				"function __wxRule(rule, arg, el, applet) {\n" +
				"  var f = document.getElementById('" + Form.ClientID + "') || document.forms[0];\n" +
				"  var src = '';\n" +
				"  while (el && el.getAttribute) { if (el.id) { src = el.id; break; } el = el.parentNode; }\n" +
				"  f.elements['" + RuleField + "'].value = rule;\n" +
				"  f.elements['" + ArgumentField + "'].value = arg == null ? '' : arg;\n" +
				"  f.elements['" + SourceField + "'].value = src;\n" +
				"  f.elements['" + AppletField + "'].value = applet || '';\n" +
				"  f.submit();\n" +
				"  return false;\n" +
				"}\n" +
				"var PageMethods = { SetFirstFocus: function (id) { var e = document.getElementById(id); if (e) e.focus(); } };\n" +
				"window.addEventListener('load', function () { if (typeof Page_Load == 'function') Page_Load(); });\n", true);
			ClientScript.RegisterClientScriptBlock(typeof(Page), "WelririxArea", AreaHtml(title), false);
		}

		/// <summary>The title, the messages and the question box shown at the top of the form.</summary>
		private string AreaHtml(string title)
		{
			StringBuilder html = new StringBuilder();
			if (!string.IsNullOrEmpty(title))
				html.Append("<h2 class=\"wx-title\">" + HttpUtility.HtmlEncode(title) + "</h2>\n");
			if (messages.Count > 0 || statusMessages.Count > 0 || questionText != null)
			{
				html.Append("<div class=\"wx-messages\" id=\"wxMessages\" style=\"border:1px solid #c00;padding:4px;margin:4px 0\">\n");
				foreach (string message in messages)
					html.Append("<div class=\"wx-message\">" + HttpUtility.HtmlEncode(message) + "</div>\n");
				foreach (string message in statusMessages)
					html.Append("<div class=\"wx-status\">" + HttpUtility.HtmlEncode(message) + "</div>\n");
				if (questionText != null)
				{
					html.Append("<div class=\"wx-question\">" + HttpUtility.HtmlEncode(questionText) + " ");
					foreach (string answer in new[] { "Yes", "No" })
					{
						html.Append("<input type=\"button\" id=\"wxAnswer" + answer + "\" value=\"" + answer + "\" onclick=\""
							+ HttpUtility.HtmlAttributeEncode(RuleScript(questionRule, answer, questionApplet)) + "\" /> ");
					}
					html.Append("</div>\n");
				}
				html.Append("</div>\n");
			}
			return html.ToString();
		}

		protected override void Render(HtmlTextWriter writer)
		{
			if (repostForm != null)
			{
				writer.Write("<!DOCTYPE html>\n<html><head><title>...</title></head><body onload=\"document.forms[0].submit()\">\n");
				writer.Write("<form method=\"post\" action=\"" + HttpUtility.HtmlAttributeEncode(redirectUrl) + "\">\n");
				foreach (string key in repostForm.AllKeys)
				{
					if (key == null)
						continue;
					foreach (string value in repostForm.GetValues(key) ?? new string[0])
						writer.Write("<input type=\"hidden\" name=\"" + HttpUtility.HtmlAttributeEncode(key) + "\" value=\"" + HttpUtility.HtmlAttributeEncode(value) + "\" />\n");
				}
				writer.Write("<noscript><input type=\"submit\" value=\"Continue\" /></noscript>\n</form></body></html>");
				return;
			}
			if (redirectUrl != null)
				return;
			base.Render(writer);
		}
		#endregion
	}
}
