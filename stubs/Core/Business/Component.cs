// Stand-in for the Welririx framework (its assemblies are not in the repository): the business component base, each
// component one row of the table its ComponentMap names, persisted over PostgreSQL with parameterised SQL.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Npgsql;
using Welririx.Core.AccessControl;

namespace Welririx.Core.Business
{
	/// <summary>
	/// A business component. Values are held in the form their columns store them (a bool as "Y"/"N", a reference as the
	/// key), beside the values last read from or written to the database, so that IsDataChanged and
	/// GetOriginalDataValue answer per property. References load the component referred to on first use; child
	/// collections load by this component's key on first use and are saved with it when ProcessCollectionsRecursively is set.
	/// </summary>
	[Serializable]
	public abstract class Component : IComponent
	{
		#region Constants
		public const string AddedByColumn = "ADDBY";
		public const string AddedDateTimeColumn = "ADDDTTM";
		public const string LastModifiedByColumn = "MODBY";
		public const string LastModifiedDateTimeColumn = "MODDTTM";
		/// <summary>The sequence every new key is drawn from.</summary>
		public const string KeySequence = "METADATA.KEYSEQ";
		#endregion

		#region Fields
		[NonSerialized]
		private IAccessUser user;
		private int key;
		private Dictionary<string, object> values = new Dictionary<string, object>();
		private Dictionary<string, object> originals = new Dictionary<string, object>();
		private Dictionary<string, Component> references = new Dictionary<string, Component>();
		private Dictionary<string, ComponentCollection> children = new Dictionary<string, ComponentCollection>();
		#endregion

		#region Properties
		/// <summary>How this class is stored (null for collections).</summary>
		protected abstract ComponentMap Map { get; }

		/// <summary>The map of this component's class.</summary>
		public ComponentMap StorageMap { get { return Map; } }

		/// <summary>The user the component works for (the config user unless another was given).</summary>
		public IAccessUser UserInfo
		{
			get { return user ?? AccessUser.Current; }
			set { user = value; }
		}

		public virtual object PrimaryKey
		{
			get { return key; }
			set { key = value == null || value is DBNull ? 0 : Convert.ToInt32(value); }
		}

		/// <summary>The key as an int (0 when none).</summary>
		protected int KeyValue
		{
			get { return key; }
			set { key = value; }
		}

		/// <summary>The component has no row yet (Add inserts it).</summary>
		public bool IsNew { get; private set; } = true;

		/// <summary>The component was read from or written to the database.</summary>
		public bool IsLoaded { get { return !IsNew; } }

		public bool ProcessCollectionsRecursively { get; set; }

		public string AddedBy { get { return GetText(AddedByColumn); } }
		public DateTime AddedDateTime { get { return GetDate(AddedDateTimeColumn); } }
		public string LastModifiedBy { get { return GetText(LastModifiedByColumn); } }
		public DateTime LastModifiedDateTime { get { return GetDate(LastModifiedDateTimeColumn); } }
		#endregion

		#region Values
		/// <summary>The stored-form value of a property (or audit column).</summary>
		protected object GetValue(string property)
		{
			object value;
			return values.TryGetValue(property, out value) ? value : null;
		}

		protected void SetValue(string property, object value)
		{
			values[property] = value;
		}

		protected string GetText(string property)
		{
			object value = GetValue(property);
			return value == null ? "" : value.ToString();
		}

		protected int GetInt(string property)
		{
			object value = GetValue(property);
			return value == null ? 0 : Convert.ToInt32(value);
		}

		protected short GetShort(string property)
		{
			object value = GetValue(property);
			return value == null ? (short)0 : Convert.ToInt16(value);
		}

		protected bool GetBool(string property)
		{
			return GetText(property) == "Y";
		}

		protected void SetBool(string property, bool value)
		{
			SetValue(property, value ? "Y" : "N");
		}

