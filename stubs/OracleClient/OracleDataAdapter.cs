// Stand-in for System.Data.OracleClient (Mono's needs Oracle's native client, which is not to be had):
// a data adapter that hands on to Npgsql (PostgreSQL).
using System;
using System.Data;
using System.Data.Common;

namespace System.Data.OracleClient
{
	/// <summary>
	/// Fills DataSets (rows or schema) from a SELECT statement, run by Npgsql.
	/// </summary>
	public sealed class OracleDataAdapter : DbDataAdapter
	{
		#region Construction
		public OracleDataAdapter(string selectCommandText, string selectConnectionString)
		{
			SelectCommand = new OracleCommand(selectCommandText, new OracleConnection(selectConnectionString));
		}
		#endregion
	}
}
