// Stand-in for System.Data.OracleClient (Mono's needs Oracle's native client, which is not to be had):
// a command that hands on to Npgsql (PostgreSQL).
using System;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace System.Data.OracleClient
{
	/// <summary>
	/// An SQL statement on an OracleConnection, run by Npgsql.
	/// </summary>
	public sealed class OracleCommand : DbCommand
	{
		#region Fields
		private readonly NpgsqlCommand inner = new NpgsqlCommand();
		private OracleConnection connection;
		#endregion

		#region Construction
		public OracleCommand(string commandText, OracleConnection connection)
		{
			inner.CommandText = commandText;
			DbConnection = connection;
		}
		#endregion

		#region Properties
		public override string CommandText
		{
			get { return inner.CommandText; }
			set { inner.CommandText = value; }
		}

		public override int CommandTimeout
		{
			get { return inner.CommandTimeout; }
			set { inner.CommandTimeout = value; }
		}

		public override CommandType CommandType
		{
			get { return inner.CommandType; }
			set { inner.CommandType = value; }
		}

		public override bool DesignTimeVisible { get; set; }

		public override UpdateRowSource UpdatedRowSource
		{
			get { return inner.UpdatedRowSource; }
			set { inner.UpdatedRowSource = value; }
		}

		protected override DbConnection DbConnection
		{
			get { return connection; }
			set
			{
				connection = (OracleConnection)value;
				inner.Connection = connection == null ? null : connection.Inner;
			}
		}

		/// <summary>
		/// Parameters come from Npgsql's collection and are NpgsqlParameter objects, unlike the
		/// real class's OracleParameterCollection and OracleParameter.
		/// </summary>
		protected override DbParameterCollection DbParameterCollection { get { return inner.Parameters; } }

		protected override DbTransaction DbTransaction
		{
			get { return inner.Transaction; }
			// This takes only an NpgsqlTransaction, which is what
			// OracleConnection.BeginTransaction returns here; the real class takes an
			// OracleTransaction.
			set { inner.Transaction = (NpgsqlTransaction)value; }
		}
		#endregion

		#region Methods
		public override void Cancel()
		{
			inner.Cancel();
		}

		public override int ExecuteNonQuery()
		{
			return inner.ExecuteNonQuery();
		}

		public override object ExecuteScalar()
		{
			return inner.ExecuteScalar();
		}

		public override void Prepare()
		{
			inner.Prepare();
		}

		protected override DbParameter CreateDbParameter()
		{
			return inner.CreateParameter();
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			return inner.ExecuteReader(behavior);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				inner.Dispose();
			base.Dispose(disposing);
		}
		#endregion
	}
}
