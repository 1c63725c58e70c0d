using System;
using Welririx.Core.Business;

namespace Welririx.Core.RoleBasedFilters
{
	/// <summary>
	/// Filters, loaded by table or by role.
	/// </summary>
	[Serializable]
	public class RoleBasedTableFilterCollection : ComponentCollection, IRoleBasedTableFilterCollection
	{
		#region Properties
		protected override string ItemClassName { get { return typeof(RoleBasedTableFilter).FullName; } }
		#endregion

		#region Methods
		/// <summary>
		/// Loads the filters of a table, by name.
		/// </summary>
		public Result LoadByTable(int tableKey)
		{
			SetOrderBy("Name");
			return LoadItems("TABLEKEY = @p0", tableKey);
		}

		/// <summary>
		/// Loads the filters linked to a role, by name.
		/// </summary>
		public Result LoadByRole(int roleKey)
		{
			SetOrderBy("Name");
			return LoadItems("FILTERKEY IN (SELECT FILTERKEY FROM METADATA.ROLEBASEDTABLEFILTERROLE WHERE ROLEKEY = @p0)", roleKey);
		}

		Result IRoleBasedTableFilterCollection.FindByKey(object key, out IComponent component)
		{
			component = FindItem(key);
			return component == null ? Result.NoDataFound : Result.Success;
		}
		#endregion
	}

	/// <summary>
	/// The role links of a filter.
	/// </summary>
	[Serializable]
	public class RoleBasedTableFilterRoleCollection : ComponentCollection, IRoleBasedTableFilterRoleCollection
	{
		#region Properties
		protected override string ItemClassName { get { return typeof(RoleBasedTableFilterRole).FullName; } }
		#endregion

		#region Methods
		/// <summary>
		/// Adds a link to the list; it is written when the filter is saved.
		/// </summary>
		public void Add(IRoleBasedTableFilterRole role)
		{
			AddItem((IComponent)role);
		}
		#endregion
	}

	/// <summary>
	/// Finds, makes and lists filters for the config user.
	/// </summary>
	public static class RoleBasedTableFilterService
	{
		#region Methods
		/// <summary>
		/// The filter with that key (not loaded, so saved as a new one, when there is none).
		/// </summary>
		public static IRoleBasedTableFilter GetFilterByKey(int key)
		{
			RoleBasedTableFilter filter = new RoleBasedTableFilter();
			filter.Key = key;
			filter.LoadByKey();
			return filter;
		}

		/// <summary>
		/// A new, enabled filter with an empty table (the caller sets its key).
		/// </summary>
		public static IRoleBasedTableFilter CreateFilter()
		{
			RoleBasedTableFilter filter = new RoleBasedTableFilter();
			filter.Enabled = true;
			return filter;
		}

		public static IRoleBasedTableFilterCollection GetFiltersByTableKey(int tableKey)
		{
			RoleBasedTableFilterCollection filters = new RoleBasedTableFilterCollection();
			filters.LoadByTable(tableKey);
			return filters;
		}

		public static IRoleBasedTableFilterCollection GetFiltersByRoleKey(int roleKey)
		{
			RoleBasedTableFilterCollection filters = new RoleBasedTableFilterCollection();
			filters.LoadByRole(roleKey);
			return filters;
		}
		#endregion
	}
}
