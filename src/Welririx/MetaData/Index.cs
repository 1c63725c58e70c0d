/*
 * Maps table indices and the columns that belong to them onto METADATA.DBINDEX and
 * METADATA.DBCOLINDEXLINK through static ComponentMaps. An Index holds its links as the
 * ColumnIndexLinks child collection, and each link refers back through its Index reference.
 * ColumnOrder sets the position of each column, and ColumnIndexLinkCollection.Load(bool) sorts by
 * it.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.MetaData
{
	/// <summary>
	/// An index of a table (METADATA.DBINDEX), with its column links.
	/// </summary>
	[Serializable]
	public class Index : Component, IIndex
	{
		#region Constants
		/// <summary>
		/// As with constraints, the Table reference carries Table.NoTableKey. IsUnique is stored as
		/// a yes/no field.
		/// </summary>
		private static readonly ComponentMap map = new ComponentMap("METADATA.DBINDEX", "INDEXKEY")
			.Text("Name", "NAME")
			.Text("CommonID", "COMMONID")
			.Text("Description", "DESCRIPTION")
			.YesNo("IsUnique", "ISUNIQUE")
			.Reference("Table", "TABLEKEY", "Welririx.MetaData.Table", Welririx.MetaData.Table.NoTableKey)
			.Child("ColumnIndexLinks", "Welririx.MetaData.ColumnIndexLinkCollection", "Index");
		#endregion

		#region Properties
		protected override ComponentMap Map { get { return map; } }

		public int Key { get { return KeyValue; } set { KeyValue = value; } }
		public string Name { get { return GetText("Name"); } set { SetValue("Name", value); } }
		public string CommonID { get { return GetText("CommonID"); } set { SetValue("CommonID", value); } }
		public string Description { get { return GetText("Description"); } set { SetValue("Description", value); } }
		public ITable Table { get { return GetReference<ITable>("Table"); } set { SetReference("Table", value); } }
		/// <summary>The index allows each combination of values once.</summary>
		public bool IsUnique { get { return GetBool("IsUnique"); } set { SetBool("IsUnique", value); } }
		public IColumnIndexLinkCollection ColumnIndexLinks { get { return GetChildren<IColumnIndexLinkCollection>("ColumnIndexLinks"); } }
		#endregion
	}

	/// <summary>
	/// A column of an index (METADATA.DBCOLINDEXLINK).
	/// </summary>
	[Serializable]
	public class ColumnIndexLink : Component, IColumnIndexLink
	{
		#region Constants
		/// <summary>
		/// Column carries Column.NullKey, as in ColumnConstraintLink. The Index reference is given
		/// no such key.
		/// </summary>
		private static readonly ComponentMap map = new ComponentMap("METADATA.DBCOLINDEXLINK", "COLINDEXLINKKEY")
			.Reference("Column", "COLUMNKEY", "Welririx.MetaData.Column", Welririx.MetaData.Column.NullKey)
			.Reference("Index", "INDEXKEY", "Welririx.MetaData.Index")
			.Integer("ColumnOrder", "COLUMNORDER");
		#endregion

		#region Properties
		protected override ComponentMap Map { get { return map; } }

		public int Key { get { return KeyValue; } set { KeyValue = value; } }
		public IColumn Column { get { return GetReference<IColumn>("Column"); } set { SetReference("Column", value); } }
		public IIndex Index { get { return GetReference<IIndex>("Index"); } set { SetReference("Index", value); } }
		/// <summary>
		/// Columns are numbered from the order in which they are loaded, so they come out sorted
		/// only when the caller uses Load(bool).
		/// </summary>
		public int ColumnOrder { get { return GetInt("ColumnOrder"); } set { SetValue("ColumnOrder", value); } }
		#endregion
	}
}
