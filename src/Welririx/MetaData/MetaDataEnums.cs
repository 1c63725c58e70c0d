using System;
using System.ComponentModel;

namespace Welririx.MetaData
{
	#region SqlDatabaseType
	/// <summary>
	/// The SQL type of a column or domain. Each value is the character code the type is stored as in
	/// METADATA.DBCOLUMN.SQLTYPE (ColumnAddEditApplet turns the stored character back into the value).
	/// </summary>
	public enum SqlDatabaseType
	{
		None = '0',
		String = 'S',
		VarChar = 'V',
		LVarChar = 'L',
		XLVarChar = 'X',
		Char = 'C',
		Text = 'E',
		Clob = 'G',
		Blob = 'B',
		Integer = 'I',
		Serial = 'A',
		Number = 'N',
		Float = 'F',
		Double = 'O',
		Date = 'D',
		DateTime = 'T',
		SmallDateTime = 'M'
	}
	#endregion

	#region TableType
	/// <summary>
	/// The kind of a table, which decides its required columns and primary key.
	/// </summary>
	public enum TableType
	{
		None,
		[Description("Code Table")]
		CodeTable,
		[Description("Standard Table")]
		StandardTable,
		[Description("Lookup Table")]
		LookupTable,
		[Description("Link Table")]
		LinkTable,
		Configuration,
		Base,
		[Description("Query Display")]
		QueryDisplay,
		[Description("Equipment Asset")]
		EquipmentAsset,
		[Description("Transaction Core")]
		TransactionCore,
		[Description("Mainline Asset")]
		MainlineAsset,
		[Description("Segment Asset")]
		SegmentAsset,
		[Description("Compound Asset")]
		CompoundAsset,
		[Description("Linear Asset")]
		LinearAsset,
		[Description("Simple Asset")]
		SimpleAsset
	}
	#endregion

	#region ConstraintType
	/// <summary>
	/// The kind of a constraint.
	/// </summary>
	public enum ConstraintType
	{
		PrimaryKey,
		ForeignKey,
		UniqueKey
	}
	#endregion

	#region MetaDataTableStatus
	/// <summary>
	/// Status flags of a table.
	/// </summary>
	[Flags]
	public enum MetaDataTableStatus
	{
		None = 0,
		New = 1,
		Deployed = 2
	}
	#endregion

	#region DeleteRule
	/// <summary>
	/// What deleting a referenced row does to the rows of a foreign key.
	/// </summary>
	public enum DeleteRule
	{
		NoAction,
		Cascade,
		SetNull
	}
	#endregion

	#region CardinalityRelation
	/// <summary>
	/// How many rows take part at one end of a relation.
	/// </summary>
	public enum CardinalityRelation
	{
		ZeroOrOne,
		One,
		ZeroOrMore,
		OneOrMore
	}
	#endregion

	#region MetaDataAccessRights
	/// <summary>
	/// Access rights of the metadata applets.
	/// </summary>
	public enum MetaDataAccessRights
	{
		ManageDomains = 10567
	}
	#endregion

	#region UserRight
	/// <summary>
	/// User rights of the metadata applets.
	/// </summary>
	public enum UserRight
	{
		MaintainWelririxIndex = 1807
	}
	#endregion
}
