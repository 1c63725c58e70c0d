/*
 * Maps constraints, check constraints and the column links of constraints to their METADATA
 * tables, each class through a static ComponentMap of property names to database columns. The
 * properties read and write those mapped fields through the Component base class. A Constraint
 * reaches its links through the ColumnConstraintLinks child collection, and each link points back
 * through its own Constraint reference. Before a foreign key is inserted, Constraint.Add checks
 * the sql types across those links.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.MetaData
{
	/// <summary>
	/// A primary, foreign or unique key of a table (METADATA.DBCONSTRAINT), with its column links.
	/// </summary>
	[Serializable]
	public class Constraint : Component, IConstraint
	{
		#region Constants
		/// <summary>
		/// Type, DeleteRule and the two cardinalities are mapped with EnumName, so the enum's
		/// member name is what is stored. ColumnCollection.LoadPrimaryKeyColumns relies on this
		/// when it compares CONSTRAINTTYPE with ConstraintType.PrimaryKey.ToString().
		/// </summary>
		private static readonly ComponentMap map = new ComponentMap("METADATA.DBCONSTRAINT", "CONSTRAINTKEY")
			.Text("Name", "NAME")
			.Text("CommonID", "COMMONID")
			.Text("Description", "DESCRIPTION")
			.EnumName("Type", "CONSTRAINTTYPE")
			.Integer("IdentitySeed", "IDENTITYSEED")
			.Integer("IdentityStep", "IDENTITYSTEP")
			.EnumName("DeleteRule", "DELETERULE")
			.EnumName("CardinalityChild", "CARDINALITYCHILD")
			.EnumName("CardinalityParent", "CARDINALITYPARENT")
			.YesNo("IsCardinalityUsedByTheApplication", "ISCARDINALITYUSED")
			.Text("OldV7Column", "OLDV7COLUMN")
			.Reference("Table", "TABLEKEY", "Welririx.MetaData.Table", Welririx.MetaData.Table.NoTableKey)
			.Child("ColumnConstraintLinks", "Welririx.MetaData.ColumnConstraintLinkCollection", "Constraint");
		#endregion

		#region Properties
		protected override ComponentMap Map { get { return map; } }

		public int Key { get { return KeyValue; } set { KeyValue = value; } }
		public string Name { get { return GetText("Name"); } set { SetValue("Name", value); } }
		public string CommonID { get { return GetText("CommonID"); } set { SetValue("CommonID", value); } }
		public string Description { get { return GetText("Description"); } set { SetValue("Description", value); } }
		/// <summary>
		/// Renaming a ConstraintType member changes the text that is written here, so it no longer
		/// matches the rows already stored under the old name.
		/// </summary>
		public ConstraintType Type { get { return GetEnum<ConstraintType>("Type"); } set { SetEnum("Type", value); } }
		public int IdentitySeed { get { return GetInt("IdentitySeed"); } set { SetValue("IdentitySeed", value); } }
		public int IdentityStep { get { return GetInt("IdentityStep"); } set { SetValue("IdentityStep", value); } }
		public DeleteRule DeleteRule { get { return GetEnum<DeleteRule>("DeleteRule"); } set { SetEnum("DeleteRule", value); } }
		public CardinalityRelation CardinalityChild { get { return GetEnum<CardinalityRelation>("CardinalityChild"); } set { SetEnum("CardinalityChild", value); } }
		public CardinalityRelation CardinalityParent { get { return GetEnum<CardinalityRelation>("CardinalityParent"); } set { SetEnum("CardinalityParent", value); } }
		public bool IsCardinalityUsedByTheApplication { get { return GetBool("IsCardinalityUsedByTheApplication"); } set { SetBool("IsCardinalityUsedByTheApplication", value); } }
		/// <summary>
		/// There is only a getter, and it returns the mapped text typed as object.
		/// </summary>
		public object OldV7Column { get { return GetText("OldV7Column"); } }
		public ITable Table { get { return GetReference<ITable>("Table"); } set { SetReference("Table", value); } }
		/// <summary>
		/// The child collection is the one whose items point back here through
		/// ColumnConstraintLink.Constraint.
		/// </summary>
		public IColumnConstraintLinkCollection ColumnConstraintLinks { get { return GetChildren<IColumnConstraintLinkCollection>("ColumnConstraintLinks"); } }
		#endregion

		#region Methods
		/// <summary>
		/// A foreign key is added only when each of its columns has the same sql type as the column it refers to.
		/// </summary>
		public override Result Add()
		{
			// Only foreign keys are checked; every other constraint type goes straight to
			// base.Add.
			if (Type == ConstraintType.ForeignKey)
			{
				foreach (IColumnConstraintLink link in ColumnConstraintLinks)
				{
					// A link whose referenced column key is Column.NullKey (1) or lower is
					// skipped. For example, a link from an integer column to a text column returns
					// the -1 error at this point, and because that happens before base.Add,
					// nothing is inserted. The first mismatch ends the check.
					if (link.ReferencedColumn.Key > Welririx.MetaData.Column.NullKey && link.Column.SqlType != link.ReferencedColumn.SqlType)
						return new Result(-1, ResultSeverity.Error, "The column " + link.Column.Name + " must have the same sql type as the column " + link.ReferencedColumn.Name + " it refers to.");
				}
			}
			// This line is reached only when no link has failed the type check.
			return base.Add();
		}
		#endregion
	}

	/// <summary>
	/// A check constraint (METADATA.DBCHECKCONSTRAINT) of a table (Column is the "no column" row) or of a column or
	/// domain (Table is the "no table" row); it may restrict the values to an enumeration grouping.
	/// </summary>
	[Serializable]
	public class CheckConstraint : Component, ICheckConstraint
	{
		#region Constants
		/// <summary>
		/// Column, Table and EnumerationGrouping are each given the key of their "no column", "no
		/// table" or "--None--" row. This is how a check constraint that belongs to a table differs
		/// from one that belongs to a column.
		/// </summary>
		private static readonly ComponentMap map = new ComponentMap("METADATA.DBCHECKCONSTRAINT", "CHECKCONSTRAINTKEY")
			.Text("Name", "NAME")
			.Text("CommonID", "COMMONID")
			.Text("Description", "DESCRIPTION")
			.Text("CheckStatement", "CHECKSTATEMENT")
			.Reference("Column", "COLUMNKEY", "Welririx.MetaData.Column", Welririx.MetaData.Column.NullKey)
			.Reference("Table", "TABLEKEY", "Welririx.MetaData.Table", Welririx.MetaData.Table.NoTableKey)
			.Reference("EnumerationGrouping", "ENUMGROUPINGKEY", "Welririx.MetaData.EnumerationGrouping", Welririx.MetaData.EnumerationGrouping.NoneKey);
		#endregion

		#region Properties
		protected override ComponentMap Map { get { return map; } }

		public int Key { get { return KeyValue; } set { KeyValue = value; } }
		public string Name { get { return GetText("Name"); } set { SetValue("Name", value); } }
		public string CommonID { get { return GetText("CommonID"); } set { SetValue("CommonID", value); } }
		public string Description { get { return GetText("Description"); } set { SetValue("Description", value); } }
		public string CheckStatement { get { return GetText("CheckStatement"); } set { SetValue("CheckStatement", value); } }
		public IColumn Column { get { return GetReference<IColumn>("Column"); } set { SetReference("Column", value); } }
		public ITable Table { get { return GetReference<ITable>("Table"); } set { SetReference("Table", value); } }
		public IEnumerationGrouping EnumerationGrouping { get { return GetReference<IEnumerationGrouping>("EnumerationGrouping"); } set { SetReference("EnumerationGrouping", value); } }
		#endregion
	}

	/// <summary>
	/// A column of a constraint (METADATA.DBCOLCONSTRAINTLINK); for a foreign key also the column referred to
	/// (the "no column" row otherwise).
	/// </summary>
	[Serializable]
	public class ColumnConstraintLink : Component, IColumnConstraintLink
	{
		#region Constants
		/// <summary>
		/// Column and ReferencedColumn carry Column.NullKey, so a link that is not part of a
		/// foreign key can have its ReferencedColumn on the "no column" row. Constraint is given no
		/// such key.
		/// </summary>
		private static readonly ComponentMap map = new ComponentMap("METADATA.DBCOLCONSTRAINTLINK", "COLCONSTRAINTLINKKEY")
			.Reference("Column", "COLUMNKEY", "Welririx.MetaData.Column", Welririx.MetaData.Column.NullKey)
			.Reference("Constraint", "CONSTRAINTKEY", "Welririx.MetaData.Constraint")
			.Reference("ReferencedColumn", "REFCOLUMNKEY", "Welririx.MetaData.Column", Welririx.MetaData.Column.NullKey)
			.Integer("ColumnOrder", "COLUMNORDER");
		#endregion

		#region Properties
		protected override ComponentMap Map { get { return map; } }

		public int Key { get { return KeyValue; } set { KeyValue = value; } }
		public IColumn Column { get { return GetReference<IColumn>("Column"); } set { SetReference("Column", value); } }
		public IConstraint Constraint { get { return GetReference<IConstraint>("Constraint"); } set { SetReference("Constraint", value); } }
		public IColumn ReferencedColumn { get { return GetReference<IColumn>("ReferencedColumn"); } set { SetReference("ReferencedColumn", value); } }
		/// <summary>
		/// This is the link's position within its constraint. The collection's Load(bool) sorts the
		/// links by it.
		/// </summary>
		public int ColumnOrder { get { return GetInt("ColumnOrder"); } set { SetValue("ColumnOrder", value); } }
		#endregion
	}
}
