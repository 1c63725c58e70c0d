// Stand-in for the Welririx framework (its assemblies are not in the repository): child applets that page through records.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// A child applet showing one record of its caller's list, with Previous and Next buttons (InfoViewerPage) that load
	/// the neighbouring records of that list into the component.
	/// </summary>
	public abstract class InfoViewerApplet : ChildVisualApplet
	{
		#region Constants
		private const string InfoKeysSVID = "__InfoKeys";
		private const string InfoIndexSVID = "__InfoIndex";
		private const string InfoComponentSVID = "__InfoComponent";
		#endregion

		#region Info viewer
		/// <summary>
		/// Remembers the component shown and the keys of its caller's list holding it (in list order).
		/// </summary>
		protected Result InitInfoViewer(object key, string componentID)
		{
			Result result = Result.Success;
			ArrayList keys = new ArrayList();
			object component = CompList.GetByID(componentID);
			AppletRecord parent = AppletRuntime.GetRecord(record.ParentId);
			if (parent != null && component != null)
			{
				foreach (string id in parent.Components.IDs)
				{
					IEnumerable list = parent.Components.GetByID(id) as IEnumerable;
					if (list == null || list is string)
						continue;
					ArrayList found = new ArrayList();
					bool holdsKey = false;
					foreach (object item in list)
					{
						IComponent entry = item as IComponent;
						if (entry == null || !entry.GetType().Equals(component.GetType()))
							continue;
						found.Add(entry.PrimaryKey);
						holdsKey |= Equals(entry.PrimaryKey, key);
					}
					if (holdsKey)
					{
						keys = found;
						break;
					}
				}
			}
			if (keys.Count == 0)
				keys.Add(key);
			SaveStateValue(InfoKeysSVID, keys);
			SaveStateValue(InfoIndexSVID, Math.Max(0, keys.IndexOf(key)));
			SaveStateValue(InfoComponentSVID, componentID);
			return result;
		}

		/// <summary>Whether a Previous (-1) or Next (+1) record exists.</summary>
		internal bool CanMove(int step)
		{
			ArrayList keys = GetStateValue(InfoKeysSVID) as ArrayList;
			object index = GetStateValue(InfoIndexSVID);
			if (keys == null || index == null)
				return false;
			int next = (int)index + step;
			return next >= 0 && next < keys.Count;
		}

		private Result Move(int step)
		{
			Result result = Result.Success;
			if (!CanMove(step))
				return result;
			ArrayList keys = (ArrayList)GetStateValue(InfoKeysSVID);
			int index = (int)GetStateValue(InfoIndexSVID) + step;
			IComponent component = CompList.GetByID((string)GetStateValue(InfoComponentSVID)) as IComponent;
			if (component == null)
				return result;
			component.PrimaryKey = keys[index];
			result += component.LoadByKey();
			if (!result.HasFailed)
				SaveStateValue(InfoIndexSVID, index);
			return result;
		}

		/// <summary>The rule of the Next button: the next record of the list is loaded.</summary>
		public virtual Result InfoNextButtonClicked(object val, bool windowClosed)
		{
			return Move(1);
		}

		/// <summary>The rule of the Previous button: the previous record of the list is loaded.</summary>
		public virtual Result InfoPreviousButtonClicked(object val, bool windowClosed)
		{
			return Move(-1);
		}
		#endregion

		#region Controls and windows
		/// <summary>Enables or disables a control.</summary>
		protected Result EnableControl(string controlID, bool enabled)
		{
			Result result = Result.Success;
			Control control = ResolveControl(controlID);
			WebControl web = control as WebControl;
			if (web != null)
				web.Enabled = enabled;
			else
				result += new Result(-1, ResultSeverity.Warning, "There is no control \"" + controlID + "\".");
			return result;
		}

		protected T FindControl<T>(string controlID)
		{
			object control = FindControl(controlID);
			return control is T ? (T)control : default(T);
		}

		protected Result OpenWindow(string url, int width, int height)
		{
			return SetViewPage(url);
		}

		protected Result OpenWindow(string url, int width, int height, WindowOptions options)
		{
			return SetViewPage(url);
		}

		/// <summary>
		/// Closes the viewer; the caller's callback gets the key and true (the window closed).
		/// </summary>
		protected Result CloseView(object key)
		{
			return Close(new object[] { key, true });
		}
		#endregion
	}
}
