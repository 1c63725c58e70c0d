// Stand-in for the Welririx framework (its assemblies are not in the repository): applets shown inside another applet's page.
using System;
using Welririx.Core;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
	/// <summary>
	/// An applet whose view (.ascx) is shown in a UserControlContainer of another applet's page (SwapView); its
	/// controls are addressed with its ControlDecorator prefix ("&lt;container ID&gt;_").
	/// </summary>
	public abstract class ContainedVisualApplet : VisualApplet
	{
		#region Properties
		/// <summary>The prefix of the view's control IDs: the container's ID and "_" (the bare IDs work too).</summary>
		protected string ControlDecorator
		{
			get { return Decorator; }
		}
		#endregion

		#region Methods
		protected T GetControlValue<T>(string controlID)
		{
			object value = GetControlValue(controlID);
			object converted;
			if (value is T)
				return (T)value;
			return value != null && AppletRuntime.TryConvert(value, typeof(T), out converted) && converted is T ? (T)converted : default(T);
		}

		/// <summary>Sets the value of the first control whose ID contains the text.</summary>
		protected void SetControlValueContaining(string controlID, object value)
		{
			IStatefulControl control = FindContaining(controlID);
			if (control != null)
				SetValueOf(control, value);
		}

		/// <summary>
		/// Shows the view (.ascx) in the container with that ID on the page; InitialLoad runs once it is there.
		/// </summary>
		protected Result SwapView(string containerID, string url)
		{
			Result result = Result.Success;
			AppletRecord host = HostRecord;
			string previous;
			if (host.Contained.TryGetValue(containerID, out previous) && previous != record.Id)
			{
				VisualApplet old = AppletRuntime.Activate(previous, Page);
				if (old != null)
					old.Dismiss();
			}
			host.Contained[containerID] = record.Id;
			record.ContainerId = containerID;
			record.ViewUrl = url;
			record.ViewGeneration++;
			if (host != record)
				AppletRuntime.PutRecord(host);
			if (Page != null)
				result += Page.ShowView(this);
			return result;
		}

		/// <summary>
		/// Calls a method of the applet whose page shows this one.
		/// </summary>
		protected void CallParentDelegate(string method, params object[] args)
		{
			VisualApplet parent = AppletRuntime.Activate(record.HostId ?? record.ParentId, Page);
			if (parent != null)
			{
				bool found;
				Result result = AppletRuntime.Invoke(parent, method, args, out found);
				if (result.HasFailed && !string.IsNullOrEmpty(result.Description))
					AddMessage(result.Description);
			}
		}

		/// <summary>
		/// Asks a question with Yes and No on the page; the answer ("Yes" or "No") goes to the callback.
		/// </summary>
		protected Result OpenQuestionBox(string message, EventDelegate callback)
		{
			if (Page != null)
				Page.AskQuestion(this, message, callback == null ? null : callback.Method.Name);
			return Result.Success;
		}

		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);
			SaveStateSettings();
		}

		/// <summary>Writes the applet's fields to its state values (called by SaveStateSettings(bool)).</summary>
		protected virtual void SaveStateSettings()
		{
		}
		#endregion
	}
}
