/*
 * Drives the table dialogs of the Schema Manager and checks the names, columns and constraints
 * they store in the METADATA tables. Most tests start from OnCore, add a table to family 2 through
 * AddTable, then select it in the tree and post edit, clone or popup rules. Some rows are inserted
 * straight into the database, so the dialogs have constraints, indices, checks or links to work
 * on. Many expected names are built by cutting strings so that the result stays within 30
 * characters.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Welririx.MetaData.Tests
{
	/// <summary>
	/// Tables in the running Schema Manager: add (TableAddApplet), edit (TableEditorApplet), clone (CloneTableApplet), pick
	/// (TableSelectorApplet) and the referencing-tables view (ReferencingTablesApplet).
	/// </summary>
	public class TableTests
	{
		#region Helpers
		private static string Unique(string prefix)
		{
			return prefix + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
		}

		private static string Tree(SchemaManagerClient client, string rule, string op, string nodeID, string tree = "MetaDataTree")
		{
			// Sends the named tree's op, act and selnode fields, with the node ID also as the
			// argument. Inside the referenced-table popup the tree prefix is TableTree.
			return client.Post(rule, nodeID, new Dictionary<string, string> { { tree + "$op", op }, { tree + "$act", nodeID }, { tree + "$selnode", nodeID } });
		}

		/// <summary>The tree with the family Core (key 2) shown.</summary>
		private static SchemaManagerClient OnCore()
		{
			SchemaManagerClient client = new SchemaManagerClient();
			client.Start("Welririx.MetaData.MetaDataApplet");
			// Only the Welririx root is expanded here; AddTable selects family 2 itself.
			Tree(client, "PopulateNodeChildren", "expand", "WelririxProductFamilies");
			return client;
		}

		/// <summary>Adds a table to Core through the add dialog; its key.</summary>
		private static int AddTable(SchemaManagerClient client, string name, string commonID, string type)
		{
			// Selecting family 2 first makes the add dialog put the new table there.
			Tree(client, "OnSelectionChanged", "select", "Family_2");
			client.Post("OnAddTable");
			client.Post("SaveData", "", new Dictionary<string, string> { { "NameEditBox", name }, { "CommonIDEditBox", commonID }, { "TypeDropDownBox", type }, { "DeploymentCheckBox", "on" } });
			// Lookups upper-case the name, so a name entered in lower case still finds its row.
			return Convert.ToInt32(SchemaManagerClient.Query("SELECT TABLEKEY FROM METADATA.DBTABLE WHERE NAME = @p0", name.ToUpper()));
		}

		private static string Names(string sql, int tableKey)
		{
			// Joins the NAME values of METADATA plus sql, in name order and separated by commas;
			// sql supplies the table and a WHERE using @p0. string_agg over no rows gives NULL,
			// which Convert.ToString turns into an empty string.
			return Convert.ToString(SchemaManagerClient.Query("SELECT string_agg(NAME, ',' ORDER BY NAME) FROM METADATA." + sql, tableKey));
		}
		#endregion

		[Fact]
		public void AddingACodeTableSavesItsRequiredColumnsAndPrimaryKeyAndShowsItInTheTree()
		{
			using (SchemaManagerClient client = OnCore())
			{
				string name = Unique("TCODE");
				int key = AddTable(client, name.ToLower(), "C" + name, "CodeTable");
				Assert.Contains("data-node=\"Table_" + key + "\"", client.Body);
				Assert.Equal("CodeTable Deployed", SchemaManagerClient.Query("SELECT TABLETYPE || ' ' || TABLESTATUS FROM METADATA.DBTABLE WHERE TABLEKEY = @p0", key));
				// A code table gets these eight columns, listed in alphabetical order.
				Assert.Equal("ADDBY,ADDDTTM,CODE,DESCRIPT,EFFDATE,EXPDATE,MODBY,MODDTTM", Names("DBCOLUMN WHERE TABLEKEY = @p0", key));
				Assert.Equal("V 10", SchemaManagerClient.Query("SELECT SQLTYPE || ' ' || LENGTH FROM METADATA.DBCOLUMN WHERE TABLEKEY = @p0 AND NAME = 'CODE'", key));
				// The primary key is named PK_, then the table name, then _CODE.
				Assert.Equal("PK_" + name + "_CODE", Names("DBCONSTRAINT WHERE TABLEKEY = @p0", key));
			}
		}

		[Fact]
		public void TheAddDialogStaysOpenWithTheMessagesOfAMissingReservedOrInvalidName()
		{
			using (SchemaManagerClient client = OnCore())
			{
				Tree(client, "OnSelectionChanged", "select", "Family_2");
				client.Post("OnAddTable");
				client.Post("SaveData", "", new Dictionary<string, string> { { "NameEditBox", "" }, { "CommonIDEditBox", "" } });
				Assert.Contains("A value is required.", client.Body);
				// One post can show two messages: the reserved-word one for the name and the
				// letter-first one for the common ID "1Bad".
				client.Post("SaveData", "", new Dictionary<string, string> { { "NameEditBox", "select" }, { "CommonIDEditBox", "1Bad" } });
				Assert.Contains("No database reserved words allowed.", client.Body);
				Assert.Contains("Needs to start with a letter and only contain letters, underscores and numbers.", client.Body);
				client.Post("SaveData", "", new Dictionary<string, string> { { "NameEditBox", "A B" }, { "CommonIDEditBox", "Table" } });
				Assert.Contains("No space allowed.", client.Body);
				Assert.Contains("TableAddPage.aspx", client.Url.ToString());
				// Query gives null when no row matches, so neither refused name was stored.
				Assert.Null(SchemaManagerClient.Query("SELECT 1 FROM METADATA.DBTABLE WHERE NAME IN ('SELECT', 'A B')"));
			}
		}

		[Fact]
		public void LongTableNamesAndCommonIDsAreCutInTheRequiredColumnAndKeyNames()
		{
			using (SchemaManagerClient client = OnCore())
			{
				// 28 characters: "S", eight digits and 19 letters; the common ID below is 21.
				string name = Unique("S") + "ABCDEFGHIJKLMNOPQRS";
				string commonID = Unique("Std") + "AbcDefGhiJ";
				int key = AddTable(client, name, commonID, "StandardTable");
				// The key column, found by domain 1, is named with the first 26 characters of the
				// table name plus KEY, 29 in all.
				Assert.Equal(name.Substring(0, 26) + "KEY", SchemaManagerClient.Query("SELECT NAME FROM METADATA.DBCOLUMN WHERE TABLEKEY = @p0 AND DOMAINKEY = 1", key));
				// PK_ plus 27 name characters makes 30. The common ID is 19 characters plus
				// PrimaryKey, 29 in all, and the identity seed is 1000.
				Assert.Equal("PK_" + name.Substring(0, 27) + "|" + commonID.Substring(0, 19) + "PrimaryKey|1000",
					SchemaManagerClient.Query("SELECT NAME || '|' || COMMONID || '|' || IDENTITYSEED FROM METADATA.DBCONSTRAINT WHERE TABLEKEY = @p0", key));
				string code = Unique("C") + "ABCDEFGHIJKLMN";
				key = AddTable(client, code, "C" + code, "CodeTable");
				// The name is 23 characters long, and PK_ plus 21 of them plus _CODE makes 29.
				Assert.Equal("PK_" + code.Substring(0, 21) + "_CODE", Names("DBCONSTRAINT WHERE TABLEKEY = @p0", key));
			}
		}

		[Fact]
		public void EditingATableToBaseAddsItsRequiredColumnsAndShowsTheReleaseFields()
		{
			using (SchemaManagerClient client = OnCore())
			{
				string name = Unique("TCFG");
				int key = AddTable(client, name, "C" + name, "Configuration");
				// Release fields are set directly, so the edit view has values to show.
				SchemaManagerClient.Query("UPDATE METADATA.DBTABLE SET READYFORRELEASE = 'Y', SYSTEMLICENSE = 'LIC9', HASANULLREC = 'N' WHERE TABLEKEY = @p0", key);
				Tree(client, "OnSelectionChanged", "select", "Table_" + key);
				// HASANULLREC N shows as an unticked box, which Fields leaves out, so Field gives
				// null.
				Assert.Null(client.Field("NullRecCheckBox"));
				Assert.Equal("on", client.Field("ReadyForReleaseCheckBox"));
				Assert.Equal("LIC9", client.Field("TableSystemLicenseEditBox"));
				string box = "<input type=\"checkbox\"[^>]*NullRecCheckBox\" value=\"on\" checked=\"checked\"[^>]* disabled";
				// Switching to Base with the box unticked returns it ticked and disabled.
				Assert.Matches(box, client.Post("OnTableTypeChanged", "", new Dictionary<string, string> { { "TypeDropDownBox", "Base" }, { "NullRecCheckBox", null } }));
				// Switching back to Configuration no longer gives the ticked, disabled box.
				Assert.DoesNotMatch(box, client.Post("OnTableTypeChanged", "", new Dictionary<string, string> { { "TypeDropDownBox", "Configuration" } }));
				client.Post("OnSave", "", new Dictionary<string, string> { { "TypeDropDownBox", "Base" }, { "SystemLicenseEditBox", "LIC7" } });
				client.Post("OnSave");
				Assert.Equal("Base LIC7", SchemaManagerClient.Query("SELECT TABLETYPE || ' ' || SYSTEMLICENSE FROM METADATA.DBTABLE WHERE TABLEKEY = @p0", key));
				Assert.Equal("ADDBY,ADDDTTM,CODE,DESCRIPT,EFFDATE,EXPDATE,MODBY,MODDTTM", Names("DBCOLUMN WHERE TABLEKEY = @p0", key));
				// The key constraint PK_<name>_CODE links to the CODE column alone.
				Assert.Equal("CODE", Names("DBCOLUMN WHERE COLUMNKEY IN (SELECT COLUMNKEY FROM METADATA.DBCOLCONSTRAINTLINK L JOIN METADATA.DBCONSTRAINT K USING (CONSTRAINTKEY) WHERE K.TABLEKEY = @p0 AND K.NAME = 'PK_" + name + "_CODE')", key));
			}
		}

		[Fact]
		public void CloningATableCopiesItsColumnsAndConstraintsIntoTheChosenFamily()
		{
			using (SchemaManagerClient client = OnCore())
			{
				string name = Unique("T");
				int key = AddTable(client, name, "C" + name, "StandardTable");
				Tree(client, "OnSelectionChanged", "select", "Table_" + key);
				client.Post("OnCloneTable");
				// The first OnCloneTable opened the dialog; this post carries the new name, family
				// key 3 and common ID, and "country" is refused as existing.
				client.Post("OnCloneTable", "", new Dictionary<string, string> { { "ebClonedName", "country" }, { "FamilyDropDownBox", "3" }, { "ebCommonID", "X" + name } });
				Assert.Contains("New table name already existed.", client.Body);
				client.Post("OnCloneTable", "", new Dictionary<string, string> { { "ebClonedName", name.ToLower() + "C" }, { "FamilyDropDownBox", "2" }, { "ebCommonID", "K" + name } });
				// name is already upper case, so name plus "C" finds the copy entered as
				// name.ToLower() plus "C".
				int copy = Convert.ToInt32(SchemaManagerClient.Query("SELECT TABLEKEY FROM METADATA.DBTABLE WHERE NAME = @p0 AND PRODFAMILYKEY = 2 AND COMMONID = @p1", name + "C", "K" + name));
				Assert.Contains("data-node=\"Table_" + copy + "\"", client.Body);
				// The copied key column keeps the source table's name plus KEY.
				Assert.Equal("ADDBY,ADDDTTM,MODBY,MODDTTM," + name + "KEY", Names("DBCOLUMN WHERE TABLEKEY = @p0", copy));
				// The copied primary key takes the new name: PK_, copy, an underscore, then copy
				// plus KEY.
				Assert.Equal("PK_" + name + "C_" + name + "CKEY", Names("DBCONSTRAINT WHERE TABLEKEY = @p0", copy));
			}
		}

		[Fact]
		public void ACloneNamesTheConstraintsIndicesAndChecksThatDoNotCarryTheOldNameByKeyCutTo30()
		{
			using (SchemaManagerClient client = OnCore())
			{
				string name = Unique("TSRC");
				int key = AddTable(client, name, "C" + name, "StandardTable");
				object column = SchemaManagerClient.Query("SELECT COLUMNKEY FROM METADATA.DBCOLUMN WHERE TABLEKEY = @p0 AND DOMAINKEY = 1", key);
				// The unique key and the index have fixed names that do not contain the table
				// name, so the clone's names for them are built from their keys.
				object unique = SchemaManagerClient.Query("INSERT INTO METADATA.DBCONSTRAINT (CONSTRAINTKEY, NAME, CONSTRAINTTYPE, TABLEKEY) VALUES (nextval('METADATA.KEYSEQ'), 'UQ_ODD', 'UniqueKey', @p0) RETURNING CONSTRAINTKEY", key);
				object index = SchemaManagerClient.Query("INSERT INTO METADATA.DBINDEX (INDEXKEY, NAME, TABLEKEY) VALUES (nextval('METADATA.KEYSEQ'), 'IX_ODD', @p0) RETURNING INDEXKEY", key);
				// This check hangs on the key column; its own table key is 1.
				SchemaManagerClient.Query("INSERT INTO METADATA.DBCHECKCONSTRAINT (CHECKCONSTRAINTKEY, NAME, CHECKSTATEMENT, COLUMNKEY, TABLEKEY) VALUES (nextval('METADATA.KEYSEQ'), 'CHK_ODD', 'X > 0', @p0, 1)", column);
				foreach (string check in new[] { "TCHK_A", "TCHK_B" })
				{
					// Two table checks whose column key is 1.
					SchemaManagerClient.Query("INSERT INTO METADATA.DBCHECKCONSTRAINT (CHECKCONSTRAINTKEY, NAME, CHECKSTATEMENT, COLUMNKEY, TABLEKEY) VALUES (nextval('METADATA.KEYSEQ'), @p0, 'X > 0', 1, @p1)", check, key);
				}
				Tree(client, "OnSelectionChanged", "select", "Table_" + key);
				// 30 characters: "L", eight digits and a 21-character suffix.
				string copy = Unique("L") + "_ABCDEFGHIJKLMNOPQRST";
				client.Post("OnCloneTable");
				client.Post("OnCloneTable", "", new Dictionary<string, string> { { "ebClonedName", copy }, { "FamilyDropDownBox", "3" }, { "ebCommonID", "K" + name } });
				int copyKey = Convert.ToInt32(SchemaManagerClient.Query("SELECT TABLEKEY FROM METADATA.DBTABLE WHERE NAME = @p0", copy));
				string tail = copy + "_" + unique;
				// PK_ keeps the first 27 characters of the copy's name. U_ keeps the last 26 of
				// copy_<unique key>, then _1, making 30.
				Assert.Equal("PK_" + copy.Substring(0, 27) + ",U_" + tail.Substring(tail.Length - 26) + "_1", Names("DBCONSTRAINT WHERE TABLEKEY = @p0", copyKey));
				tail = copy + "_" + index;
				// NDX_ plus the last 24 characters of copy_<index key> plus _1 makes 30.
				Assert.Equal("NDX_" + tail.Substring(tail.Length - 24) + "_1", Names("DBINDEX WHERE TABLEKEY = @p0", copyKey));
				tail = copy + "_" + column;
				// CC_ plus the last 25 characters of copy_<column key> plus _1 makes 30, found
				// through the copied columns.
				Assert.Equal("CC_" + tail.Substring(tail.Length - 25) + "_1", Names("DBCHECKCONSTRAINT WHERE COLUMNKEY IN (SELECT COLUMNKEY FROM METADATA.DBCOLUMN WHERE TABLEKEY = @p0)", copyKey));
				// Table checks use copy_1 in place of a key: starting at copy.Length - 23 keeps
				// the copy's last 23 characters plus _1, 25 in all. The two checks are then
				// numbered _1 and _2.
				tail = (copy + "_1").Substring(copy.Length - 23);
				Assert.Equal("CC_" + tail + "_1,CC_" + tail + "_2", Names("DBCHECKCONSTRAINT WHERE TABLEKEY = @p0", copyKey));
			}
		}

		[Fact]
		public void PickingATableForAForeignKeyLinkReturnsItsKey()
		{
			using (SchemaManagerClient client = OnCore())
			{
				Tree(client, "PopulateNodeChildren", "expand", "Family_2");
				// Expanding Family_2 puts its Constraints_10 node in the tree; the new link then
				// opens the referenced-table popup.
				Tree(client, "OnSelectionChanged", "select", "Constraints_10");
				client.Post("OnNewConstraint");
				client.Post("OnNewColumnConstraintLink");
				client.Post("OnReferencedTablePopup");
				Assert.Contains("data-node=\"ProductFamiliesRootNodeAgency\"", client.Body);
				Tree(client, "PopulateNodeChildren", "expand", "Family_3", "TableTree");
				Tree(client, "OnSelectionChanged", "select", "Family_3", "TableTree");
				// The select button is disabled on a family and on the root, and enabled on a
				// table.
				Assert.Matches("id=\"NavigationBar_SelectButton\"[^>]*disabled", client.Body);
				Tree(client, "OnSelectionChanged", "select", "Table_20", "TableTree");
				Assert.DoesNotMatch("id=\"NavigationBar_SelectButton\"[^>]*disabled", client.Body);
				Tree(client, "OnSelectionChanged", "select", "ProductFamiliesRootNodeAgency", "TableTree");
				Assert.Matches("id=\"NavigationBar_SelectButton\"[^>]*disabled", client.Body);
				Tree(client, "OnSelectionChanged", "select", "Table_20", "TableTree");
				client.Post("OnSelectButtonClicked");
				// The picked table comes back as family name, a dot and table name.
				Assert.Equal("Works.WORKORDER", client.Field("ReferencedTableEditBox"));
			}
		}

		[Fact]
		public void TheReferencingTablesViewListsEachTableWithAForeignKeyLinkToTheTableOnce()
		{
			string name = Unique("TREF");
			// The target table is in family 2, with one ID column that every link points to.
			object target = SchemaManagerClient.Query("INSERT INTO METADATA.DBTABLE (TABLEKEY, NAME, PRODFAMILYKEY) VALUES (nextval('METADATA.KEYSEQ'), @p0, 2) RETURNING TABLEKEY", name);
			object column = SchemaManagerClient.Query("INSERT INTO METADATA.DBCOLUMN (COLUMNKEY, NAME, TABLEKEY) VALUES (nextval('METADATA.KEYSEQ'), 'ID', @p0) RETURNING COLUMNKEY", target);
			foreach (string referencing in new[] { "A", "B" })
			{
				object table = SchemaManagerClient.Query("INSERT INTO METADATA.DBTABLE (TABLEKEY, NAME, PRODFAMILYKEY) VALUES (nextval('METADATA.KEYSEQ'), @p0, 3) RETURNING TABLEKEY", name + referencing);
				// Table A gets two links and table B one.
				for (int link = referencing == "A" ? 2 : 1; link > 0; link--)
				{
					// The CTE inserts a REF column and passes its key to the link row, which
					// points at the target's ID column.
					SchemaManagerClient.Query("WITH C AS (INSERT INTO METADATA.DBCOLUMN (COLUMNKEY, NAME, TABLEKEY) VALUES (nextval('METADATA.KEYSEQ'), 'REF', @p0) RETURNING COLUMNKEY) "
						+ "INSERT INTO METADATA.DBCOLCONSTRAINTLINK (COLCONSTRAINTLINKKEY, COLUMNKEY, REFCOLUMNKEY) SELECT nextval('METADATA.KEYSEQ'), COLUMNKEY, @p1 FROM C", table, column);
				}
			}
			using (SchemaManagerClient client = OnCore())
			{
				Tree(client, "PopulateNodeChildren", "expand", "Family_2");
				Tree(client, "PopulateNodeChildren", "expand", "Table_" + target);
				string page = Tree(client, "OnSelectionChanged", "select", "ReferencingTables_" + target);
				// A is listed once despite its two links.
				Assert.Single(System.Text.RegularExpressions.Regex.Matches(page, "<td>" + name + "A</td>"));
				Assert.Contains("<td>" + name + "B</td>", page);
			}
		}
	}
}
