// Stand-in for the Welririx framework (its assemblies are not in the repository): access-right numbers.
using System;

namespace Welririx.Security
{
	/// <summary>
	/// Access items granted to users (numbers of the "AccessRights" setting).
	/// </summary>
	public static class AccessItem
	{
		/// <summary>May create and name enhancement families that are not published, including "WELRIRIX".</summary>
		public const int CreateNonPublishedEnhancementFamilies = 10566;
	}

	/// <summary>
	/// Rights on classes of metadata (the name is spelt as the project's code spells it).
	/// </summary>
	public enum ClassAceessRights
	{
		/// <summary>May edit tables owned by WELRIRIX (the right the applets also test as 1807).</summary>
		CanEditWelririxTables = 1807
	}
}
