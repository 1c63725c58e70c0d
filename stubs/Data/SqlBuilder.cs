// Stand-in for the Welririx framework (its assemblies are not in the repository): a SELECT built from
// operands named by common IDs, run on the provider's database.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Npgsql;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Core.Data
{
	/// <summary>
	/// Builds and runs "SELECT columns FROM tables WHERE conditions ORDER BY columns".
	/// A common ID maps to a physical name: by MapName if it was given one; else through the storage map of the
	/// component class Welririx.[family].[table] ("MetaData", "CheckConstraint.Table.Key": METADATA.DBCHECKCONSTRAINT,
	/// TABLEKEY); else by name ("LogInfo.ReportedError": METADATA.LOGINFO, REPORTEDERROR; a dotted path is joined).
	/// Result columns are named by their qualified common IDs.
	/// </summary>
	public class SqlBuilder
	{
		#region Fields
		private static readonly Dictionary<string, string> names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private static readonly Dictionary<string, ComponentMap> maps = new Dictionary<string, ComponentMap>(StringComparer.OrdinalIgnoreCase);
		private readonly IProvider provider;
		private readonly List<IDOperativeByCommonID> selects = new List<IDOperativeByCommonID>();
		private readonly List<IDOperativeByCommonID> wheres = new List<IDOperativeByCommonID>();
		private readonly List<IDOperativeByCommonID> orders = new List<IDOperativeByCommonID>();
		#endregion

		#region Construction
		public SqlBuilder(IProvider provider)
		{
			this.provider = provider;
		}
		#endregion

		#region Name mapping
		/// <summary>
		/// Gives a table common ID ("SystemLicense") or a qualified column common ID ("SystemLicense.Code") of a
		/// product family its physical name ("METADATA.DBSYSTEMLICENSE", "LICENSECODE").
		/// </summary>
		public static void MapName(string productFamily, string commonID, string physicalName)
		{
			lock (names)
				names[productFamily + ":" + commonID] = physicalName;
		}

		/// <summary>
		/// The schema-qualified physical name of a table of a product family.
		/// </summary>
		public static string TableName(string productFamily, string tableCommonID)
		{
			string name;
			lock (names)
				if (names.TryGetValue(productFamily + ":" + tableCommonID, out name))
					return name;
			ComponentMap map = FindMap(productFamily, tableCommonID);
			return map != null ? map.Table : (productFamily + "." + tableCommonID).ToUpperInvariant();
		}

		/// <summary>
		/// The physical column name of a qualified common ID ("Table.Column" or "Table.Reference.Column").
		/// </summary>
		public static string ColumnName(string productFamily, string qualifiedCommonID)
		{
			string name;
			lock (names)
				if (names.TryGetValue(productFamily + ":" + qualifiedCommonID, out name))
					return name;
			int dot = qualifiedCommonID.IndexOf('.');
			string path = qualifiedCommonID.Substring(dot + 1);
			ComponentMap map = FindMap(productFamily, qualifiedCommonID.Substring(0, dot));
			return (map == null ? null : map.ColumnOf(path)) ?? path.Replace(".", "").ToUpperInvariant();
		}

		/// <summary>
		/// The storage map of the component class Welririx.[productFamily].[tableCommonID], or null when there is none.
		/// </summary>
		private static ComponentMap FindMap(string productFamily, string tableCommonID)
		{
			string className = "Welririx." + productFamily + "." + tableCommonID;
			ComponentMap map;
			lock (maps)
				if (maps.TryGetValue(className, out map))
					return map;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.IsDynamic ? null : assembly.GetType(className, false, true);
				if (type != null && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
				{
					map = ((Component)Activator.CreateInstance(type)).StorageMap;
					break;
				}
			}
			lock (maps)
				maps[className] = map;
			return map;
		}

		/// <summary>
		/// The column of an operand, qualified by its table.
		/// </summary>
		public static string ColumnExpression(IDOperativeByCommonID operative)
		{
			return TableName(operative.ProductFamily, operative.TableCommonID) + "." + ColumnName(operative.ProductFamily, operative.QualifiedCommonID);
		}
		#endregion

		#region Properties
		/// <summary>The values of the parameters @p0, @p1, ... of Sql, in order (filled by Sql).</summary>
		public List<object> Values { get; private set; }

		/// <summary>The SELECT statement built from the operands.</summary>
		public string Sql
		{
			get
			{
				Values = new List<object>();
				List<string> tables = selects.Concat(wheres).Concat(orders)
					.Select(o => TableName(o.ProductFamily, o.TableCommonID)).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
				if (tables.Count == 0)
					throw new InvalidOperationException("The query names no column.");
				string sql = "SELECT " + (selects.Count == 0 ? "*" : string.Join(", ", selects.Select(o => ColumnExpression(o) + " AS \"" + o.QualifiedCommonID + "\"")))
					+ " FROM " + string.Join(", ", tables);
				if (wheres.Count > 0)
					sql += " WHERE " + string.Join(" AND ", wheres.Select(o => o.ToSql(ColumnExpression(o), Values)));
				if (orders.Count > 0)
					sql += " ORDER BY " + string.Join(", ", orders.Select(o => ColumnExpression(o) + (o.Direction == OrderByDirection.Descending ? " DESC" : " ASC")));
				return sql;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Starts a new query: forgets all operands.
		/// </summary>
		public void InitializeQuery()
		{
			selects.Clear();
			wheres.Clear();
			orders.Clear();
		}

		/// <summary>
		/// The columns the query returns (in this order).
		/// </summary>
		public void SetAllSelectColumns(DBOperativeCollection columns)
		{
			selects.Clear();
			foreach (IDOperativeByCommonID column in columns)
				selects.Add(column);
		}

		/// <summary>
		/// Adds the conditions (joined with AND).
		/// </summary>
		public void AddWhere(DBOperativeCollection conditions)
		{
			foreach (IDOperativeByCommonID condition in conditions)
			{
				if (!condition.IsCondition)
					throw new ArgumentException("The operand has no operator: " + condition);
				wheres.Add(condition);
			}
		}

		/// <summary>
		/// Sorts by a column, ascending.
		/// </summary>
		public Result AddOrderBy(string productFamily, string qualifiedCommonID)
		{
			return AddOrderBy(productFamily, qualifiedCommonID, OrderByDirection.Ascending);
		}

		/// <summary>
		/// Sorts by a column in the given direction.
		/// </summary>
		public Result AddOrderBy(string productFamily, string qualifiedCommonID, OrderByDirection direction)
		{
			Result result = Result.Success;
			if (string.IsNullOrEmpty(qualifiedCommonID) || qualifiedCommonID.IndexOf('.') < 1)
				result += new Result(-1, ResultSeverity.Error, "Cannot sort by '" + qualifiedCommonID + "': a qualified common ID has the form Table.Column.");
			else
				orders.Add(new IDOperativeByCommonID(productFamily, qualifiedCommonID, direction));
			return result;
		}

		/// <summary>
		/// Runs the query; the pager holds its rows as one table. NoDataFound is not reported: an empty
		/// table is a success.
		/// </summary>
		public Result ExecuteSql(out DataSetPager pager)
		{
			Result result = Result.Success;
			pager = null;
			string sql = "";
			try
			{
				sql = Sql;
				DataTablePager table = new DataTablePager();
				using (NpgsqlConnection connection = new NpgsqlConnection(provider.ConnectionString))
				using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
				{
					for (int i = 0; i < Values.Count; i++)
						command.Parameters.AddWithValue("p" + i, DataServices.ParameterValue(Values[i]));
					connection.Open();
					using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command))
						adapter.Fill(table);
				}
				pager = new DataSetPager();
				pager.Tables.Add(table);
			}
			catch (Exception exception) when (exception is NpgsqlException || exception is InvalidOperationException || exception is ArgumentException)
			{
				result += DataServices.DatabaseError(exception, sql);
			}
			return result;
		}
		#endregion
	}

	#region DataSetPager
	/// <summary>
	/// The result of a query: its tables.
	/// </summary>
	public class DataSetPager
	{
		public DataSetPager()
		{
			Tables = new DataTablePagerCollection();
		}

		public DataTablePagerCollection Tables { get; private set; }
	}

	/// <summary>
	/// The tables of a DataSetPager.
	/// </summary>
	public class DataTablePagerCollection : IEnumerable
	{
		private readonly List<DataTablePager> tables = new List<DataTablePager>();

		public int Count { get { return tables.Count; } }

		public DataTablePager this[int index] { get { return tables[index]; } }

		public void Add(DataTablePager table)
		{
			tables.Add(table);
		}

		public IEnumerator GetEnumerator()
		{
			return tables.GetEnumerator();
		}
	}

	/// <summary>
	/// The rows of one query result: a DataTable whose columns are named by qualified common IDs.
	/// </summary>
	public class DataTablePager : DataTable
	{
	}
	#endregion
}
