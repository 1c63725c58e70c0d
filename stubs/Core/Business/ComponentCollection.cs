// Stand-in for the Welririx framework (its assemblies are not in the repository): the base of business component
// collections, loaded from the items' table with order-by, criteria and a maximum count.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Npgsql;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
	/// <summary>
	/// A list of components of one class. A child collection (Table.Columns) loads the items whose parent reference holds
	/// its parent's key, on first use or on Load(); Add/Remove change only the list; the parent's Add/Update saves new
	/// and changed items when its ProcessCollectionsRecursively is set.
	/// </summary>
	[Serializable]
	public abstract class ComponentCollection : Component, IEnumerable
	{
		#region Fields
		private List<Component> items = new List<Component>();
		private readonly List<KeyValuePair<string, bool>> orderBy = new List<KeyValuePair<string, bool>>();
		private bool loaded;
		private Component parent;
		private string parentProperty;
		#endregion

		#region Properties
		/// <summary>The class name of the items ("Welririx.MetaData.Column").</summary>
		protected abstract string ItemClassName { get; }

		/// <summary>A collection has no row of its own.</summary>
		protected override ComponentMap Map { get { return null; } }

		/// <summary>The map of the items' class.</summary>
		protected ComponentMap ItemMap { get { return NewItem().StorageMap; } }

		/// <summary>The largest number of items a load reads (0: all).</summary>
		public int MaxCollectionRecords { get; set; }

		public int Count { get { EnsureLoaded(); return items.Count; } }

		public object this[int index] { get { EnsureLoaded(); return items[index]; } }

		/// <summary>The items, loading them first if they were never loaded.</summary>
		public IList<Component> Items { get { EnsureLoaded(); return items; } }

		/// <summary>Whether items are read page by page (all are read here).</summary>
		public bool AutoPage { get; set; }
		#endregion

		#region Parent
		internal void SetParent(Component owner, string property)
		{
			parent = owner;
			parentProperty = property;
		}

		private void EnsureLoaded()
		{
			if (!loaded && parent != null)
				Load();
			loaded = true;
		}
		#endregion

		#region Loading
		/// <summary>
		/// Sets the sort: property names, each optionally followed by an OrderByDirection.
		/// </summary>
		public Result SetOrderBy(params object[] order)
		{
			orderBy.Clear();
			foreach (object part in order)
			{
				if (part is OrderByDirection && orderBy.Count > 0)
					orderBy[orderBy.Count - 1] = new KeyValuePair<string, bool>(orderBy[orderBy.Count - 1].Key, (OrderByDirection)part == OrderByDirection.Descending);
				else if (part != null && !(part is OrderByDirection))
					orderBy.Add(new KeyValuePair<string, bool>(part.ToString(), false));
			}
			return Result.Success;
		}

		/// <summary>
		/// Loads the parent's children, or every item when the collection has no parent.
		/// </summary>
		public override Result Load()
		{
			if (parent == null)
				return LoadItems(null);
			ComponentMap map = ItemMap;
			int parentKey = Convert.ToInt32(parent.PrimaryKey);
			if (parentKey <= 0)
			{
				items = new List<Component>();
				loaded = true;
				return Result.Success;
			}
			return LoadItems(map.FindField(parentProperty).Column + " = @p0", parentKey);
		}

		/// <summary>
		/// Loads the items that meet the conditions of the operands (joined with AND).
		/// </summary>
		public Result Load(DBOperativeCollection where)
		{
			return Load(where, null);
		}

		/// <summary>
		/// Loads the items that meet the conditions, sorted by the order operands when there are any; when none does,
		/// the result is a success that is also no-data-found (the check-constraint validations ask for both).
		/// </summary>
		public Result Load(DBOperativeCollection where, DBOperativeCollection order)
		{
			ComponentMap map = ItemMap;
			List<object> arguments = new List<object>();
			List<string> conditions = new List<string>();
			if (where != null)
			{
				foreach (IDOperativeByCommonID operative in where)
				{
					string column = map.ColumnOf(operative.PropertyPath);
					if (column == null)
						return new Result(-30001, ResultSeverity.Error, "No column for " + operative.QualifiedCommonID);
					conditions.Add(operative.ToSql(column, arguments));
				}
			}
			if (order != null && order.Count > 0)
			{
				orderBy.Clear();
				foreach (IDOperativeByCommonID operative in order)
					orderBy.Add(new KeyValuePair<string, bool>(operative.PropertyPath, operative.Direction == OrderByDirection.Descending));
			}
			Result result = LoadItems(conditions.Count == 0 ? null : string.Join(" AND ", conditions), arguments.ToArray());
			if (result.IsSuccess && items.Count == 0)
				result = new Result(Result.NoDataFoundCode, ResultSeverity.Information, "No data found.");
			return result;
		}

		/// <summary>
		/// Loads the items of the table that meet the condition (parameters @p0, ...), in the order set, at most MaxCollectionRecords.
		/// </summary>
		protected Result LoadItems(string condition, params object[] arguments)
		{
			return LoadSql("SELECT * FROM " + ItemMap.Table + (condition == null ? "" : " WHERE " + condition), arguments);
		}

		/// <summary>
		/// Loads the items from a query that returns rows of the items' table (parameters @p0, ...); the order set and
		/// MaxCollectionRecords are added to it.
		/// </summary>
		protected Result LoadSql(string select, params object[] arguments)
		{
			Result result = Result.Success;
			ComponentMap map = ItemMap;
			List<string> sort = orderBy.Select(o => (map.ColumnOf(o.Key) ?? map.KeyColumn) + (o.Value ? " DESC" : "")).ToList();
			sort.Add(map.KeyColumn);
			string sql = "SELECT * FROM (" + select + ") ITEMS ORDER BY " + string.Join(", ", sort)
				+ (MaxCollectionRecords > 0 ? " LIMIT " + MaxCollectionRecords : "");
			try
			{
				List<Component> read = Transactions.Run(UserInfo, (connection, transaction) =>
				{
					List<Component> list = new List<Component>();
					using (NpgsqlCommand command = Data.Provider.NewCommand(connection, transaction, sql, arguments))
					using (NpgsqlDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							Component item = NewItem();
							item.Fill(reader);
							list.Add(item);
						}
					}
					return list;
				});
				if (parent != null)
					foreach (Component item in read)
						item.AttachParent(parentProperty, parent);
				items = read;
				loaded = true;
			}
			catch (Exception exception)
			{
				result += Transactions.Error(exception);
			}
			return result;
		}

		/// <summary>
		/// A new item of the collection's class, for the same user.
		/// </summary>
		protected Component NewItem()
		{
			return (Component)ServerApplication.NewComponent(ItemClassName, null, UserInfo);
		}
		#endregion

		#region List
		/// <summary>
		/// Adds an item to the list (it becomes the parent's child); nothing is written.
		/// </summary>
		protected Result AddItem(IComponent component)
		{
			EnsureLoaded();
			Component item = (Component)component;
			if (parent != null && item != null)
				item.AttachParent(parentProperty, parent);
			items.Add(item);
			return Result.Success;
		}

		/// <summary>
		/// Takes in a new item whose parent reference (property) is this list's parent, when the list is already loaded.
		/// </summary>
		internal void Join(Component item, string property)
		{
			if (loaded && property == parentProperty && item.GetType().FullName == ItemClassName && !items.Contains(item))
				items.Add(item);
		}

		/// <summary>
		/// Removes an item from the list; nothing is deleted.
		/// </summary>
		public Result Remove(IComponent component)
		{
			EnsureLoaded();
			return items.Remove((Component)component) ? Result.Success : Result.NoDataFound;
		}

		/// <summary>
		/// Removes the item with that key from the list; nothing is deleted.
		/// </summary>
		public Result RemoveByKey(object key)
		{
			Component item = FindItem(key);
			if (item == null)
				return Result.NoDataFound;
			items.Remove(item);
			return Result.Success;
		}

		/// <summary>
		/// The item with that key, or null.
		/// </summary>
		protected Component FindItem(object key)
		{
			EnsureLoaded();
			if (key == null)
				return null;
			int wanted = Convert.ToInt32(key);
			return items.FirstOrDefault(item => item != null && Convert.ToInt32(item.PrimaryKey) == wanted);
		}

		/// <summary>
		/// Sets component to the item with that key (null when there is none).
		/// </summary>
		public Result FindByKey(object key, ref IComponent component)
		{
			component = FindItem(key);
			return component == null ? Result.NoDataFound : Result.Success;
		}

		/// <summary>
		/// Empties the list (it stays loaded, so nothing is read back).
		/// </summary>
		public override Result Clear()
		{
			items = new List<Component>();
			loaded = true;
			return Result.Success;
		}

		/// <summary>
		/// Takes every item as saved, so that none is written with the parent.
		/// </summary>
		public new void SetClean()
		{
			foreach (Component item in items)
				item.SetClean();
		}

		/// <summary>
		/// Adds the new items and updates the changed ones.
		/// </summary>
		internal Result SaveItems()
		{
			Result result = Result.Success;
			foreach (Component item in items.ToList())
			{
				if (item.IsNew)
					result += item.Add();
				else if (item.IsDirty)
					result += item.Update();
			}
			return result;
		}

		public override Result LoadByKey()
		{
			return Load();
		}

		public override Result Add()
		{
			return SaveItems();
		}

		public override Result Update()
		{
			return SaveItems();
		}

		public override Result Delete()
		{
			Result result = Result.Success;
			foreach (Component item in Items.ToList())
				result += item.Delete();
			return result;
		}

		public IEnumerator GetEnumerator()
		{
			EnsureLoaded();
			return items.ToList().GetEnumerator();
		}
		#endregion
	}
}
