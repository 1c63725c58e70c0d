/*
 * Drives table and family generation, the change log search and the installer through
 * SchemaManagerClient, then checks the real schema objects in the PostgreSQL catalogs and the rows
 * in METADATA. NewFamily seeds a family whose name is also its schema, and OpenGeneration selects
 * a tree node and opens its options. GenerateAgain closes the log and reruns, and SearchLog
 * filters the log as a user would. SetLock writes the single installer lock, and tests that set it
 * restore it in finally. xUnit runs the tests of one collection one at a time, so these tests do
 * not see each other's lock.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Welririx.MetaData.Tests
{
	/// <summary>
	/// Generating the database objects of a table or family from the tree, reading the change log, importing the shipped
	/// product-family definitions. The installer lock is one row for all: the tests that take it share a collection.
	/// </summary>
	[Collection("Installer lock")]
	public class GenerationTests
	{
		#region Helpers
		private const string MetaDataAppletMoniker = "Welririx.MetaData.MetaDataApplet";
		private const string InstallerAppletMoniker = "Welririx.MetaData.InstallerApplet";

		/// <summary>
		/// A new family with one table ITEM (column CODE); gives the family's key and its schema name.
		/// </summary>
		private static int NewFamily(out string schema)
		{
			// The family's name is also the schema the generated table lives in, so later checks
			// look for schema.item.
			schema = "gen" + Guid.NewGuid().ToString("N").Substring(0, 8);
			// Reserves three keys at once. If nextval gives 100, setval moves the sequence to 102
			// and returns 102, so key is 100, and the family, table and column take 100, 101 and
			// 102.
			int key = Convert.ToInt32(SchemaManagerClient.Query("SELECT setval('METADATA.KEYSEQ', nextval('METADATA.KEYSEQ') + 2) - 2"));
			// CODE is a required column of length 10, and the table is a CodeTable in an
			// enhancement family.
			SchemaManagerClient.Query("INSERT INTO METADATA.PRODUCTFAMILY (PRODFAMILYKEY, NAME, OWNER, ISENHANCEMENTFAMILY) VALUES (@p0, @p1, 'AGENCY', 'Y');"
				+ "INSERT INTO METADATA.DBTABLE (TABLEKEY, NAME, COMMONID, TABLETYPE, PRODFAMILYKEY) VALUES (@p0 + 1, 'ITEM', 'Item', 'CodeTable', @p0);"
				+ "INSERT INTO METADATA.DBCOLUMN (COLUMNKEY, NAME, COMMONID, SQLTYPE, LENGTH, ISNULLABLE, DOMAINKEY, TABLEKEY) VALUES (@p0 + 2, 'CODE', 'Code', 'V', 10, 'N', 1, @p0 + 1)",
				key, schema);
			return key;
		}

		/// <summary>Selects a tree node, then opens the generation options of it.</summary>
		private static string OpenGeneration(SchemaManagerClient client, string nodeID)
		{
			// Each call starts the metadata applet again, so one client can open the options for
			// several nodes in turn.
			client.Start(MetaDataAppletMoniker);
			client.Post("OnSelectionChanged", nodeID, new Dictionary<string, string>
			{
				{ "MetaDataTree$op", "select" }, { "MetaDataTree$act", nodeID }, { "MetaDataTree$selnode", nodeID }
			});
			return client.Post("OnGenerate");
		}

		/// <summary>
		/// Ticks or clears the log's boxes as a user does (each click posts its rule), then searches again for the
		/// statements containing the text.
		/// </summary>
		private static string SearchLog(SchemaManagerClient client, string statement, bool success, bool warning, bool recent = true)
		{
			// The same dictionary grows through the loop, so each click also posts the states of
			// the boxes clicked before it.
			Dictionary<string, string> boxes = new Dictionary<string, string>();
			string[] names = { "Success", "Warning", "Recent" };
			bool[] ticked = { success, warning, recent };
			for (int i = 0; i < names.Length; i++)
			{
				// The Success and Warning boxes are named Include...EntriesCheckBox and Recent
				// just RecentEntriesCheckBox; null marks a cleared box.
				boxes[(i < 2 ? "Include" : "") + names[i] + "EntriesCheckBox"] = ticked[i] ? "on" : null;
				// Posts rules such as OnSuccessEntriesSelected or OnRecentEntriesDeselected.
				client.Post("On" + names[i] + "Entries" + (ticked[i] ? "Selected" : "Deselected"), "", boxes);
			}
			boxes["SearchBySqlStatement"] = statement;
			return client.Post("PerformSearch", "", boxes);
		}

		private static void SetLock(string user)
		{
			// Clears every lock row first, then inserts one only for a non-empty user, so
			// SetLock("") leaves the installer unlocked.
			SchemaManagerClient.Query("DELETE FROM METADATA.INSTALLERLOCK; INSERT INTO METADATA.INSTALLERLOCK (USERNAME) SELECT @p0 WHERE @p0 <> ''", user);
		}
		#endregion

		/// <summary>The log's Close returns to the tree with the node still chosen; Generate opens the options again.</summary>
		private static string GenerateAgain(SchemaManagerClient client, string nodeID)
		{
			client.Post("DefaultCancelRule");
			// The node must still be chosen after Close, which this checks before generating
			// again.
			Assert.Equal(nodeID, client.Field("MetaDataTree$selnode"));
			client.Post("OnGenerate");
			return client.Post("OnGenerateTable");
		}

		[Fact]
		public void GeneratingATableCreatesItOnceThenAddsANewColumnAndTheLogShowsEachRunFromItsFirstKey()
		{
			string schema;
			int family = NewFamily(out schema);
			// Table nodes are Table_ plus the table key, which is one above the family key.
			string table = "Table_" + (family + 1);
			using (SchemaManagerClient client = new SchemaManagerClient())
			{
				string page = OpenGeneration(client, table);
				Assert.Contains("Generation Options", page);
				// No lock is held, so the options offer no ignore-lock box.
				Assert.DoesNotContain("cbIgnoreLock", page);

				page = client.Post("OnGenerateTable");
				Assert.Contains("LogGrid", page);
				Assert.Contains("value=\"Close\"", page);
				Assert.DoesNotContain("CREATE TABLE", page);
				// to_regclass gives null for a missing relation, so true means the table now
				// exists.
				Assert.Equal(true, SchemaManagerClient.Query("SELECT to_regclass(@p0) IS NOT NULL", schema + ".item"));
				// Identifiers are logged quoted, and the page escapes each quote as &quot;.
				Assert.Contains("CREATE TABLE &quot;" + schema + "&quot;.&quot;item&quot;", SearchLog(client, schema, true, false));
				// A date range starting from a non-date is refused with a message, and no
				// PostgreSQL operator error reaches the page.
				page = client.Post("PerformSearch", "", new Dictionary<string, string> { { "AddedDateTimeSearchRange$from", "yesterday" } });
				Assert.Contains("A date is required.", page);
				Assert.DoesNotContain("operator does not exist", page);
				// Counts the logged statements that name the schema in quotes, kept for comparison
				// after the rerun.
				object logged = SchemaManagerClient.Query("SELECT count(*) FROM METADATA.LOGINFO WHERE SQLSTATEMENT LIKE @p0", "%\"" + schema + "\"%");

				GenerateAgain(client, table);
				// With Recent ticked the rerun shows no rows, while clearing Recent still finds
				// the first CREATE TABLE. The unchanged count confirms the rerun logged nothing.
				Assert.DoesNotContain("data-key=", SearchLog(client, schema, true, true));
				Assert.Contains("CREATE TABLE", SearchLog(client, schema, true, true, false));
				Assert.Equal(logged, SchemaManagerClient.Query("SELECT count(*) FROM METADATA.LOGINFO WHERE SQLSTATEMENT LIKE @p0", "%\"" + schema + "\"%"));

				// A column added to the metadata after generation makes the next run alter the
				// existing table.
				SchemaManagerClient.Query("INSERT INTO METADATA.DBCOLUMN (COLUMNKEY, NAME, COMMONID, SQLTYPE, LENGTH, DEFAULTVALUE, DOMAINKEY, TABLEKEY) "
					+ "VALUES (nextval('METADATA.KEYSEQ'), 'NOTE', 'Note', 'V', 40, 'none', 1, @p0)", family + 1);
				GenerateAgain(client, table);
				// Type V with length 40 becomes character varying(40), and the default is quoted,
				// with &#39; as the escaped apostrophe.
				Assert.Contains("ADD COLUMN &quot;note&quot; character varying(40) DEFAULT &#39;none&#39;", SearchLog(client, schema, true, false));
			}
		}

		[Fact]
		public void ForcingATableThatOthersReferToCreatesTheirForeignKeysAgain()
		{
			string schema;
			int k = NewFamily(out schema);
			// NewFamily left the sequence at k + 2, and moving it to nextval + 10 (k + 13) frees k
			// + 3 to k + 12 for the rows below. ITEM.CODE gets a primary key, and LINE and PART
			// each get an ITEM column with a foreign key to it.
			SchemaManagerClient.Query("SELECT setval('METADATA.KEYSEQ', nextval('METADATA.KEYSEQ') + 10);"
				+ "INSERT INTO METADATA.DBCONSTRAINT (CONSTRAINTKEY, NAME, CONSTRAINTTYPE, DELETERULE, TABLEKEY) VALUES (@p0 + 3, 'PK_ITEM', 'PrimaryKey', 'NoAction', @p0 + 1);"
				+ "INSERT INTO METADATA.DBCOLCONSTRAINTLINK (COLCONSTRAINTLINKKEY, COLUMNKEY, CONSTRAINTKEY, REFCOLUMNKEY, COLUMNORDER) VALUES (@p0 + 4, @p0 + 2, @p0 + 3, 1, 1);"
				+ "INSERT INTO METADATA.DBTABLE (TABLEKEY, NAME, COMMONID, TABLETYPE, PRODFAMILYKEY) VALUES (@p0 + 5, 'LINE', 'Line', 'CodeTable', @p0), (@p0 + 6, 'PART', 'Part', 'CodeTable', @p0);"
				+ "INSERT INTO METADATA.DBCOLUMN (COLUMNKEY, NAME, COMMONID, SQLTYPE, LENGTH, DOMAINKEY, TABLEKEY) VALUES (@p0 + 7, 'ITEM', 'Item', 'V', 10, 1, @p0 + 5), (@p0 + 8, 'ITEM', 'Item', 'V', 10, 1, @p0 + 6);"
				+ "INSERT INTO METADATA.DBCONSTRAINT (CONSTRAINTKEY, NAME, CONSTRAINTTYPE, DELETERULE, TABLEKEY) VALUES (@p0 + 9, 'FK_LINE_ITEM', 'ForeignKey', 'NoAction', @p0 + 5), (@p0 + 10, 'FK_PART_ITEM', 'ForeignKey', 'NoAction', @p0 + 6);"
				+ "INSERT INTO METADATA.DBCOLCONSTRAINTLINK (COLCONSTRAINTLINKKEY, COLUMNKEY, CONSTRAINTKEY, REFCOLUMNKEY, COLUMNORDER) VALUES (@p0 + 11, @p0 + 7, @p0 + 9, @p0 + 2, 1), (@p0 + 12, @p0 + 8, @p0 + 10, @p0 + 2, 1)", k);
			// Counts the foreign keys (contype f) in the family's schema.
			string foreignKeys = "SELECT count(*) FROM pg_constraint c JOIN pg_namespace n ON n.oid = c.connamespace WHERE c.contype = 'f' AND n.nspname = @p0";
			using (SchemaManagerClient client = new SchemaManagerClient())
			{
				OpenGeneration(client, "Family_" + k);
				client.Post("OnGenerateTable");
				// Generating the family makes both foreign keys.
				Assert.Equal(2L, SchemaManagerClient.Query(foreignKeys, schema));

				client.Post("DefaultCancelRule");
				OpenGeneration(client, "Table_" + (k + 1));
				// Forcing only ITEM still ends with both foreign keys, and the log shows each one
				// added again.
				client.Post("OnGenerateTable", "", new Dictionary<string, string> { { "cbForce", "on" } });
				Assert.Equal(2L, SchemaManagerClient.Query(foreignKeys, schema));
				string log = SearchLog(client, "FOREIGN KEY", true, false);
				Assert.Contains("ADD CONSTRAINT &quot;fk_line_item&quot;", log);
				Assert.Contains("ADD CONSTRAINT &quot;fk_part_item&quot;", log);
			}
		}

		[Fact]
		public void AFamilyRunIsRefusedWhileAnotherUserHoldsTheLockUnlessTheLockIsIgnored()
		{
			string schema;
			int family = NewFamily(out schema);
			// Another user's lock makes the options offer the ignore-lock box, and a plain run is
			// refused.
			SetLock("someoneelse");
			try
			{
				using (SchemaManagerClient client = new SchemaManagerClient())
				{
					string page = OpenGeneration(client, "Family_" + family);
					Assert.Contains("cbIgnoreLock", page);
					page = client.Post("OnGenerateTable");
					Assert.Contains("The installer is locked by someoneelse", page);
					Assert.Equal(false, SchemaManagerClient.Query("SELECT to_regclass(@p0) IS NOT NULL", schema + ".item"));

					// Ignoring the lock generates the table and releases the lock, leaving no lock
					// row.
					page = client.Post("OnGenerateTable", "", new Dictionary<string, string> { { "cbIgnoreLock", "on" } });
					Assert.Equal(true, SchemaManagerClient.Query("SELECT to_regclass(@p0) IS NOT NULL", schema + ".item"));
					Assert.Equal(0L, SchemaManagerClient.Query("SELECT count(*) FROM METADATA.INSTALLERLOCK"));
					// With both Success and Warning cleared, no takeover shows. With Warning
					// ticked, the takeover warning shows but no success entry such as CREATE
					// TABLE.
					Assert.DoesNotContain("taken over", SearchLog(client, "", false, false));
					page = SearchLog(client, "", false, true);
					Assert.Contains("Warning: the installer lock held by someoneelse was taken over", page);
					Assert.DoesNotContain("CREATE TABLE", page);
				}
			}
			finally
			{
				// The lock is cleared even when an assertion fails, so later tests in the
				// collection are not locked out.
				SetLock("");
			}
		}

		[Fact]
		public void TheInstallerImportsTheSelectedShippedFamilyAndRefusesNoneOrALockedRun()
		{
			using (SchemaManagerClient client = new SchemaManagerClient())
			{
				string page = client.Start(InstallerAppletMoniker);
				// The installer lists the shipped family Inventory with a tick box.
				Assert.Contains("value=\"Inventory\"", page);
				page = client.Post("RunDefinitionUpdate");
				// Running with no family ticked is refused.
				Assert.Contains("No product families have been selected. The installer will not run", page);

				SetLock("someoneelse");
				try
				{
					page = client.Post("RunDefinitionUpdate", "", new Dictionary<string, string> { { "treeProductFamily$chk", "Inventory" } });
					Assert.Contains("The installer is locked by someoneelse", page);
				}
				finally
				{
					SetLock("");
				}
				// Removing column 902 from the metadata lets the test see the import restore it,
				// named BINCODE.
				SchemaManagerClient.Query("DELETE FROM METADATA.DBCOLUMN WHERE COLUMNKEY = 902");
				page = client.Post("RunDefinitionUpdate", "", new Dictionary<string, string> { { "treeProductFamily$chk", "Inventory" } });
				Assert.Contains("LogGrid", page);
				Assert.Contains("product family Inventory imported into METADATA.DBCOLUMN", SearchLog(client, "", true, false));
				Assert.Equal("BINCODE", SchemaManagerClient.Query("SELECT NAME FROM METADATA.DBCOLUMN WHERE COLUMNKEY = 902"));
				// Closing the log returns to the installer's family tree.
				page = client.Post("DefaultCancelRule");
				Assert.Contains("treeProductFamily", page);

				page = client.Start(MetaDataAppletMoniker);
				// Once the WelririxProductFamilies node is expanded, the imported family appears
				// under it.
				page = client.Post("PopulateNodeChildren", "WelririxProductFamilies", new Dictionary<string, string>
				{
					{ "MetaDataTree$op", "expand" }, { "MetaDataTree$act", "WelririxProductFamilies" }
				});
				Assert.Contains(">Inventory</a>", page);
			}
		}
	}
}
