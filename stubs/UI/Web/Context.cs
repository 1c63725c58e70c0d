// Stand-in for the Welririx framework (its assemblies are not in the repository): the small types of the applet runtime.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using Welririx.Core;
using Welririx.Core.AccessControl;

namespace Welririx.UI.Web
{
	#region Context
	/// <summary>
	/// What an applet runs in: the signed-in user.
	/// </summary>
	public class Context
	{
		/// <summary>The applet the context was made for (an applet given it works on that applet's page).</summary>
		internal VisualApplet Applet { get; set; }

		/// <summary>The user of this application (the configured user).</summary>
		public IAccessUser CurrentUser
		{
			get { return AccessUser.Current; }
		}
	}
	#endregion

	#region VisualContext
	/// <summary>
	/// The request an applet answers: its page, the posted control values (by control ID, decorated and bare) and the
	/// control that posted the rule.
	/// </summary>
	public class VisualContext
	{
		#region Construction
		public VisualContext(string instanceId, Welririx.UI.Web.Controls.Page page, object arg3, string appletID, string moniker, object arg6, object arg7)
		{
			InstanceId = instanceId;
			Page = page;
			AppletID = appletID;
			Moniker = moniker;
			ControlValues = new Hashtable();
			SourceID = "";
		}
		#endregion

		#region Properties
		/// <summary>The session the applets live in.</summary>
		public string InstanceId { get; private set; }

		public Welririx.UI.Web.Controls.Page Page { get; private set; }

		/// <summary>The applet addressed (CallEventProc).</summary>
		public string AppletID { get; private set; }

		/// <summary>The moniker of the applet addressed (CallEventProc).</summary>
		public string Moniker { get; private set; }

		/// <summary>The values of the page's controls as posted, by control ID.</summary>
		public Hashtable ControlValues { get; private set; }

		/// <summary>The ID of the control that posted the rule ("" when none).</summary>
		public string SourceID { get; internal set; }
		#endregion
	}
	#endregion

	#region ParentDelegateInfo
	/// <summary>
	/// The applet that called a child applet.
	/// </summary>
	public class ParentDelegateInfo
	{
		public ParentDelegateInfo(string appletID, string moniker)
		{
			AppletID = appletID;
			Moniker = moniker;
		}

		public string AppletID { get; private set; }
		public string Moniker { get; private set; }
	}
	#endregion

	#region ComponentList
	/// <summary>
	/// The components of an applet by ID; it lives in the session with the applet's state.
	/// </summary>
	[Serializable]
	public class ComponentList
	{
		private readonly Dictionary<string, object> components = new Dictionary<string, object>();

		/// <summary>The component with that ID, or null.</summary>
		public object this[string id]
		{
			get { return GetByID(id); }
		}

		/// <summary>The IDs of the components.</summary>
		public ICollection<string> IDs
		{
			get { return components.Keys; }
		}

		public object GetByID(string id)
		{
			object component;
			return id != null && components.TryGetValue(id, out component) ? component : null;
		}

		/// <summary>Adds or replaces the component with that ID.</summary>
		public void Add(string id, object component)
		{
			components[id] = component;
		}

		public void RemoveByID(string id)
		{
			components.Remove(id);
		}

		public void Clear()
		{
			components.Clear();
		}
	}
	#endregion

	#region AppletRequirementAttribute
	/// <summary>
	/// Names a component an applet needs.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class AppletRequirementAttribute : Attribute
	{
		public AppletRequirementAttribute(string requirement)
		{
			Requirement = requirement;
		}

		public string Requirement { get; private set; }
	}
	#endregion

	#region WindowOptions
	/// <summary>
	/// How a window is opened.
	/// </summary>
	[Flags]
	public enum WindowOptions
	{
		None = 0
	}
	#endregion

	#region WebStatusInformer
	/// <summary>
	/// Collects the progress messages of a job; they are shown on the current page.
	/// </summary>
	public class WebStatusInformer : IStatusInformer
	{
		private readonly List<string> messages = new List<string>();

		/// <summary>The messages reported so far.</summary>
		public IList<string> Messages
		{
			get { return messages; }
		}

		public void Inform(string message)
		{
			messages.Add(message);
			Welririx.UI.Web.Controls.Page page = HttpContext.Current == null ? null : HttpContext.Current.Handler as Welririx.UI.Web.Controls.Page;
			if (page != null)
				page.AddStatusMessage(message);
		}
	}
	#endregion
}

namespace Welririx.UI.Web.Events
{
	/// <summary>
	/// A rule or callback of an applet.
	/// </summary>
	public delegate Welririx.Core.Result EventDelegate(object[] parameters);
}
