/*
 * Tests a table's constraints, indices and check constraints by building the family, tables and
 * columns through metadata components and then driving the Schema Manager pages through
 * SchemaManagerClient. NewTables returns keys in a fixed order that every test indexes into, and
 * Show opens one node of a table. Link, Pick, Tick and Orders wrap the post sequences and page
 * parsing of the constraint and link dialogs. Each test checks both the returned pages and the
 * rows in the METADATA tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Xunit;

namespace Welririx.MetaData.Tests
{
	/// <summary>
	/// A table's constraints, indices and check constraints, driven from the table's nodes as a user does.
	/// Each test makes its own family with a parent table (PKEY integer, PCODE) and a child table ORDERS
	/// (CKEY integer, PARENTKEY varchar, CNAME, CQTY).
	/// </summary>
	public class ConstraintTests
	{
		#region Helpers
		private static T New<T>(string className)
		{
			// The class name is prefixed with Welririx.MetaData. and the component is made for the
			// current user. The cast throws if the component is not a T.
			return (T)ServerApplication.NewComponent("Welririx.MetaData." + className, null, AccessUser.Current);
		}

		private static Dictionary<string, string> F(params string[] nameValues)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			// The loop stops once a name has no partner, so a trailing unpaired name is dropped
			// rather than throwing.
			for (int i = 0; i + 1 < nameValues.Length; i += 2)
				fields[nameValues[i]] = nameValues[i + 1];
			return fields;
		}

		private static int Column(ITable table, string name, SqlDatabaseType type)
		{
			IColumn column = New<IColumn>("Column");
			column.Name = name;
			column.CommonID = name;
			column.SqlType = type;
			column.Length = 10;
			column.Table = table;
			// Add must succeed or the test fails here; the returned key is the one Add assigned.
			Assert.True(column.Add().IsSuccess);
			return column.Key;
		}

		private static ITable Table(IProductFamily family, string name, TableType type)
		{
			ITable table = New<ITable>("Table");
			table.Name = name;
			// The first letter is kept and the rest lower-cased, so PARENT gives Parent and ORDERS
			// gives Orders.
			table.CommonID = name.Substring(0, 1) + name.Substring(1).ToLower();
			table.Type = type;
			table.ProductFamily = family;
			Assert.True(table.Add().IsSuccess);
			return table;
		}

		/// <summary>Keys: [0] parent table, [1] PKEY, [2] ORDERS, [3] PARENTKEY, [4] CNAME, [5] CQTY; family name in familyName.</summary>
		private static int[] NewTables(out string familyName, TableType parentType = TableType.StandardTable)
		{
			IProductFamily family = New<IProductFamily>("ProductFamily");
			// The family name is also handed out, so tests can type a qualified table such as
			// CONAB12CD34.PARENT.
			family.Name = familyName = "Con" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
			family.Owner = "AGENCY";
			Assert.True(family.Add().IsSuccess);
			ITable parent = Table(family, "PARENT", parentType), orders = Table(family, "ORDERS", TableType.StandardTable);
			int pkey = Column(parent, "PKEY", SqlDatabaseType.Integer);
			Column(parent, "PCODE", SqlDatabaseType.VarChar);
			Column(orders, "CKEY", SqlDatabaseType.Integer);
			// PCODE and CKEY are created but their keys are not returned. The array elements are
			// evaluated left to right, so the keys match the order documented above.
			return new[] { parent.Key, pkey, orders.Key, Column(orders, "PARENTKEY", SqlDatabaseType.VarChar),
				Column(orders, "CNAME", SqlDatabaseType.VarChar), Column(orders, "CQTY", SqlDatabaseType.Integer) };
		}

		private static SchemaManagerClient Show(string node)
		{
			SchemaManagerClient client = new SchemaManagerClient();
			client.Start("Welririx.MetaData.MetaDataApplet");
			// The node ID is sent as the post's argument and as the tree's active and selected
			// node.
			client.Post("OnSelectionChanged", node, F("MetaDataTree$op", "select", "MetaDataTree$act", node, "MetaDataTree$selnode", node));
			return client;
		}

		/// <summary>Picks a node of a selector's tree (a double click).</summary>
		private static string Pick(SchemaManagerClient client, string tree, object key)
		{
			// The op "dbl" is a double click, so one post both selects the node and confirms it.
			return client.Post("OnSelectButtonClicked", key.ToString(), F(tree + "$op", "dbl", tree + "$act", key.ToString(), tree + "$selnode", key.ToString()));
		}

		/// <summary>Adds a link in the constraint dialog: the column, for a foreign key the referenced table (typed) and column.</summary>
		private static string Link(SchemaManagerClient client, int column, string order = "1", string table = null, int referenced = 0)
		{
			// The sequence is: open a new link, pick the column, and for a foreign key type the
			// referenced table and pick its column. AddData with the order then commits the link.
			// The default order "1" puts the column first.
			client.Post("OnNewColumnConstraintLink");
			client.Post("OnColumnPopup");
			Pick(client, "ColumnTree", column);
			if (table != null)
			{
				client.Post("OnReferencedTableChanged", "", F("ReferencedTableEditBox", table));
				client.Post("OnReferencedColumnPopup");
				Pick(client, "ColumnTree", referenced);
			}
			return client.Post("AddData", "", F("ColumnOrderEditBox", order));
		}

		/// <summary>The order cells of the dialog's link grid, in row order.</summary>
		private static string Orders(string page)
		{
			// The capture is the cell after each row's checkbox, joined with commas in row order.
			// For example, "2,1" means the first row has order 2.
			return string.Join(",", Regex.Matches(page, "LinkedColumnsGrid\\$sel\" value=\"\\d+\" /></td><td>(\\d+)</td>").Cast<Match>().Select(m => m.Groups[1].Value));
		}

		/// <summary>Ticks a row of a list and posts its delete rule.</summary>
		private static string Tick(SchemaManagerClient client, string grid, string rule, object key)
		{
			// The grid's field prefix is read from its hidden $present field. With no match the
			// prefix is empty and only "$sel" is posted.
			string field = Regex.Match(client.Body, "name=\"([^\"]*" + grid + ")\\$present").Groups[1].Value + "$sel";
			return client.Post(rule, "", F(field, key.ToString()));
		}
		#endregion

		[Fact]
		public void TheListDeletesTickedConstraintsButKeepsTheCodeTablesMandatoryKey()
		{
			string family;
			int[] k = NewTables(out family, TableType.CodeTable);
			int[] keys = new int[2];
			string[] names = { "PK_PARENT_CODE", "U_PARENT" };
			for (int i = 0; i < 2; i++)
			{
				IConstraint constraint = New<IConstraint>("Constraint");
				constraint.Name = names[i];
				constraint.Type = i == 0 ? ConstraintType.PrimaryKey : ConstraintType.UniqueKey;
				// The constraint refers to the parent table through a new table component that
				// carries only the key.
				constraint.Table = New<ITable>("Table");
				constraint.Table.PrimaryKey = k[0];
				Assert.True(constraint.Add().IsSuccess);
				keys[i] = constraint.Key;
			}
			using (SchemaManagerClient client = Show("Constraints_" + k[0]))
			{
				// On the code table, the primary key's row is red.
				Assert.Matches("style=\"color:Red\"[^>]*><td><input[^>]*value=\"" + keys[0] + "\"", client.Body);
				Assert.DoesNotContain(">U_PARENT<", Tick(client, "ConstraintsGrid", "OnDeleteConstraint", keys[1]));
				Assert.Contains(">PK_PARENT_CODE<", Tick(client, "ConstraintsGrid", "OnDeleteConstraint", keys[0]));
			}
			Assert.Equal(1L, SchemaManagerClient.Query("SELECT COUNT(*) FROM METADATA.DBCONSTRAINT WHERE TABLEKEY = @p0", k[0]));
		}

		[Fact]
		public void APrimaryAndAForeignKeyAreAddedWithTheirDefaultsAndTheChildColumnTakesTheReferencedType()
		{
			string family;
			int[] k = NewTables(out family);
			using (SchemaManagerClient client = Show("Constraints_" + k[0]))
			{
				client.Post("OnNewConstraint");
				// A new constraint starts as a foreign key named FK_PARENT_.
				Assert.Equal("FK_PARENT_", client.Field("NameEditBox"));
				Assert.Contains("One &#39;linked table&#39; record must have ", client.Body);
				// Switching to a primary key resets the name to PK_PARENT, the common ID to
				// ParentPrimaryKey and the identity seed to 1000.
				client.Post("OnTypeChanged", "", F("ConstraintTypeDropDownBox", "PrimaryKey"));
				Assert.Equal("PK_PARENT", client.Field("NameEditBox"));
				Assert.Equal("ParentPrimaryKey", client.Field("CommonIDEditBox"));
				Assert.Equal("1000", client.Field("IdentitySeedEditBox"));
				Link(client, k[1]);
				Assert.Contains(">PK_PARENT<", client.Post("AddData"));

				client.Post("OnNewConstraint");
				// A second primary key is refused, and the type stays ForeignKey.
				Assert.Contains("A Primary Key already exists", client.Post("OnTypeChanged", "", F("ConstraintTypeDropDownBox", "PrimaryKey")));
				Assert.Equal("ForeignKey", client.Field("ConstraintTypeDropDownBox"));
			}
			using (SchemaManagerClient client = Show("Constraints_" + k[2]))
			{
				client.Post("OnNewConstraint");
				Assert.Equal("Orders??", client.Field("CommonIDEditBox"));
				// PARENTKEY (varchar) is linked to PARENT.PKEY (integer) through the
				// family-qualified table name.
				Link(client, k[3], "1", family + ".PARENT", k[1]);
				Assert.Contains("One &#39;" + family + ".PARENT&#39; record must have ", client.Body);
				// The type mismatch makes the first AddData ask for confirmation, and Yes adds the
				// constraint.
				Assert.Contains("btnYes", client.Post("AddData", "", F("CommonIDEditBox", "OrdersParent")));
				Assert.Contains(">FK_ORDERS_<", client.Post("OnYesClicked"));
			}
			Assert.Equal("I", SchemaManagerClient.Query("SELECT SQLTYPE FROM METADATA.DBCOLUMN WHERE COLUMNKEY = @p0", k[3]));
			Assert.Equal(k[1], SchemaManagerClient.Query("SELECT L.REFCOLUMNKEY FROM METADATA.DBCOLCONSTRAINTLINK L JOIN METADATA.DBCONSTRAINT C "
				+ "ON C.CONSTRAINTKEY = L.CONSTRAINTKEY WHERE C.NAME = 'FK_ORDERS_' AND C.TABLEKEY = @p0", k[2]));
		}

		[Fact]
		public void TheConstraintDialogRefusesBadNamesDuplicatesAndAKeyWithoutColumns()
		{
			string family;
			int[] k = NewTables(out family);
			using (SchemaManagerClient client = Show("Constraints_" + k[2]))
			{
				client.Post("OnNewConstraint");
				string page = client.Post("AddData", "", F("NameEditBox", "X_ORDERS"));
				// A single save reports the bad prefix, the common ID message and the missing link
				// together.
				Assert.Contains("The name of a foreign key constraint must start with &quot;FK_&quot;", page);
				Assert.Contains("Needs to start with an underscore or a letter", page);
				Assert.Contains("At least One linked column is required.", page);
				// The name limit is 30: "FK_ORDERS_PARENT_KEY_ABCDEFGHIJ" has 3+7+7+4+10 = 31
				// characters and is refused, and dropping the J gives 30, which passes.
				Assert.Contains("no longer than 30 characters", client.Post("AddData", "", F("NameEditBox", "FK_ORDERS_PARENT_KEY_ABCDEFGHIJ")));
				Assert.DoesNotContain("no longer than 30 characters", client.Post("AddData", "", F("NameEditBox", "FK_ORDERS_PARENT_KEY_ABCDEFGHI")));
				client.Post("OnTypeChanged", "", F("ConstraintTypeDropDownBox", "UniqueKey"));
				Link(client, k[4]);
				Assert.Contains(">U_ORDERS<", client.Post("AddData", "", F("CommonIDEditBox", "OrdersUnique")));
				client.Post("OnNewConstraint");
				client.Post("OnTypeChanged", "", F("ConstraintTypeDropDownBox", "PrimaryKey"));
				Link(client, k[4]);
				// "pk_orders" is refused for its prefix, so that check is case-sensitive.
				// "ORDERSUNIQUE" is refused as a duplicate of OrdersUnique, so the common ID check
				// ignores case. The link on CNAME repeats U_ORDERS's column set.
				page = client.Post("AddData", "", F("NameEditBox", "pk_orders", "CommonIDEditBox", "ORDERSUNIQUE"));
				Assert.Contains("The name of a primary key constraint must start with &quot;PK_&quot;", page);
				Assert.Contains("Duplicate commonid exists.", page);
				Assert.Contains("Duplicate set of constraints existed.", page);
				Assert.Contains("Duplicate name exists.", client.Post("AddData", "", F("NameEditBox", "U_ORDERS")));
			}
		}

		[Fact]
		public void LinkOrdersShiftWhenAColumnIsInsertedOrMovedAndAnOrderOutOfRangeIsRefused()
		{
			string family;
			int[] k = NewTables(out family);
			using (SchemaManagerClient client = Show("Constraints_" + k[2]))
			{
				client.Post("OnNewConstraint");
				client.Post("OnTypeChanged", "", F("ConstraintTypeDropDownBox", "UniqueKey"));
				Link(client, k[4]);
				Link(client, k[5]);
				// Each link is added at order 1: CNAME goes in first, then CQTY, which pushes
				// CNAME to 2.
				Assert.Equal("2,1", Orders(client.Body));
				// With two links, an insert allows orders 1 to 3, so 4 is refused while the link
				// dialog stays open.
				Assert.Contains("The column order needs to be a number between 1 and 3", Link(client, k[3], "4"));
				// PARENTKEY is inserted at 2, so CNAME moves from 2 to 3: CNAME 3, CQTY 1,
				// PARENTKEY 2.
				Assert.Equal("3,1,2", Orders(client.Post("AddData", "", F("ColumnOrderEditBox", "2"))));
				client.Post("OnEditColumnConstraintLink", k[5].ToString());
				Assert.Contains("The column order needs to be a number between 1 and 3", client.Post("SaveData", "", F("ColumnOrderEditBox", "4")));
				// Moving CQTY from 1 to 3 shifts the orders between down by one, so CNAME goes 3→2
				// and PARENTKEY 2→1.
				Assert.Equal("2,3,1", Orders(client.Post("SaveData", "", F("ColumnOrderEditBox", "3"))));
				// Deleting PARENTKEY and CNAME renumbers the remaining CQTY link to 1.
				Assert.Equal("1", Orders(client.Tick("OnDeleteColumnConstraintLink", "LinkedColumnsGrid$sel", k[3], k[4])));
			}
		}

		[Fact]
		public void AnIndexIsAddedEditedAndDeletedAndDuplicatesAreRefused()
		{
			string family;
			int[] k = NewTables(out family);
			// A column is added to ORDERS from domain 6 so the index can have a second column
			// besides CQTY.
			IColumn described = New<IColumn>("Column");
			described.Domain = New<IColumn>("Column");
			described.Domain.PrimaryKey = 6;
			described.Table = New<ITable>("Table");
			described.Table.PrimaryKey = k[2];
			Assert.True(described.Add().IsSuccess);
			using (SchemaManagerClient client = Show("Indices_" + k[2]))
			{
				for (int i = 0; i < 3; i++)
				{
					client.Post("OnNewIndex");
					if (i == 0)
					{
						client.Post("OnNewColumnIndexLink");
						// A link saved without a column is refused, and cancelling returns to the
						// index dialog rather than leaving it.
						Assert.Contains("A value is required.", client.Post("AddData"));
						client.Post("DefaultCancelRule");
						Assert.Contains("IndexAddEditPage.aspx", client.Url.ToString());
					}
					// Iteration 1 uses only CQTY and iteration 2 uses a new name. Iteration 0 adds
					// NDX_ORDERS, iteration 1 hits the duplicate name and iteration 2 hits the
					// duplicate column set.
					foreach (int column in i == 1 ? new[] { k[5] } : new[] { described.Key, k[5] })
					{
						client.Post("OnNewColumnIndexLink");
						client.Post("OnColumnPopup");
						Pick(client, "ColumnTree", column);
						client.Post("AddData");
					}
					string page = client.Post("AddData", "", F("NameEditBox", i == 2 ? "NDX_OTHER" : "NDX_ORDERS", "CommonIDEditBox", "Ndx" + i));
					Assert.Contains(new[] { ">NDX_ORDERS<", "Duplicate name found in the same table.", "Duplicate set of index existed." }[i], page);
					// Only the refused indices are cancelled, so one index is left for the edits
					// below.
					if (i > 0)
						client.Post("DefaultCancelRule");
				}
				object key = SchemaManagerClient.Query("SELECT INDEXKEY FROM METADATA.DBINDEX WHERE TABLEKEY = @p0", k[2]);
				client.Post("OnEditIndex", key.ToString());
				client.Post("OnEditColumnIndexLink", k[5].ToString());
				Assert.Equal("2", client.Field("ColumnOrderEditBox"));
				client.Post("SaveData");
				client.Post("OnEditColumnIndexLink", "6");
				Assert.Equal("1", client.Field("ColumnOrderEditBox"));
				client.Post("SaveData");
				client.Post("OnNewColumnIndexLink");
				client.Post("OnColumnPopup");
				Pick(client, "ColumnTree", k[3]);
				client.Post("AddData");
				client.Post("OnNewColumnIndexLink");
				client.Post("OnColumnPopup");
				Pick(client, "ColumnTree", k[4]);
				client.Post("AddData");
				// PARENTKEY and CNAME were added after the edits; the three ticked links go,
				// leaving PARENTKEY.
				client.Tick("OnDeleteColumnIndexLink", "LinkedColumnsGrid$sel", 6, k[5], k[4]);
				client.Post("SaveData", "", F("UniqueFlagCheckBox", "on"));
				Assert.Equal("Y", SchemaManagerClient.Query("SELECT ISUNIQUE FROM METADATA.DBINDEX WHERE INDEXKEY = @p0", key));
				// The remaining link is renumbered to 1.
				Assert.Equal("1", SchemaManagerClient.Query("SELECT string_agg(COLUMNORDER::text, ',' ORDER BY COLUMNORDER) FROM METADATA.DBCOLINDEXLINK WHERE INDEXKEY = @p0", key));
				Assert.DoesNotContain(">NDX_ORDERS<", Tick(client, "IndicesGrid", "OnDeleteIndex", key));
			}
			Assert.Equal(0L, SchemaManagerClient.Query("SELECT COUNT(*) FROM METADATA.DBINDEX WHERE TABLEKEY = @p0", k[2]));
		}

		[Fact]
		public void ACheckConstraintIsAddedEditedAndDeletedAndDuplicatesAreRefused()
		{
			string family;
			int[] k = NewTables(out family);
			string name = ("CK_" + family).ToUpper();
			using (SchemaManagerClient client = Show("CheckConstraints_" + k[2]))
			{
				client.Post("OnNewCheckConstraint");
				// The statement is shown HTML-encoded.
				Assert.Contains(">CQTY &gt; 0<", client.Post("AddData", "", F("NameEditBox", name.ToLower(), "CommonIDEditBox", "Qty", "StatementEditBox", "CQTY > 0")));
				client.Post("OnNewCheckConstraint");
				// The same name in upper case, the same common ID and "cqty>0" are all refused as
				// duplicates. The statement check therefore ignores case and spaces, and the name
				// is found although it was first posted in lower case.
				string page = client.Post("AddData", "", F("NameEditBox", name, "CommonIDEditBox", "Qty", "StatementEditBox", "cqty>0"));
				Assert.Contains("Duplicate Statement found.", page);
				Assert.Contains("Duplicate name found.", page);
				Assert.Contains("Duplicate CommonID found.", page);
				client.Post("DefaultCancelRule");
				// The query by the upper-case name finds the constraint posted in lower case, so
				// the name is stored upper-cased.
				object key = SchemaManagerClient.Query("SELECT CHECKCONSTRAINTKEY FROM METADATA.DBCHECKCONSTRAINT WHERE NAME = @p0", name);
				client.Post("OnEditCheckConstraint", key.ToString());
				Assert.Contains(">qty positive<", client.Post("SaveData", "", F("DescriptionEditBox", "qty positive")));
				Assert.DoesNotContain(name, Tick(client, "TableCheckConstraintsGrid", "OnDeleteCheckConstraint", key));
			}
			Assert.Equal(0L, SchemaManagerClient.Query("SELECT COUNT(*) FROM METADATA.DBCHECKCONSTRAINT WHERE TABLEKEY = @p0", k[2]));
		}
	}
}
