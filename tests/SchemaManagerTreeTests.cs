/*
 * Checks how the main applet's tree lists product families and tables as its nodes are expanded.
 * Expand posts each expansion together with the list of nodes already open, and the tests match
 * node markers and link texts in the returned HTML.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Welririx.MetaData.Tests
{
	/// <summary>
	/// The Schema Manager's tree, started and expanded as a user does.
	/// </summary>
	public class SchemaManagerTreeTests
	{
		private const string MetaDataAppletMoniker = "Welririx.MetaData.MetaDataApplet";

		/// <summary>Expands a node as the browser does: the expanded nodes go with the post, one a line (CR LF).</summary>
		private static string Expand(SchemaManagerClient client, string nodeID)
		{
			// Before any expansion, Field gives null, so the list starts with the separator, as in
			// "\r\nWelririxProductFamilies"; each later call appends one more line.
			return client.Post("PopulateNodeChildren", nodeID, new System.Collections.Generic.Dictionary<string, string>
			{
				{ "MetaDataTree$op", "expand" }, { "MetaDataTree$act", nodeID }, { "MetaDataTree$exp", client.Field("MetaDataTree$exp") + "\r\n" + nodeID }
			});
		}

		[Fact]
		public void TheRootsListTheirFamiliesAndAFamilyListsItsChildFamiliesAndTables()
		{
			// Inserts family 90 only when that key is missing, so the test can run again on the
			// same database.
			SchemaManagerClient.Query("INSERT INTO METADATA.PRODUCTFAMILY (PRODFAMILYKEY, NAME, OWNER, ISENHANCEMENTFAMILY) "
				+ "SELECT 90, 'Core.Assets', 'WELRIRIX', 'N' WHERE NOT EXISTS (SELECT 1 FROM METADATA.PRODUCTFAMILY WHERE PRODFAMILYKEY = 90)");
			using (SchemaManagerClient client = new SchemaManagerClient())
			{
				string page = client.Start(MetaDataAppletMoniker);
				Assert.Contains("data-node=\"WelririxProductFamilies\"", page);
				Assert.Contains("data-node=\"AgencyProductFamilies\"", page);

				page = Expand(client, "WelririxProductFamilies");
				Assert.Matches(">Core</a>", page);
				// A dotted family is listed under its parent, not among the root's families.
				Assert.DoesNotMatch(">Core.Assets</a>", page);
				page = Expand(client, "AgencyProductFamilies");
				Assert.Matches(">Works</a>", page);

				page = Expand(client, "Family_2");
				// The [-] marker shows the root is still open after a family below it is expanded.
				Assert.Matches("data-node=\"WelririxProductFamilies\"><a[^>]*>\\[-\\]", page);
				Assert.Contains("data-node=\"Family_90\"", page);
				// The child family is labelled with the part of its name after the dot.
				Assert.Matches(">Assets</a>", page);
				Assert.Contains("data-node=\"Table_10\"", page);
				Assert.DoesNotContain("data-node=\"Table_1\"", page);
				Assert.DoesNotContain("data-node=\"Table_20\"", page);
			}
		}

		[Fact]
		public void ATableAddedUnderAFamilyNotYetOpenedComesWithTheFamilysOtherChildrenWhenItOpens()
		{
			string name = "TREE" + System.Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
			using (SchemaManagerClient client = new SchemaManagerClient())
			{
				client.Start(MetaDataAppletMoniker);
				Expand(client, "WelririxProductFamilies");
				// The family is selected but not expanded, so its children are not loaded when the
				// table is added.
				client.Post("OnSelectionChanged", "Family_2", new System.Collections.Generic.Dictionary<string, string>
				{
					{ "MetaDataTree$op", "select" }, { "MetaDataTree$act", "Family_2" }, { "MetaDataTree$selnode", "Family_2" }
				});
				client.Post("OnAddTable");
				client.Post("SaveData", "", new System.Collections.Generic.Dictionary<string, string>
				{
					{ "NameEditBox", name }, { "CommonIDEditBox", "T" + name }, { "TypeDropDownBox", "CodeTable" }
				});
				Assert.Matches("data-node=\"Family_2\"><a[^>]*class=\"wx-expand\"", client.Body);
				string page = Expand(client, "Family_2");
				Assert.Contains("data-node=\"Table_10\"", page);
				// Expanding afterwards lists the existing table 10 and the new table exactly once.
				Assert.Single(Regex.Matches(page, ">" + name + "</a>"));
			}
		}
	}
}
