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
			schema = "gen" + Guid.NewGuid().ToString("N").Substring(0, 8);
			int key = Convert.ToInt32(SchemaManagerClient.Query("SELECT setval('METADATA.KEYSEQ', nextval('METADATA.KEYSEQ') + 2) - 2"));
			SchemaManagerClient.Query("INSERT INTO METADATA.PRODUCTFAMILY (PRODFAMILYKEY, NAME, OWNER, ISENHANCEMENTFAMILY) VALUES (@p0, @p1, 'AGENCY', 'Y');"
				+ "INSERT INTO METADATA.DBTABLE (TABLEKEY, NAME, COMMONID, TABLETYPE, PRODFAMILYKEY) VALUES (@p0 + 1, 'ITEM', 'Item', 'CodeTable', @p0);"
				+ "INSERT INTO METADATA.DBCOLUMN (COLUMNKEY, NAME, COMMONID, SQLTYPE, LENGTH, ISNULLABLE, DOMAINKEY, TABLEKEY) VALUES (@p0 + 2, 'CODE', 'Code', 'V', 10, 'N', 1, @p0 + 1)",
				key, schema);
			return key;
		}

		/// <summary>Selects a tree node, then opens the generation options of it.</summary>
		private static string OpenGeneration(SchemaManagerClient client, string nodeID)
		{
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
			Dictionary<string, string> boxes = new Dictionary<string, string>();
			string[] names = { "Success", "Warning", "Recent" };
			bool[] ticked = { success, warning, recent };
			for (int i = 0; i < names.Length; i++)
			{
				boxes[(i < 2 ? "Include" : "") + names[i] + "EntriesCheckBox"] = ticked[i] ? "on" : null;
				client.Post("On" + names[i] + "Entries" + (ticked[i] ? "Selected" : "Deselected"), "", boxes);
			}
			boxes["SearchBySqlStatement"] = statement;
			return client.Post("PerformSearch", "", boxes);
		}

		private static void SetLock(string user)
		{
			SchemaManagerClient.Query("DELETE FROM METADATA.INSTALLERLOCK; INSERT INTO METADATA.INSTALLERLOCK (USERNAME) SELECT @p0 WHERE @p0 <> ''", user);
		}
		#endregion

		[Fact]
		public void GeneratingATableCreatesItOnceAndTheLogShowsTheRunFromItsFirstKey()
		{
			string schema;
			int family = NewFamily(out schema);
			using (SchemaManagerClient client = new SchemaManagerClient())
			{
				string page = OpenGeneration(client, "Table_" + (family + 1));
				Assert.Contains("Generation Options", page);
				Assert.DoesNotContain("cbIgnoreLock", page);

				page = client.Post("OnGenerateTable");
				Assert.Contains("LogGrid", page);
				Assert.DoesNotContain("CREATE TABLE", page);
				Assert.Equal(true, SchemaManagerClient.Query("SELECT to_regclass(@p0) IS NOT NULL", schema + ".item"));
				Assert.Contains("CREATE TABLE &quot;" + schema + "&quot;.&quot;item&quot;", SearchLog(client, schema, true, false));
				object logged = SchemaManagerClient.Query("SELECT count(*) FROM METADATA.LOGINFO WHERE SQLSTATEMENT LIKE @p0", "%\"" + schema + "\"%");

				client.Post("DefaultCancelRule");
				client.Post("OnGenerateTable");
				Assert.DoesNotContain("data-key=", SearchLog(client, schema, true, true));
				Assert.Contains("CREATE TABLE", SearchLog(client, schema, true, true, false));
				Assert.Equal(logged, SchemaManagerClient.Query("SELECT count(*) FROM METADATA.LOGINFO WHERE SQLSTATEMENT LIKE @p0", "%\"" + schema + "\"%"));
			}
		}

		[Fact]
		public void AFamilyRunIsRefusedWhileAnotherUserHoldsTheLockUnlessTheLockIsIgnored()
		{
			string schema;
			int family = NewFamily(out schema);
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

					page = client.Post("OnGenerateTable", "", new Dictionary<string, string> { { "cbIgnoreLock", "on" } });
					Assert.Equal(true, SchemaManagerClient.Query("SELECT to_regclass(@p0) IS NOT NULL", schema + ".item"));
					Assert.Equal(0L, SchemaManagerClient.Query("SELECT count(*) FROM METADATA.INSTALLERLOCK"));
					Assert.DoesNotContain("taken over", SearchLog(client, "", false, false));
					page = SearchLog(client, "", false, true);
					Assert.Contains("Warning: the installer lock held by someoneelse was taken over", page);
					Assert.DoesNotContain("CREATE TABLE", page);
				}
			}
			finally
			{
				SetLock("");
			}
		}

		[Fact]
		public void TheInstallerImportsTheSelectedShippedFamilyAndRefusesNoneOrALockedRun()
		{
			using (SchemaManagerClient client = new SchemaManagerClient())
			{
				string page = client.Start(InstallerAppletMoniker);
				Assert.Contains("value=\"Inventory\"", page);
				page = client.Post("RunDefinitionUpdate");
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
				SchemaManagerClient.Query("DELETE FROM METADATA.DBCOLUMN WHERE COLUMNKEY = 902");
				page = client.Post("RunDefinitionUpdate", "", new Dictionary<string, string> { { "treeProductFamily$chk", "Inventory" } });
				Assert.Contains("LogGrid", page);
				Assert.Contains("product family Inventory imported into METADATA.DBCOLUMN", SearchLog(client, "", true, false));
				Assert.Equal("BINCODE", SchemaManagerClient.Query("SELECT NAME FROM METADATA.DBCOLUMN WHERE COLUMNKEY = 902"));

				page = client.Start(MetaDataAppletMoniker);
				page = client.Post("PopulateNodeChildren", "WelririxProductFamilies", new Dictionary<string, string>
				{
					{ "MetaDataTree$op", "expand" }, { "MetaDataTree$act", "WelririxProductFamilies" }
				});
				Assert.Contains(">Inventory</a>", page);
			}
		}
	}
}