		protected DateTime GetDate(string property)
		{
			object value = GetValue(property);
			return value == null ? DateTime.MinValue : Convert.ToDateTime(value);
		}

		protected void SetDate(string property, DateTime value)
		{
			SetValue(property, value == DateTime.MinValue ? (object)null : value);
		}

		/// <summary>
		/// An enum kept by name, or by character code for FieldKind.EnumChar.
		/// </summary>
		protected T GetEnum<T>(string property) where T : struct
		{
			string text = GetText(property);
			if (text.Length == 0)
				return default(T);
			FieldMap field = Map.FindField(property);
			if (field != null && field.Kind == FieldKind.EnumChar)
				return (T)Enum.ToObject(typeof(T), (int)text[0]);
			T value;
			return Enum.TryParse(text, out value) ? value : default(T);
		}

		protected void SetEnum<T>(string property, T value) where T : struct
		{
			FieldMap field = Map.FindField(property);
			if (field != null && field.Kind == FieldKind.EnumChar)
				SetValue(property, ((char)Convert.ToInt32(value)).ToString());
			else
				SetValue(property, value.ToString());
		}

		/// <summary>
		/// The component a reference property refers to: the one last set, or else a new one loaded by the stored key
		/// (the null record when it was set to null, an empty one when no key is stored). Never null.
		/// </summary>
		protected T GetReference<T>(string property) where T : class
		{
			Component component;
			if (!references.TryGetValue(property, out component) || component == null)
			{
				FieldMap field = Map.FindField(property);
				component = (Component)ServerApplication.NewComponent(field.ClassName, null, UserInfo);
				// A reference never set is the null record (key 1: "no table", "no column", ...), as it is saved.
				object stored = GetValue(property) ?? field.NullKey;
				if (stored != null)
				{
					component.PrimaryKey = stored;
					component.LoadByKey();
				}
				references[property] = component;
			}
			return component as T;
		}

		protected void SetReference(string property, object component)
		{
			references[property] = component as Component;
			SyncReference(property);
		}

		/// <summary>
		/// The child collection of a property, made on first use and loaded by this component's key when first read.
		/// </summary>
		protected T GetChildren<T>(string property) where T : class
		{
			ComponentCollection collection;
			if (!children.TryGetValue(property, out collection))
			{
				ChildMap child = Map.FindChild(property);
				collection = (ComponentCollection)ServerApplication.NewComponent(child.CollectionClass, null, UserInfo);
				collection.SetParent(this, child.ParentProperty);
				children[property] = collection;
			}
			return collection as T;
		}

		/// <summary>
		/// Stores the key of each referred-to component in its reference column.
		/// </summary>
		private void SyncReferences()
		{
			foreach (string property in references.Keys.ToList())
				SyncReference(property);
		}

		private void SyncReference(string property)
		{
			Component component = references[property];
			FieldMap field = Map.FindField(property);
			if (component == null)
				values[property] = field.NullKey;
			else
				values[property] = component.KeyValue > 0 ? component.KeyValue : field.NullKey;
		}

		/// <summary>
		/// Makes a loaded child point at its parent object (no reload of the parent).
		/// </summary>
		internal void AttachParent(string property, Component parent)
		{
			references[property] = parent;
			SyncReference(property);
		}

		public bool IsDataChanged(string propertyName)
		{
			if (references.ContainsKey(propertyName))
				SyncReference(propertyName);
			return !Equals(GetValue(propertyName), OriginalValue(propertyName));
		}

		/// <summary>
		/// The value of a property as last read from or written to the database, in its stored form
		/// (SqlType gives its one-character code, a reference its key).
		/// </summary>
		public object GetOriginalDataValue(string propertyName)
		{
			return OriginalValue(propertyName);
		}

		private object OriginalValue(string property)
		{
			object value;
			return originals.TryGetValue(property, out value) ? value : null;
		}

