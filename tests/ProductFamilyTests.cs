/*
 * Checks product-family behaviour end to end by posting to the running Schema Manager through
 * SchemaManagerClient and then querying METADATA.PRODUCTFAMILY directly. Each test opens its own
 * client, usually through OpenFamily, which starts the main applet, expands the agency root and
 * walks a key path down to a family. Dialogs are driven by posting a rule such as
 * OnAddProductFamily and then SaveData. Names come from Unique so that runs do not collide.
 * Families needed in advance are written by Insert rather than through a dialog.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Welririx.MetaData.Tests
{
	/// <summary>
	/// Product families: the add and add-child dialogs, the family's view, the family picker and the licence popup, driven
	/// from the Schema Manager tree (agency AGENCY; seeded licences CORE, WORKS, ASSETS; seeded family Works).
	/// </summary>
	public class ProductFamilyTests
	{
		#region Helpers
		private static string Unique(string prefix)
		{
			// Appends the first 8 hex digits of a new GUID in upper case, so Unique("Pf") is
			// always 10 characters long.
			return prefix + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
		}

		private static int Key(string name)
		{
			// ExecuteScalar gives null when no row matches, and the ?? turns that into 0; the
			// tests compare against 0 to show that nothing was saved.
			return Convert.ToInt32(SchemaManagerClient.Query("SELECT PRODFAMILYKEY FROM METADATA.PRODUCTFAMILY WHERE NAME = @p0", name) ?? 0);
		}

		private static int Insert(string name)
		{
			// Draws the key from METADATA.KEYSEQ and reads it back through RETURNING, so a test
			// can open the new family by key.
			return Convert.ToInt32(SchemaManagerClient.Query("INSERT INTO METADATA.PRODUCTFAMILY (PRODFAMILYKEY, NAME, OWNER, ISENHANCEMENTFAMILY) "
				+ "VALUES (nextval('METADATA.KEYSEQ'), @p0, 'AGENCY', 'Y') RETURNING PRODFAMILYKEY", name));
		}

		/// <summary>Acts on a node of the tree: "expand" (PopulateNodeChildren) or "select" (OnSelectionChanged).</summary>
		private static string Node(SchemaManagerClient client, string op, string nodeID)
		{
			// The node ID goes both as the rule's argument and as the tree's act field; any op
			// other than "expand" is posted as a selection.
			return client.Post(op == "expand" ? "PopulateNodeChildren" : "OnSelectionChanged", nodeID,
				new Dictionary<string, string> { { "MetaDataTree$op", op }, { "MetaDataTree$act", nodeID } });
		}

		/// <summary>Starts the program and shows the view of an agency family (expanding the families on the way).</summary>
		private static SchemaManagerClient OpenFamily(params int[] path)
		{
			SchemaManagerClient client = new SchemaManagerClient();
			client.Start("Welririx.MetaData.MetaDataApplet");
			// Expanding the agency root first puts its family nodes into the page before any of
			// them is acted on.
			Node(client, "expand", "AgencyProductFamilies");
			for (int i = 0; i < path.Length; i++)
			{
				// Every key but the last is expanded and the last is selected, so OpenFamily(p, c)
				// expands Family_p and selects Family_c. With no keys, only the root is expanded
				// and nothing is selected.
				Node(client, i < path.Length - 1 ? "expand" : "select", "Family_" + path[i]);
			}
			return client;
		}

		private static string Save(SchemaManagerClient client, string name)
		{
			return client.Post("SaveData", "", new Dictionary<string, string> { { "ProductFamilyName", name } });
		}

		/// <summary>Posts a rule of the licence popup's grid with the given fields (a tick is "gLicenses$sel").</summary>
		private static string Licences(SchemaManagerClient client, string rule, params string[] fields)
		{
			Dictionary<string, string> set = new Dictionary<string, string>();
			// Arguments come as name, value pairs, so their count must be even; a name given twice
			// keeps its last value.
			for (int i = 0; i < fields.Length; i += 2)
			{
				set[fields[i]] = fields[i + 1];
			}
			return client.Post(rule, "", set);
		}
		#endregion

		[Fact]
		public void AddingAFamilySavesAnAgencyEnhancementFamilyAndTheTreeShowsIt()
		{
			string name = Unique("Pf");
			using (SchemaManagerClient client = OpenFamily())
			{
				client.Post("OnAddProductFamily");
				// The add dialog starts with the owner field already set to the agency.
				Assert.Equal("AGENCY", client.Field("ProductFamilyOwner"));
				string page = Save(client, name);
				// An accepted dialog posts itself back to its parent, and the client follows that
				// post, so the URL ends on MetaDataPage and page holds the refreshed tree.
				Assert.Contains("MetaDataPage.aspx", client.Url.ToString());
				// Key is read after the save, so the expected node ID matches the key the database
				// assigned.
				Assert.Contains("data-node=\"Family_" + Key(name) + "\"", page);
			}
			// Owner and flag are joined with a space, so "AGENCY Y" means owner AGENCY and
			// enhancement flag Y.
			Assert.Equal("AGENCY Y", SchemaManagerClient.Query("SELECT OWNER || ' ' || ISENHANCEMENTFAMILY FROM METADATA.PRODUCTFAMILY WHERE NAME = @p0", name));
		}

		[Fact]
		public void TheAddDialogKeepsBadNamesWithTheCodesMessagesAndCancelAddsNothing()
		{
			string name = Unique("Pf"), cancelled = Unique("Pf");
			using (SchemaManagerClient client = OpenFamily())
			{
				client.Post("OnAddProductFamily");
				// Each refused save leaves the dialog showing, so the next Save posts the same
				// dialog again.
				Assert.Contains("A value is required.", Save(client, ""));
				Assert.Contains("No database reserved words allowed.", Save(client, "select"));
				Assert.Contains("No database reserved words allowed.", Save(client, "class"));
				Assert.Contains("No spaces allowed.", Save(client, "Sales Parts"));
				Assert.Contains("should have at least one character.", Save(client, "123"));
				Assert.Contains("cannot begin with a number.", Save(client, "1abc"));
				Assert.Contains("Product Family Name cannot contain a &quot;.&quot;", Save(client, ".ab"));
				// Works is a seeded family, so this name is a duplicate.
				Assert.Contains("Product family already existed.", Save(client, "Works"));
				Assert.Contains("ProductFamilyAddPage.aspx", client.Url.ToString());
				Save(client, name);
				Assert.NotEqual(0, Key(name));

				client.Post("OnAddProductFamily");
				// Cancel is posted with a name typed in, to show that a filled field is still
				// discarded.
				client.Post("DefaultCancelRule", "", new Dictionary<string, string> { { "ProductFamilyName", cancelled } });
				Assert.Contains("MetaDataPage.aspx", client.Url.ToString());
			}
			Assert.Equal(0, Key(cancelled));
		}

		[Fact]
		public void AddingAChildFamilySavesParentDotChildUnderItsParent()
		{
			string parent = Unique("Pf"), child = Unique("Kid");
			int parentKey = Insert(parent);
			using (SchemaManagerClient client = OpenFamily(parentKey))
			{
				client.Post("OnAddChildProductFamily");
				Assert.Contains("ProductFamilyAddPage.aspx", client.Url.ToString());
				string page = Save(client, child);
				// The child is stored under the joined name parent.child, not under its bare name.
				int key = Key(parent + "." + child);
				Assert.NotEqual(0, key);
				// The new node must follow the parent's node inside a nested list and show the
				// bare child name as its link text.
				Assert.Matches("data-node=\"Family_" + parentKey + "\".*<ul[^>]*><li data-node=\"Family_" + key + "\".*>" + child + "</a>", page);
			}
		}

		[Fact]
		public void TheAddChildDialogRefusesTooLongAndBadNamesAndCancelAddsNoNode()
		{
			string parent = Unique("Pf");
			int parentKey = Insert(parent);
			using (SchemaManagerClient client = OpenFamily(parentKey))
			{
				client.Post("OnAddChildProductFamily");
				// This name is 21 characters on its own. Joined to the 10-character parent and the
				// dot, the stored name would be 32, over the 30 allowed.
				Assert.Contains("must not exceed 30 characters.", Save(client, "Abcdefghijklmnopqrstu"));
				Assert.Contains("Not Valid", Save(client, "a1_x"));
				Assert.Contains("No spaces allowed.", Save(client, "x y"));
				Assert.Contains("cannot contain a ", Save(client, ".ab"));
				// Cancelling returns to the parent page, whose tree must show the parent node
				// exactly once.
				string page = client.Post("DefaultCancelRule", "", new Dictionary<string, string> { { "ProductFamilyName", "Oops" } });
				Assert.Single(System.Text.RegularExpressions.Regex.Matches(page, "data-node=\"Family_" + parentKey + "\""));
			}
			// COUNT(*) comes back as a 64-bit value, hence 0L. A count of 0 means that neither the
			// refused saves nor the cancel stored a child.
			Assert.Equal(0L, SchemaManagerClient.Query("SELECT COUNT(*) FROM METADATA.PRODUCTFAMILY WHERE NAME LIKE @p0", parent + ".%"));
		}

		[Fact]
		public void TheFamilyViewSavesTheNameKeepingTheParentPrefixAndTheOwner()
		{
			string parent = Unique("Pf"), child = Unique("Kid");
			int parentKey = Insert(parent), key = Insert(parent + "." + child);
			using (SchemaManagerClient client = OpenFamily(parentKey, key))
			{
				Assert.Equal(child, client.Field("ProductFamilyName"));
				// Saving a new bare name and owner ACME refreshes the tree, which then shows the
				// new name as a link.
				Assert.Contains(">" + child + "X</a>", client.Post("OnSave", "", new Dictionary<string, string> { { "ProductFamilyName", child + "X" }, { "ProductFamilyOwner", "ACME" } }));
			}
			// The stored name keeps the parent prefix, so only the part after the dot was
			// replaced.
			Assert.Equal(parent + "." + child + "X ACME", SchemaManagerClient.Query("SELECT NAME || ' ' || OWNER FROM METADATA.PRODUCTFAMILY WHERE PRODFAMILYKEY = @p0", key));
		}

		[Fact]
		public void TheFamilyViewRefusesEmptySpacedAndReservedNames()
		{
			string name = Unique("Pf");
			int key = Insert(name);
			using (SchemaManagerClient client = OpenFamily(key))
			{
				Dictionary<string, string> set = new Dictionary<string, string> { { "ProductFamilyName", "" } };
				// An empty name gives the page-level validation message rather than the add
				// dialog's required message.
				Assert.Contains("The page could not be validated.", client.Post("OnSave", "", set));
				set["ProductFamilyName"] = "a b";
				Assert.Contains("No spaces allowed.", client.Post("OnSave", "", set));
				set["ProductFamilyName"] = "int";
				Assert.Contains("No database reserved words allowed.", client.Post("OnSave", "", set));
			}
			// The family is still found under its first name, so none of the refused saves renamed
			// it.
			Assert.Equal(key, Key(name));
		}

		[Fact]
		public void ThePickerEnablesSelectOnAFamilyAndItsAddButtonAddsOne()
		{
			string name = Unique("Pf");
			int key = Insert(name);
			using (SchemaManagerClient client = new SchemaManagerClient())
			{
				client.Start("Welririx.MetaData.ProductFamilySelectorApplet");
				Node(client, "expand", "AgencyProductFamilies");
				// Selecting a family enables the select button, and selecting the root disables it
				// again; both are matched through the disabled attribute in the button's tag.
				Assert.DoesNotMatch("id=\"NavigationBar_SelectButton\"[^>]*disabled", Node(client, "select", "Family_" + key));
				Assert.Matches("id=\"NavigationBar_SelectButton\"[^>]*disabled", Node(client, "select", "AgencyProductFamilies"));
				client.Post("OnAddProductFamily");
				string added = Unique("Pf");
				string page = Save(client, added);
				Assert.Contains("ProductFamilySelectorPage.aspx", client.Url.ToString());
				Assert.Contains("data-node=\"Family_" + Key(added) + "\"", page);
			}
		}

		[Fact]
		public void TheLicencePopupPreselectsTheBoxsLicencesAndSelectClearAndCancelWork()
		{
			using (SchemaManagerClient client = OpenFamily())
			{
				client.Post("OnAddProductFamily");
				// The popup reads the licence box, here two codes joined by '|'. __WXSOURCE names
				// the control that opened it.
				Dictionary<string, string> popup = new Dictionary<string, string> { { "SystemLicenseEditBox", "CORE|WORKS" }, { "__WXSOURCE", "SystemLicenseEditBox_popup" } };
				string page = client.Post("OnSystemLicensePopup", "", popup);
				Assert.Matches("value=\"CORE\" checked", page);
				Assert.Matches("value=\"WORKS\" checked", page);
				// Clear, posted with CORE ticked, returns the grid with CORE no longer ticked.
				Assert.DoesNotMatch("value=\"CORE\" checked", Licences(client, "Rule_ClearSelections", "gLicenses$sel", "CORE"));
				Licences(client, "Rule_CancelSearch");
				// Cancel leaves the box as it was before the popup opened.
				Assert.Equal("CORE|WORKS", client.Field("SystemLicenseEditBox"));
				client.Post("OnSystemLicensePopup", "", popup);
				// Selecting with only ASSETS ticked replaces the box's value rather than adding to
				// it.
				Licences(client, "Rule_SelectLicenses", "gLicenses$sel", "ASSETS");
				Assert.Equal("ASSETS", client.Field("SystemLicenseEditBox"));
				string name = Unique("Pf");
				Save(client, name);
				Assert.Equal("ASSETS", SchemaManagerClient.Query("SELECT SYSTEMLICENSE FROM METADATA.PRODUCTFAMILY WHERE NAME = @p0", name));
			}
		}

		[Fact]
		public void TheLicencePopupAddsAndChangesALicence()
		{
			string code = Unique("L");
			using (SchemaManagerClient client = OpenFamily())
			{
				client.Post("OnAddProductFamily");
				client.Post("OnSystemLicensePopup");
				// The new-row fields create the licence at once: the database holds it although
				// the family is never saved.
				Licences(client, "Rule_MultiLicenseRowAdd", "gLicenses$new$gcLicense", code, "gLicenses$new$gcDescription", "Added");
				Assert.Equal("Added", SchemaManagerClient.Query("SELECT DESCRIPTION FROM METADATA.SYSTEMLICENSE WHERE CODE = @p0", code));
				// A changed row is addressed through the licence code inside its field name.
				Licences(client, "Rule_MultiLicenseRowChange", "gLicenses$c$" + code + "$gcDescription", "Changed");
			}
			Assert.Equal("Changed", SchemaManagerClient.Query("SELECT DESCRIPTION FROM METADATA.SYSTEMLICENSE WHERE CODE = @p0", code));
		}
	}
}
