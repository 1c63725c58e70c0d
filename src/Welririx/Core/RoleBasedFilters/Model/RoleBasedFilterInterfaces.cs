using System;
using System.Collections;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.MetaData;

namespace Welririx.Core.RoleBasedFilters
{
	/// <summary>
	/// A row filter on a table: Definition is the condition the rows must meet for the roles linked to it.
	/// </summary>
	public interface IRoleBasedTableFilter : IComponent
	{
		int Key { get; set; }
		string Name { get; set; }
		string Description { get; set; }
		string Definition { get; set; }
		bool Enabled { get; set; }
		ITable Table { get; set; }
		bool ProcessCollectionsRecursively { get; set; }
		bool IsLoaded { get; }
		IAccessUser UserInfo { get; }
		IRoleBasedTableFilterRoleCollection RoleFilterAssociations { get; }
		Result AddFilter();
		Result UpdateFilter();
		Result Delete();
	}

	/// <summary>
	/// The link of a filter to a role it applies to.
	/// </summary>
	public interface IRoleBasedTableFilterRole
	{
		IAccessRole AccessRole { get; set; }
		IRoleBasedTableFilter RoleBasedTableFilter { get; set; }
		Result Delete();
		Result BeginTransaction(string name);
		Result CommitTransaction(string name);
		Result RollBackTransaction(string name);
	}

	/// <summary>
	/// The filters of one table or of one role.
	/// </summary>
	public interface IRoleBasedTableFilterCollection : IComponent, IEnumerable
	{
		Result BeginTransaction();
		Result CommitTransaction();
		Result RollBackTransaction();
		Result FindByKey(object key, out IComponent component);
	}

	/// <summary>
	/// The role links of one filter.
	/// </summary>
	public interface IRoleBasedTableFilterRoleCollection : IEnumerable
	{
		void Add(IRoleBasedTableFilterRole role);
		Result Load();
	}
}
