// Stand-in for the Welririx framework (its assemblies are not in the repository): where applets live between
// requests (the ASP.NET session), how they are made by moniker and how their methods are called by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Compilation;
using Welririx.Core;

namespace Welririx.UI.Web
{
	#region AppletRecord
	/// <summary>
	/// Everything an applet keeps between requests: its state values, its components, who called it and what it shows.
	/// </summary>
	[Serializable]
	internal class AppletRecord
	{
		public string Id;
		public string Moniker;
		/// <summary>Child applets: the calling applet and the name of its callback.</summary>
		public string ParentId;
		public string Callback;
		/// <summary>Contained applets: the applet whose page shows them, and the container there.</summary>
		public string HostId;
		public string ContainerId;
		/// <summary>The page (.aspx) showing the applet; empty for contained applets.</summary>
		public string PageUrl;
		/// <summary>The user control (.ascx) the applet shows in a container.</summary>
		public string ViewUrl;
		/// <summary>Counts the views loaded, so that each loaded view gets new control IDs.</summary>
		public int ViewGeneration;
		public string Title;
		public bool Closed;
		public readonly Hashtable State = new Hashtable();
		public readonly ComponentList Components = new ComponentList();
		/// <summary>Callbacks to run on the next request that shows the applet (a child has closed).</summary>
		public readonly List<PendingCall> Pending = new List<PendingCall>();
		/// <summary>Messages to show on the next page that shows the applet.</summary>
		public readonly List<string> Messages = new List<string>();
		/// <summary>The form posted by the applet's page when it opened a child; re-posted when the child closes.</summary>
		public NameValueCollection SavedForm;
		/// <summary>Contained applets shown on this applet's page: container ID -> applet ID.</summary>
		public readonly Dictionary<string, string> Contained = new Dictionary<string, string>();
		/// <summary>The last values of the applet's controls, by control ID.</summary>
		public readonly Hashtable ControlValues = new Hashtable();
		/// <summary>Page applets: the text each bound control showed when the page was last rendered, by UniqueID.</summary>
		public readonly Hashtable RenderedValues = new Hashtable();
	}

	/// <summary>
	/// A callback waiting for the next request of its applet.
	/// </summary>
	[Serializable]
	internal class PendingCall
	{
		public string Method;
		public object[] Args;
	}
	#endregion

	/// <summary>
	/// The applet runtime: records in the session, the applets made during this request, reflection.
	/// </summary>
	internal static class AppletRuntime
	{
		#region Constants
		private const string SessionPrefix = "Welririx.Applet.";
		private const string LiveKey = "Welririx.LiveApplets";
		#endregion

		#region Fields
		/// <summary>Stands in for the session when there is no HTTP context (tests).</summary>
		private static readonly Hashtable offlineSession = Hashtable.Synchronized(new Hashtable());
		[ThreadStatic]
		private static Dictionary<string, VisualApplet> offlineLive;
		#endregion

		#region Records
		public static string NewId()
		{
			return Guid.NewGuid().ToString("N").Substring(0, 12);
		}

		public static AppletRecord GetRecord(string id)
		{
			if (string.IsNullOrEmpty(id))
				return null;
			HttpContext context = HttpContext.Current;
			if (context != null && context.Session != null)
				return context.Session[SessionPrefix + id] as AppletRecord;
			return offlineSession[SessionPrefix + id] as AppletRecord;
		}

		public static void PutRecord(AppletRecord record)
		{
			HttpContext context = HttpContext.Current;
			if (context != null && context.Session != null)
				context.Session[SessionPrefix + record.Id] = record;
			else
				offlineSession[SessionPrefix + record.Id] = record;
		}

		public static void RemoveRecord(string id)
		{
			HttpContext context = HttpContext.Current;
			if (context != null && context.Session != null)
				context.Session.Remove(SessionPrefix + id);
			else
				offlineSession.Remove(SessionPrefix + id);
		}

		/// <summary>The applets made during this request, by ID.</summary>
		public static Dictionary<string, VisualApplet> Live
		{
			get
			{
				HttpContext context = HttpContext.Current;
				if (context == null)
					return offlineLive ?? (offlineLive = new Dictionary<string, VisualApplet>());
				Dictionary<string, VisualApplet> live = context.Items[LiveKey] as Dictionary<string, VisualApplet>;
				if (live == null)
					context.Items[LiveKey] = live = new Dictionary<string, VisualApplet>();
				return live;
			}
		}
		#endregion

