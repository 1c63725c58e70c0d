/*
 * Drives the Schema Manager applet through SchemaManagerClient posts to check how a table's
 * columns are listed, edited, validated and given check constraints, and how the index link dialog
 * offers a table's columns. Each test seeds a fresh product family and table with direct SQL
 * through NewTable, and columns through NewColumn, then OpenColumns starts the applet on the
 * table's Columns node. Every later post acts on the page the previous post left, so the order of
 * posts within a test matters. Results are read from the returned HTML, cut to one row by Row, and
 * from the METADATA tables.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace Welririx.MetaData.Tests
{
	/// <summary>
	/// A table's columns, as a user works with them from the table's Columns node: the list, the column dialog, its check
	/// constraint with an enumeration collection, and the column selector of the index link dialog.
	/// </summary>
	public class ColumnTests
	{
		#region Helpers
		/// <summary>
		/// A new agency family holding a new table of the given type; gives the table's key.
		/// </summary>
		private static int NewTable(string type)
		{
			// Eight hex characters of a new Guid give each run its own family name. The RETURNING
			// value is passed on unchanged as @p1, the table's family.
			object family = SchemaManagerClient.Query("INSERT INTO METADATA.PRODUCTFAMILY (PRODFAMILYKEY, NAME, OWNER, ISENHANCEMENTFAMILY) "
				+ "VALUES (nextval('METADATA.KEYSEQ'), @p0, 'AGENCY', 'N') RETURNING PRODFAMILYKEY", "Col" + Guid.NewGuid().ToString("N").Substring(0, 8));
			// Every table made here is named COLT with common ID ColT, so tests tell tables apart
			// only by the returned key.
			return (int)SchemaManagerClient.Query("INSERT INTO METADATA.DBTABLE (TABLEKEY, NAME, COMMONID, TABLETYPE, PRODFAMILYKEY) "
				+ "VALUES (nextval('METADATA.KEYSEQ'), 'COLT', 'ColT', @p0, @p1) RETURNING TABLEKEY", type, family);
		}

		/// <summary>
		/// A column of the table stored directly; gives its key.
		/// </summary>
		private static int NewColumn(int tableKey, string name)
		{
			// The common ID is 'C' joined to the name, so NewColumn(t, "OTHER") stores COTHER,
			// which the first test expects in the list row. SQL type 'S', length 10 and domain key
			// 1 are the same for every column made here.
			return (int)SchemaManagerClient.Query("INSERT INTO METADATA.DBCOLUMN (COLUMNKEY, NAME, COMMONID, SQLTYPE, LENGTH, DOMAINKEY, TABLEKEY) "
				+ "VALUES (nextval('METADATA.KEYSEQ'), @p0, 'C' || @p0, 'S', 10, 1, @p1) RETURNING COLUMNKEY", name, tableKey);
		}

		/// <summary>
		/// Starts the Schema Manager and shows the table's Columns node.
		/// </summary>
		private static SchemaManagerClient OpenColumns(int tableKey)
		{
			SchemaManagerClient client = new SchemaManagerClient();
			client.Start("Welririx.MetaData.MetaDataApplet");
			// The node ID is "Columns_" followed by the table key, for example Columns_517. It is
			// posted as both the tree's active and selected node, as a tree click would send.
			string node = "Columns_" + tableKey;
			client.Post("OnSelectionChanged", "", new Dictionary<string, string>
			{
				{ "MetaDataTree$op", "select" }, { "MetaDataTree$act", node }, { "MetaDataTree$selnode", node }
			});
			return client;
		}

		/// <summary>
		/// The arguments are read as name, value, name, value. For example, Set("A", "1", "B", "2")
		/// gives A=1 and B=2. A repeated name keeps its last value, a null value is stored as null,
		/// and an odd count throws at pairs[i + 1].
		/// </summary>
		private static Dictionary<string, string> Set(params string[] pairs)
		{
			Dictionary<string, string> set = new Dictionary<string, string>();
			for (int i = 0; i < pairs.Length; i += 2)
			{
				set[pairs[i]] = pairs[i + 1];
			}
			return set;
		}

		/// <summary>
		/// Selects a node of a selector's tree and presses Select.
		/// </summary>
		private static string Select(SchemaManagerClient client, string tree, string nodeID)
		{
			// The same field set is posted twice: once so the tree records the selection, then
			// with the Select button. The page returned by the button post is what the caller
			// gets.
			Dictionary<string, string> node = Set(tree + "$op", "select", tree + "$act", nodeID, tree + "$selnode", nodeID);
			client.Post("OnSelectionChanged", "", node);
			return client.Post("OnSelectButtonClicked", "", node);
		}

		private static string Row(string page, object key)
		{
			// The non-greedy .*? stops at the first </tr>, and without Singleline the dot does not
			// cross a line break, so the row must be written on one line. The closing quote after
			// the key keeps key 12 from matching data-key="123". No match gives "", which the
			// tests use to show that a row is gone.
			return Regex.Match(page, "<tr data-key=\"" + key + "\".*?</tr>").Value;
		}
		#endregion

		[Fact]
		public void TheListShowsTheColumnsMandatoryOnesInRedAndDeletesOnlyTheOthers()
		{
			int table = NewTable("StandardTable");
			int addBy = NewColumn(table, "ADDBY");
			int other = NewColumn(table, "OTHER");
			using (SchemaManagerClient client = OpenColumns(table))
			{
				// ADDBY is listed in red and OTHER has no colour at all; the last check shows
				// name, common ID and a 0 cell in that order.
				Assert.Contains("color:Red", Row(client.Body, addBy));
				Assert.DoesNotContain("color:", Row(client.Body, other));
				Assert.Contains("<td>OTHER</td><td>COTHER</td><td>0</td>", Row(client.Body, other));

				// The grid's checkbox field carries a generated prefix, so its full name is read
				// from the page before ticking a row.
				string tick = Regex.Match(client.Body, "name=\"([^\"]*ColumnsGrid\\$sel)\"").Groups[1].Value;
				// Deleting ADDBY is refused with the entity message; deleting OTHER removes only
				// that row, which the next two assertions check.
				string page = client.Post("OnDeleteColumn", "", Set(tick, addBy.ToString()));
				Assert.Contains("This is an Entity.", page);
				page = client.Post("OnDeleteColumn", "", Set(tick, other.ToString()));
				Assert.Equal("", Row(page, other));
				Assert.NotEqual("", Row(page, addBy));
			}
			// Only ADDBY is left. The count comes back as a long, hence 1L.
			Assert.Equal(1L, SchemaManagerClient.Query("SELECT COUNT(*) FROM METADATA.DBCOLUMN WHERE TABLEKEY = @p0", table));
			// The cast gives null unless the stored value is a DateTime, so this requires the
			// table to carry a change date after the deletes.
			Assert.NotNull(SchemaManagerClient.Query("SELECT LATESTCHANGEDATE FROM METADATA.DBTABLE WHERE TABLEKEY = @p0", table) as DateTime?);
		}

		[Fact]
		public void AColumnAddedEditedAndBuiltOnADomainShowsInTheListAndIsStored()
		{
			int table = NewTable("StandardTable");
			using (SchemaManagerClient client = OpenColumns(table))
			{
				client.Post("OnNewColumn");
				// Picking domain 2 and then -1 before saving makes the saved column take the typed
				// name, common ID and length.
				client.Post("OnDomainSelected", "", Set("DomainDropDownBox", "2"));
				client.Post("OnDomainSelected", "", Set("DomainDropDownBox", "-1"));
				string page = client.Post("SaveData", "", Set("NameEditBox", "qty", "CommonIDEditBox", "Qty", "LengthEditBox", "12"));
				// The name posted as "qty" is listed as QTY while the common ID stays Qty, so the
				// name is upper-cased on save.
				Assert.Contains("<td>QTY</td><td>Qty</td>", page);
				object key = SchemaManagerClient.Query("SELECT COLUMNKEY FROM METADATA.DBCOLUMN WHERE TABLEKEY = @p0 AND NAME = 'QTY'", table);

				client.Post("OnEditColumn", key.ToString());
				page = client.Post("SaveData", "", Set("LengthEditBox", "20", "DescriptionEditBox", "Quantity"));
				// After the edit, the row shows the description, the type String and the new
				// length 20.
				Assert.Contains("<td>Quantity</td><td>String</td><td>20</td>", Row(page, key));

				client.Post("OnNewColumn");
				client.Post("OnDomainSelected", "", Set("DomainDropDownBox", "-1"));
				// Picking domain 2 last fills the dialog from that domain: the name becomes ADDBY,
				// and the save needs no other fields.
				client.Post("OnDomainSelected", "", Set("DomainDropDownBox", "2"));
				Assert.Equal("ADDBY", client.Field("NameEditBox"));
				page = client.Post("SaveData");
				Assert.Contains("<td>ADDBY</td>", page);
			}
			// The column saved from the domain is stored with DOMAINKEY 2.
			Assert.Equal(2, SchemaManagerClient.Query("SELECT DOMAINKEY FROM METADATA.DBCOLUMN WHERE TABLEKEY = @p0 AND NAME = 'ADDBY'", table));
		}

		[Fact]
		public void AColumnsCheckConstraintWithAnEnumCollectionIsAddedAndDeletedWithTheColumn()
		{
			int table = NewTable("StandardTable");
			int column = NewColumn(table, "STATUS");
			string name = "CK_" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
			using (SchemaManagerClient client = OpenColumns(table))
			{
				client.Post("OnEditColumn", column.ToString());
				Assert.Contains("Create Column Check Constraint", client.Post("OnNewCheckConstraint"));
				Assert.Equal("STATUS", client.Field("ColumnEditBox"));
				// The name is posted in lower case; the later query by the upper-case name shows
				// that it is stored upper-cased.
				client.Post("OnEnumCollectionPopup", "", Set("NameEditBox", name.ToLowerInvariant(), "CommonIDEditBox", "CkStatus"));
				// The collection selector offers a --None-- entry besides the collections.
				Assert.Contains(">--None--</a>", client.Body);
				Select(client, "EnumCollectionTree", "2");
				Assert.Equal("YESNO", client.Field("EnumCollectionEditBox"));
				string page = client.Post("SaveData");
				// The constraint row shows common ID, an empty description and the collection.
				Assert.Contains("<td>CkStatus</td><td></td><td>YESNO</td>", page);
				Assert.Contains("A default value is required which exists within the check constraint.", client.Post("SaveData", "", Set("NullableCheckBox", null, "DefaultValueEditBox", "MAYBE")));
				// A column takes only one check constraint in this dialog; a second is refused.
				Assert.Contains("Check constraint already added", client.Post("OnNewCheckConstraint"));
				client.Post("SaveData", "", Set("DefaultValueEditBox", "Y"));
				Assert.Equal(2, SchemaManagerClient.Query("SELECT ENUMGROUPINGKEY FROM METADATA.DBCHECKCONSTRAINT WHERE COLUMNKEY = @p0 AND NAME = @p1", column, name));

				object key = SchemaManagerClient.Query("SELECT CHECKCONSTRAINTKEY FROM METADATA.DBCHECKCONSTRAINT WHERE COLUMNKEY = @p0", column);
				client.Post("OnEditColumn", column.ToString());
				// The constraint is deleted from the column dialog's grid by its key. A new one
				// with only a statement is then added and deleted again.
				client.Post("OnDeleteCheckConstraint", "", Set("CheckConstraintsGrid$sel", key.ToString()));
				client.Post("OnNewCheckConstraint");
				client.Post("SaveData", "", Set("NameEditBox", name + "X", "CommonIDEditBox", "CkStatusX", "StatementEditBox", "STATUS <> ''"));
				// &#39; is the HTML-encoded apostrophe around the edit link's argument, so the
				// capture is the new constraint's key.
				client.Post("OnDeleteCheckConstraint", "", Set("CheckConstraintsGrid$sel", Regex.Match(client.Body, "OnEditCheckConstraint&#39;,&#39;([^&]*)").Groups[1].Value));
				client.Post("SaveData");
				// The final save leaves the column dialog and returns to MetaDataPage.aspx.
				Assert.Contains("MetaDataPage.aspx", client.Url.ToString());
			}
			// Both deletions reached the database, so no check constraint is left on the column.
			Assert.Equal(0L, SchemaManagerClient.Query("SELECT COUNT(*) FROM METADATA.DBCHECKCONSTRAINT WHERE COLUMNKEY = @p0", column));
		}

		[Fact]
		public void ACheckConstraintWithoutACollectionLetsAColumnWithoutNullsBeSaved()
		{
			int table = NewTable("StandardTable");
			// The column is created not nullable with default NONE, the case where a saved check
			// constraint could demand a matching default.
			int column = (int)SchemaManagerClient.Query("INSERT INTO METADATA.DBCOLUMN (COLUMNKEY, NAME, COMMONID, SQLTYPE, LENGTH, DEFAULTVALUE, ISNULLABLE, DOMAINKEY, TABLEKEY) "
				+ "VALUES (nextval('METADATA.KEYSEQ'), 'KIND', 'Kind', 'S', 20, 'NONE', 'N', 1, @p0) RETURNING COLUMNKEY", table);
			string name = "CK_" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
			using (SchemaManagerClient client = OpenColumns(table))
			{
				client.Post("OnEditColumn", column.ToString());
				client.Post("OnNewCheckConstraint");
				client.Post("SaveData", "", Set("NameEditBox", name, "CommonIDEditBox", "CkKind", "StatementEditBox", "KIND <> ''"));
				client.Post("OnEditCheckConstraint", Regex.Match(client.Body, "OnEditCheckConstraint&#39;,&#39;([^&]*)").Groups[1].Value);
				Assert.Equal("--None--", client.Field("EnumCollectionEditBox"));
				// The first save closes the constraint dialog and the second saves the column;
				// neither may ask for a default.
				client.Post("SaveData");
				Assert.DoesNotContain("A default value is required", client.Post("SaveData"));
			}
			// A constraint saved without a collection is stored with ENUMGROUPINGKEY 1, which the
			// dialog shows as --None--.
			object key = SchemaManagerClient.Query("SELECT CHECKCONSTRAINTKEY FROM METADATA.DBCHECKCONSTRAINT WHERE COLUMNKEY = @p0 AND NAME = @p1 AND ENUMGROUPINGKEY = 1", column, name);
			// A fresh client reopens the stored constraint to check that editing it again raises
			// no default error either.
			using (SchemaManagerClient client = OpenColumns(table))
			{
				client.Post("OnEditColumn", column.ToString());
				client.Post("OnEditCheckConstraint", key.ToString());
				Assert.Equal("--None--", client.Field("EnumCollectionEditBox"));
				client.Post("SaveData");
				Assert.DoesNotContain("A default value is required", client.Post("SaveData"));
				Assert.Contains("MetaDataPage.aspx", client.Url.ToString());
			}
			// The statement is stored exactly as typed.
			Assert.Equal("KIND <> ''", SchemaManagerClient.Query("SELECT CHECKSTATEMENT FROM METADATA.DBCHECKCONSTRAINT WHERE COLUMNKEY = @p0 AND NAME = @p1", column, name));
		}

		[Fact]
		public void ACheckConstraintNameIsRefusedOnlyWhenAnotherConstraintHasIt()
		{
			int table = NewTable("StandardTable");
			int first = NewColumn(table, "FIRSTCOL");
			int second = NewColumn(table, "SECONDCOL");
			string name = "CK_" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
			// The constraint is seeded on the first column with a unique name and collection key
			// 1.
			object key = SchemaManagerClient.Query("INSERT INTO METADATA.DBCHECKCONSTRAINT (CHECKCONSTRAINTKEY, NAME, COMMONID, CHECKSTATEMENT, COLUMNKEY, ENUMGROUPINGKEY) "
				+ "VALUES (nextval('METADATA.KEYSEQ'), @p0, 'CkFirst', 'FIRSTCOL > 0', @p1, 1) RETURNING CHECKCONSTRAINTKEY", name, first);
			using (SchemaManagerClient client = OpenColumns(table))
			{
				client.Post("OnEditColumn", second.ToString());
				client.Post("OnNewCheckConstraint");
				// The same name is refused for a constraint on the second column of the same
				// table.
				Assert.Contains("Duplicate name found.", client.Post("SaveData", "", Set("NameEditBox", name, "CommonIDEditBox", "CkSecond")));
				// Two cancels leave first the constraint dialog and then the column dialog.
				client.Post("DefaultCancelRule");
				client.Post("DefaultCancelRule");

				client.Post("OnEditColumn", first.ToString());
				client.Post("OnEditCheckConstraint", key.ToString());
				// Saving the existing constraint under its own name passes; the name check skips
				// the constraint being edited.
				string page = client.Post("SaveData", "", Set("DescriptionEditBox", "Positive"));
				Assert.DoesNotContain("Duplicate name found.", page);
				Assert.Contains("<td>CkFirst</td><td>Positive</td>", page);
			}
		}

		[Fact]
		public void TheColumnSelectorListsTheTableColumnsLessTheLinkedOnesAndGivesTheChosenKey()
		{
			int table = NewTable("StandardTable");
			int first = NewColumn(table, "FIRSTCOL");
			int second = NewColumn(table, "SECONDCOL");
			using (SchemaManagerClient client = new SchemaManagerClient())
			{
				client.Start("Welririx.MetaData.MetaDataApplet");
				string node = "Indices_" + table;
				// The node is Indices_ followed by the table key; the column link comes from a new
				// index's dialog.
				client.Post("OnSelectionChanged", "", Set("MetaDataTree$op", "select", "MetaDataTree$act", node, "MetaDataTree$selnode", node));
				client.Post("OnNewIndex");
				client.Post("OnNewColumnIndexLink");
				string page = client.Post("OnColumnPopup");
				// &#39; encodes the apostrophes around the table name COLT.
				Assert.Contains("Columns in Table &#39;COLT&#39;", page);
				Assert.Contains(">FIRSTCOL</a>", page);
				Assert.Contains(">SECONDCOL</a>", page);
				Select(client, "ColumnTree", first.ToString());
				Assert.Equal("FIRSTCOL", client.Field("ColumnEditBox"));
				// After saving the link, FIRSTCOL is left out of the next popup and SECONDCOL
				// stays.
				client.Post("SaveData");
				client.Post("OnNewColumnIndexLink");
				page = client.Post("OnColumnPopup");
				Assert.DoesNotContain(">FIRSTCOL</a>", page);
				Assert.Contains(">SECONDCOL</a>", page);
			}
		}

		[Fact]
		public void TheColumnDialogRefusesBadNamesDefaultsAndLengths()
		{
			int table = NewTable("StandardTable");
			using (SchemaManagerClient client = OpenColumns(table))
			{
				client.Post("OnNewColumn");
				// An empty name is refused even with a valid length.
				Assert.Contains("A value is required.", client.Post("SaveData", "", Set("NameEditBox", "", "LengthEditBox", "5")));
				// A 31-character name, a common ID starting with a digit and a length of 0 each
				// give their own message on one save.
				string page = client.Post("SaveData", "", Set("NameEditBox", new string('N', 31), "CommonIDEditBox", "1x", "LengthEditBox", "0"));
				Assert.Contains("The length of the column name must be no longer than 30 characters", page);
				Assert.Contains("The Common ID has to start with a letter or a underscore", page);
				Assert.Contains("The length needs to be a number bigger than 0", page);

				client.Post("OnSqlTypeSelected", "", Set("SqlTypeDropDownBox", "Date"));
				// Both "12/05/01" and "20010501" are refused as date defaults.
				Assert.Contains("The date format needs to be YYYY/MM/DD HH:MM.", client.Post("SaveData", "", Set("NameEditBox", "d", "CommonIDEditBox", "D", "DefaultValueEditBox", "12/05/01")));
				Assert.Contains("The date format needs to be YYYY/MM/DD HH:MM.", client.Post("SaveData", "", Set("DefaultValueEditBox", "20010501")));

				client.Post("OnSqlTypeSelected", "", Set("SqlTypeDropDownBox", "Float"));
				// With precision 2 and scale 2 a default must be a fraction: 1.0 is out of range
				// and "1" is not a valid decimal. After scale 1, "x" fails too, and scale 2 with
				// 0.5 saves the column D.
				Assert.Contains("Default value between 0 and 1 (i.e. 0.5) is requied.", client.Post("SaveData", "", Set("DataPrecisionEditBox", "2", "DataScaleEditBox", "2", "DefaultValueEditBox", "1.0")));
				Assert.Contains("Specify a valid decimal value. ", client.Post("SaveData", "", Set("DefaultValueEditBox", "1")));
				Assert.Contains("Specify a valid decimal value. ", client.Post("SaveData", "", Set("DataScaleEditBox", "1", "DefaultValueEditBox", "x")));
				Assert.Contains("<td>D</td>", client.Post("SaveData", "", Set("DataScaleEditBox", "2", "DefaultValueEditBox", "0.5")));
			}
		}

		[Fact]
		public void EditingAColumnRefusesAShorterLengthAndNoNullsWithoutADefault()
		{
			int table = NewTable("StandardTable");
			int column = NewColumn(table, "CODEX");
			using (SchemaManagerClient client = OpenColumns(table))
			{
				client.Post("OnEditColumn", column.ToString());
				// The column was made with length 10, so 5 is refused and the next post restores
				// 10.
				Assert.Contains("You cannot reduce the length of a column.", client.Post("SaveData", "", Set("LengthEditBox", "5")));
				Assert.Contains("You cannot uncheck &#39;Database accepts nulls&#39; without having a default value.",
					client.Post("SaveData", "", Set("LengthEditBox", "10", "NullableCheckBox", null)));
				// Only the default is posted here. The stored N shows that the nullable box
				// unticked by the previous post still holds.
				client.Post("SaveData", "", Set("DefaultValueEditBox", "A"));
			}
			Assert.Equal("N", SchemaManagerClient.Query("SELECT ISNULLABLE FROM METADATA.DBCOLUMN WHERE COLUMNKEY = @p0", column));
		}
	}
}
