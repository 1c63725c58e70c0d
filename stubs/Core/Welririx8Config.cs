// Stand-in for the Welririx framework (its assemblies are not in the repository): the configuration of the application.
using System;
using System.Configuration;

namespace Welririx.Core.ConfigurationNew.Derived.Welririx8
{
	/// <summary>
	/// The application configuration: the runtime mode comes from the setting "RuntimeMode".
	/// </summary>
	public class Welririx8Config
	{
		#region RuntimeModes
		/// <summary>
		/// Where the application runs.
		/// </summary>
		public enum RuntimeModes
		{
			Development,
			Studio
		}
		#endregion

		#region Properties
		public RuntimeModes RuntimeMode
		{
			get
			{
				RuntimeModes mode;
				return Enum.TryParse(ConfigurationManager.AppSettings["RuntimeMode"], true, out mode) ? mode : RuntimeModes.Development;
			}
		}
		#endregion
	}
}
