// Stand-in for the Welririx framework (its assemblies are not in the repository): small Welririx.Core types.
using System;

namespace Welririx.Core
{
	#region OrderByDirection
	/// <summary>
	/// The direction of a sort.
	/// </summary>
	public enum OrderByDirection
	{
		Ascending,
		Descending
	}
	#endregion

	#region SecurityPermissions
	/// <summary>
	/// Access-right numbers granted to users (the "AccessRights" setting lists the granted ones).
	/// </summary>
	public enum SecurityPermissions
	{
		/// <summary>May add, change and delete domains.</summary>
		MetaDataDomainsReadWrite = 10565
	}
	#endregion

	#region IStatusInformer
	/// <summary>
	/// Receives progress messages from a long-running job (the installer).
	/// </summary>
	public interface IStatusInformer
	{
		/// <summary>Reports one step of the job.</summary>
		void Inform(string message);
	}
	#endregion
}
