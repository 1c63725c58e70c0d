// Stand-in for the Welririx framework (its assemblies are not in the repository): access roles and their sub-roles,
// components over METADATA.ACCESSROLE and METADATA.SUBROLE.
using System;
using System.Collections;
using Welririx.Core.Business;

namespace Welririx.Core.AccessControl
{
	#region Interfaces
	/// <summary>
	/// A role users are granted.
	/// </summary>
	public interface IAccessRole
	{
		int RoleKey { get; set; }
		string RoleName { get; }
		string RoleDescription { get; }
		Result LoadByKey();
	}

	/// <summary>
	/// All roles.
	/// </summary>
	public interface IAccessRoleCollection : IComponent, IEnumerable
	{
		Result Load();
	}

	/// <summary>
	/// A role seen as the sub-role of another.
	/// </summary>
	public interface ISubRole
	{
		IAccessRole Role { get; }
	}

	/// <summary>
	/// The sub-roles of one role (RoleParent); the parent SubRoleCollection.TopLevelParent gives the top-level roles.
	/// </summary>
	public interface ISubRoleCollection
	{
		int RoleParent { get; set; }
		Result Load();
		int Count { get; }
		object this[int index] { get; }
	}
	#endregion

	/// <summary>
	/// A role (METADATA.ACCESSROLE).
	/// </summary>
	[Serializable]
	public class AccessRole : Component, IAccessRole
	{
		#region Constants
		private static readonly ComponentMap map = new ComponentMap("METADATA.ACCESSROLE", "ROLEKEY", true, "RoleKey")
			.Text("RoleName", "ROLENAME")
			.Text("RoleDescription", "ROLEDESCRIPTION");
		#endregion

		#region Properties
		protected override ComponentMap Map { get { return map; } }

		public int RoleKey { get { return KeyValue; } set { KeyValue = value; } }
		public string RoleName { get { return GetText("RoleName"); } set { SetValue("RoleName", value); } }
		public string RoleDescription { get { return GetText("RoleDescription"); } set { SetValue("RoleDescription", value); } }
		#endregion
	}

	/// <summary>
	/// Every role, by name.
	/// </summary>
	[Serializable]
	public class AccessRoleCollection : ComponentCollection, IAccessRoleCollection
	{
		#region Properties
		protected override string ItemClassName { get { return typeof(AccessRole).FullName; } }
		#endregion

		#region Methods
		public override Result Load()
		{
			SetOrderBy("RoleName");
			return base.Load();
		}
		#endregion
	}

	/// <summary>
	/// A link making Role a sub-role of Parent (METADATA.SUBROLE).
	/// </summary>
	[Serializable]
	public class SubRole : Component, ISubRole
	{
		#region Constants
		private static readonly ComponentMap map = new ComponentMap("METADATA.SUBROLE", "SUBROLEKEY")
			.Reference("Parent", "PARENTROLEKEY", typeof(AccessRole).FullName)
			.Reference("Role", "ROLEKEY", typeof(AccessRole).FullName);
		#endregion

		#region Properties
		protected override ComponentMap Map { get { return map; } }

		public int Key { get { return KeyValue; } set { KeyValue = value; } }
		public IAccessRole Parent { get { return GetReference<IAccessRole>("Parent"); } set { SetReference("Parent", value); } }
		public IAccessRole Role { get { return GetReference<IAccessRole>("Role"); } set { SetReference("Role", value); } }
		#endregion
	}

	/// <summary>
	/// The sub-roles of the role RoleParent. With RoleParent = TopLevelParent the items are the top-level roles (the
	/// roles that are nobody's sub-role); they have no row of their own (key 0).
	/// </summary>
	[Serializable]
	public class SubRoleCollection : ComponentCollection, ISubRoleCollection
	{
		#region Constants
		/// <summary>The parent value that asks for the top-level roles.</summary>
		public const int TopLevelParent = 999;
		#endregion

		#region Properties
		protected override string ItemClassName { get { return typeof(SubRole).FullName; } }

		public int RoleParent { get; set; }
		#endregion

		#region Methods
		public override Result Load()
		{
			if (RoleParent != TopLevelParent)
				return LoadItems("PARENTROLEKEY = @p0", RoleParent);
			return LoadSql("SELECT 0 AS SUBROLEKEY, @p0 AS PARENTROLEKEY, R.ROLEKEY, R.ADDBY, R.ADDDTTM, R.MODBY, R.MODDTTM"
				+ " FROM METADATA.ACCESSROLE R WHERE NOT EXISTS (SELECT 1 FROM METADATA.SUBROLE S WHERE S.ROLEKEY = R.ROLEKEY)", TopLevelParent);
		}
		#endregion
	}
}
