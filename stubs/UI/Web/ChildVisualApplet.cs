// Stand-in for the Welririx framework (its assemblies are not in the repository): applets called by other applets.
using System;
using System.Linq;
using System.Web;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
	/// <summary>
	/// An applet started by another applet (CallChildApplet); it closes with values that go to the caller's callback.
	/// </summary>
	public abstract class ChildVisualApplet : VisualApplet
	{
		#region Constants
		private const string PrimaryKeySVID = "__PrimaryKey";
		private const string SystemPopupMoniker = "Welririx.Metadata.MultiLicensePopupApplet";
		#endregion

		#region Properties
		/// <summary>The applet that called this one.</summary>
		protected ParentDelegateInfo ParentDelegate
		{
			get
			{
				AppletRecord parent = AppletRuntime.GetRecord(record.ParentId);
				return new ParentDelegateInfo(record.ParentId, parent == null ? null : parent.Moniker);
			}
		}

		/// <summary>The key the applet works on (kept with its state).</summary>
		public object PrimaryKey
		{
			get { return GetStateValue(PrimaryKeySVID); }
			set { SaveStateValue(PrimaryKeySVID, value); }
		}
		#endregion

		#region Methods
		public virtual Result InitView(object key)
		{
			PrimaryKey = key;
			return Result.Success;
		}

		protected object NewComponent(string className)
		{
			return ServerApplication.NewComponent(className, null, CurrentUser);
		}

		protected object NewComponent(string className, IAccessUser user)
		{
			return ServerApplication.NewComponent(className, null, user ?? CurrentUser);
		}

		/// <summary>
		/// Closes the applet: the browser goes back to the caller's page, where the caller's callback runs with these
		/// values before the page shows; a leading bool is the dialog's "ok" flag and is not handed on.
		/// </summary>
		protected Result CloseModalView(params object[] returnValues)
		{
			returnValues = returnValues ?? new object[0];
			if (returnValues.Length > 0 && returnValues[0] is bool)
				returnValues = returnValues.Skip(1).ToArray();
			return Close(returnValues);
		}

		/// <summary>
		/// Closes the applet and hands the values to the caller's callback (the caller's page shows next).
		/// </summary>
		internal Result Close(object[] returnValues)
		{
			Result result = Result.Success;
			AppletRecord parent = AppletRuntime.GetRecord(record.ParentId);
			if (parent != null && !string.IsNullOrEmpty(record.Callback))
				parent.Pending.Add(new PendingCall { Method = record.Callback, Args = returnValues });
			CleanUpStateSettings();
			record.Closed = true;
			AppletRuntime.RemoveRecord(record.Id);
			if (Page != null)
				Page.ReturnTo(parent);
			return result;
		}

		/// <summary>
		/// The text of a local string: the setting "LocalString.&lt;key&gt;" when there is one, else the text given stays
		/// (the key when none is given).
		/// </summary>
		protected Result LoadLocalString(ref string text, string key)
		{
			text = System.Configuration.ConfigurationManager.AppSettings["LocalString." + key] ?? text ?? key;
			return Result.Success;
		}

		/// <summary>
		/// Opens the system-licence search for the control that posted the rule; its current value is handed over,
		/// and the callback gets the chosen value.
		/// </summary>
		protected Result SystemPopupSearch(string className, string qualifiedCommonID, EventDelegate callback)
		{
			string source = VContext.SourceID;
			string value = source != "" && VContext.ControlValues.ContainsKey(source) ? AppletRuntime.ToText(VContext.ControlValues[source]) : "";
			SaveStateValue("__SystemPopupSource", source);
			return CallChildApplet(SystemPopupMoniker, callback, value);
		}

		/// <summary>
		/// Puts the value a system search closed with into the control that opened it.
		/// </summary>
		protected Result SystemPopupClosed(object[] args)
		{
			Result result = Result.Success;
			string source = GetStateValue("__SystemPopupSource") as string;
			if (args != null && args.Length > 0 && args[0] is string && !string.IsNullOrEmpty(source))
			{
				result += SetControlValue(source, args[0]);
				result += Page.AddCommand(new CmdSetFocus(source));
			}
			ClearStateValue("__SystemPopupSource");
			return result;
		}
		#endregion
	}
}
