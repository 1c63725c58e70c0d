// Stand-in for the Welririx framework (its assemblies are not in the repository): running SQL on a provider.
using System;
using System.Collections;
using System.Data;
using Npgsql;
using Welririx.Core;

namespace Welririx.Core.Data
{
	#region PlatformVendor
	/// <summary>
	/// The database platforms a provider may run on (compared with IProvider.PlatformVendor).
	/// </summary>
	public static class PlatformVendor
	{
		public const string MicrosoftSQLServer = "MicrosoftSQLServer";
	}
	#endregion

	/// <summary>
	/// Runs SQL on the provider's database.
	/// </summary>
	public static class DataServices
	{
		#region Constants
		/// <summary>The code of a result that carries a database error.</summary>
		public const long DatabaseErrorCode = -30000;
		#endregion

		#region Methods
		/// <summary>
		/// Runs the SQL and adds the rows it returns to the DataSet (made when null) as a new table.
		/// parameters: null, an object[] (values of @p0, @p1, ...) or an IDictionary (name to value).
		/// </summary>
		public static Result ExecSQL(IProvider provider, string sql, object parameters, ref DataSet dataSet)
		{
			Result result = Result.Success;
			if (dataSet == null)
				dataSet = new DataSet();
			try
			{
				using (NpgsqlConnection connection = new NpgsqlConnection(provider.ConnectionString))
				using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
				{
					AddParameters(command, parameters);
					connection.Open();
					using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command))
					{
						DataTable table = new DataTable("Table" + (dataSet.Tables.Count == 0 ? "" : dataSet.Tables.Count.ToString()));
						adapter.Fill(table);
						dataSet.Tables.Add(table);
					}
				}
			}
			catch (Exception exception) when (exception is NpgsqlException || exception is InvalidOperationException || exception is ArgumentException)
			{
				result += DatabaseError(exception, sql);
			}
			return result;
		}

		/// <summary>
		/// The result that reports a database error on a statement.
		/// </summary>
		public static Result DatabaseError(Exception exception, string sql)
		{
			return new Result(DatabaseErrorCode, ResultSeverity.Error, exception.Message + " [" + sql + "]");
		}

		private static void AddParameters(NpgsqlCommand command, object parameters)
		{
			IDictionary named = parameters as IDictionary;
			if (named != null)
			{
				foreach (DictionaryEntry entry in named)
					command.Parameters.AddWithValue(entry.Key.ToString().TrimStart('@', ':'), ParameterValue(entry.Value));
				return;
			}
			object[] values = parameters as object[];
			if (values != null)
			{
				for (int i = 0; i < values.Length; i++)
					command.Parameters.AddWithValue("p" + i, ParameterValue(values[i]));
			}
		}

		/// <summary>
		/// A value as a parameter: null becomes DBNull, a char a string, an enum its number.
		/// </summary>
		public static object ParameterValue(object value)
		{
			if (value == null)
				return DBNull.Value;
			if (value is char)
				return value.ToString();
			if (value is Enum)
				return Convert.ToInt32(value);
			return value;
		}
		#endregion
	}
}
