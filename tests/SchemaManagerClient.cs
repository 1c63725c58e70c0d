using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Npgsql;

namespace Welririx.MetaData.Tests
{
	/// <summary>
	/// Drives the started Schema Manager over HTTP as a browser does: it posts the page's form with a rule, its argument
	/// and the fields a user changed, and follows the form the page posts back by itself (a dialog returning to its parent).
	/// </summary>
	public class SchemaManagerClient : IDisposable
	{
		#region Fields
		private readonly HttpClient client;
		#endregion

		#region Construction
		public SchemaManagerClient()
		{
			client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
			client.BaseAddress = new Uri(Environment.GetEnvironmentVariable("SCHEMA_MANAGER_URL") ?? ConfigurationManager.AppSettings["BaseUrl"]);
		}
		#endregion

		#region Properties
		/// <summary>The address of the page shown.</summary>
		public Uri Url { get; private set; }

		/// <summary>The HTML of the page shown.</summary>
		public string Body { get; private set; }
		#endregion

		#region Methods
		/// <summary>
		/// Starts a top-level applet by its moniker, as the start address does.
		/// </summary>
		public string Start(string moniker)
		{
			return Show(client.GetAsync("Applet.axd?Moniker=" + moniker).Result);
		}

		/// <summary>
		/// Posts the page's form with a rule and its argument; <paramref name="set"/> gives fields by name (or by the end of the
		/// name after '$'), a null value leaving the field out, as an unticked check box.
		/// </summary>
		public string Post(string rule, string argument = "", IDictionary<string, string> set = null)
		{
			Dictionary<string, string> fields = Fields(Body);
			fields["__WXRULE"] = rule;
			fields["__WXARG"] = argument;
			if (set != null)
			{
				foreach (KeyValuePair<string, string> field in set)
				{
					string name = field.Key;
					foreach (string existing in fields.Keys)
					{
						if (existing.EndsWith("$" + field.Key))
						{
							name = existing;
						}
					}
					fields.Remove(name);
					if (field.Value != null)
					{
						fields[name] = field.Value;
					}
				}
			}
			return Send(Action(Body), fields);
		}

		/// <summary>
		/// Posts the page's form with a rule and the grid rows of <paramref name="keys"/> ticked in the tick boxes named
		/// <paramref name="field"/>, as a browser posts several ticked boxes of one name.
		/// </summary>
		public string Tick(string rule, string field, params object[] keys)
		{
			List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>(Fields(Body));
			fields.RemoveAll(posted => posted.Key == field || posted.Key == "__WXRULE");
			fields.Add(new KeyValuePair<string, string>("__WXRULE", rule));
			foreach (object key in keys)
			{
				fields.Add(new KeyValuePair<string, string>(field, key.ToString()));
			}
			return Send(Action(Body), fields);
		}

		/// <summary>
		/// The value of the field whose name is, or ends in '$' with, <paramref name="name"/>; null when there is none.
		/// </summary>
		public string Field(string name)
		{
			foreach (KeyValuePair<string, string> field in Fields(Body))
			{
				if (field.Key == name || field.Key.EndsWith("$" + name))
				{
					return field.Value;
				}
			}
			return null;
		}

		/// <summary>
		/// Runs a query on the metadata database and gives the first column of the first row.
		/// </summary>
		public static object Query(string sql, params object[] values)
		{
			using (NpgsqlConnection connection = new NpgsqlConnection(ConfigurationManager.AppSettings["ConnectionString"]))
			{
				connection.Open();
				NpgsqlCommand command = new NpgsqlCommand(sql, connection);
				for (int i = 0; i < values.Length; i++)
				{
					command.Parameters.AddWithValue("p" + i, values[i]);
				}
				return command.ExecuteScalar();
			}
		}

		public void Dispose()
		{
			client.Dispose();
		}

		private string Send(Uri action, IEnumerable<KeyValuePair<string, string>> fields)
		{
			return Show(client.PostAsync(action, new FormUrlEncodedContent(fields)).Result);
		}

		private string Show(HttpResponseMessage response)
		{
			Url = response.RequestMessage.RequestUri;
			Body = response.Content.ReadAsStringAsync().Result;
			// A page that posts itself on load returns the browser to a dialog's parent.
			if (Body.Contains("onload=\"document.forms[0].submit()\""))
			{
				return Send(Action(Body), Fields(Body));
			}
			return Body;
		}

		private Uri Action(string body)
		{
			string action = WebUtility.HtmlDecode(Regex.Match(body, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
			return new Uri(Url, action);
		}

		private static Dictionary<string, string> Fields(string body)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			foreach (Match input in Regex.Matches(body, "<input((?:[^>\"]|\"[^\"]*\")*)>"))
			{
				string attributes = input.Groups[1].Value;
				string name = Attribute(attributes, "name");
				string type = Attribute(attributes, "type") ?? "text";
				if (name != null && type != "button" && type != "submit" && (type != "checkbox" || Regex.IsMatch(attributes, "\\schecked(=|\\s|$)")))
				{
					fields[name] = Attribute(attributes, "value") ?? (type == "checkbox" ? "on" : "");
				}
			}
			foreach (Match area in Regex.Matches(body, "<textarea([^>]*)>(.*?)</textarea>", RegexOptions.Singleline))
			{
				fields[Attribute(area.Groups[1].Value, "name")] = WebUtility.HtmlDecode(area.Groups[2].Value);
			}
			foreach (Match select in Regex.Matches(body, "<select([^>]*)>(.*?)</select>", RegexOptions.Singleline))
			{
				Match selected = Regex.Match(select.Groups[2].Value, "<option value=\"([^\"]*)\"[^>]*selected");
				if (!selected.Success)
				{
					selected = Regex.Match(select.Groups[2].Value, "<option value=\"([^\"]*)\"");
				}
				fields[Attribute(select.Groups[1].Value, "name")] = WebUtility.HtmlDecode(selected.Groups[1].Value);
			}
			return fields;
		}

		private static string Attribute(string attributes, string name)
		{
			Match match = Regex.Match(attributes, "\\b" + name + "=\"([^\"]*)\"");
			return match.Success ? WebUtility.HtmlDecode(match.Groups[1].Value) : null;
		}
		#endregion
	}
}
