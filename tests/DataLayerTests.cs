using System;
using System.Collections.Generic;
using System.Linq;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.MetaData;
using Xunit;

namespace SchemaManager.Tests
{
	/// <summary>
	/// The metadata components on the real database (scripts/db.sh), through MetaDataUtils. Each test works inside the
	/// config user's transaction and rolls it back, so the database keeps its seed.
	/// </summary>
	public class DataLayerTests
	{
		#region Constants
		/// <summary>The agency-owned product family of the seed.</summary>
		private const int AgencyFamilyKey = 3;
		#endregion

		#region Helpers
		/// <summary>
		/// Adds a table of the agency family inside the open transaction.
		/// </summary>
		private static ITable AddTable(string name, TableType type)
		{
			IProductFamily family = (IProductFamily)ServerApplication.NewComponent(MetaDataUtils.ProductFamilyClass, null, AccessUser.Current);
			family.PrimaryKey = AgencyFamilyKey;
			Assert.True(family.LoadByKey().IsSuccess);
			ITable table = (ITable)ServerApplication.NewComponent(MetaDataUtils.TableClass, null, AccessUser.Current);
			table.Name = name;
			table.CommonID = name.Substring(0, 1) + name.Substring(1).ToLower();
			table.Type = type;
			table.ProductFamily = family;
			Assert.True(table.Add().IsSuccess);
			return table;
		}

		/// <summary>
		/// The table as stored: a fresh component loaded by key.
		/// </summary>
		private static ITable Reload(ITable table)
		{
			ITable stored = (ITable)ServerApplication.NewComponent(MetaDataUtils.TableClass, null, AccessUser.Current);
			stored.PrimaryKey = table.PrimaryKey;
			Assert.True(stored.LoadByKey().IsSuccess);
			return stored;
		}

		/// <summary>
		/// Runs the work in a transaction that is rolled back afterwards.
		/// </summary>
		private static void InRolledBackTransaction(Action<ITable> work, string name, TableType type)
		{
			ITable table = null;
			Assert.True(Welririx.Core.Business.Transactions.Begin(AccessUser.Current).IsSuccess);
			try
			{
				table = AddTable(name, type);
				work(table);
			}
			finally
			{
				Welririx.Core.Business.Transactions.RollBack(AccessUser.Current);
			}
		}

		private static IConstraint PrimaryKeyOf(ITable table)
		{
			return table.Constraints.Cast<IConstraint>().Single(c => c.Type == ConstraintType.PrimaryKey);
		}

		private static string[] LinkedColumnNames(IConstraint constraint)
		{
			return constraint.ColumnConstraintLinks.Cast<IColumnConstraintLink>().Select(l => l.Column.Name).ToArray();
		}
		#endregion

		#region AddRequiredColumns
		[Fact]
		public void CodeTableGetsCodeDescriptionDatesAuditColumnsAndCodePrimaryKey()
		{
			InRolledBackTransaction(table =>
			{
				Assert.True(MetaDataUtils.AddRequiredColumns(table, AccessUser.Current).IsSuccess);

				ITable stored = Reload(table);
				string[] names = stored.Columns.Cast<IColumn>().Select(c => c.Name).OrderBy(n => n).ToArray();
				Assert.Equal(new[] { "ADDBY", "ADDDTTM", "CODE", "DESCRIPT", "EFFDATE", "EXPDATE", "MODBY", "MODDTTM" }, names);
				IColumn code = stored.Columns.Cast<IColumn>().Single(c => c.Name == "CODE");
				Assert.Equal(SqlDatabaseType.VarChar, code.SqlType);
				Assert.Equal(10, code.Length);
				Assert.Equal("tester", code.AddedBy);

				IConstraint primaryKey = PrimaryKeyOf(stored);
				Assert.Equal("PK_ORDERS_CODE", primaryKey.Name);
				Assert.Equal(new[] { "CODE" }, LinkedColumnNames(primaryKey));
			}, "ORDERS", TableType.CodeTable);
		}

		[Fact]
		public void StandardTableGetsKeyColumnAuditColumnsAndKeyPrimaryKey()
		{
			InRolledBackTransaction(table =>
			{
				Assert.True(MetaDataUtils.AddRequiredColumns(table, AccessUser.Current).IsSuccess);

				ITable stored = Reload(table);
				string[] names = stored.Columns.Cast<IColumn>().Select(c => c.Name).OrderBy(n => n).ToArray();
				Assert.Equal(new[] { "ADDBY", "ADDDTTM", "MODBY", "MODDTTM", "ORDERSKEY" }, names);

				IConstraint primaryKey = PrimaryKeyOf(stored);
				Assert.Equal("PK_ORDERS_ORDERSKEY", primaryKey.Name);
				Assert.Equal(1000, primaryKey.IdentitySeed);
				Assert.Equal(new[] { "ORDERSKEY" }, LinkedColumnNames(primaryKey));
			}, "ORDERS", TableType.StandardTable);
		}

		[Fact]
		public void LongCodeTableNameIsCutInThePrimaryKeyName()
		{
			InRolledBackTransaction(table =>
			{
				Assert.True(MetaDataUtils.AddRequiredColumns(table, AccessUser.Current).IsSuccess);

				// 30 - "PK_".Length - "CODE".Length - 1 = 22 < 23, so 21 characters of the name are kept.
				Assert.Equal("PK_CUSTOMERORDERHISTORYA_CODE", PrimaryKeyOf(Reload(table)).Name);
			}, "CUSTOMERORDERHISTORYARC", TableType.CodeTable);
		}
		#endregion

		#region Transactions
		[Fact]
		public void RolledBackTransactionLeavesNoRow()
		{
			object key = null;
			InRolledBackTransaction(table => key = table.PrimaryKey, "ROLLEDBACK", TableType.CodeTable);

			ITable stored = (ITable)ServerApplication.NewComponent(MetaDataUtils.TableClass, null, AccessUser.Current);
			stored.PrimaryKey = key;
			Assert.True(stored.LoadByKey().IsNoDataFound);
		}
		#endregion
	}
}
