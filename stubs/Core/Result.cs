// Stand-in for the Welririx framework (its assemblies are not in the repository): the outcome of an operation.
using System;

namespace Welririx.Core
{
	#region ResultSeverity
	/// <summary>
	/// How bad a result is.
	/// </summary>
	public enum ResultSeverity
	{
		Success,
		Information,
		Warning,
		Invalid,
		Error
	}
	#endregion

	/// <summary>
	/// The outcome of an operation: a code, a severity and a message; results add up with +.
	/// </summary>
	public class Result
	{
		#region Constants
		public const long SuccessCode = 0;
		public const long NoDataFoundCode = 100;
		#endregion

		#region Construction
		public Result(long code, ResultSeverity severity, string message)
		{
			Code = code;
			Severity = severity;
			Description = message;
		}

		public Result(object source, int code, ResultSeverity severity, string message) : this(code, severity, message)
		{
			Source = source;
		}
		#endregion

		#region Fields
		private static readonly Result success = new Result(SuccessCode, ResultSeverity.Success, "");
		private static readonly Result noDataFound = new Result(NoDataFoundCode, ResultSeverity.Warning, "No data found.");
		#endregion

		#region Properties
		/// <summary>The operation went well (one shared instance: results are not changed once made).</summary>
		public static Result Success { get { return success; } }

		/// <summary>Nothing was found.</summary>
		public static Result NoDataFound { get { return noDataFound; } }

		public long Code { get; private set; }
		public ResultSeverity Severity { get; private set; }
		public string Description { get; private set; }
		public object Source { get; private set; }

		public bool IsSuccess { get { return Severity == ResultSeverity.Success || Severity == ResultSeverity.Information; } }
		public bool HasFailed { get { return Severity == ResultSeverity.Error || Severity == ResultSeverity.Invalid; } }
		public bool IsNoDataFound { get { return Code == NoDataFoundCode; } }
		#endregion

		#region Methods
		/// <summary>
		/// Throws a ResultException when the result has failed.
		/// </summary>
		public void Assert()
		{
			if (HasFailed)
				throw new ResultException(this);
		}

		/// <summary>
		/// The worse of two results wins; a success adds nothing.
		/// </summary>
		public static Result operator +(Result a, Result b)
		{
			if (a == null) return b;
			if (b == null) return a;
			return b.Severity > a.Severity ? b : a;
		}

		public override string ToString()
		{
			return Description;
		}
		#endregion
	}

	/// <summary>
	/// An exception carrying a failed result.
	/// </summary>
	public class ResultException : Exception
	{
		public ResultException(Result result) : base(result == null ? "" : result.Description)
		{
			Result = result;
		}

		public Result Result { get; private set; }
	}
}