		/// <summary>
		/// True when any stored value differs from the database's.
		/// </summary>
		public bool IsDirty
		{
			get
			{
				SyncReferences();
				return Map.Fields.Any(field => !Equals(GetValue(field.Property), OriginalValue(field.Property)));
			}
		}

		/// <summary>
		/// Takes the current values as the database's.
		/// </summary>
		public void SetClean()
		{
			SyncReferences();
			originals = new Dictionary<string, object>(values);
			IsNew = false;
		}
		#endregion

		#region Loading
		public virtual Result LoadByKey()
		{
			return LoadWhere(Map.KeyColumn + " = @p0", KeyValue);
		}

		/// <summary>
		/// Loads by key when there is one, else by the values set (for example a product family by its Name).
		/// </summary>
		public virtual Result Load()
		{
			if (KeyValue > 0)
				return LoadByKey();
			List<string> conditions = new List<string>();
			List<object> arguments = new List<object>();
			SyncReferences();
			foreach (FieldMap field in Map.Fields)
			{
				object value = GetValue(field.Property);
				if (value != null && !(value is string && ((string)value).Length == 0))
				{
					conditions.Add(field.Column + " = @p" + arguments.Count);
					arguments.Add(value);
				}
			}
			if (conditions.Count == 0)
				return Result.NoDataFound;
			return LoadWhere(string.Join(" AND ", conditions), arguments.ToArray());
		}

		/// <summary>
		/// Loads the first row of this component's table that meets the condition (parameters @p0, @p1, ...).
		/// </summary>
		protected Result LoadWhere(string condition, params object[] arguments)
		{
			Result result = Result.Success;
			string sql = "SELECT * FROM " + Map.Table + " WHERE " + condition + " ORDER BY " + Map.KeyColumn;
			try
			{
				bool found = Transactions.Run(UserInfo, (connection, transaction) =>
				{
					using (NpgsqlCommand command = Data.Provider.NewCommand(connection, transaction, sql, arguments))
					using (NpgsqlDataReader reader = command.ExecuteReader())
					{
						if (!reader.Read())
							return false;
						Fill(reader);
						return true;
					}
				});
				if (!found)
					result = Result.NoDataFound;
			}
			catch (Exception exception)
			{
				result += Transactions.Error(exception);
			}
			return result;
		}

		/// <summary>
		/// Takes the values of the reader's current row.
		/// </summary>
		internal void Fill(IDataRecord record)
		{
			values = new Dictionary<string, object>();
			references = new Dictionary<string, Component>();
			children = new Dictionary<string, ComponentCollection>();
			key = Convert.ToInt32(record[Map.KeyColumn]);
			foreach (FieldMap field in Map.Fields)
				values[field.Property] = FromColumn(record, field.Column, field.Kind);
			if (Map.Audited)
			{
				values[AddedByColumn] = FromColumn(record, AddedByColumn, FieldKind.Text);
				values[AddedDateTimeColumn] = FromColumn(record, AddedDateTimeColumn, FieldKind.DateTime);
				values[LastModifiedByColumn] = FromColumn(record, LastModifiedByColumn, FieldKind.Text);
				values[LastModifiedDateTimeColumn] = FromColumn(record, LastModifiedDateTimeColumn, FieldKind.DateTime);
			}
			originals = new Dictionary<string, object>(values);
			IsNew = false;
		}

		private static object FromColumn(IDataRecord record, string column, FieldKind kind)
		{
			object value = record[column];
			if (value is DBNull)
				return null;
			switch (kind)
			{
				case FieldKind.Integer:
				case FieldKind.Reference:
					return Convert.ToInt32(value);
				case FieldKind.Short:
					return Convert.ToInt16(value);
				case FieldKind.Number:
					return Convert.ToDouble(value);
				case FieldKind.DateTime:
					return Convert.ToDateTime(value);
				default:
					return value.ToString();
			}
		}
		#endregion

