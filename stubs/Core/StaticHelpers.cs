// Stand-in for the Welririx framework (its assemblies are not in the repository): running a query text.
using System;
using System.Data;
using Npgsql;
using Welririx.Core.Data;

namespace Welririx.Core
{
	/// <summary>
	/// Helpers for running SQL written by the caller.
	/// </summary>
	public static class StaticHelpers
	{
		#region Methods
		/// <summary>
		/// Runs a query on the provider's database and returns its rows in a new DataSet (one table).
		/// On failure the DataSet is empty and the result carries the database's message.
		/// </summary>
		public static Result ExecuteAQuery(string query, IProvider provider, out DataSet dataSet)
		{
			Result result = Result.Success;
			dataSet = new DataSet();
			result += DataServices.ExecSQL(provider, query, null, ref dataSet);
			return result;
		}
		#endregion
	}
}
