using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.MetaData
{
	/// <summary>
	/// Tables: a product family's, or those loaded by a query.
	/// </summary>
	[Serializable]
	public class TableCollection : ComponentCollection, ITableCollection
	{
		protected override string ItemClassName { get { return "Welririx.MetaData.Table"; } }

		public void Add(ITable table)
		{
			AddItem(table);
		}

		/// <summary>
		/// Loads the tables that have a column on the domain.
		/// </summary>
		public Result LoadTablesUsingDomain(int domainKey)
		{
			return LoadItems("TABLEKEY IN (SELECT TABLEKEY FROM METADATA.DBCOLUMN WHERE DOMAINKEY = @p0)", domainKey);
		}
	}

	/// <summary>
	/// Columns: a table's, or the domains.
	/// </summary>
	[Serializable]
	public class ColumnCollection : ComponentCollection, IColumnCollection
	{
		protected override string ItemClassName { get { return "Welririx.MetaData.Column"; } }

		public void Add(IColumn column)
		{
			AddItem(column);
		}

		/// <summary>
		/// Loads the domains: the columns of the "no table", except the "no domain" row.
		/// </summary>
		public Result LoadDomains()
		{
			return LoadItems("TABLEKEY = @p0 AND COLUMNKEY <> @p1", Table.NoTableKey, Column.NullKey);
		}

		/// <summary>
		/// Loads the columns of the table's primary key.
		/// </summary>
		public Result LoadPrimaryKeyColumns(int tableKey)
		{
			return LoadItems("TABLEKEY = @p0 AND COLUMNKEY IN (SELECT L.COLUMNKEY FROM METADATA.DBCOLCONSTRAINTLINK L"
				+ " JOIN METADATA.DBCONSTRAINT C ON C.CONSTRAINTKEY = L.CONSTRAINTKEY WHERE C.TABLEKEY = @p0 AND C.CONSTRAINTTYPE = @p1)",
				tableKey, ConstraintType.PrimaryKey.ToString());
		}

		/// <summary>
		/// Loads the columns of the table, those on a domain included.
		/// </summary>
		public Result LoadAllWithDomains(int tableKey)
		{
			return LoadItems("TABLEKEY = @p0", tableKey);
		}
	}

	/// <summary>
	/// Constraints of a table.
	/// </summary>
	[Serializable]
	public class ConstraintCollection : ComponentCollection, IConstraintCollection
	{
		protected override string ItemClassName { get { return "Welririx.MetaData.Constraint"; } }

		public void Add(IConstraint constraint)
		{
			AddItem(constraint);
		}
	}

	/// <summary>
	/// Check constraints of a table or column, or those meeting conditions.
	/// </summary>
	[Serializable]
	public class CheckConstraintCollection : ComponentCollection, ICheckConstraintCollection
	{
		protected override string ItemClassName { get { return "Welririx.MetaData.CheckConstraint"; } }

		public Result Add(ICheckConstraint checkConstraint)
		{
			return AddItem(checkConstraint);
		}
	}

	/// <summary>
	/// Indices of a table.
	/// </summary>
	[Serializable]
	public class IndexCollection : ComponentCollection, IIndexCollection
	{
		protected override string ItemClassName { get { return "Welririx.MetaData.Index"; } }

		public void Add(IIndex index)
		{
			AddItem(index);
		}
	}

	/// <summary>
	/// Column links of a constraint or column, or the links referring to a table.
	/// </summary>
	[Serializable]
	public class ColumnConstraintLinkCollection : ComponentCollection, IColumnConstraintLinkCollection
	{
		protected override string ItemClassName { get { return "Welririx.MetaData.ColumnConstraintLink"; } }

		/// <summary>
		/// Loads the parent's links in column order.
		/// </summary>
		public Result Load(bool flag)
		{
			SetOrderBy("ColumnOrder");
			return Load();
		}

		/// <summary>
		/// Loads the foreign key links whose referenced column belongs to the table.
		/// </summary>
		public Result LoadReferencingLinks(int tableKey)
		{
			return LoadItems("REFCOLUMNKEY IN (SELECT COLUMNKEY FROM METADATA.DBCOLUMN WHERE TABLEKEY = @p0) AND REFCOLUMNKEY <> @p1", tableKey, Column.NullKey);
		}

		public Result Add(IColumnConstraintLink link)
		{
			return AddItem(link);
		}

		public Result Remove(IColumnConstraintLink link)
		{
			return base.Remove(link);
		}
	}

	/// <summary>
	/// Column links of an index or column.
	/// </summary>
	[Serializable]
	public class ColumnIndexLinkCollection : ComponentCollection, IColumnIndexLinkCollection
	{
		protected override string ItemClassName { get { return "Welririx.MetaData.ColumnIndexLink"; } }

		/// <summary>
		/// Loads the parent's links in column order.
		/// </summary>
		public Result Load(bool flag)
		{
			SetOrderBy("ColumnOrder");
			return Load();
		}

		public Result Add(IColumnIndexLink link)
		{
			return AddItem(link);
		}

		public Result Remove(IColumnIndexLink link)
		{
			return base.Remove(link);
		}
	}

	/// <summary>
	/// Product families.
	/// </summary>
	[Serializable]
	public class ProductFamilyCollection : ComponentCollection, IProductFamilyCollection
	{
		protected override string ItemClassName { get { return "Welririx.MetaData.ProductFamily"; } }

		/// <summary>
		/// Loads the families meeting the conditions, in the order of the order operands.
		/// </summary>
		public Result Load(object arg, DBOperativeCollection where, DBOperativeCollection orderBy)
		{
			return Load(where, orderBy);
		}
	}

	/// <summary>
	/// Enumeration groupings.
	/// </summary>
	[Serializable]
	public class EnumerationGroupingCollection : ComponentCollection, IEnumerationGroupingCollection
	{
		protected override string ItemClassName { get { return "Welririx.MetaData.EnumerationGrouping"; } }
	}

	/// <summary>
	/// Values of an enumeration grouping.
	/// </summary>
	[Serializable]
	public class EnumerationItemCollection : ComponentCollection, IEnumerationItemCollection
	{
		protected override string ItemClassName { get { return "Welririx.MetaData.EnumerationItem"; } }
	}
}
