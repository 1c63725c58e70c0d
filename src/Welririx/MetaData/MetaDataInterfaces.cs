using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.MetaData
{
	#region Components
	/// <summary>
	/// The members every metadata component shares.
	/// </summary>
	public interface IMetaDataComponent : IComponent
	{
		bool ProcessCollectionsRecursively { get; set; }
		Result Load();
		Result Add();
		Result Update();
		Result Delete();
		Result Clear();
		void CopyFrom(IComponent source);
		Result BeginTransaction();
		Result CommitTransaction();
		Result RollBackTransaction();
	}

	/// <summary>
	/// A table of a product family.
	/// </summary>
	public interface ITable : IMetaDataComponent
	{
		int Key { get; set; }
		string Name { get; set; }
		string CommonID { get; set; }
		TableType Type { get; set; }
		MetaDataTableStatus TableStatus { get; set; }
		bool HasANullRec { get; set; }
		DateTime LatestChangeDate { get; set; }
		IProductFamily ProductFamily { get; set; }
		IColumnCollection Columns { get; }
		IConstraintCollection Constraints { get; }
		ICheckConstraintCollection CheckConstraints { get; }
		IIndexCollection Indices { get; }
		Result LoadByName();
	}

	/// <summary>
	/// A column of a table, or a domain (a column of no table that other columns take their type from).
	/// </summary>
	public interface IColumn : IMetaDataComponent
	{
		int Key { get; set; }
		string Name { get; set; }
		string CommonID { get; set; }
		string Description { get; set; }
		string Remarks { get; set; }
		string DefaultValue { get; set; }
		SqlDatabaseType SqlType { get; set; }
		short Length { get; set; }
		int DataPrecision { get; set; }
		int DataScale { get; set; }
		bool IsRequired { get; set; }
		bool IsNullable { get; set; }
		bool ReadyForDeployment { get; set; }
		string AddedBy { get; }
		DateTime AddedDateTime { get; }
		string LastModifiedBy { get; }
		DateTime LastModifiedDateTime { get; }
		object OldV7Column { get; }
		IColumn Domain { get; set; }
		ITable Table { get; set; }
		ICheckConstraintCollection CheckConstraints { get; }
		IColumnConstraintLinkCollection ColumnConstraintLinks { get; }
		IColumnIndexLinkCollection ColumnIndexLinks { get; }
		Result LoadByDomainName(string domainName);
	}

	/// <summary>
	/// A primary, foreign or unique key of a table.
	/// </summary>
	public interface IConstraint : IMetaDataComponent
	{
		int Key { get; set; }
		string Name { get; set; }
		string CommonID { get; set; }
		string Description { get; set; }
		ConstraintType Type { get; set; }
		int IdentitySeed { get; set; }
		int IdentityStep { get; set; }
		ITable Table { get; set; }
		IColumnConstraintLinkCollection ColumnConstraintLinks { get; }
		DeleteRule DeleteRule { get; set; }
		CardinalityRelation CardinalityChild { get; set; }
		CardinalityRelation CardinalityParent { get; set; }
		bool IsCardinalityUsedByTheApplication { get; set; }
		string AddedBy { get; }
		DateTime AddedDateTime { get; }
		string LastModifiedBy { get; }
		DateTime LastModifiedDateTime { get; }
		object OldV7Column { get; }
	}

	/// <summary>
	/// A check constraint of a table, a column or a domain.
	/// </summary>
	public interface ICheckConstraint : IMetaDataComponent
	{
		int Key { get; set; }
		string Name { get; set; }
		string CommonID { get; set; }
		IColumn Column { get; set; }
		ITable Table { get; set; }
		IEnumerationGrouping EnumerationGrouping { get; set; }
		string CheckStatement { get; set; }
	}

	/// <summary>
	/// An index of a table.
	/// </summary>
	public interface IIndex : IMetaDataComponent
	{
		int Key { get; set; }
		string Name { get; set; }
		string CommonID { get; set; }
		ITable Table { get; set; }
		bool IsUnique { get; set; }
		IColumnIndexLinkCollection ColumnIndexLinks { get; }
	}

	/// <summary>
	/// A column of a constraint (and for a foreign key, the column it refers to).
	/// </summary>
	public interface IColumnConstraintLink : IMetaDataComponent
	{
		IColumn Column { get; set; }
		IConstraint Constraint { get; set; }
		IColumn ReferencedColumn { get; set; }
		int ColumnOrder { get; set; }
	}

	/// <summary>
	/// A column of an index.
	/// </summary>
	public interface IColumnIndexLink : IMetaDataComponent
	{
		IColumn Column { get; set; }
		IIndex Index { get; set; }
		int ColumnOrder { get; set; }
	}

	/// <summary>
	/// A product family: a named group of tables with an owner.
	/// </summary>
	public interface IProductFamily : IMetaDataComponent
	{
		int ProductFamilyKey { get; set; }
		string Name { get; set; }
		string Owner { get; set; }
		bool IsEnhancementFamily { get; set; }
		ITableCollection Tables { get; }
		Result LoadByID();
	}

	/// <summary>
	/// A named list of values a check constraint can restrict a column to.
	/// </summary>
	public interface IEnumerationGrouping : IMetaDataComponent
	{
		int Key { get; set; }
		string Name { get; set; }
		string CommonID { get; set; }
		IEnumerationItemCollection EnumerationItems { get; }
	}

	/// <summary>
	/// One value of an enumeration grouping.
	/// </summary>
	public interface IEnumerationItem : IMetaDataComponent
	{
		int Key { get; set; }
		string CommonID { get; set; }
		string EnumItemVal { get; set; }
		IEnumerationGrouping EnumerationGrouping { get; set; }
	}

	/// <summary>
	/// A system licence a table or family can require.
	/// </summary>
	public interface ISystemLicense
	{
		string Code { get; set; }
		string Description { get; set; }
		Result Add();
		Result Update();
		Result BeginTransaction(string name);
		Result CommitTransaction(string name);
		Result RollBackTransaction(string name);
	}
	#endregion

	#region Collections
	/// <summary>
	/// The members every metadata collection shares.
	/// </summary>
	public interface IMetaDataCollection : IComponent, IEnumerable
	{
		int Count { get; }
		object this[int index] { get; }
		int MaxCollectionRecords { get; set; }
		Result Load();
		Result Clear();
		Result SetOrderBy(params object[] orderBy);
		Result RemoveByKey(object key);
		Result FindByKey(object key, ref IComponent component);
	}

	public interface IColumnCollection : IMetaDataCollection
	{
		Result LoadDomains();
		Result LoadPrimaryKeyColumns(int tableKey);
		Result LoadAllWithDomains(int tableKey);
		void SetClean();
		void Add(IColumn column);
	}

	public interface ICheckConstraintCollection : IMetaDataCollection
	{
		bool AutoPage { get; set; }
		Result Load(DBOperativeCollection where);
		Result Add(ICheckConstraint checkConstraint);
	}

	public interface IConstraintCollection : IMetaDataCollection
	{
		void Add(IConstraint constraint);
	}

	public interface IIndexCollection : IMetaDataCollection
	{
		void Add(IIndex index);
	}

	public interface IColumnConstraintLinkCollection : IMetaDataCollection
	{
		Result Load(bool flag);
		Result LoadReferencingLinks(int tableKey);
		Result Add(IColumnConstraintLink link);
		Result Remove(IColumnConstraintLink link);
	}

	public interface IColumnIndexLinkCollection : IMetaDataCollection
	{
		Result Load(bool flag);
		Result Add(IColumnIndexLink link);
		Result Remove(IColumnIndexLink link);
	}

	public interface ITableCollection : IMetaDataCollection
	{
		Result LoadTablesUsingDomain(int domainKey);
		void Add(ITable table);
	}

	public interface IProductFamilyCollection : IEnumerable
	{
		Result Load();
		Result Load(DBOperativeCollection where);
		Result Load(object arg, DBOperativeCollection where, DBOperativeCollection orderBy);
		Result SetOrderBy(params object[] orderBy);
	}

	public interface IEnumerationGroupingCollection : IMetaDataCollection
	{
	}

	public interface IEnumerationItemCollection : IEnumerable
	{
		Result Load();
		Result SetOrderBy(params object[] orderBy);
	}
	#endregion
}