		#region Saving
		/// <summary>
		/// Called before the row is written; a component fills derived values here.
		/// </summary>
		protected virtual Result BeforeSave()
		{
			return Result.Success;
		}

		/// <summary>
		/// Inserts the component as a new row with a new key (and its children when ProcessCollectionsRecursively is set).
		/// </summary>
		public virtual Result Add()
		{
			Result result = BeforeSave();
			if (result.HasFailed)
				return result;
			SyncReferences();
			foreach (FieldMap field in Map.Fields.Where(f => f.Kind == FieldKind.Reference && GetValue(f.Property) == null))
				values[field.Property] = field.NullKey;
			StampAudit(true);
			List<string> columns = new List<string> { Map.KeyColumn };
			List<object> arguments = new List<object>();
			foreach (KeyValuePair<string, string> pair in StoredColumns(true))
			{
				columns.Add(pair.Value);
				arguments.Add(GetValue(pair.Key));
			}
			try
			{
				Transactions.Run(UserInfo, (connection, transaction) =>
				{
					int newKey;
					using (NpgsqlCommand command = Data.Provider.NewCommand(connection, transaction, "SELECT nextval('" + KeySequence + "')"))
						newKey = Convert.ToInt32(command.ExecuteScalar());
					arguments.Insert(0, newKey);
					string sql = "INSERT INTO " + Map.Table + " (" + string.Join(", ", columns) + ") VALUES ("
						+ string.Join(", ", columns.Select((column, i) => "@p" + i)) + ")";
					using (NpgsqlCommand command = Data.Provider.NewCommand(connection, transaction, sql, arguments.ToArray()))
						command.ExecuteNonQuery();
					key = newKey;
					return newKey;
				});
				SetClean();
			}
			catch (Exception exception)
			{
				return result + Transactions.Error(exception);
			}
			JoinParents();
			if (ProcessCollectionsRecursively)
				result += SaveChildren();
			return result;
		}

		/// <summary>
		/// A new row joins the loaded child lists of the components it refers to (a column added for a table shows in
		/// that table's Columns).
		/// </summary>
		private void JoinParents()
		{
			foreach (KeyValuePair<string, Component> reference in references)
				if (reference.Value != null)
					foreach (ComponentCollection collection in reference.Value.children.Values)
						collection.Join(this, reference.Key);
		}

		/// <summary>
		/// Writes the component's values to its row (and its children when ProcessCollectionsRecursively is set).
		/// </summary>
		public virtual Result Update()
		{
			Result result = BeforeSave();
			if (result.HasFailed)
				return result;
			SyncReferences();
			StampAudit(false);
			List<string> assignments = new List<string>();
			List<object> arguments = new List<object>();
			foreach (KeyValuePair<string, string> pair in StoredColumns(false))
			{
				assignments.Add(pair.Value + " = @p" + arguments.Count);
				arguments.Add(GetValue(pair.Key));
			}
			arguments.Add(KeyValue);
			string sql = "UPDATE " + Map.Table + " SET " + string.Join(", ", assignments) + " WHERE " + Map.KeyColumn + " = @p" + (arguments.Count - 1);
			try
			{
				int rows = Transactions.Run(UserInfo, (connection, transaction) =>
				{
					using (NpgsqlCommand command = Data.Provider.NewCommand(connection, transaction, sql, arguments.ToArray()))
						return command.ExecuteNonQuery();
				});
				if (rows == 0)
					return Result.NoDataFound;
				SetClean();
			}
			catch (Exception exception)
			{
				return result + Transactions.Error(exception);
			}
			if (ProcessCollectionsRecursively)
				result += SaveChildren();
			return result;
		}