		#region Creation
		/// <summary>
		/// The class of a moniker (full class name) among the loaded assemblies; the case of the name is ignored when no
		/// class matches exactly.
		/// </summary>
		public static Type FindType(string moniker)
		{
			List<Assembly> assemblies = AppDomain.CurrentDomain.GetAssemblies().ToList();
			if (HttpContext.Current != null)
			{
				try
				{
					foreach (Assembly assembly in BuildManager.GetReferencedAssemblies())
						if (!assemblies.Contains(assembly))
							assemblies.Add(assembly);
				}
				catch (Exception)
				{
				}
			}
			foreach (bool ignoreCase in new[] { false, true })
			{
				foreach (Assembly assembly in assemblies)
				{
					Type type;
					try
					{
						type = assembly.GetType(moniker, false, ignoreCase);
					}
					catch (Exception)
					{
						continue;
					}
					if (type != null)
						return type;
				}
			}
			return null;
		}

		/// <summary>
		/// Makes an applet by moniker with a new record.
		/// </summary>
		public static VisualApplet Create(string moniker, Welririx.UI.Web.Controls.Page page)
		{
			Type type = FindType(moniker);
			if (type == null || !typeof(VisualApplet).IsAssignableFrom(type) || type.IsAbstract)
				throw new ResultException(new Result(-1, ResultSeverity.Error, "There is no applet \"" + moniker + "\"."));
			VisualApplet applet = (VisualApplet)Activator.CreateInstance(type);
			AppletRecord record = new AppletRecord { Id = NewId(), Moniker = moniker };
			applet.Attach(record, page);
			Live[record.Id] = applet;
			return applet;
		}

		/// <summary>
		/// The applet with that ID for this request: the one already made, or a new instance that has retrieved its
		/// state settings. Null when the applet is gone.
		/// </summary>
		public static VisualApplet Activate(string id, Welririx.UI.Web.Controls.Page page)
		{
			VisualApplet applet;
			if (id == null)
				return null;
			if (Live.TryGetValue(id, out applet))
				return applet;
			AppletRecord record = GetRecord(id);
			if (record == null || record.Closed)
				return null;
			Type type = FindType(record.Moniker);
			if (type == null)
				return null;
			applet = (VisualApplet)Activator.CreateInstance(type);
			applet.Attach(record, page);
			Live[id] = applet;
			applet.RunRetrieve();
			return applet;
		}
		#endregion

