// Stand-in for the Welririx framework (its assemblies are not in the repository): the application object that makes
// business components by class name and answers the application settings.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.ConfigurationNew.Derived.Welririx8;

namespace Welririx.Core
{
	/// <summary>
	/// Makes components by class or interface name and gives the date, the agency name and the configuration.
	/// </summary>
	public static class ServerApplication
	{
		#region Fields
		private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		private static Welririx8Config sysConfig;

		/// <summary>True while the installer changes the database.</summary>
		public static bool g_bDatabaseBeingUpdated;
		#endregion

		#region Properties
		/// <summary>The name of the agency running the application (setting "AgencyName").</summary>
		public static string AgencyName
		{
			get { return ConfigurationManager.AppSettings["AgencyName"] ?? ""; }
		}

		/// <summary>The configuration (runtime mode from the setting "RuntimeMode").</summary>
		public static Welririx8Config SysConfig
		{
			get { return sysConfig ?? (sysConfig = new Welririx8Config()); }
		}
		#endregion

		#region Components
		/// <summary>
		/// Makes the component of a class name, or of the class implementing an interface name ("Welririx.MetaData.ITable"),
		/// for the user (the config user when null).
		/// </summary>
		public static object NewComponent(string className, object arg, IAccessUser user)
		{
			Type type = FindType(className);
			if (type == null)
				throw new TypeLoadException("No component class " + className);
			object component = Activator.CreateInstance(type);
			Component business = component as Component;
			if (business != null)
				business.UserInfo = user ?? AccessUser.Current;
			return component;
		}

		public static object NewComponent(string className, IAccessUser user)
		{
			return NewComponent(className, null, user);
		}

		public static T NewComponent<T>()
		{
			return (T)NewComponent(typeof(T).FullName, null, null);
		}

		/// <summary>
		/// The class of a name among the loaded assemblies (and the application's own); for an interface, the class
		/// implementing it whose name is the interface's without the "I", else the first such class.
		/// </summary>
		private static Type FindType(string name)
		{
			lock (types)
			{
				Type type;
				if (types.TryGetValue(name, out type))
					return type;
				type = Search(name);
				if (type == null)
				{
					try { Assembly.Load("SchemaManager"); } catch (Exception) { }
					type = Search(name);
				}
				if (type != null && type.IsInterface)
				{
					Type[] candidates = AppDomain.CurrentDomain.GetAssemblies().SelectMany(LoadableTypes)
						.Where(t => t.IsClass && !t.IsAbstract && type.IsAssignableFrom(t)).ToArray();
					type = candidates.FirstOrDefault(t => "I" + t.Name == type.Name) ?? candidates.FirstOrDefault();
				}
				if (type != null)
					types[name] = type;
				return type;
			}
		}

		private static Type Search(string name)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.IsDynamic ? null : assembly.GetType(name, false);
				if (type != null)
					return type;
			}
			return null;
		}

		private static IEnumerable<Type> LoadableTypes(Assembly assembly)
		{
			try
			{
				return assembly.IsDynamic ? new Type[0] : assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException exception)
			{
				return exception.Types.Where(t => t != null);
			}
		}
		#endregion

		#region Helpers
		/// <summary>
		/// A value as an int (0 for null or DBNull).
		/// </summary>
		public static int GetInt(object value)
		{
			return value == null || value is DBNull ? 0 : Convert.ToInt32(value);
		}

		/// <summary>
		/// The server's current date and time.
		/// </summary>
		public static DateTime GetDateNow()
		{
			return DateTime.Now;
		}

		/// <summary>
		/// Forgets the component classes found so far, so that they are looked up again (after assemblies change).
		/// </summary>
		public static void ClearColumnOffsets()
		{
			lock (types)
				types.Clear();
		}
		#endregion
	}
}
