/*
 * Maps one METADATA.DBTABLE row onto typed properties. Each property reads and writes the base
 * Component's value store under the property name given in the map below. ProductFamily loads the
 * referred-to family on first use. Columns, Constraints, CheckConstraints and Indices each load by
 * this table's key on first read. LoadByName finds the row by name, narrowed to a family when
 * ProductFamily carries a name.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.MetaData
{
	/// <summary>
	/// A table of a product family (METADATA.DBTABLE). The row with key 1 stands for "no table": domains belong to it.
	/// </summary>
	[Serializable]
	public class Table : Component, ITable
	{
		#region Constants
		/// <summary>The key of the "no table" row.</summary>
		public const int NoTableKey = 1;
		/// <summary>
		/// Property names here must match the strings the accessors pass, or reads fall back to
		/// empty, false or default.
		/// </summary>
		private static readonly ComponentMap map = new ComponentMap("METADATA.DBTABLE", "TABLEKEY")
			.Text("Name", "NAME")
			.Text("CommonID", "COMMONID")
			.Text("Description", "DESCRIPTION")
			.Text("Remarks", "REMARKS")
			.EnumName("Type", "TABLETYPE")
			.EnumName("TableStatus", "TABLESTATUS")
			.YesNo("HasANullRec", "HASANULLREC")
			.YesNo("RequiresLicense", "REQUIRESLICENSE")
			.Text("SystemLicenseValue", "SYSTEMLICENSE")
			.Date("LatestChangeDate", "LATESTCHANGEDATE")
			.Reference("ProductFamily", "PRODFAMILYKEY", "Welririx.MetaData.ProductFamily")
			.Child("Columns", "Welririx.MetaData.ColumnCollection", "Table")
			.Child("Constraints", "Welririx.MetaData.ConstraintCollection", "Table")
			.Child("CheckConstraints", "Welririx.MetaData.CheckConstraintCollection", "Table")
			.Child("Indices", "Welririx.MetaData.IndexCollection", "Table");
		#endregion

		#region Properties
		protected override ComponentMap Map { get { return map; } }

		public int Key { get { return KeyValue; } set { KeyValue = value; } }
		public string Name { get { return GetText("Name"); } set { SetValue("Name", value); } }
		public string CommonID { get { return GetText("CommonID"); } set { SetValue("CommonID", value); } }
		public string Description { get { return GetText("Description"); } set { SetValue("Description", value); } }
		public string Remarks { get { return GetText("Remarks"); } set { SetValue("Remarks", value); } }
		public TableType Type { get { return GetEnum<TableType>("Type"); } set { SetEnum("Type", value); } }
		/// <summary>
		/// Flags are stored by enum name, so New | Deployed is written as "New, Deployed" and
		/// parsed back by Enum.TryParse; text that fails to parse reads as None.
		/// </summary>
		public MetaDataTableStatus TableStatus { get { return GetEnum<MetaDataTableStatus>("TableStatus"); } set { SetEnum("TableStatus", value); } }
		/// <summary>
		/// Stored as "Y"/"N"; any other stored text reads as false.
		/// </summary>
		public bool HasANullRec { get { return GetBool("HasANullRec"); } set { SetBool("HasANullRec", value); } }
		public bool RequiresLicense { get { return GetBool("RequiresLicense"); } set { SetBool("RequiresLicense", value); } }
		/// <summary>The licence codes the table requires, separated by "|".</summary>
		public string SystemLicenseValue { get { return GetText("SystemLicenseValue"); } set { SetValue("SystemLicenseValue", value); } }
		/// <summary>
		/// DateTime.MinValue is stored as null, and a null column reads back as MinValue.
		/// </summary>
		public DateTime LatestChangeDate { get { return GetDate("LatestChangeDate"); } set { SetDate("LatestChangeDate", value); } }
		/// <summary>
		/// The getter never returns null: when no family was set, it builds one and loads it by the
		/// stored key.
		/// </summary>
		public IProductFamily ProductFamily { get { return GetReference<IProductFamily>("ProductFamily"); } set { SetReference("ProductFamily", value); } }
		/// <summary>
		/// These collections are saved with the table only when ProcessCollectionsRecursively is
		/// set.
		/// </summary>
		public IColumnCollection Columns { get { return GetChildren<IColumnCollection>("Columns"); } }
		public IConstraintCollection Constraints { get { return GetChildren<IConstraintCollection>("Constraints"); } }
		public ICheckConstraintCollection CheckConstraints { get { return GetChildren<ICheckConstraintCollection>("CheckConstraints"); } }
		public IIndexCollection Indices { get { return GetChildren<IIndexCollection>("Indices"); } }
		#endregion

		#region Methods
		/// <summary>
		/// Loads the table by its Name within the product family named by ProductFamily.Name (any family when that is empty).
		/// </summary>
		public Result LoadByName()
		{
			string familyName = ProductFamily.Name;
			// With no family name, the first matching row by TABLEKEY wins, because LoadWhere
			// orders by the key column.
			if (familyName.Length == 0)
				return LoadWhere("NAME = @p0", Name);
			// The subquery matches the family by name, so the family need not have a key loaded.
			return LoadWhere("NAME = @p0 AND PRODFAMILYKEY IN (SELECT PRODFAMILYKEY FROM METADATA.PRODUCTFAMILY WHERE NAME = @p1)", Name, familyName);
		}
		#endregion
	}
}
