// Stand-in for the Welririx framework (its assemblies are not in the repository): one database transaction per user in a request,
// shared by all that user's components between BeginTransaction and CommitTransaction / RollBackTransaction.
using System;
using System.Collections.Generic;
using Npgsql;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
	/// <summary>
	/// The open transactions, one per user name within a request. Begin calls nest: the transaction commits when the outermost
	/// CommitTransaction comes; a rollback at any depth rolls back everything and ends it.
	/// Outside a transaction each statement runs on a connection of its own and commits at once.
	/// </summary>
	public static class Transactions
	{
		#region Types
		private sealed class UserTransaction
		{
			public NpgsqlConnection Connection;
			public NpgsqlTransaction Transaction;
			public int Depth;
		}
		#endregion

		#region Fields
		/// <summary>The transactions of the requests running on this thread: each request works on a thread of its own.</summary>
		[ThreadStatic]
		private static Dictionary<string, UserTransaction> open;
		#endregion

		#region Properties
		private static Dictionary<string, UserTransaction> Open
		{
			get { return open ?? (open = new Dictionary<string, UserTransaction>()); }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Starts the user's transaction, or goes one level deeper in it.
		/// </summary>
		public static Result Begin(IAccessUser user)
		{
			Result result = Result.Success;
			UserTransaction current;
			if (Open.TryGetValue(NameOf(user), out current))
			{
				current.Depth++;
				return result;
			}
			try
			{
				NpgsqlConnection connection = ProviderOf(user).OpenConnection();
				Open[NameOf(user)] = new UserTransaction { Connection = connection, Transaction = connection.BeginTransaction(), Depth = 1 };
			}
			catch (Exception exception)
			{
				result += Error(exception);
			}
			return result;
		}

		/// <summary>
		/// Leaves one level of the user's transaction; the outermost level commits it.
		/// </summary>
		public static Result Commit(IAccessUser user)
		{
			Result result = Result.Success;
			UserTransaction current;
			if (!Open.TryGetValue(NameOf(user), out current) || --current.Depth > 0)
				return result;
			Open.Remove(NameOf(user));
			try
			{
				current.Transaction.Commit();
			}
			catch (Exception exception)
			{
				result += Error(exception);
			}
			finally
			{
				current.Connection.Dispose();
			}
			return result;
		}

		/// <summary>
		/// Rolls back the whole of the user's transaction, at any depth.
		/// </summary>
		public static Result RollBack(IAccessUser user)
		{
			Result result = Result.Success;
			UserTransaction current;
			if (!Open.TryGetValue(NameOf(user), out current))
				return result;
			Open.Remove(NameOf(user));
			try
			{
				current.Transaction.Rollback();
			}
			catch (Exception exception)
			{
				result += Error(exception);
			}
			finally
			{
				current.Connection.Dispose();
			}
			return result;
		}

		/// <summary>
		/// Runs work on the user's open transaction, or else on a connection of its own (committing at once).
		/// </summary>
		public static T Run<T>(IAccessUser user, Func<NpgsqlConnection, NpgsqlTransaction, T> work)
		{
			UserTransaction current;
			Open.TryGetValue(NameOf(user), out current);
			if (current != null)
			{
				return work(current.Connection, current.Transaction);
			}
			using (NpgsqlConnection connection = ProviderOf(user).OpenConnection())
				return work(connection, null);
		}

		/// <summary>
		/// The error result of a failed database call.
		/// </summary>
		public static Result Error(Exception exception)
		{
			return new Result(DataServices.DatabaseErrorCode, ResultSeverity.Error, exception.Message);
		}

		private static string NameOf(IAccessUser user)
		{
			return (user ?? AccessUser.Current).UserName ?? "";
		}

		private static Provider ProviderOf(IAccessUser user)
		{
			return (user ?? AccessUser.Current).GetProvider() as Provider ?? new Provider();
		}
		#endregion
	}
}
