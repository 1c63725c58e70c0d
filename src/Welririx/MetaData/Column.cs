using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.MetaData
{
	/// <summary>
	/// A column of a table (METADATA.DBCOLUMN). A domain is a column of the "no table" (key 1); a column built on a
	/// domain takes its name, type and length from it. The row with key 1 stands for "no domain" / "no column".
	/// </summary>
	[Serializable]
	public class Column : Component, IColumn
	{
		#region Constants
		/// <summary>The key of the "no domain" row, and of the "no table" that domains belong to.</summary>
		public const int NullKey = 1;
		private static readonly ComponentMap map = new ComponentMap("METADATA.DBCOLUMN", "COLUMNKEY")
			.Text("Name", "NAME")
			.Text("CommonID", "COMMONID")
			.Text("Description", "DESCRIPTION")
			.Text("Remarks", "REMARKS")
			.Text("DefaultValue", "DEFAULTVALUE")
			.Field("SqlType", "SQLTYPE", FieldKind.EnumChar)
			.Field("Length", "LENGTH", FieldKind.Short)
			.Integer("DataPrecision", "DATAPRECISION")
			.Integer("DataScale", "DATASCALE")
			.YesNo("IsRequired", "ISREQUIRED")
			.YesNo("IsNullable", "ISNULLABLE")
			.YesNo("ReadyForDeployment", "READYFORDEPLOYMENT")
			.Text("OldV7Column", "OLDV7COLUMN")
			.Reference("Domain", "DOMAINKEY", "Welririx.MetaData.Domain", NullKey)
			.Reference("Table", "TABLEKEY", "Welririx.MetaData.Table", Welririx.MetaData.Table.NoTableKey)
			.Child("CheckConstraints", "Welririx.MetaData.CheckConstraintCollection", "Column")
			.Child("ColumnConstraintLinks", "Welririx.MetaData.ColumnConstraintLinkCollection", "Column")
			.Child("ColumnIndexLinks", "Welririx.MetaData.ColumnIndexLinkCollection", "Column");
		#endregion

		#region Properties
		protected override ComponentMap Map { get { return map; } }

		public int Key { get { return KeyValue; } set { KeyValue = value; } }
		public string Name { get { return GetText("Name"); } set { SetValue("Name", value); } }
		public string CommonID { get { return GetText("CommonID"); } set { SetValue("CommonID", value); } }
		public string Description { get { return GetText("Description"); } set { SetValue("Description", value); } }
		public string Remarks { get { return GetText("Remarks"); } set { SetValue("Remarks", value); } }
		public string DefaultValue { get { return GetText("DefaultValue"); } set { SetValue("DefaultValue", value); } }
		public SqlDatabaseType SqlType
		{
			get { return GetValue("SqlType") == null ? SqlDatabaseType.None : GetEnum<SqlDatabaseType>("SqlType"); }
			set { SetEnum("SqlType", value); }
		}
		public short Length { get { return GetShort("Length"); } set { SetValue("Length", value); } }
		public int DataPrecision { get { return GetInt("DataPrecision"); } set { SetValue("DataPrecision", value); } }
		public int DataScale { get { return GetInt("DataScale"); } set { SetValue("DataScale", value); } }
		public bool IsRequired { get { return GetBool("IsRequired"); } set { SetBool("IsRequired", value); } }
		public bool IsNullable { get { return GetBool("IsNullable"); } set { SetBool("IsNullable", value); } }
		public bool ReadyForDeployment { get { return GetBool("ReadyForDeployment"); } set { SetBool("ReadyForDeployment", value); } }
		/// <summary>The name the column had in the older version of the schema.</summary>
		public object OldV7Column { get { return GetText("OldV7Column"); } }
		public IColumn Domain { get { return GetReference<IColumn>("Domain"); } set { SetReference("Domain", value); } }
		public ITable Table { get { return GetReference<ITable>("Table"); } set { SetReference("Table", value); } }
		public ICheckConstraintCollection CheckConstraints { get { return GetChildren<ICheckConstraintCollection>("CheckConstraints"); } }
		public IColumnConstraintLinkCollection ColumnConstraintLinks { get { return GetChildren<IColumnConstraintLinkCollection>("ColumnConstraintLinks"); } }
		public IColumnIndexLinkCollection ColumnIndexLinks { get { return GetChildren<IColumnIndexLinkCollection>("ColumnIndexLinks"); } }
		#endregion

		#region Methods
		/// <summary>
		/// Loads the domain of that name.
		/// </summary>
		public Result LoadByDomainName(string domainName)
		{
			return LoadWhere("NAME = @p0 AND TABLEKEY = @p1 AND COLUMNKEY <> @p2", domainName, Welririx.MetaData.Table.NoTableKey, NullKey);
		}

		/// <summary>
		/// A column on a domain takes the domain's type, length and precision, and its name, CommonID and description
		/// where it has none of its own.
		/// </summary>
		protected override Result BeforeSave()
		{
			Result result = Result.Success;
			IColumn domain = Domain;
			if (domain.Key > NullKey && domain.Key != Key)
			{
				if (Name.Length == 0) Name = domain.Name;
				if (CommonID.Length == 0) CommonID = domain.CommonID;
				if (Description.Length == 0) Description = domain.Description;
				SqlType = domain.SqlType;
				Length = domain.Length;
				DataPrecision = domain.DataPrecision;
				DataScale = domain.DataScale;
			}
			return result;
		}
		#endregion
	}

	/// <summary>
	/// A domain: a column of no table whose type other columns share.
	/// </summary>
	[Serializable]
	public class Domain : Column
	{
	}
}
