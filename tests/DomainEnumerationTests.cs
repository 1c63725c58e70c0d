/*
 * Drives the Schema Manager's domain and enumeration screens through SchemaManagerClient posts,
 * then checks both the returned pages and the METADATA tables. Each test seeds its own rows with
 * SQL through the static Query, using names from Unique so separate runs do not meet. It then
 * starts a client on the Domains or Enumerations root with Open. Set builds the posted form
 * fields, OnNode and Answer add the fields of the tree and of the question box, and Row cuts one
 * grid row out of a page so an assertion sees only that row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Welririx.MetaData.Tests
{
	/// <summary>
	/// Domains and enumerations, as a user works with them from the tree's Domains and Enumerations nodes: the domain
	/// list and dialog with its check constraints, and the enumeration tree with its collection and value dialogs.
	/// </summary>
	public class DomainEnumerationTests
	{
		#region Helpers
		/// <summary>
		/// Prefix of the enumeration tree's posted field names, as in EnumerationManagerTree$op,
		/// and the tail of the __WXSOURCE value that OnNode sends.
		/// </summary>
		private const string Tree = "EnumerationManagerTree";

		/// <summary>A unique name of letters only (enumeration Common IDs refuse digits).</summary>
		private static string Unique(string prefix)
		{
			// Maps each of the first eight hex digits of a new Guid to a letter by its char code
			// mod 16: '0' (48) gives 'a', '9' (57) gives 'j' and 'f' (102) gives 'g', so the
			// suffix only holds the letters a to j.
			return prefix + new string(Guid.NewGuid().ToString("N").Substring(0, 8).Select(c => (char)('a' + c % 16)).ToArray());
		}

		/// <summary>
		/// Turns name, value, name, value... into posted fields. A repeated name keeps its last
		/// value, and an odd count makes pairs[i + 1] run past the end and throw.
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

		/// <summary>Starts the Schema Manager and shows a root node's view.</summary>
		private static SchemaManagerClient Open(string node)
		{
			SchemaManagerClient client = new SchemaManagerClient();
			client.Start("Welririx.MetaData.MetaDataApplet");
			// Selecting a node posts it as both the acted-on and the selected node of
			// MetaDataTree.
			client.Post("OnSelectionChanged", "", Set("MetaDataTree$op", "select", "MetaDataTree$act", node, "MetaDataTree$selnode", node));
			return client;
		}

		/// <summary>A domain stored directly (a column of the "no table"); gives its key.</summary>
		private static int NewDomain(string name)
		{
			// TABLEKEY 1 puts the column among the domains that the Domains list and the later
			// TABLEKEY = 1 queries read. The Common ID is D plus the name, the type is S with
			// length 10, and RETURNING hands back the new COLUMNKEY.
			return (int)SchemaManagerClient.Query("INSERT INTO METADATA.DBCOLUMN (COLUMNKEY, NAME, COMMONID, SQLTYPE, LENGTH, DOMAINKEY, TABLEKEY) "
				+ "VALUES (nextval('METADATA.KEYSEQ'), @p0, 'D' || @p0, 'S', 10, 1, 1) RETURNING COLUMNKEY", name);
		}

		/// <summary>A new table of a new agency family; gives the table's key.</summary>
		private static int NewTable()
		{
			// The family row comes first because the table row refers to its key. Every call gives
			// a table in a family of its own, though each table is named DOMT.
			object family = SchemaManagerClient.Query("INSERT INTO METADATA.PRODUCTFAMILY (PRODFAMILYKEY, NAME, OWNER, ISENHANCEMENTFAMILY) "
				+ "VALUES (nextval('METADATA.KEYSEQ'), @p0, 'AGENCY', 'N') RETURNING PRODFAMILYKEY", Unique("Dom"));
			return (int)SchemaManagerClient.Query("INSERT INTO METADATA.DBTABLE (TABLEKEY, NAME, COMMONID, TABLETYPE, PRODFAMILYKEY) "
				+ "VALUES (nextval('METADATA.KEYSEQ'), 'DOMT', 'DomT', 'StandardTable', @p0) RETURNING TABLEKEY", family);
		}

		private static string Row(string page, object key)
		{
			// Non-greedy match from the row's opening tag to the first </tr>; without
			// RegexOptions.Singleline the row must sit on one line. A missing row gives an empty
			// string, which the tests compare with "" to assert that a row is gone.
			return Regex.Match(page, "<tr data-key=\"" + key + "\".*?</tr>").Value;
		}

		/// <summary>Posts an enumeration tree rule (a node's menu command or its expansion) for a node.</summary>
		private static string OnNode(SchemaManagerClient client, string rule, string node, params string[] more)
		{
			// __WXSOURCE names the view's tree control, and the node goes in as both the acted-on
			// and the selected node.
			Dictionary<string, string> set = Set(Tree + "$act", node, Tree + "$selnode", node, "__WXSOURCE", "MetaDataView_V1_" + Tree);
			// Expanding a node is sent with op expand; every other rule is sent as a menu command.
			set[Tree + "$op"] = rule == "PopulateNodeChildren" ? "expand" : "menu";
			// Extra name, value pairs are added last, so they can overwrite the fields set above.
			for (int i = 0; i < more.Length; i += 2)
			{
				set[more[i]] = more[i + 1];
			}
			return client.Post(rule, node, set);
		}

		/// <summary>Answers the question box on the page.</summary>
		private static string Answer(SchemaManagerClient client, string rule, string answer)
		{
			// The question box's buttons carry the rule, the answer and the applet's id as
			// HTML-escaped arguments (&#39; is an apostrophe). The capture takes that id so the
			// post reaches the box's applet; if the page has no such button, the id is empty.
			string applet = Regex.Match(client.Body, rule + "&#39;,&#39;" + answer + "&#39;,this,&#39;(\\w+)").Groups[1].Value;
			return client.Post(rule, answer, Set("__WXAPPLET", applet));
		}
		#endregion

		[Fact]
		public void TheDomainListDeletesAnUnusedDomainAndRefusesOneAColumnUses()
		{
			// Two domains are made, with names ending in U and F. Only U gets a column on another
			// table, so only U is in use.
			string name = Unique("DL").ToUpperInvariant();
			int used = NewDomain(name + "U");
			int unused = NewDomain(name + "F");
			// The using column sits on a table from NewTable, not on TABLEKEY 1, so it stays out
			// of the domain list and out of the final count.
			SchemaManagerClient.Query("INSERT INTO METADATA.DBCOLUMN (COLUMNKEY, NAME, SQLTYPE, LENGTH, DOMAINKEY, TABLEKEY) VALUES (nextval('METADATA.KEYSEQ'), @p0, 'S', 10, @p1, @p2)", name, used, NewTable());
			using (SchemaManagerClient client = Open("Domains"))
			{
				Assert.Contains("<td>" + name + "U</td><td>D" + name + "U</td>", Row(client.Body, used));
				// The grid's selection box has a generated name, so it is read from the page
				// rather than fixed.
				string tick = Regex.Match(client.Body, "name=\"([^\"]*DomainsGrid\\$sel)\"").Groups[1].Value;
				// With both the unused and the used domain ticked, the whole delete is cancelled,
				// so the unused one is still listed afterwards.
				Assert.Contains("DBColumn records reference this domain. Delete has been canceled.", client.Tick("OnDeleteDomain", tick, unused, used));
				Assert.NotEqual("", Row(client.Body, unused));
				// Ticking only the unused domain deletes it and leaves the used one listed.
				string page = client.Post("OnDeleteDomain", "", Set(tick, unused.ToString()));
				Assert.Equal("", Row(page, unused));
				Assert.NotEqual("", Row(page, used));
			}
			// LIKE with _ matches the name plus one character, here the U and F domains; a count
			// of 1 means only the used one is left.
			Assert.Equal(1L, SchemaManagerClient.Query("SELECT COUNT(*) FROM METADATA.DBCOLUMN WHERE NAME LIKE @p0 || '_' AND TABLEKEY = 1", name));
		}

		[Fact]
		public void ADomainIsAddedEditedWithItsCheckConstraintsAndGivesAColumnItsSettings()
		{
			string name = Unique("DA").ToUpperInvariant();
			// Columns_ plus a table key is the tree node for that table's columns, which the test
			// selects at the end.
			string columns = "Columns_" + NewTable();
			using (SchemaManagerClient client = Open("Domains"))
			{
				client.Post("OnNewDomain");
				// Closing a new domain without saving leaves no placeholder row with key -1 in the
				// list.
				Assert.DoesNotContain("data-key=\"-1\"", client.Post("OnClose"));
				client.Post("OnNewDomain");
				// The name is posted in lower case and looked up in upper case next, so saving
				// stores it upper-cased. The row then shows 12 as the length and True for
				// Required.
				client.Post("SaveData", "", Set("NameEditBox", name.ToLowerInvariant(), "CommonIDEditBox", "Dom", "LengthEditBox", "12", "RequiredCheckBox", "on"));
				int key = (int)SchemaManagerClient.Query("SELECT COLUMNKEY FROM METADATA.DBCOLUMN WHERE NAME = @p0 AND TABLEKEY = 1", name);
				Assert.Contains("<td>" + name + "</td><td>Dom</td><td>0</td><td></td><td>String</td><td>12</td><td>True</td>", Row(client.Body, key));

				client.Post("OnEditDomain", key.ToString());
				client.Post("OnNewCheckConstraint");
				// A constraint made from the domain dialog belongs to the domain, whose name fills
				// the Column box.
				Assert.Equal(name, client.Field("ColumnEditBox"));
				client.Post("SaveData", "", Set("NameEditBox", "ck_" + name, "CommonIDEditBox", "CkDom", "StatementEditBox", name + " > 0"));
				object check = SchemaManagerClient.Query("SELECT CHECKCONSTRAINTKEY FROM METADATA.DBCHECKCONSTRAINT WHERE COLUMNKEY = @p0", key);
				client.Post("OnEditCheckConstraint", check.ToString());
				Assert.Contains("<td>CkDom</td><td>Checked</td>", Row(client.Post("SaveData", "", Set("DescriptionEditBox", "Checked")), check));
				Assert.Equal("Checked", SchemaManagerClient.Query("SELECT DESCRIPTION FROM METADATA.DBCHECKCONSTRAINT WHERE CHECKCONSTRAINTKEY = @p0", check));
				// Deleting through the constraint grid's selection removes that row from the
				// returned page.
				Assert.Equal("", Row(client.Post("OnDeleteCheckConstraint", "", Set("CheckConstraintsGrid$sel", check.ToString())), check));
				// Saving the domain dialog returns to the list, where the new description shows in
				// the domain's row.
				Assert.Contains("<td>Domain</td>", Row(client.Post("SaveData", "", Set("DescriptionEditBox", "Domain")), key));

				client.Post("OnSelectionChanged", "", Set("MetaDataTree$op", "select", "MetaDataTree$act", columns, "MetaDataTree$selnode", columns));
				client.Post("OnNewColumn");
				// Picking the domain for a new column and saving with no other fields gives a
				// column named as the domain, with its type S and length 12, read back as S12.
				client.Post("OnDomainSelected", "", Set("DomainDropDownBox", key.ToString()));
				client.Post("SaveData");
				// The domain's one constraint was deleted above, so none is left under its key.
				Assert.Equal(0L, SchemaManagerClient.Query("SELECT COUNT(*) FROM METADATA.DBCHECKCONSTRAINT WHERE COLUMNKEY = @p0", key));
				Assert.Equal("S12", SchemaManagerClient.Query("SELECT SQLTYPE || LENGTH FROM METADATA.DBCOLUMN WHERE DOMAINKEY = @p0 AND NAME = @p1", key, name));
			}
		}

		[Fact]
		public void TheDomainDialogChecksCommonIDLengthAndADoubleDefault()
		{
			using (SchemaManagerClient client = Open("Domains"))
			{
				client.Post("OnNewDomain");
				// A new domain starts as String, whose dialog has a length box.
				Assert.Contains("name=\"LengthEditBox\"", client.Body);
				// A Common ID starting with a digit and a length of 0 are refused in the same
				// save, each with its own message.
				string page = client.Post("SaveData", "", Set("NameEditBox", Unique("dv"), "CommonIDEditBox", "1x", "LengthEditBox", "0"));
				Assert.Contains("Needs to start with an underscore or a letter and only contain letters, numbers and underscores.", page);
				Assert.Contains("The length needs to be a number bigger than 0", page);

				// Picking Double replaces the length box with precision and scale boxes.
				page = client.Post("OnSqlTypeSelected", "", Set("SqlTypeDropDownBox", "Double", "CommonIDEditBox", "Dv"));
				Assert.DoesNotContain("name=\"LengthEditBox\"", page);
				Assert.Contains("name=\"DataScaleEditBox\"", page);
				// Precision 2 with scale 2 asks for a default between 0 and 1, so 1.0 is refused.
				// Then 1 and x are refused as decimals, and .5 with scale 2 saves and brings back
				// the list.
				Assert.Contains("Default value between 0 and 1 (i.e. 0.5) is requied.", client.Post("SaveData", "", Set("DataPrecisionEditBox", "2", "DataScaleEditBox", "2", "DefaultValueEditBox", "1.0")));
				Assert.Contains("Specify a valid decimal value. ", client.Post("SaveData", "", Set("DefaultValueEditBox", "1")));
				Assert.Contains("Specify a valid decimal value. ", client.Post("SaveData", "", Set("DataScaleEditBox", "1", "DefaultValueEditBox", "x")));
				Assert.Contains("<td>Double</td>", client.Post("SaveData", "", Set("DataScaleEditBox", "2", "DefaultValueEditBox", ".5")));
			}
		}

		[Fact]
		public void AnIntegerDomainIsAddedWithoutALength()
		{
			string name = Unique("DI").ToUpperInvariant();
			using (SchemaManagerClient client = Open("Domains"))
			{
				client.Post("OnNewDomain");
				// Choosing Integer also posts the name and Common ID, and the save sends no length
				// at all; the stored type is I.
				client.Post("OnSqlTypeSelected", "", Set("SqlTypeDropDownBox", "Integer", "NameEditBox", name, "CommonIDEditBox", "DomInt"));
				Assert.Contains("<td>" + name + "</td><td>DomInt</td>", client.Post("SaveData"));
			}
			Assert.Equal("I", SchemaManagerClient.Query("SELECT SQLTYPE FROM METADATA.DBCOLUMN WHERE NAME = @p0 AND TABLEKEY = 1", name));
		}

		[Fact]
		public void TheEnumerationTreeShowsCollectionsWithTheirValuesAndDeletesThem()
		{
			string name = Unique("Grp");
			// The collection's name doubles as its Common ID. One value has Common ID Red and
			// value R, the other an empty Common ID and value G.
			int grouping = (int)SchemaManagerClient.Query("INSERT INTO METADATA.ENUMGROUPING (ENUMGROUPINGKEY, NAME, COMMONID) VALUES (nextval('METADATA.KEYSEQ'), @p0, @p0) RETURNING ENUMGROUPINGKEY", name);
			int value = (int)SchemaManagerClient.Query("INSERT INTO METADATA.ENUMITEM (ENUMITEMKEY, COMMONID, ENUMITEMVAL, ENUMGROUPINGKEY) VALUES (nextval('METADATA.KEYSEQ'), 'Red', 'R', @p0) RETURNING ENUMITEMKEY", grouping);
			SchemaManagerClient.Query("INSERT INTO METADATA.ENUMITEM (ENUMITEMKEY, COMMONID, ENUMITEMVAL, ENUMGROUPINGKEY) VALUES (nextval('METADATA.KEYSEQ'), '', 'G', @p0)", grouping);
			using (SchemaManagerClient client = Open("Enumerations"))
			{
				string node = "EnumerationGrouping_" + grouping;
				Assert.Contains(">" + name + "</a>", client.Body);
				string page = OnNode(client, "PopulateNodeChildren", node);
				// A value shows as its Common ID followed by the value in brackets, or as just the
				// value when the Common ID is empty.
				Assert.Contains(">Red (R)</a>", page);
				Assert.Contains(">G</a>", page);

				// The delete command only asks first. Answering No keeps the value; asking again
				// and answering Yes removes it.
				OnNode(client, "OnPromptDeleteEnumerationValue", "EnumerationValue_" + value);
				Assert.Contains(">Red (R)</a>", Answer(client, "OnConfirmDeleteEnumerationValue", "No"));
				OnNode(client, "OnPromptDeleteEnumerationValue", "EnumerationValue_" + value);
				Assert.DoesNotContain(">Red (R)</a>", Answer(client, "OnConfirmDeleteEnumerationValue", "Yes"));
				// Deleting the collection takes its remaining value G with it, as the two counts
				// below check.
				OnNode(client, "OnPromptDeleteEnumerationGrouping", node);
				Assert.DoesNotContain(">" + name + "</a>", Answer(client, "OnConfirmDeleteEnumerationGrouping", "Yes"));
			}
			Assert.Equal(0L, SchemaManagerClient.Query("SELECT COUNT(*) FROM METADATA.ENUMGROUPING WHERE ENUMGROUPINGKEY = @p0", grouping));
			Assert.Equal(0L, SchemaManagerClient.Query("SELECT COUNT(*) FROM METADATA.ENUMITEM WHERE ENUMGROUPINGKEY = @p0", grouping));
		}

		[Fact]
		public void ACollectionAndItsValuesAreAddedAndEditedThroughTheirDialogs()
		{
			string name = Unique("Col");
			using (SchemaManagerClient client = Open("Enumerations"))
			{
				// New collections are added from the tree's root node.
				OnNode(client, "OnAddEnumerationGrouping", "EnumerationGroupingsRoot");
				string page = client.Post("SaveData", "", Set("NameEditBox", name, "CommonIDEditBox", name, "DescriptionEditBox", "Colours"));
				Assert.Contains(">" + name + "</a>", page);
				int grouping = (int)SchemaManagerClient.Query("SELECT ENUMGROUPINGKEY FROM METADATA.ENUMGROUPING WHERE NAME = @p0", name);
				string node = "EnumerationGrouping_" + grouping;

				OnNode(client, "OnAddEnumerationValue", node);
				Assert.Contains(">Red (R)</a>", client.Post("SaveData", "", Set("CommonIDEditBox", "Red", "EnumerationValueEditBox", "R")));
				object value = SchemaManagerClient.Query("SELECT ENUMITEMKEY FROM METADATA.ENUMITEM WHERE ENUMGROUPINGKEY = @p0", grouping);
				OnNode(client, "OnEditEnumerationValue", "EnumerationValue_" + value);
				// The value dialog shows its collection by the description Colours, not by its
				// name.
				Assert.Equal("Colours", client.Field("EnumerationGroupingEditBox"));
				Assert.Contains(">Ruby (R)</a>", client.Post("SaveData", "", Set("CommonIDEditBox", "Ruby")));

				OnNode(client, "OnEditEnumerationGrouping", node);
				// Renaming the collection keeps its values, so the final lookup goes through the
				// new name.
				Assert.Contains(">" + name + "x</a>", client.Post("SaveData", "", Set("NameEditBox", name + "x")));
			}
			Assert.Equal("RubyR", SchemaManagerClient.Query("SELECT COMMONID || ENUMITEMVAL FROM METADATA.ENUMITEM WHERE ENUMGROUPINGKEY = (SELECT ENUMGROUPINGKEY FROM METADATA.ENUMGROUPING WHERE NAME = @p0)", name + "x"));
		}

		[Fact]
		public void TheCollectionAndValueDialogsRefuseEmptySpacedDigitAndDuplicateEntries()
		{
			using (SchemaManagerClient client = Open("Enumerations"))
			{
				OnNode(client, "OnAddEnumerationGrouping", "EnumerationGroupingsRoot");
				// Each save posts only the fields it names, and an empty Common ID is refused as
				// required.
				Assert.Contains("A value is required.", client.Post("SaveData", "", Set("NameEditBox", Unique("E"), "CommonIDEditBox", "")));
				string page = client.Post("SaveData", "", Set("NameEditBox", "a b", "CommonIDEditBox", "c d"));
				// Spaces in both Name and Common ID give one message each, two in all.
				Assert.Equal(2, Regex.Matches(page, "No space allowed.").Count);
				// Both entries clash with existing rows: YesNo as a Common ID and YESNO as a name.
				Assert.Contains("Duplicate Common ID Found", client.Post("SaveData", "", Set("NameEditBox", Unique("E"), "CommonIDEditBox", "YesNo")));
				Assert.Contains("Duplicate Name Found", client.Post("SaveData", "", Set("NameEditBox", "YESNO", "CommonIDEditBox", Unique("E"))));
				// Cancelling closes the collection dialog before the value dialog opens.
				client.Post("DefaultCancelRule");

				// Values are added to the seeded collection 2, which already holds Common ID Yes
				// and value Y.
				OnNode(client, "OnAddEnumerationValue", "EnumerationGrouping_2");
				// In turn, a digit in a value's Common ID, a space in the value, and a Common ID
				// or value already in the collection are each refused.
				Assert.Contains("An enumeration Common ID cannot contain spaces or numbers", client.Post("SaveData", "", Set("CommonIDEditBox", "Type1", "EnumerationValueEditBox", "T")));
				Assert.Contains("No space allowed.", client.Post("SaveData", "", Set("CommonIDEditBox", "Maybe", "EnumerationValueEditBox", "M M")));
				Assert.Contains("Duplicate Common ID Found", client.Post("SaveData", "", Set("CommonIDEditBox", "Yes", "EnumerationValueEditBox", "M")));
				Assert.Contains("Duplicate Value Found", client.Post("SaveData", "", Set("CommonIDEditBox", "Maybe", "EnumerationValueEditBox", "Y")));
			}
			// Collection 2 still has only its two seeded values, so no refused entry was stored.
			Assert.Equal(2L, SchemaManagerClient.Query("SELECT COUNT(*) FROM METADATA.ENUMITEM WHERE ENUMGROUPINGKEY = 2"));
		}
	}
}