		#region Calling by name
		/// <summary>
		/// Calls the public or protected instance method of that name whose parameters take the arguments (matched by
		/// count and types; a params object[] takes them all).
		/// </summary>
		public static Result Invoke(object target, string method, object[] args, out bool found)
		{
			args = args ?? new object[0];
			MethodInfo best = null;
			object[] bestArgs = null;
			int bestScore = -1;
			foreach (MethodInfo candidate in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
			{
				if (candidate.Name != method || candidate.IsGenericMethodDefinition)
					continue;
				object[] callArgs;
				int score = Match(candidate.GetParameters(), args, out callArgs);
				// The most derived declaration wins among equal matches (hidden methods such as "new InitView()").
				if (score > bestScore || (score == bestScore && best != null && candidate.DeclaringType.IsSubclassOf(best.DeclaringType)))
				{
					best = candidate;
					bestArgs = callArgs;
					bestScore = score;
				}
			}
			found = best != null;
			if (best == null)
				return Result.Success;
			try
			{
				object value = best.Invoke(target, bestArgs);
				return value as Result ?? Result.Success;
			}
			catch (TargetInvocationException exception)
			{
				if (exception.InnerException is ResultException)
					return ((ResultException)exception.InnerException).Result;
				throw new AppletException(exception.InnerException ?? exception);
			}
		}

		/// <summary>
		/// How well the arguments fit the parameters (-1: not at all); the arguments to pass come out.
		/// </summary>
		private static int Match(ParameterInfo[] parameters, object[] args, out object[] callArgs)
		{
			callArgs = null;
			int score = 0;
			bool paramsArray = parameters.Length > 0 && parameters[parameters.Length - 1].ParameterType == typeof(object[]);
			if (paramsArray && parameters.Length == 1 && !(args.Length == 1 && args[0] is object[]))
			{
				callArgs = new object[] { args };
				return 1;
			}
			if (parameters.Length != args.Length)
				return -1;
			callArgs = new object[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				Type type = parameters[i].ParameterType;
				object arg = args[i];
				if (type.IsByRef)
					return -1;
				if (arg == null)
				{
					if (type.IsValueType && Nullable.GetUnderlyingType(type) == null)
						return -1;
					score += 2;
				}
				else if (arg.GetType() == type)
					score += 3;
				else if (type.IsInstanceOfType(arg))
					score += 2;
				else
				{
					object converted;
					if (!TryConvert(arg, type, out converted))
						return -1;
					arg = converted;
					score += 1;
				}
				callArgs[i] = arg;
			}
			return score + 1;
		}

		/// <summary>
		/// Converts a value (mostly a posted string) to a type: numbers, enums by name or number, bools ("true", "Y",
		/// "on", "1"), dates.
		/// </summary>
		public static bool TryConvert(object value, Type type, out object converted)
		{
			converted = null;
			Type target = Nullable.GetUnderlyingType(type) ?? type;
			if (value == null)
				return !type.IsValueType || target != type;
			if (target.IsInstanceOfType(value))
			{
				converted = value;
				return true;
			}
			try
			{
				string text = value as string;
				if (target == typeof(string))
				{
					converted = value is bool ? ((bool)value ? "True" : "False") : Convert.ToString(value, CultureInfo.InvariantCulture);
					return true;
				}
				if (target == typeof(bool))
				{
					if (text == null)
					{
						converted = Convert.ToBoolean(value, CultureInfo.InvariantCulture);
						return true;
					}
					string t = text.Trim().ToUpperInvariant();
					converted = t == "TRUE" || t == "Y" || t == "YES" || t == "ON" || t == "1" || t == "CHECKED";
					return t == "" || (bool)converted || t == "FALSE" || t == "N" || t == "NO" || t == "OFF" || t == "0";
				}
				if (text != null && text.Trim() == "" && target != type)
					return true;
				if (target.IsEnum)
				{
					converted = text != null ? Enum.Parse(target, text.Trim(), true) : Enum.ToObject(target, value);
					return true;
				}
				if (text != null)
				{
					TypeConverter converter = TypeDescriptor.GetConverter(target);
					if (converter.CanConvertFrom(typeof(string)))
					{
						converted = converter.ConvertFromString(null, CultureInfo.InvariantCulture, text.Trim());
						return true;
					}
					return false;
				}
				if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
				{
					converted = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
					return true;
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// The text a value shows in a control: enums by name, booleans as True/False, null as "".
		/// </summary>
		public static string ToText(object value)
		{
			if (value == null || value is DBNull)
				return "";
			if (value is DateTime)
				return ((DateTime)value).ToString(((DateTime)value).TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
		#endregion

		#region Property paths
		/// <summary>
		/// Reads a property path ("Table.ProductFamily.Name") from a component list: the first part is the component's ID.
		/// </summary>
		public static bool TryGetPath(ComponentList components, string path, out object value, out Type type)
		{
			value = null;
			type = null;
			string[] parts = path.Split('.');
			int first;
			object current = PathRoot(components, parts, out first);
			if (current == null)
				return false;
			for (int i = first; i < parts.Length; i++)
			{
				if (current == null)
					return false;
				PropertyInfo property = FindProperty(current.GetType(), parts[i]);
				if (property == null || !property.CanRead)
					return false;
				type = property.PropertyType;
				current = property.GetValue(current, null);
			}
			value = current;
			return true;
		}

		/// <summary>
		/// Writes a property path ("Table.Name") of a component list, converting the value to the property's type.
		/// False when the path does not lead to a writable property or the value does not convert.
		/// </summary>
		public static bool TrySetPath(ComponentList components, string path, object value)
		{
			string[] parts = path.Split('.');
			int first;
			object current = PathRoot(components, parts, out first);
			if (current == null || parts.Length <= first)
				return false;
			for (int i = first; i < parts.Length - 1; i++)
			{
				PropertyInfo step = FindProperty(current.GetType(), parts[i]);
				if (step == null)
					return false;
				current = step.GetValue(current, null);
				if (current == null)
					return false;
			}
			PropertyInfo property = FindProperty(current.GetType(), parts[parts.Length - 1]);
			if (property == null || !property.CanWrite || property.GetSetMethod() == null)
				return false;
			object converted;
			if (!TryConvert(value, property.PropertyType, out converted))
				return false;
			object old = property.CanRead ? property.GetValue(current, null) : null;
			if (!Equals(old, converted))
				property.SetValue(current, converted, null);
			return true;
		}

		/// <summary>
		/// Where a path starts: the component whose ID is its first part (the other parts are properties), else the first
		/// component that has the first part as a property ("Name" on a page showing one component).
		/// </summary>
		private static object PathRoot(ComponentList components, string[] parts, out int first)
		{
			first = 1;
			object root = components.GetByID(parts[0]);
			if (root != null)
				return root;
			first = 0;
			foreach (string id in components.IDs)
			{
				object component = components.GetByID(id);
				if (component != null && FindProperty(component.GetType(), parts[0]) != null)
					return component;
			}
			return null;
		}

		private static PropertyInfo FindProperty(Type type, string name)
		{
			try
			{
				PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
				if (property != null)
					return property;
			}
			catch (AmbiguousMatchException)
			{
				return type.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == name);
			}
			// Properties of interfaces the component implements explicitly.
			foreach (Type face in type.GetInterfaces())
			{
				PropertyInfo property = face.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
				if (property != null)
					return property;
			}
			return null;
		}
		#endregion
	}

	/// <summary>
	/// An exception thrown by an applet method called by name.
	/// </summary>
	internal class AppletException : Exception
	{
		public AppletException(Exception inner) : base(inner.Message, inner)
		{
		}
	}
}
