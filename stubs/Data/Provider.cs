// Stand-in for the Welririx framework (its assemblies are not in the repository): the data provider, PostgreSQL through Npgsql
// on the "ConnectionString" setting.
using System;
using System.Configuration;
using System.Data;
using Npgsql;

namespace Welririx.Core.Data
{
	/// <summary>
	/// The PostgreSQL provider.
	/// </summary>
	public class Provider : IProvider
	{
		#region Constants
		public const string PostgreSQL = "PostgreSQL";
		#endregion

		#region Properties
		public string PlatformVendor { get { return PostgreSQL; } }

		public string ConnectionString { get { return ConfigurationManager.AppSettings["ConnectionString"]; } }
		#endregion

		#region Methods
		/// <summary>
		/// Opens a new connection to the database.
		/// </summary>
		public NpgsqlConnection OpenConnection()
		{
			NpgsqlConnection connection = new NpgsqlConnection(ConnectionString);
			connection.Open();
			return connection;
		}

		/// <summary>
		/// Makes a command whose parameters are named @p0, @p1, ... in the order of the values.
		/// </summary>
		public static NpgsqlCommand NewCommand(NpgsqlConnection connection, NpgsqlTransaction transaction, string sql, params object[] values)
		{
			NpgsqlCommand command = new NpgsqlCommand(sql, connection, transaction);
			for (int i = 0; i < values.Length; i++)
				command.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
			return command;
		}
		#endregion
	}
}
