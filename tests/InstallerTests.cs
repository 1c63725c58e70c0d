using System;
using System.Collections.Generic;
using Npgsql;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;
using Welririx.MetaData;
using Xunit;

namespace SchemaManager.Tests
{
	/// <summary>
	/// MDInstaller on the real database (bash scripts/db.sh --reset): generation, the lock and the import.
	/// Each test makes its own product family with a name of its own, so that the tests leave each other alone.
	/// </summary>
	[Collection("Installer lock")]
	public class InstallerTests
	{
		#region Helpers
		private static readonly IProvider provider = new Provider();

		private static T New<T>(string className)
		{
			return (T)ServerApplication.NewComponent("Welririx.MetaData." + className, null, AccessUser.Current);
		}

		private static string UniqueName(string prefix)
		{
			return prefix + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
		}

		/// <summary>
		/// A family with a table ORDERLINE (LINEKEY integer, ITEM varchar(20) required, QTY number(10,2) default 0)
		/// and its primary key PK_ORDERLINE on LINEKEY.
		/// </summary>
		private static ITable NewOrderLineTable(out string schema)
		{
			IProductFamily family = New<IProductFamily>("ProductFamily");
			family.Name = UniqueName("Inst");
			family.Owner = "AGENCY";
			Assert.True(family.Add().IsSuccess);
			schema = family.Name.ToLowerInvariant();

			ITable table = New<ITable>("Table");
			table.Name = "ORDERLINE";
			table.CommonID = "OrderLine";
			table.Type = TableType.StandardTable;
			table.ProductFamily = family;
			Assert.True(table.Add().IsSuccess);

			IColumn key = NewColumn(table, "LINEKEY", SqlDatabaseType.Integer, 0, "", false);
			NewColumn(table, "ITEM", SqlDatabaseType.VarChar, 20, "", true);
			IColumn quantity = NewColumn(table, "QTY", SqlDatabaseType.Number, 0, "0", false);
			quantity.DataPrecision = 10;
			quantity.DataScale = 2;
			Assert.True(quantity.Update().IsSuccess);

			IConstraint primaryKey = New<IConstraint>("Constraint");
			primaryKey.Name = "PK_ORDERLINE";
			primaryKey.Type = ConstraintType.PrimaryKey;
			primaryKey.Table = table;
			Assert.True(primaryKey.Add().IsSuccess);
			IColumnConstraintLink link = New<IColumnConstraintLink>("ColumnConstraintLink");
			link.Column = key;
			link.Constraint = primaryKey;
			link.ColumnOrder = 1;
			Assert.True(link.Add().IsSuccess);
			return table;
		}

		private static IColumn NewColumn(ITable table, string name, SqlDatabaseType type, short length, string defaultValue, bool required)
		{
			IColumn column = New<IColumn>("Column");
			column.Name = name;
			column.CommonID = name;
			column.SqlType = type;
			column.Length = length;
			column.DefaultValue = defaultValue;
			column.IsNullable = true;
			column.IsRequired = required;
			column.Table = table;
			Assert.True(column.Add().IsSuccess);
			return column;
		}

		private static List<object[]> Rows(string sql, params object[] values)
		{
			List<object[]> rows = new List<object[]>();
			using (NpgsqlConnection connection = ((Provider)provider).OpenConnection())
			using (NpgsqlDataReader reader = Provider.NewCommand(connection, null, sql, values).ExecuteReader())
			{
				while (reader.Read())
				{
					object[] row = new object[reader.FieldCount];
					reader.GetValues(row);
					rows.Add(row);
				}
			}
			return rows;
		}

		private static int LastLogKey()
		{
			return Convert.ToInt32(Rows("SELECT COALESCE(MAX(LOGKEY), 0) FROM METADATA.LOGINFO")[0][0]);
		}

		/// <summary>
		/// The number of log rows whose statement names the schema.
		/// </summary>
		private static int LogRows(string schema)
		{
			return Convert.ToInt32(Rows("SELECT COUNT(*) FROM METADATA.LOGINFO WHERE SQLSTATEMENT LIKE @p0", "%\"" + schema + "\"%")[0][0]);
		}
		#endregion

		[Fact]
		public void GeneratedTableHasItsColumnsAndPrimaryKeyAndLogsSuccess()
		{
			string schema;
			ITable table = NewOrderLineTable(out schema);
			MDInstaller installer = new MDInstaller();

			Result result = installer.CreateDBAlterationAndProcess(table.Key, false, provider, null);

			Assert.True(result.IsSuccess, result.Description);
			List<object[]> columns = Rows("SELECT column_name, data_type, is_nullable, column_default FROM information_schema.columns " +
				"WHERE table_schema = @p0 AND table_name = 'orderline' ORDER BY ordinal_position", schema);
			Assert.Equal(new object[] { "linekey", "integer", "NO" }, new[] { columns[0][0], columns[0][1], columns[0][2] });
			Assert.Equal(new object[] { "item", "character varying", "NO" }, new[] { columns[1][0], columns[1][1], columns[1][2] });
			Assert.Equal(new object[] { "qty", "numeric", "YES", "0" }, columns[2]);
			Assert.Single(Rows("SELECT 1 FROM pg_constraint WHERE conname = 'pk_orderline' AND contype = 'p' AND conrelid = to_regclass(@p0)",
				schema + ".orderline"));
			int start;
			installer.GetStartingLogKey(out start);
			List<object[]> log = Rows("SELECT REPORTEDERROR, SQLSTATEMENT FROM METADATA.LOGINFO WHERE LOGKEY >= @p0 AND SQLSTATEMENT LIKE @p1 " +
				"ORDER BY LOGKEY", start, "%\"" + schema + "\"%");
			Assert.Equal(3, log.Count);
			Assert.All(log, row => Assert.Equal("Success", row[0]));
			Assert.StartsWith("CREATE SCHEMA", (string)log[0][1]);
			Assert.StartsWith("CREATE TABLE", (string)log[1][1]);
			Assert.Contains("PRIMARY KEY", (string)log[2][1]);
		}

		[Fact]
		public void SecondGenerationChangesNothingAndAMetadataChangeAltersTheTable()
		{
			string schema;
			ITable table = NewOrderLineTable(out schema);
			Assert.True(new MDInstaller().CreateDBAlterationAndProcess(table.Key, false, provider, null).IsSuccess);

			int before = LogRows(schema);
			int lastKey = LastLogKey();
			MDInstaller second = new MDInstaller();
			Assert.True(second.CreateDBAlterationAndProcess(table.Key, false, provider, null).IsSuccess);
			Assert.Equal(before, LogRows(schema));
			int next;
			second.GetStartingLogKey(out next);
			Assert.True(next > lastKey);

			NewColumn(table, "NOTE", SqlDatabaseType.VarChar, 40, "none", false);
			MDInstaller third = new MDInstaller();
			Assert.True(third.CreateDBAlterationAndProcess(table.Key, false, provider, null).IsSuccess);
			int start;
			third.GetStartingLogKey(out start);
			List<object[]> log = Rows("SELECT REPORTEDERROR, SQLSTATEMENT FROM METADATA.LOGINFO WHERE LOGKEY >= @p0 AND SQLSTATEMENT LIKE @p1",
				start, "%\"" + schema + "\"%");
			Assert.Single(log);
			Assert.Equal("Success", log[0][0]);
			Assert.Contains("ADD COLUMN \"note\" character varying(40) DEFAULT 'none'", (string)log[0][1]);
		}
	}
}
