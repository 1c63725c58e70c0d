// Stand-in for the Welririx framework (its assemblies are not in the repository): query operands named by
// common IDs ("SystemLicense.Code" in product family "MetaData"), turned into SQL with their values as parameters.
using System;
using System.Collections;
using System.Collections.Generic;
using Welririx.Core;

namespace Welririx.Core.Data
{
	#region ComparisonOperator
	/// <summary>
	/// How an operand compares a column with a value.
	/// </summary>
	public enum ComparisonOperator
	{
		Equal,
		NotEqual,
		GreaterThanOrEqualTo,
		LessThanOrEqualTo,
		Like,
		NotLike
	}
	#endregion

	#region ProductFamilyAndTable
	/// <summary>
	/// The product family and table an operand belongs to.
	/// </summary>
	public class ProductFamilyAndTable
	{
		public string sProductFamily;
		public string sTable;
	}
	#endregion

	/// <summary>
	/// One operand of a query: a column named by product family and qualified common ID ("Table.Column",
	/// or "Table.Reference.Column" such as "CheckConstraint.Table.Key"), used as a select column, a sort
	/// column (with a direction) or a condition (with an operator and a value).
	/// </summary>
	public class IDOperativeByCommonID
	{
		#region Construction
		public IDOperativeByCommonID(string productFamily, string qualifiedCommonID)
		{
			if (string.IsNullOrEmpty(qualifiedCommonID) || qualifiedCommonID.IndexOf('.') < 1)
				throw new ArgumentException("A qualified common ID has the form Table.Column: " + qualifiedCommonID);
			ProductFamily = productFamily;
			QualifiedCommonID = qualifiedCommonID;
			int dot = qualifiedCommonID.IndexOf('.');
			TableCommonID = qualifiedCommonID.Substring(0, dot);
			PropertyPath = qualifiedCommonID.Substring(dot + 1);
			ProductFamilyAndTableArray = new ProductFamilyAndTable[] { new ProductFamilyAndTable { sProductFamily = productFamily, sTable = TableCommonID } };
		}

		public IDOperativeByCommonID(string productFamily, string qualifiedCommonID, OrderByDirection direction) : this(productFamily, qualifiedCommonID)
		{
			Direction = direction;
		}

		public IDOperativeByCommonID(string productFamily, string qualifiedCommonID, ComparisonOperator op, object value) : this(productFamily, qualifiedCommonID)
		{
			Operator = op;
			Value = value;
			IsCondition = true;
		}
		#endregion

		#region Properties
		public string ProductFamily { get; private set; }
		public string QualifiedCommonID { get; private set; }
		/// <summary>The first part of the qualified common ID: the table ("CheckConstraint").</summary>
		public string TableCommonID { get; private set; }
		/// <summary>The rest of the qualified common ID: the property path in the table ("Table.Key").</summary>
		public string PropertyPath { get; private set; }
		public ProductFamilyAndTable[] ProductFamilyAndTableArray { get; private set; }
		public OrderByDirection Direction { get; private set; }
		public ComparisonOperator Operator { get; private set; }
		public object Value { get; private set; }
		/// <summary>The operand was made with an operator and a value.</summary>
		public bool IsCondition { get; private set; }
		#endregion

		#region Methods
		/// <summary>
		/// The condition on the given column expression, its value added to values as parameter @pN
		/// (N = its index); a null value compares with IS [NOT] NULL.
		/// </summary>
		public string ToSql(string column, IList<object> values)
		{
			object value = Value is char ? Value.ToString() : Value;
			if (value == null || value is DBNull)
			{
				if (Operator == ComparisonOperator.Equal)
					return column + " IS NULL";
				if (Operator == ComparisonOperator.NotEqual)
					return column + " IS NOT NULL";
			}
			string sql = column + " " + OperatorSql(Operator) + " @p" + values.Count;
			values.Add(value);
			return sql;
		}

		/// <summary>
		/// The SQL of an operator.
		/// </summary>
		public static string OperatorSql(ComparisonOperator op)
		{
			switch (op)
			{
				case ComparisonOperator.Equal: return "=";
				case ComparisonOperator.NotEqual: return "<>";
				case ComparisonOperator.GreaterThanOrEqualTo: return ">=";
				case ComparisonOperator.LessThanOrEqualTo: return "<=";
				case ComparisonOperator.Like: return "LIKE";
				case ComparisonOperator.NotLike: return "NOT LIKE";
			}
			throw new ArgumentOutOfRangeException("op");
		}

		public override string ToString()
		{
			return ProductFamily + ":" + QualifiedCommonID + (IsCondition ? " " + OperatorSql(Operator) + " " + Value : "");
		}
		#endregion
	}

	/// <summary>
	/// A list of operands (select columns, conditions joined with AND, or sort columns).
	/// </summary>
	public class DBOperativeCollection : IEnumerable
	{
		#region Fields
		private readonly List<IDOperativeByCommonID> items = new List<IDOperativeByCommonID>();
		#endregion

		#region Properties
		public int Count { get { return items.Count; } }

		public IDOperativeByCommonID this[int index] { get { return items[index]; } }
		#endregion

		#region Methods
		public void Add(IDOperativeByCommonID operative)
		{
			items.Add(operative);
		}

		public void Clear()
		{
			items.Clear();
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}
		#endregion
	}
}
