using System;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.MetaData;

namespace Welririx.Core.RoleBasedFilters
{
	/// <summary>
	/// A row filter on a table (METADATA.ROLEBASEDTABLEFILTER), with its role links.
	/// </summary>
	[Serializable]
	public class RoleBasedTableFilter : Component, IRoleBasedTableFilter
	{
		#region Constants
		private const string TableClass = "Welririx.MetaData.Table";
		private static readonly ComponentMap map = new ComponentMap("METADATA.ROLEBASEDTABLEFILTER", "FILTERKEY")
			.Text("Name", "NAME")
			.Text("Description", "DESCRIPTION")
			.Text("Definition", "DEFINITION")
			.YesNo("Enabled", "ENABLED")
			.Reference("Table", "TABLEKEY", TableClass)
			.Child("RoleFilterAssociations", typeof(RoleBasedTableFilterRoleCollection).FullName, "RoleBasedTableFilter");
		#endregion

		#region Properties
		protected override ComponentMap Map { get { return map; } }

		public int Key { get { return KeyValue; } set { KeyValue = value; } }
		public string Name { get { return GetText("Name"); } set { SetValue("Name", value); } }
		public string Description { get { return GetText("Description"); } set { SetValue("Description", value); } }
		public string Definition { get { return GetText("Definition"); } set { SetValue("Definition", value); } }
		public bool Enabled { get { return GetBool("Enabled"); } set { SetBool("Enabled", value); } }

		/// <summary>
		/// The filtered table; a table given only its key is loaded on first use, so that its name shows.
		/// </summary>
		public ITable Table
		{
			get
			{
				ITable table = GetReference<ITable>("Table");
				if (table.Key > 0 && !((Component)table).IsLoaded)
					table.LoadByKey();
				return table;
			}
			set { SetReference("Table", value); }
		}

		public IRoleBasedTableFilterRoleCollection RoleFilterAssociations
		{
			get { return GetChildren<IRoleBasedTableFilterRoleCollection>("RoleFilterAssociations"); }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Inserts the filter and its new role links, in one transaction.
		/// </summary>
		public Result AddFilter()
		{
			return Save(true);
		}

		/// <summary>
		/// Updates the filter and adds its new role links, in one transaction.
		/// </summary>
		public Result UpdateFilter()
		{
			return Save(false);
		}

		/// <summary>
		/// Writes the filter, then the role links added to it (whatever ProcessCollectionsRecursively says, so that
		/// links added in the editor are kept); rolls all back when one fails.
		/// </summary>
		private Result Save(bool adding)
		{
			Result result = BeginTransaction();
			if (result.HasFailed)
				return result;
			result += adding ? Add() : Update();
			if (!result.HasFailed)
				result += ((RoleBasedTableFilterRoleCollection)RoleFilterAssociations).Add();
			result += result.HasFailed ? RollBackTransaction() : CommitTransaction();
			return result;
		}
		#endregion
	}

	/// <summary>
	/// The link of a filter to a role (METADATA.ROLEBASEDTABLEFILTERROLE).
	/// </summary>
	[Serializable]
	public class RoleBasedTableFilterRole : Component, IRoleBasedTableFilterRole
	{
		#region Constants
		private static readonly ComponentMap map = new ComponentMap("METADATA.ROLEBASEDTABLEFILTERROLE", "FILTERROLEKEY")
			.Reference("RoleBasedTableFilter", "FILTERKEY", typeof(RoleBasedTableFilter).FullName)
			.Reference("AccessRole", "ROLEKEY", typeof(AccessRole).FullName);
		#endregion

		#region Properties
		protected override ComponentMap Map { get { return map; } }

		public int Key { get { return KeyValue; } set { KeyValue = value; } }
		public IAccessRole AccessRole { get { return GetReference<IAccessRole>("AccessRole"); } set { SetReference("AccessRole", value); } }
		public IRoleBasedTableFilter RoleBasedTableFilter { get { return GetReference<IRoleBasedTableFilter>("RoleBasedTableFilter"); } set { SetReference("RoleBasedTableFilter", value); } }
		#endregion
	}
}