		/// <summary>
		/// Deletes the row, after the child rows whose collections say so.
		/// </summary>
		public virtual Result Delete()
		{
			Result result = Result.Success;
			foreach (ChildMap child in Map.Children.Where(c => c.DeleteWithParent))
			{
				ComponentCollection collection = GetChildren<ComponentCollection>(child.Property);
				collection.Load();
				foreach (Component item in collection.Items)
					result += item.Delete();
			}
			if (result.HasFailed)
				return result;
			try
			{
				int rows = Transactions.Run(UserInfo, (connection, transaction) =>
				{
					using (NpgsqlCommand command = Data.Provider.NewCommand(connection, transaction, "DELETE FROM " + Map.Table + " WHERE " + Map.KeyColumn + " = @p0", KeyValue))
						return command.ExecuteNonQuery();
				});
				if (rows == 0)
					result += Result.NoDataFound;
				IsNew = true;
			}
			catch (Exception exception)
			{
				result += Transactions.Error(exception);
			}
			return result;
		}

		/// <summary>
		/// Adds the new and updates the changed members of the child collections in use.
		/// </summary>
		private Result SaveChildren()
		{
			Result result = Result.Success;
			foreach (ComponentCollection collection in children.Values)
				result += collection.SaveItems();
			return result;
		}

		/// <summary>
		/// Property name to column name of every stored value but the key (an update leaves the "added" audit columns).
		/// </summary>
		private IEnumerable<KeyValuePair<string, string>> StoredColumns(bool adding)
		{
			foreach (FieldMap field in Map.Fields)
				yield return new KeyValuePair<string, string>(field.Property, field.Column);
			if (Map.Audited)
			{
				if (adding)
				{
					yield return new KeyValuePair<string, string>(AddedByColumn, AddedByColumn);
					yield return new KeyValuePair<string, string>(AddedDateTimeColumn, AddedDateTimeColumn);
				}
				yield return new KeyValuePair<string, string>(LastModifiedByColumn, LastModifiedByColumn);
				yield return new KeyValuePair<string, string>(LastModifiedDateTimeColumn, LastModifiedDateTimeColumn);
			}
		}

		private void StampAudit(bool adding)
		{
			if (!Map.Audited)
				return;
			DateTime now = ServerApplication.GetDateNow();
			if (adding)
			{
				values[AddedByColumn] = UserInfo.UserName;
				values[AddedDateTimeColumn] = now;
			}
			values[LastModifiedByColumn] = UserInfo.UserName;
			values[LastModifiedDateTimeColumn] = now;
		}
		#endregion

		#region Other methods
		/// <summary>
		/// Empties the component: no key, no values, as if just made.
		/// </summary>
		public virtual Result Clear()
		{
			key = 0;
			values = new Dictionary<string, object>();
			originals = new Dictionary<string, object>();
			references = new Dictionary<string, Component>();
			children = new Dictionary<string, ComponentCollection>();
			IsNew = true;
			return Result.Success;
		}

		/// <summary>
		/// Takes the key and values of another component of the same kind; references are taken by key (this component
		/// gets its own referred-to objects) and child collections load anew.
		/// </summary>
		public virtual void CopyFrom(IComponent source)
		{
			Component other = (Component)source;
			other.SyncReferences();
			key = other.key;
			values = new Dictionary<string, object>(other.values);
			originals = new Dictionary<string, object>(other.originals);
			references = new Dictionary<string, Component>();
			children = new Dictionary<string, ComponentCollection>();
			IsNew = other.IsNew;
		}

		public Result BeginTransaction()
		{
			return Transactions.Begin(UserInfo);
		}

		public Result BeginTransaction(string name)
		{
			return Transactions.Begin(UserInfo);
		}

		public Result CommitTransaction()
		{
			return Transactions.Commit(UserInfo);
		}

		public Result CommitTransaction(string name)
		{
			return Transactions.Commit(UserInfo);
		}

		public Result RollBackTransaction()
		{
			return Transactions.RollBack(UserInfo);
		}

		public Result RollBackTransaction(string name)
		{
			return Transactions.RollBack(UserInfo);
		}
		#endregion
	}
}
