/*
 * Exercises the row-filter screens of table 10 through SchemaManagerClient and checks the stored
 * filters and role links with direct SQL. OpenFilters starts on the table's Filters node. In the
 * editor, OnRoleAddClicked opens the role picker, Expand loads a node's children, and OnAddClicked
 * adds the ticked role. FilterKey and Roles read back what was saved, so each test checks both the
 * page and the tables.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace Welririx.MetaData.Tests
{
	/// <summary>
	/// Role-based row filters, from the Filters node of the seeded table COUNTRY (key 10): the list, the editor and the
	/// role picker (roles: 1 Administrators, its sub-role 2 Supervisors).
	/// </summary>
	public class FilterTests
	{
		#region Helpers
		private static string Unique(string prefix)
		{
			// Eight upper-case hex digits of a new Guid keep the names of different runs apart.
			return prefix + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
		}

		/// <summary>Starts the program and shows the filters of COUNTRY.</summary>
		private static SchemaManagerClient OpenFilters()
		{
			SchemaManagerClient client = new SchemaManagerClient();
			client.Start("Welririx.MetaData.MetaDataApplet");
			client.Post("OnSelectionChanged", "Filters_10", new Dictionary<string, string> { { "MetaDataTree$op", "select" }, { "MetaDataTree$act", "Filters_10" } });
			return client;
		}

		private static string Expand(SchemaManagerClient client, string nodeID)
		{
			return client.Post("OnRoleTreeNeedsChildren", nodeID, new Dictionary<string, string> { { "Tree2$op", "expand" }, { "Tree2$act", nodeID } });
		}

		/// <summary>In the editor: opens the picker, expands the nodes, ticks one node and presses Add.</summary>
		private static string PickRole(SchemaManagerClient client, string tick, params string[] expand)
		{
			// Nodes are expanded in the order given, parent before child, as with Root and then 1
			// before ticking Supervisors (2).
			client.Post("OnRoleAddClicked");
			foreach (string nodeID in expand)
			{
				Expand(client, nodeID);
			}
			return client.Post("OnAddClicked", "", new Dictionary<string, string> { { "Tree2$chk", tick } });
		}

		private static int FilterKey(string name)
		{
			// A null query result becomes 0 through ??, which the tests read as no such filter.
			return Convert.ToInt32(SchemaManagerClient.Query("SELECT FILTERKEY FROM METADATA.ROLEBASEDTABLEFILTER WHERE NAME = @p0", name) ?? 0);
		}

		private static string Roles(int filterKey)
		{
			// Gives the role keys of the filter's links, ascending and comma-joined, for example
			// 1,2. With no links string_agg is null, and COALESCE turns that into an empty string.
			return (string)SchemaManagerClient.Query("SELECT COALESCE(string_agg(ROLEKEY::text, ',' ORDER BY ROLEKEY), '') FROM METADATA.ROLEBASEDTABLEFILTERROLE WHERE FILTERKEY = @p0", filterKey);
		}
		#endregion

		[Fact]
		public void TheListShowsTheTablesFiltersAndDeletesTheTickedOneWithItsRoleLinks()
		{
			string kept = Unique("Kept"), gone = Unique("Gone");
			// Both filters belong to table 10. goneKey is taken from the RETURNING result as the
			// key of the gone filter, which then gets links to roles 1 and 2.
			int goneKey = Convert.ToInt32(SchemaManagerClient.Query("INSERT INTO METADATA.ROLEBASEDTABLEFILTER (FILTERKEY, NAME, DEFINITION, TABLEKEY) "
				+ "VALUES (nextval('METADATA.KEYSEQ'), @p0, 'X = 1', 10), (nextval('METADATA.KEYSEQ'), @p1, 'X = 2', 10) RETURNING FILTERKEY", gone, kept));
			SchemaManagerClient.Query("INSERT INTO METADATA.ROLEBASEDTABLEFILTERROLE (FILTERROLEKEY, FILTERKEY, ROLEKEY) "
				+ "VALUES (nextval('METADATA.KEYSEQ'), @p0, 1), (nextval('METADATA.KEYSEQ'), @p0, 2)", goneKey);
			using (SchemaManagerClient client = OpenFilters())
			{
				string tick = Regex.Match(client.Body, "name=\"([^\"]*FiltersGrid\\$sel)\"").Groups[1].Value;
				// The Edit Filter button opens the ticked filter.
				Assert.Contains("value=\"" + gone + "\"", client.Post("OnEditFilter", "", new Dictionary<string, string> { { tick, goneKey.ToString() } }));
				client.Post("OnCancelClicked");
				// Delete with nothing ticked leaves the gone filter listed.
				Assert.Contains(">" + gone + "<", client.Post("OnDeleteFilter", "", new Dictionary<string, string> { { tick, null } }));
				string page = client.Post("OnDeleteFilter", "", new Dictionary<string, string> { { tick, goneKey.ToString() } });
				Assert.DoesNotContain(">" + gone + "<", page);
				Assert.Contains(">" + kept + "<", page);
			}
			Assert.Equal(0, FilterKey(gone));
			// Deleting the filter also removed its role links.
			Assert.Equal("", Roles(goneKey));
		}

		[Fact]
		public void TheEditorSavesAFilterWithItsRolesAndADeletedRoleLinkIsRemoved()
		{
			string name = Unique("Filter");
			using (SchemaManagerClient client = OpenFilters())
			{
				client.Post("OnNewFilter");
				Assert.Equal("COUNTRY", client.Field("FilterTable"));
				// Saving with only a name is refused with a required message, and nothing is
				// stored.
				Assert.Contains("A value is required.", client.Post("OnSaveClicked", "", new Dictionary<string, string> { { "FilterName", name } }));
				Assert.Equal(0, FilterKey(name));
				// Opening the picker posts the editor's fields, so the name, description and
				// definition are kept for the later save.
				client.Post("OnRoleAddClicked", "", new Dictionary<string, string> { { "FilterName", name }, { "FilterDescription", "d" }, { "FilterDefinition", "CODE <> 'X'" } });
				Expand(client, "Root");
				client.Post("OnAddClicked", "", new Dictionary<string, string> { { "Tree2$chk", "1" } });
				// Supervisors (2) is reached by expanding Root and then Administrators (1).
				Assert.Contains(">Supervisors<", PickRole(client, "2", "Root", "1"));
				Assert.Contains(">" + name + "<", client.Post("OnSaveClicked"));
				int key = FilterKey(name);
				Assert.Equal("1,2", Roles(key));
				// A new filter is saved enabled and on the table it was opened from, which reads
				// back as Y and 10.
				Assert.Equal("Y10", SchemaManagerClient.Query("SELECT ENABLED || TABLEKEY FROM METADATA.ROLEBASEDTABLEFILTER WHERE FILTERKEY = @p0", key));

				client.Post("OnEditFilter", key.ToString());
				// Deleting a role link takes effect at once: the stored roles are already just 2
				// before any save.
				Assert.DoesNotContain(">Administrators<", client.Post("OnRoleDeleteClicked", "", new Dictionary<string, string> { { "RolesGrid$sel", "1" } }));
				Assert.Equal("2", Roles(key));
				// Posting FilterEnabled as null clears the box, so the save stores N.
				client.Post("OnSaveClicked", "", new Dictionary<string, string> { { "FilterDescription", "changed" }, { "FilterEnabled", null } });
				client.Post("OnEditFilter", key.ToString());
				// Cancel discards the edited description, so the stored one stays as changed.
				Assert.Contains(">" + name + "<", client.Post("OnCancelClicked", "", new Dictionary<string, string> { { "FilterDescription", "not saved" } }));
				Assert.Equal("changedN", SchemaManagerClient.Query("SELECT DESCRIPTION || ENABLED FROM METADATA.ROLEBASEDTABLEFILTER WHERE FILTERKEY = @p0", key));
			}
		}
	}
}
