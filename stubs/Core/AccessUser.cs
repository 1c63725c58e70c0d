// Stand-in for the Welririx framework (its assemblies are not in the repository): sign-in is not rebuilt;
// the current user's name and granted access rights come from the web.config (or test App.config) settings.
using System;
using System.Collections.Generic;
using System.Configuration;
using Welririx.Core.Data;

namespace Welririx.Core.AccessControl
{
	/// <summary>
	/// The user named by the "UserName" setting, holding the access rights listed in "AccessRights" (numbers separated by commas).
	/// </summary>
	public class AccessUser : IAccessUser
	{
		#region Fields
		private static AccessUser current;
		private readonly HashSet<int> rights = new HashSet<int>();
		private readonly Provider provider = new Provider();
		#endregion

		#region Construction
		public AccessUser()
		{
			UserName = ConfigurationManager.AppSettings["UserName"] ?? "";
			foreach (string right in (ConfigurationManager.AppSettings["AccessRights"] ?? "").Split(','))
			{
				int value;
				if (int.TryParse(right.Trim(), out value))
					rights.Add(value);
			}
		}
		#endregion

		#region Properties
		/// <summary>The user of this application.</summary>
		public static AccessUser Current
		{
			get { return current ?? (current = new AccessUser()); }
		}

		public string UserName { get; private set; }

		public IProvider UsersDefaultProvider { get { return provider; } }
		#endregion

		#region Methods
		public IProvider GetProvider()
		{
			return provider;
		}

		public bool HasAccess(int accessRight)
		{
			return rights.Contains(accessRight);
		}
		#endregion
	}
}
