// Stand-in for System.Data.OracleClient (Mono's needs Oracle's native client, which is not to be had):
// a connection that hands on to Npgsql (PostgreSQL); the connection string is an Npgsql one.
using System;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace System.Data.OracleClient
{
	/// <summary>
	/// A connection to the database, made by Npgsql.
	/// </summary>
	public sealed class OracleConnection : DbConnection
	{
		#region Construction
		public OracleConnection(string connectionString)
		{
			Inner = new NpgsqlConnection(connectionString);
		}
		#endregion

		#region Properties
		/// <summary>The Npgsql connection doing the work.</summary>
		internal NpgsqlConnection Inner { get; private set; }

		public override string ConnectionString
		{
			get { return Inner.ConnectionString; }
			set { Inner.ConnectionString = value; }
		}

		public override string Database { get { return Inner.Database; } }
		public override string DataSource { get { return Inner.DataSource; } }
		public override string ServerVersion { get { return Inner.ServerVersion; } }
		public override ConnectionState State { get { return Inner.State; } }
		#endregion

		#region Methods
		public override void Open()
		{
			Inner.Open();
		}

		public override void Close()
		{
			Inner.Close();
		}

		public override void ChangeDatabase(string databaseName)
		{
			Inner.ChangeDatabase(databaseName);
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			return Inner.BeginTransaction(isolationLevel);
		}

		protected override DbCommand CreateDbCommand()
		{
			return new OracleCommand("", this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Inner.Dispose();
			base.Dispose(disposing);
		}
		#endregion
	}
}
