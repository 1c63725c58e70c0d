// Stand-in for the Welririx framework (its assemblies are not in the repository): how a business component is stored,
// one row of one table per component.
using System;
using System.Collections.Generic;

namespace Welririx.Core.Business
{
	#region FieldKind
	/// <summary>
	/// How a property's value is kept in its column.
	/// </summary>
	public enum FieldKind
	{
		/// <summary>A string (VARCHAR, TEXT).</summary>
		Text,
		/// <summary>An int (INTEGER).</summary>
		Integer,
		/// <summary>A short (SMALLINT).</summary>
		Short,
		/// <summary>A double (DOUBLE PRECISION).</summary>
		Number,
		/// <summary>A bool kept as 'Y' or 'N' (CHAR(1)).</summary>
		YesNo,
		/// <summary>A DateTime (TIMESTAMP); DateTime.MinValue is NULL.</summary>
		DateTime,
		/// <summary>An enum kept by its name (VARCHAR).</summary>
		EnumName,
		/// <summary>An enum whose values are character codes, kept as that one character (VARCHAR(1)).</summary>
		EnumChar,
		/// <summary>Another component, kept as its key (INTEGER).</summary>
		Reference
	}
	#endregion

	#region FieldMap
	/// <summary>
	/// A property of a component and the column that stores it.
	/// </summary>
	[Serializable]
	public sealed class FieldMap
	{
		public FieldMap(string property, string column, FieldKind kind, string className, object nullKey)
		{
			Property = property;
			Column = column;
			Kind = kind;
			ClassName = className;
			NullKey = nullKey;
		}

		/// <summary>The property name ("SqlType").</summary>
		public string Property { get; private set; }
		/// <summary>The column name ("SQLTYPE").</summary>
		public string Column { get; private set; }
		public FieldKind Kind { get; private set; }
		/// <summary>For a reference, the class name of the component referred to.</summary>
		public string ClassName { get; private set; }
		/// <summary>For a reference, the key stored when no component is referred to (1 = the "no table" / "no domain" row), or null.</summary>
		public object NullKey { get; private set; }
	}
	#endregion

	#region ChildMap
	/// <summary>
	/// A collection of child components loaded by the parent's key (Table.Columns: the columns whose Table is the table).
	/// </summary>
	[Serializable]
	public sealed class ChildMap
	{
		public ChildMap(string property, string collectionClass, string parentProperty, bool deleteWithParent)
		{
			Property = property;
			CollectionClass = collectionClass;
			ParentProperty = parentProperty;
			DeleteWithParent = deleteWithParent;
		}

		public string Property { get; private set; }
		public string CollectionClass { get; private set; }
		/// <summary>The reference property of each child that points at the parent.</summary>
		public string ParentProperty { get; private set; }
		/// <summary>The children are deleted when the parent is.</summary>
		public bool DeleteWithParent { get; private set; }
	}
	#endregion

	/// <summary>
	/// The table, key column, fields and child collections of a component class; built once per class with the fluent methods.
	/// </summary>
	[Serializable]
	public sealed class ComponentMap
	{
		#region Fields
		private readonly List<FieldMap> fields = new List<FieldMap>();
		private readonly List<ChildMap> children = new List<ChildMap>();
		#endregion

		#region Construction
		/// <param name="table">The schema-qualified table ("METADATA.DBTABLE").</param>
		/// <param name="keyColumn">The integer key column ("TABLEKEY").</param>
		/// <param name="audited">The table has ADDBY, ADDDTTM, MODBY and MODDTTM.</param>
		/// <param name="keyProperty">The property holding the key besides PrimaryKey ("Key", "ProductFamilyKey").</param>
		public ComponentMap(string table, string keyColumn, bool audited = true, string keyProperty = "Key")
		{
			Table = table;
			KeyColumn = keyColumn;
			Audited = audited;
			KeyProperty = keyProperty;
		}
		#endregion

		#region Properties
		public string Table { get; private set; }
		public string KeyColumn { get; private set; }
		public string KeyProperty { get; private set; }
		public bool Audited { get; private set; }
		public IList<FieldMap> Fields { get { return fields; } }
		public IList<ChildMap> Children { get { return children; } }
		#endregion

		#region Building
		public ComponentMap Field(string property, string column, FieldKind kind)
		{
			fields.Add(new FieldMap(property, column, kind, null, null));
			return this;
		}

		public ComponentMap Text(string property, string column) { return Field(property, column, FieldKind.Text); }
		public ComponentMap Integer(string property, string column) { return Field(property, column, FieldKind.Integer); }
		public ComponentMap YesNo(string property, string column) { return Field(property, column, FieldKind.YesNo); }
		public ComponentMap Date(string property, string column) { return Field(property, column, FieldKind.DateTime); }
		public ComponentMap EnumName(string property, string column) { return Field(property, column, FieldKind.EnumName); }

		/// <summary>
		/// A reference to another component, stored as its key (nullKey when none is referred to).
		/// </summary>
		public ComponentMap Reference(string property, string column, string className, object nullKey = null)
		{
			fields.Add(new FieldMap(property, column, FieldKind.Reference, className, nullKey));
			return this;
		}

		/// <summary>
		/// A child collection loaded by this component's key through the children's parent reference.
		/// </summary>
		public ComponentMap Child(string property, string collectionClass, string parentProperty, bool deleteWithParent = true)
		{
			children.Add(new ChildMap(property, collectionClass, parentProperty, deleteWithParent));
			return this;
		}
		#endregion

		#region Lookup
		public FieldMap FindField(string property)
		{
			foreach (FieldMap field in fields)
				if (string.Equals(field.Property, property, StringComparison.OrdinalIgnoreCase))
					return field;
			return null;
		}

		public ChildMap FindChild(string property)
		{
			foreach (ChildMap child in children)
				if (child.Property == property)
					return child;
			return null;
		}

		/// <summary>
		/// The column of a property path: "Name" gives NAME, "Key" the key column, "Table.Key" the reference column TABLEKEY;
		/// null when the path names no column.
		/// </summary>
		public string ColumnOf(string propertyPath)
		{
			string[] parts = propertyPath.Split('.');
			if (parts.Length == 1 && (parts[0] == KeyProperty || parts[0] == "Key" || parts[0] == "PrimaryKey"))
				return KeyColumn;
			FieldMap field = FindField(parts[0]);
			if (field == null)
				return null;
			if (parts.Length == 1 || (field.Kind == FieldKind.Reference && parts.Length == 2 && (parts[1] == "Key" || parts[1] == "PrimaryKey")))
				return field.Column;
			return null;
		}
		#endregion
	}
}
