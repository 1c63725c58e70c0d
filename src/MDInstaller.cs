using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Npgsql;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.MetaData
{
	/// <summary>
	/// Turns the metadata of tables into PostgreSQL objects, imports product-family definitions and keeps the one
	/// installer lock. Every statement run on the database is written to the LogInfo change log with its outcome
	/// ("Success", "Warning: ..." or "Error: ...").
	/// Names of the generated objects: the schema is the product family's name, lower-cased, with every character other
	/// than a letter, digit or underscore replaced by "_"; tables, columns, constraints and indices carry their metadata
	/// names, lower-cased (so unquoted SQL such as SELECT * FROM orders.customer reaches them).
	/// </summary>
	public class MDInstaller
	{
		#region Constants
		/// <summary>The import was asked for no product family.</summary>
		public const long NoProductFamiliesCode = -31009;
		/// <summary>Another user holds the installer lock.</summary>
		public const long LockedCode = -31001;
		/// <summary>A statement or a metadata read failed.</summary>
		public const long FailedCode = -31002;

		/// <summary>The change log and the installer lock (schema METADATA).</summary>
		public const string LogTable = "METADATA.LOGINFO";
		public const string LockTable = "METADATA.INSTALLERLOCK";

		/// <summary>The folder under the web root holding one folder of definitions per product family.</summary>
		public const string DeploymentFolder = "Deployment Files/ProductFamilies";
		/// <summary>The schema of the Schema Manager's own tables; no family is generated into it.</summary>
		public const string MetaDataSchema = "metadata";

		private const string TableClass = "Welririx.MetaData.Table";
		private const string ProductFamilyClass = "Welririx.MetaData.ProductFamily";
		private const string ColumnConstraintLinkCollectionClass = "Welririx.MetaData.ColumnConstraintLinkCollection";
		/// <summary>The key of the row meaning "no domain" / "no column".</summary>
		private const int NullKey = 1;
		#endregion

		#region Types
		/// <summary>
		/// A constraint or index as the metadata wants it: its signature is compared with the one read from the catalogue.
		/// </summary>
		private sealed class DbObject
		{
			public string Name;
			public string Signature;
			public string CreateSql;
			public bool IsIndex;
		}
		#endregion

		#region Fields
		/// <summary>The key of the first log row this instance wrote (0 before any).</summary>
		private int startingLogKey;
		/// <summary>The user whose installer lock this instance took (null when it holds none).</summary>
		private string lockHolder;
		/// <summary>The notices the server sent for the statement being run.</summary>
		private readonly List<string> notices = new List<string>();
		#endregion

		#region Construction
		public MDInstaller()
		{
		}
		#endregion

		#region Lock
		/// <summary>
		/// Takes the installer lock for the user. Fails, naming the holder, when another user holds it.
		/// </summary>
		public Result Lock(string userName, IProvider provider)
		{
			return TakeLock(userName, provider, false);
		}

		/// <summary>
		/// Takes the installer lock for the user even when another user holds it (a warning row records the take-over).
		/// </summary>
		public Result StealLock(string userName, IProvider provider)
		{
			return TakeLock(userName, provider, true);
		}

		/// <summary>
		/// Releases the lock this instance took; a lock held by anyone else is left alone.
		/// </summary>
		public void UnLock(IProvider provider)
		{
			if (lockHolder == null)
				return;
			using (NpgsqlConnection connection = Open(provider))
			using (NpgsqlCommand command = Provider.NewCommand(connection, null, "DELETE FROM " + LockTable + " WHERE USERNAME = @p0", lockHolder))
			{
				command.ExecuteNonQuery();
			}
			lockHolder = null;
		}

		private Result TakeLock(string userName, IProvider provider, bool steal)
		{
			Result result = Result.Success;
			string holder = null;
			DateTime since = DateTime.MinValue;
			using (NpgsqlConnection connection = Open(provider))
			using (NpgsqlTransaction transaction = connection.BeginTransaction())
			{
				Provider.NewCommand(connection, transaction, "LOCK TABLE " + LockTable + " IN EXCLUSIVE MODE").ExecuteNonQuery();
				using (NpgsqlDataReader reader = Provider.NewCommand(connection, transaction,
					"SELECT USERNAME, LOCKDTTM FROM " + LockTable + " ORDER BY LOCKDTTM LIMIT 1").ExecuteReader())
				{
					if (reader.Read())
					{
						holder = reader.GetString(0);
						since = reader.GetDateTime(1);
					}
				}
				bool other = holder != null && !string.Equals(holder, userName, StringComparison.OrdinalIgnoreCase);
				if (other && !steal)
				{
					result = new Result(LockedCode, ResultSeverity.Error, "The installer is locked by " + holder + " since " +
						since.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) + ".");
				}
				else
				{
					Provider.NewCommand(connection, transaction, "DELETE FROM " + LockTable).ExecuteNonQuery();
					Provider.NewCommand(connection, transaction, "INSERT INTO " + LockTable + " (USERNAME, LOCKDTTM) VALUES (@p0, @p1)",
						userName, DateTime.Now).ExecuteNonQuery();
					lockHolder = userName;
				}
				transaction.Commit();
				if (other && steal)
					WriteLog(provider, "Warning: the installer lock held by " + holder + " was taken over by " + userName + ".", "");
			}
			return result;
		}
		#endregion

		#region Log
		/// <summary>
		/// The key of the first log row of this instance's run; before any run, the key the next log row will get.
		/// </summary>
		public void GetStartingLogKey(out int logKey)
		{
			logKey = startingLogKey;
			if (logKey > 0)
				return;
			using (NpgsqlConnection connection = Open(null))
			using (NpgsqlCommand command = Provider.NewCommand(connection, null, "SELECT COALESCE(MAX(LOGKEY), 0) + 1 FROM " + LogTable))
			{
				logKey = Convert.ToInt32(command.ExecuteScalar());
			}
		}

		/// <summary>
		/// Writes one row of the change log (on a connection of its own, so that it stays when a run rolls back).
		/// </summary>
		private void WriteLog(IProvider provider, string outcome, string statement)
		{
			using (NpgsqlConnection connection = Open(provider))
			using (NpgsqlCommand command = Provider.NewCommand(connection, null,
				"INSERT INTO " + LogTable + " (REPORTEDERROR, SQLSTATEMENT, ADDBY, ADDDTTM) VALUES (@p0, @p1, @p2, @p3) RETURNING LOGKEY",
				outcome, statement, AccessUser.Current.UserName, DateTime.Now))
			{
				int key = Convert.ToInt32(command.ExecuteScalar());
				if (startingLogKey == 0)
					startingLogKey = key;
			}
		}

		/// <summary>
		/// Runs one statement and logs it: "Success", "Warning: " with the server's notices, or "Error: " with its message.
		/// </summary>
		private Result Execute(NpgsqlConnection connection, IProvider provider, string sql)
		{
			Result result = Result.Success;
			string outcome;
			notices.Clear();
			try
			{
				using (NpgsqlCommand command = Provider.NewCommand(connection, null, sql))
				{
					command.ExecuteNonQuery();
				}
				outcome = notices.Count == 0 ? "Success" : "Warning: " + string.Join(" ", notices);
			}
			catch (PostgresException exception)
			{
				outcome = "Error: " + exception.MessageText;
				result = new Result(FailedCode, ResultSeverity.Error, outcome + " (" + sql + ")");
			}
			WriteLog(provider, outcome, sql);
			return result;
		}

		/// <summary>
		/// Logs a failure that is not a statement (a table that cannot be read, a family without definitions).
		/// </summary>
		private Result Fail(IProvider provider, string message, string statement)
		{
			WriteLog(provider, "Error: " + message, statement);
			return new Result(FailedCode, ResultSeverity.Error, "Error: " + message);
		}
		#endregion

		#region Generation
		/// <summary>
		/// Creates the table with the key, or alters it to match its metadata; force drops and re-creates it.
		/// </summary>
		public Result CreateDBAlterationAndProcess(int tableKey, bool force, IProvider provider, object arg)
		{
			return Generate(new List<int> { tableKey }, force, provider);
		}

		/// <summary>
		/// Creates or alters every table of the product family (foreign keys after all the tables).
		/// </summary>
		public Result CreateDBAlterationAndProcessForAProductFamily(int productFamilyKey, bool force, IProvider provider, object arg)
		{
			IProductFamily family = (IProductFamily)ServerApplication.NewComponent(ProductFamilyClass, null, AccessUser.Current);
			family.PrimaryKey = productFamilyKey;
			Result result = family.LoadByKey();
			if (!result.IsSuccess)
				return Fail(provider, "product family " + productFamilyKey + " cannot be read: " + result.Description, "");
			List<int> keys = new List<int>();
			foreach (ITable table in family.Tables)
				keys.Add(table.Key);
			return Generate(keys, force, provider);
		}

		/// <summary>
		/// Generates the tables, then their foreign keys (so that tables of one family may refer to each other). Table 1,
		/// the "no table" that owns the domains, is no table of the database.
		/// </summary>
		private Result Generate(List<int> tableKeys, bool force, IProvider provider)
		{
			Result result = Result.Success;
			List<ITable> done = new List<ITable>();
			try
			{
				using (NpgsqlConnection connection = Open(provider))
				{
					connection.Notice += (sender, e) => notices.Add(e.Notice.MessageText);
					foreach (int key in tableKeys.Where(key => key > NullKey))
					{
						ITable table = (ITable)ServerApplication.NewComponent(TableClass, null, AccessUser.Current);
						table.PrimaryKey = key;
						Result loaded = table.LoadByKey();
						if (!loaded.IsSuccess)
						{
							result += Fail(provider, "table " + key + " cannot be read: " + loaded.Description, "");
							continue;
						}
						Result generated = GenerateTable(connection, provider, table, force);
						result += generated;
						if (generated.IsSuccess)
							done.Add(table);
					}
					foreach (ITable table in done)
						result += Synchronise(connection, provider, table, true);
					// A forced re-creation drops (CASCADE) the foreign keys of the tables that refer to it: they are made again.
					if (force)
						foreach (ITable table in ReferencingTables(connection, done))
							result += Synchronise(connection, provider, table, true);
				}
			}
			catch (NpgsqlException exception)
			{
				result += Fail(provider, exception.Message, "");
			}
			return result;
		}

		/// <summary>
		/// The tables of the database, other than these, that have foreign keys to these tables.
		/// </summary>
		private static List<ITable> ReferencingTables(NpgsqlConnection connection, List<ITable> tables)
		{
			List<ITable> referencing = new List<ITable>();
			foreach (ITable table in tables)
			{
				IColumnConstraintLinkCollection links = (IColumnConstraintLinkCollection)ServerApplication.NewComponent(
					ColumnConstraintLinkCollectionClass, null, AccessUser.Current);
				links.LoadReferencingLinks(table.Key);
				foreach (IColumnConstraintLink link in links)
				{
					ITable other = link.Column.Table;
					if (!tables.Concat(referencing).Any(known => known.Key == other.Key)
						&& Query(connection, "SELECT to_regclass(@p0)::text", QualifiedName(other))[0][0] != null)
						referencing.Add(other);
				}
			}
			return referencing;
		}

		/// <summary>
		/// Creates (or alters) one table with its columns, then its primary and unique keys, checks and indices.
		/// </summary>
		private Result GenerateTable(NpgsqlConnection connection, IProvider provider, ITable table, bool force)
		{
			Result result = Result.Success;
			string schema = SchemaOf(table);
			string name = QualifiedName(table);
			if (schema == MetaDataSchema)
				return Fail(provider, "schema " + MetaDataSchema + " holds the Schema Manager's own tables; table " + table.Name + " is not generated into it", "");

			List<IColumn> columns = table.Columns.Cast<IColumn>().ToList();
			IColumn untyped = columns.FirstOrDefault(column => TypeOf(column) == null);
			if (untyped != null)
				return Fail(provider, "column " + NameOf(untyped) + " of " + name + " has no PostgreSQL type for " + EffectiveColumn(untyped).SqlType, "");

			if (Query(connection, "SELECT 1 FROM pg_namespace WHERE nspname = @p0", schema).Count == 0)
				result += Execute(connection, provider, "CREATE SCHEMA " + Quote(schema));
			bool exists = Query(connection, "SELECT to_regclass(@p0)::text", name)[0][0] != null;
			if (exists && force)
			{
				result += Execute(connection, provider, "DROP TABLE " + name + " CASCADE");
				exists = false;
			}
			if (!result.IsSuccess)
				return result;

			string identity = IdentityColumn(table);
			IConstraint primaryKey = PrimaryKeyOf(table);
			List<string> keyColumns = primaryKey == null ? new List<string>() : ConstraintColumns(primaryKey, false);
			if (!exists)
			{
				List<string> definitions = new List<string>();
				foreach (IColumn column in columns)
				{
					string type = TypeOf(column);
					string definition = Quote(NameOf(column)) + " " + type;
					if (NameOf(column) == identity)
						definition += " " + IdentityClause(table);
					else if (DefaultOf(column, type) != null)
						definition += " DEFAULT " + DefaultOf(column, type);
					if (IsNotNull(column) || keyColumns.Contains(NameOf(column)))
						definition += " NOT NULL";
					definitions.Add(definition);
				}
				result += Execute(connection, provider, "CREATE TABLE " + name + " (\n\t" + string.Join(",\n\t", definitions) + "\n)");
			}
			else
			{
				result += AlterColumns(connection, provider, table, columns, identity, keyColumns);
			}
			if (result.IsSuccess)
				result += Synchronise(connection, provider, table, false);
			return result;
		}

		/// <summary>
		/// Adds the missing columns and alters type, nullability, default and identity where they differ. Columns that the
		/// metadata does not name are kept (a warning row says so).
		/// </summary>
		private Result AlterColumns(NpgsqlConnection connection, IProvider provider, ITable table, List<IColumn> columns, string identity,
			List<string> keyColumns)
		{
			Result result = Result.Success;
			string name = QualifiedName(table);
			Dictionary<string, object[]> existing = Query(connection,
				"SELECT a.attname, format_type(a.atttypid, a.atttypmod), a.attnotnull, pg_get_expr(d.adbin, d.adrelid), a.attidentity::text " +
				"FROM pg_attribute a LEFT JOIN pg_attrdef d ON d.adrelid = a.attrelid AND d.adnum = a.attnum " +
				"WHERE a.attrelid = to_regclass(@p0) AND a.attnum > 0 AND NOT a.attisdropped ORDER BY a.attnum", name)
				.ToDictionary(row => (string)row[0]);
			string alter = "ALTER TABLE " + name + " ";
			foreach (IColumn column in columns)
			{
				string columnName = NameOf(column);
				string type = TypeOf(column);
				string defaultValue = columnName == identity ? null : DefaultOf(column, type);
				bool notNull = IsNotNull(column) || keyColumns.Contains(columnName) || columnName == identity;
				string quoted = Quote(columnName);
				object[] current;
				if (!existing.TryGetValue(columnName, out current))
				{
					string definition = quoted + " " + type + (columnName == identity ? " " + IdentityClause(table) : "") +
						(defaultValue != null ? " DEFAULT " + defaultValue : "") + (notNull ? " NOT NULL" : "");
					result += Execute(connection, provider, alter + "ADD COLUMN " + definition);
					continue;
				}
				existing.Remove(columnName);
				if ((string)current[1] != type)
					result += Execute(connection, provider, alter + "ALTER COLUMN " + quoted + " TYPE " + type + " USING " + quoted + "::" + type);
				bool hasIdentity = (string)current[4] != "";
				if (columnName == identity && !hasIdentity)
				{
					if (current[3] != null)
						result += Execute(connection, provider, alter + "ALTER COLUMN " + quoted + " DROP DEFAULT");
					result += Execute(connection, provider, alter + "ALTER COLUMN " + quoted + " ADD " + IdentityClause(table));
				}
				else if (columnName != identity && hasIdentity)
				{
					result += Execute(connection, provider, alter + "ALTER COLUMN " + quoted + " DROP IDENTITY");
				}
				if (columnName != identity && NormalDefault(defaultValue) != NormalDefault((string)current[3]))
					result += Execute(connection, provider, alter + "ALTER COLUMN " + quoted +
						(defaultValue == null ? " DROP DEFAULT" : " SET DEFAULT " + defaultValue));
				if (notNull != (bool)current[2])
					result += Execute(connection, provider, alter + "ALTER COLUMN " + quoted + (notNull ? " SET NOT NULL" : " DROP NOT NULL"));
			}
			foreach (string extra in existing.Keys)
				WriteLog(provider, "Warning: column " + extra + " of " + name + " is not in the metadata and was kept; generate with force to re-create the table.", "");
			return result;
		}

		/// <summary>
		/// Makes the table's constraints and indices match the metadata: the foreign keys (foreignKeys true) or else the
		/// primary and unique keys, checks and indices. What differs is dropped and created again; what the metadata no
		/// longer has is dropped.
		/// </summary>
		private Result Synchronise(NpgsqlConnection connection, IProvider provider, ITable table, bool foreignKeys)
		{
			Result result = Result.Success;
			string name = QualifiedName(table);
			List<DbObject> wanted = foreignKeys ? ForeignKeys(table) : KeysChecksAndIndices(table);
			Dictionary<string, DbObject> existing = new Dictionary<string, DbObject>();
			foreach (object[] row in Query(connection,
				"SELECT c.conname::text, c.contype::text, " +
				"(SELECT string_agg(a.attname, ',' ORDER BY k.o) FROM unnest(c.conkey) WITH ORDINALITY k(n, o) JOIN pg_attribute a ON a.attrelid = c.conrelid AND a.attnum = k.n), " +
				"(SELECT n.nspname || '.' || r.relname FROM pg_class r JOIN pg_namespace n ON n.oid = r.relnamespace WHERE r.oid = c.confrelid), " +
				"(SELECT string_agg(a.attname, ',' ORDER BY k.o) FROM unnest(c.confkey) WITH ORDINALITY k(n, o) JOIN pg_attribute a ON a.attrelid = c.confrelid AND a.attnum = k.n), " +
				"c.confdeltype::text, pg_get_constraintdef(c.oid) FROM pg_constraint c WHERE c.conrelid = to_regclass(@p0)", name))
			{
				string type = (string)row[1];
				if ((type == "f") != foreignKeys)
					continue;
				string signature = type == "c" ? "c:" + NormalCheck((string)row[6]) :
					type == "f" ? "f:" + row[2] + ">" + row[3] + "(" + row[4] + "):" + row[5] : type + ":" + row[2];
				existing[(string)row[0]] = new DbObject { Name = (string)row[0], Signature = signature };
			}
			if (!foreignKeys)
			{
				foreach (object[] row in Query(connection,
					"SELECT i.relname::text, x.indisunique, (SELECT string_agg(a.attname, ',' ORDER BY k.o) FROM unnest(x.indkey::int2[]) WITH ORDINALITY k(n, o) " +
					"JOIN pg_attribute a ON a.attrelid = x.indrelid AND a.attnum = k.n) FROM pg_index x JOIN pg_class i ON i.oid = x.indexrelid " +
					"WHERE x.indrelid = to_regclass(@p0) AND NOT EXISTS (SELECT 1 FROM pg_constraint c WHERE c.conindid = x.indexrelid " +
					"AND c.conrelid = x.indrelid AND c.contype IN ('p', 'u', 'x'))", name))
				{
					existing[(string)row[0]] = new DbObject { Name = (string)row[0], Signature = ((bool)row[1] ? "iu:" : "i:") + row[2], IsIndex = true };
				}
			}

			List<DbObject> current = wanted.Where(item => existing.ContainsKey(item.Name) && existing[item.Name].IsIndex == item.IsIndex &&
				(existing[item.Name].Signature == item.Signature || item.Signature.StartsWith("c:") && LastCreatedAs(connection, item))).ToList();
			foreach (DbObject old in existing.Values.Where(old => !current.Any(item => item.Name == old.Name)))
				result += Execute(connection, provider, old.IsIndex ? "DROP INDEX " + Quote(SchemaOf(table)) + "." + Quote(old.Name)
					: "ALTER TABLE " + name + " DROP CONSTRAINT " + Quote(old.Name));
			foreach (DbObject item in wanted.Except(current))
				result += Execute(connection, provider, item.CreateSql);
			return result;
		}

		/// <summary>
		/// True when the change log's last statement creating this check constraint is the one the metadata gives now
		/// (the server rewrites check expressions, e.g. BETWEEN, so its text alone cannot always be compared).
		/// </summary>
		private static bool LastCreatedAs(NpgsqlConnection connection, DbObject item)
		{
			string prefix = item.CreateSql.Substring(0, item.CreateSql.IndexOf(" CHECK (", StringComparison.Ordinal) + 8);
			List<object[]> rows = Query(connection, "SELECT SQLSTATEMENT FROM " + LogTable + " WHERE left(SQLSTATEMENT, @p0) = @p1 " +
				"AND REPORTEDERROR NOT LIKE 'Error%' ORDER BY LOGKEY DESC LIMIT 1", prefix.Length, prefix);
			return rows.Count == 1 && (string)rows[0][0] == item.CreateSql;
		}

		/// <summary>
		/// The primary and unique keys, check constraints and indices the metadata gives the table.
		/// </summary>
		private List<DbObject> KeysChecksAndIndices(ITable table)
		{
			List<DbObject> wanted = new List<DbObject>();
			string name = QualifiedName(table);
			foreach (IConstraint constraint in table.Constraints)
			{
				if (constraint.Type == ConstraintType.ForeignKey)
					continue;
				bool primary = constraint.Type == ConstraintType.PrimaryKey;
				List<string> columns = ConstraintColumns(constraint, false);
				wanted.Add(new DbObject
				{
					Name = Identifier(constraint.Name),
					Signature = (primary ? "p:" : "u:") + string.Join(",", columns),
					CreateSql = "ALTER TABLE " + name + " ADD CONSTRAINT " + Quote(Identifier(constraint.Name)) +
						(primary ? " PRIMARY KEY (" : " UNIQUE (") + QuoteList(columns) + ")"
				});
			}

			Dictionary<int, ICheckConstraint> checks = new Dictionary<int, ICheckConstraint>();
			foreach (ICheckConstraint check in table.CheckConstraints)
				checks[check.Key] = check;
			foreach (IColumn column in table.Columns)
				foreach (ICheckConstraint check in column.CheckConstraints)
					checks[check.Key] = check;
			foreach (ICheckConstraint check in checks.Values)
			{
				string expression = CheckExpression(check);
				if (expression == null)
					continue;
				wanted.Add(new DbObject
				{
					Name = Identifier(check.Name),
					Signature = "c:" + NormalCheck(expression),
					CreateSql = "ALTER TABLE " + name + " ADD CONSTRAINT " + Quote(Identifier(check.Name)) + " CHECK (" + expression + ")"
				});
			}

			foreach (IIndex index in table.Indices)
			{
				List<string> columns = index.ColumnIndexLinks.Cast<IColumnIndexLink>().OrderBy(link => link.ColumnOrder)
					.Select(link => NameOf(link.Column)).ToList();
				if (columns.Count == 0)
					continue;
				wanted.Add(new DbObject
				{
					Name = Identifier(index.Name),
					Signature = (index.IsUnique ? "iu:" : "i:") + string.Join(",", columns),
					CreateSql = "CREATE " + (index.IsUnique ? "UNIQUE " : "") + "INDEX " + Quote(Identifier(index.Name)) + " ON " + name +
						" (" + QuoteList(columns) + ")",
					IsIndex = true
				});
			}
			return wanted;
		}

		/// <summary>
		/// The foreign keys the metadata gives the table, each referring to the referenced columns' table.
		/// </summary>
		private List<DbObject> ForeignKeys(ITable table)
		{
			List<DbObject> wanted = new List<DbObject>();
			foreach (IConstraint constraint in table.Constraints)
			{
				if (constraint.Type != ConstraintType.ForeignKey)
					continue;
				List<IColumnConstraintLink> links = constraint.ColumnConstraintLinks.Cast<IColumnConstraintLink>().OrderBy(link => link.ColumnOrder).ToList();
				if (links.Count == 0)
					continue;
				List<string> columns = links.Select(link => NameOf(link.Column)).ToList();
				List<string> referenced = links.Select(link => NameOf(link.ReferencedColumn)).ToList();
				ITable target = links[0].ReferencedColumn.Table;
				string targetName = SchemaOf(target) + "." + Identifier(target.Name);
				string rule = constraint.DeleteRule.ToString().ToLowerInvariant();
				string action = rule == "cascade" ? "c" : rule == "setnull" ? "n" : rule == "setdefault" ? "d" : rule == "restrict" ? "r" : "a";
				string actionSql = action == "c" ? " ON DELETE CASCADE" : action == "n" ? " ON DELETE SET NULL" : action == "d" ? " ON DELETE SET DEFAULT" :
					action == "r" ? " ON DELETE RESTRICT" : "";
				wanted.Add(new DbObject
				{
					Name = Identifier(constraint.Name),
					Signature = "f:" + string.Join(",", columns) + ">" + targetName + "(" + string.Join(",", referenced) + "):" + action,
					CreateSql = "ALTER TABLE " + QualifiedName(table) + " ADD CONSTRAINT " + Quote(Identifier(constraint.Name)) + " FOREIGN KEY (" +
						QuoteList(columns) + ") REFERENCES " + QualifiedName(target) + " (" + QuoteList(referenced) + ")" + actionSql
				});
			}
			return wanted;
		}
		#endregion

		#region Metadata to SQL
		/// <summary>
		/// The column whose type, length, default and required flag count: its domain when it has one and no type of its own.
		/// </summary>
		private static IColumn EffectiveColumn(IColumn column)
		{
			IColumn domain = column.Domain;
			if (domain != null && domain.Key > NullKey && (column.SqlType == SqlDatabaseType.None || string.IsNullOrEmpty(column.Name)))
				return domain;
			return column;
		}

		private static string NameOf(IColumn column)
		{
			string name = column.Name;
			if (string.IsNullOrEmpty(name))
				name = EffectiveColumn(column).Name;
			return Identifier(name);
		}

		/// <summary>
		/// NOT NULL for a required column and for one whose stored "database accepts nulls" flag is 'N'.
		/// </summary>
		private static bool IsNotNull(IColumn column)
		{
			IColumn source = EffectiveColumn(column);
			return source.IsRequired || ((Component)source).GetOriginalDataValue("IsNullable") as string == "N";
		}

		/// <summary>
		/// The PostgreSQL type of a column, spelt as format_type gives it back (null when there is none).
		/// </summary>
		private static string TypeOf(IColumn column)
		{
			IColumn source = EffectiveColumn(column);
			int length = source.Length;
			int precision = source.DataPrecision;
			int scale = Math.Max(0, Math.Min(source.DataScale, precision));
			switch (source.SqlType)
			{
				case SqlDatabaseType.String: case SqlDatabaseType.VarChar: case SqlDatabaseType.LVarChar: case SqlDatabaseType.XLVarChar:
					return length > 0 ? "character varying(" + length + ")" : "text";
				case SqlDatabaseType.Char:
					return "character(" + Math.Max(length, 1) + ")";
				case SqlDatabaseType.Text: case SqlDatabaseType.Clob:
					return "text";
				case SqlDatabaseType.Blob:
					return "bytea";
				case SqlDatabaseType.Integer: case SqlDatabaseType.Serial:
					return "integer";
				case SqlDatabaseType.Number:
					return precision > 0 ? "numeric(" + precision + "," + scale + ")" : "numeric";
				case SqlDatabaseType.Float: case SqlDatabaseType.Double:
					return "double precision";
				case SqlDatabaseType.Date:
					return "date";
				case SqlDatabaseType.DateTime: case SqlDatabaseType.SmallDateTime:
					return "timestamp without time zone";
			}
			return null;
		}

		/// <summary>
		/// The DEFAULT expression of a column (null for none): a literal in quotes, a number as it is, the
		/// current date or time for the usual "now" spellings.
		/// </summary>
		private static string DefaultOf(IColumn column, string type)
		{
			string value = (EffectiveColumn(column).DefaultValue ?? "").Trim();
			if (value.Length == 0)
				return null;
			string upper = value.ToUpperInvariant();
			if (upper == "GETDATE()" || upper == "SYSDATE" || upper == "NOW()" || upper == "CURRENT_TIMESTAMP" || upper == "GETUTCDATE()" || upper == "CURRENT_DATE")
				return type == "date" ? "CURRENT_DATE" : "CURRENT_TIMESTAMP";
			if (value.StartsWith("'"))
				return value;
			double number;
			if ((type.StartsWith("numeric") || type == "integer" || type == "double precision")
				&& double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				return value;
			return "'" + value.Replace("'", "''") + "'";
		}

		/// <summary>
		/// The column of a single-column primary key with an identity seed, or of type Serial, fills itself (null if none).
		/// </summary>
		private static string IdentityColumn(ITable table)
		{
			foreach (IColumn column in table.Columns)
				if (EffectiveColumn(column).SqlType == SqlDatabaseType.Serial)
					return NameOf(column);
			IConstraint key = PrimaryKeyOf(table);
			if (key == null || key.IdentitySeed <= 0)
				return null;
			List<IColumnConstraintLink> links = key.ColumnConstraintLinks.Cast<IColumnConstraintLink>().ToList();
			if (links.Count != 1)
				return null;
			return TypeOf(links[0].Column) == "integer" ? NameOf(links[0].Column) : null;
		}

		private static string IdentityClause(ITable table)
		{
			IConstraint key = PrimaryKeyOf(table);
			int seed = key != null && key.IdentitySeed > 0 ? key.IdentitySeed : 1;
			int step = key != null && key.IdentityStep != 0 ? key.IdentityStep : 1;
			return "GENERATED BY DEFAULT AS IDENTITY (START WITH " + seed + " INCREMENT BY " + step + ")";
		}

		private static IConstraint PrimaryKeyOf(ITable table)
		{
			return table.Constraints.Cast<IConstraint>().FirstOrDefault(constraint => constraint.Type == ConstraintType.PrimaryKey);
		}

		private static List<string> ConstraintColumns(IConstraint constraint, bool referenced)
		{
			return constraint.ColumnConstraintLinks.Cast<IColumnConstraintLink>().OrderBy(link => link.ColumnOrder)
				.Select(link => NameOf(referenced ? link.ReferencedColumn : link.Column)).ToList();
		}

		/// <summary>
		/// The expression of a check constraint: its statement, or else "column IN (the enumeration's values)".
		/// </summary>
		private static string CheckExpression(ICheckConstraint check)
		{
			if (!string.IsNullOrWhiteSpace(check.CheckStatement))
				return check.CheckStatement.Trim();
			IEnumerationGrouping grouping = check.EnumerationGrouping;
			if (grouping == null || (int)grouping.PrimaryKey <= NullKey || check.Column == null || check.Column.Key <= NullKey)
				return null;
			List<string> values = grouping.EnumerationItems.Cast<IEnumerationItem>()
				.Select(item => "'" + (item.EnumItemVal ?? "").Replace("'", "''") + "'").ToList();
			return values.Count == 0 ? null : Quote(NameOf(check.Column)) + " IN (" + string.Join(", ", values) + ")";
		}
		#endregion

		#region Names and comparison
		/// <summary>
		/// The schema of a table: its product family's name, lower-cased, other characters than letters, digits and "_" as "_".
		/// </summary>
		private static string SchemaOf(ITable table)
		{
			return Regex.Replace(Identifier(table.ProductFamily.Name), "[^a-z0-9_]", "_");
		}

		private static string QualifiedName(ITable table)
		{
			return Quote(SchemaOf(table)) + "." + Quote(Identifier(table.Name));
		}

		private static string Identifier(string name)
		{
			return (name ?? "").Trim().ToLowerInvariant();
		}

		private static string Quote(string identifier)
		{
			return "\"" + identifier.Replace("\"", "\"\"") + "\"";
		}

		private static string QuoteList(IEnumerable<string> identifiers)
		{
			return string.Join(", ", identifiers.Select(Quote));
		}

		/// <summary>
		/// A default expression without casts, quotes, brackets and spaces, lower-cased, to compare with the catalogue's.
		/// </summary>
		private static string NormalDefault(string expression)
		{
			if (expression == null)
				return "";
			string text = Regex.Replace(expression.ToLowerInvariant(), @"::[a-z ]+(\(\d+(,\d+)?\))?(\[\])?", "");
			return Regex.Replace(text, @"[\s()']", "");
		}

		/// <summary>
		/// A check expression in the same plain form, without the "CHECK" word and the casts the server adds.
		/// </summary>
		private static string NormalCheck(string expression)
		{
			string text = Regex.Replace(expression.ToLowerInvariant(), @"^\s*check\s*", "");
			text = Regex.Replace(text, @"::[a-z ]+(\(\d+(,\d+)?\))?(\[\])?", "");
			text = Regex.Replace(text, "\\s+in\\s*\\(([^()]*)\\)", " = any (array[$1])");
			return Regex.Replace(text, "[\\s()\"]", "");
		}
		#endregion

		#region Import
		/// <summary>
		/// Imports the definitions of the named product families: every XML file of
		/// "Deployment Files/ProductFamilies/&lt;family&gt;/" under the web root (the application domain's base folder) is read as a
		/// DataSet whose tables are METADATA tables; each row is added, or updated when its key is there already. One log
		/// row per table and family. Returns code -31009 when no family is named.
		/// </summary>
		public Result ImportMetaData(object arg, IProvider provider, ArrayList productFamilies, IStatusInformer statusInformer,
			bool flag1, bool flag2, DataSet dataSet)
		{
			Result result = Result.Success;
			if (productFamilies == null || productFamilies.Count == 0)
				return new Result(NoProductFamiliesCode, ResultSeverity.Error, "No product families have been selected.");
			string root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DeploymentFolder);
			foreach (object family in productFamilies)
			{
				string folder = Path.Combine(root, family.ToString());
				string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.xml") : new string[0];
				if (files.Length == 0)
				{
					result += Fail(provider, "no definitions for product family " + family + " in " + folder, "");
					continue;
				}
				if (statusInformer != null)
					statusInformer.Inform("Importing product family " + family);
				DataSet definitions = new DataSet();
				foreach (string file in files.OrderBy(f => f))
					definitions.ReadXml(file);
				if (dataSet != null)
					dataSet.Merge(definitions);
				result += ImportFamily(provider, family.ToString(), definitions);
			}
			return result;
		}

		/// <summary>
		/// Writes one family's tables in one transaction (in the order of the file: parents before children), then moves
		/// the key sequence past the keys imported.
		/// </summary>
		private Result ImportFamily(IProvider provider, string family, DataSet definitions)
		{
			Result result = Result.Success;
			List<string[]> logRows = new List<string[]>();
			using (NpgsqlConnection connection = Open(provider))
			using (NpgsqlTransaction transaction = connection.BeginTransaction())
			{
				string statement = "";
				try
				{
					foreach (DataTable table in definitions.Tables)
					{
						Dictionary<string, object[]> columns = Query(connection,
							"SELECT upper(column_name), data_type, ordinal_position FROM information_schema.columns " +
							"WHERE table_schema = @p0 AND table_name = lower(@p1)", MetaDataSchema, table.TableName)
							.ToDictionary(row => (string)row[0]);
						string key = KeyColumnOf(connection, table.TableName);
						if (columns.Count == 0 || key == null)
						{
							logRows.Add(new[] { "Warning: table " + table.TableName + " of product family " + family + " is not a METADATA table; skipped.", "" });
							continue;
						}
						List<DataColumn> used = table.Columns.Cast<DataColumn>().Where(c => columns.ContainsKey(c.ColumnName.ToUpperInvariant())).ToList();
						if (!used.Any(c => c.ColumnName.ToUpperInvariant() == key))
						{
							logRows.Add(new[] { "Warning: table " + table.TableName + " of product family " + family + " has no " + key + " column; skipped.", "" });
							continue;
						}
						List<string> names = used.Select(c => c.ColumnName.ToUpperInvariant()).ToList();
						List<string> values = used.Select((c, i) => "CAST(@p" + i + " AS " + columns[names[i]][1] + ")").ToList();
						statement = "INSERT INTO METADATA." + table.TableName.ToUpperInvariant() + " (" + string.Join(", ", names) + ") VALUES (" +
							string.Join(", ", values) + ") ON CONFLICT (" + key + ") DO UPDATE SET " +
							string.Join(", ", names.Where(n => n != key).Select(n => n + " = EXCLUDED." + n));
						if (names.Count == 1)
							statement = statement.Substring(0, statement.IndexOf(" DO UPDATE", StringComparison.Ordinal)) + " DO NOTHING";
						foreach (DataRow row in table.Rows)
						{
							object[] arguments = used.Select(c => row.IsNull(c) ? null : (object)Convert.ToString(row[c], CultureInfo.InvariantCulture)).ToArray();
							Provider.NewCommand(connection, transaction, statement, arguments).ExecuteNonQuery();
						}
						Provider.NewCommand(connection, transaction, "SELECT setval('" + Component.KeySequence + "', " +
							"GREATEST((SELECT last_value FROM " + Component.KeySequence + "), " +
							"(SELECT COALESCE(MAX(" + key + "), 1) FROM METADATA." + table.TableName.ToUpperInvariant() + ")))").ExecuteScalar();
						logRows.Add(new[] { "Success: " + table.Rows.Count + " row(s) of product family " + family + " imported into METADATA." +
							table.TableName.ToUpperInvariant(), statement });
					}
					transaction.Commit();
				}
				catch (Exception exception) when (exception is NpgsqlException || exception is FormatException || exception is InvalidCastException)
				{
					transaction.Rollback();
					logRows.Add(new[] { "Error: product family " + family + " not imported: " + exception.Message, statement });
					result = new Result(FailedCode, ResultSeverity.Error, "Error: product family " + family + " not imported: " + exception.Message);
				}
			}
			foreach (string[] row in logRows)
				WriteLog(provider, row[0], row[1]);
			return result;
		}

		/// <summary>
		/// The (single) primary-key column of a METADATA table, upper-cased (null when it has none).
		/// </summary>
		private static string KeyColumnOf(NpgsqlConnection connection, string table)
		{
			List<object[]> rows = Query(connection,
				"SELECT upper(a.attname) FROM pg_constraint c JOIN pg_attribute a ON a.attrelid = c.conrelid AND a.attnum = ANY (c.conkey) " +
				"WHERE c.contype = 'p' AND c.conrelid = to_regclass(@p0)", MetaDataSchema + "." + table.ToLowerInvariant());
			return rows.Count == 1 ? (string)rows[0][0] : null;
		}
		#endregion

		#region Database
		private static NpgsqlConnection Open(IProvider provider)
		{
			return (provider as Provider ?? new Provider()).OpenConnection();
		}

		/// <summary>
		/// The rows of a catalogue query (DBNull as null).
		/// </summary>
		private static List<object[]> Query(NpgsqlConnection connection, string sql, params object[] values)
		{
			List<object[]> rows = new List<object[]>();
			using (NpgsqlCommand command = Provider.NewCommand(connection, null, sql, values))
			using (NpgsqlDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					object[] row = new object[reader.FieldCount];
					reader.GetValues(row);
					rows.Add(row.Select(value => value is DBNull ? null : value).ToArray());
				}
			}
			return rows;
		}
		#endregion
	}
}
