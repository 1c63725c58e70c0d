using System;
using System.Data;
using System.Runtime.InteropServices;
using Welririx.Core;
using Welririx.Core.AccessControl;

namespace Welririx.MetaData
{
	/// <summary>
	/// Summary description for MetaDataUtils.
	/// </summary>
	public class MetaDataUtils
	{
		#region Constants
		/// <summary>
		/// The class name for Column.
		/// </summary>
		public const string ColumnClass = "Welririx.MetaData.Column";
		/// <summary>
		/// The class name for ColumnConstraintLink.
		/// </summary>
		public const string ColumnConstraintLinkClass = "Welririx.MetaData.ColumnConstraintLink";
		/// <summary>
		/// The class name for Constraint.
		/// </summary>
		public const string ConstraintClass = "Welririx.MetaData.Constraint";
		/// <summary>
		/// The class name for Table.
		/// </summary>
		public const string TableClass = "Welririx.MetaData.Table";
		/// <summary>
		/// The class name for ProductFamily.
		/// </summary>
		public const string ProductFamilyClass = "Welririx.MetaData.ProductFamily";
		#endregion
		#region Standard Column Constants
		/// <summary>
		/// The "Added By" column name.
		/// </summary>
		public const string AddedByColumnName = "ADDBY";
		/// <summary>
		/// The "Added Date Time" column name.
		/// </summary>
		public const string AddedDateTimeColumnName = "ADDDTTM";
		/// <summary>
		/// The standard code column CommonID.
		/// </summary>
		public const string CodeColumnCommonID = "Code";
		/// <summary>
		/// The standard code column name.
		/// </summary>
		public const string CodeColumnName = "CODE";
		/// <summary>
		/// The standard code column's maximum length.
		/// </summary>
		public const int CodeColumnLength = 10;
		/// <summary>
		/// The standard code column's database type.
		/// </summary>
		public const SqlDatabaseType CodeColumnSqlType = SqlDatabaseType.VarChar;
		/// <summary>
		/// The "Description" column name.
		/// </summary>
		public const string DescriptionColumnName = "DESCRIPT";
		/// <summary>
		/// The "Effective Date" column name.
		/// </summary>
		public const string EffectiveDateColumnName = "EFFDATE";
		/// <summary>
		/// The "Expiration Date" column name.
		/// </summary>
		public const string ExpirationDateColumnName = "EXPDATE";
		/// <summary>
		/// The "Last Modified By" column name.
		/// </summary>
		public const string LastModifiedByColumnName = "MODBY";
		/// <summary>
		/// The "Last Modified Date Time" column name.
		/// </summary>
		public const string LastModifiedDateTimeColumnName = "MODDTTM";
		/// <summary>
		/// The Sql Server maximum column name length.
		/// </summary>
		public const int MaxColumnNameLength = 30;
		/// <summary>
		/// The standard standard table primary key CommonID suffix.
		/// </summary>
		public const string StandardPrimaryKeyColumnCommonIDSuffix = "Key";
		/// <summary>
		/// The standard standard table primary key name suffix.
		/// </summary>
		public const string StandardPrimaryKeyColumnNameSuffix = "KEY";
		/// <summary>
		/// The standard desciption of a code table's primary key.
		/// </summary>
		public const string StandardTablePrimaryKeyColumnDescription = "Primary Key";
		#endregion
		#region Standard Constraint Constants
		/// <summary>
		/// The standard constraint CommonID suffix.
		/// </summary>
		public const string ConstraintCommonIDSuffix = "PrimaryKey";
		/// <summary>
		/// The Sql Server maximum constraint name length.
		/// </summary>
		public const int MaxConstraintNameLength = 30;
		/// <summary>
		/// The standard description of a standard table's primary key constraint description.
		/// </summary>
		public const string StandardTablePrimaryKeyConstraintDescription = "Primary Key Constraint";
		/// <summary>
		/// The standard table primary key constraint identity key seed value.
		/// </summary>
		public const int StandardTablePrimaryKeyConstraintIdentitySeed = 1000;
		/// <summary>
		/// The standard table primary key constraint identity key step value.
		/// </summary>
		public const int StandardTablePrimaryKeyConstraintIdentityStep = 1;
		#endregion
		#region Standard MetaData Sequence Constants
		public const string ZequencePrefix = "ZEQ_";
		#endregion
		#region Table Manipulation Functions
		#region AddRequiredColumns
		/// <summary>
		/// Add the required columns to a standard table based on its type.
		/// </summary>
		/// <param name="table">The table to add the required columns to.</param>
		/// <returns>true if successful, false if not.</returns>
		public static Result AddRequiredColumns(ITable table, IAccessUser user)
		{
			Result result = Result.Success;

			// Columns are added before each primary key constraint because the constraint finds
			// its column by name in table.Columns. Results accumulate with +=, so a failing step
			// does not stop the later ones. Lookup tables get only the four audit columns and no
			// key. Any other table type adds nothing and returns Success.
			switch(table.Type)
			{
				case TableType.CodeTable:
					result += AddCodeColumn(table, user);
					result += AddDescriptionColumn(table, user);
					result += AddEffectiveDateColumn(table, user);
					result += AddExpirationDateColumn(table, user);
					result += AddAddedDateTimeColumn(table, user);
					result += AddAddedByColumn(table, user);
					result += AddLastModifiedDateTimeColumn(table, user);
					result += AddLastModifiedByColumn(table, user);
					result += AddCodePrimaryKeyConstraint(table, user);
					break;
				case TableType.StandardTable:
					result += AddStandardTablePrimaryKeyColumn(table, user);
					result += AddAddedDateTimeColumn(table, user);
					result += AddAddedByColumn(table, user);
					result += AddLastModifiedDateTimeColumn(table, user);
					result += AddLastModifiedByColumn(table, user);
					result += AddStandardTablePrimaryKeyConstraint(table, user);
					break;
				case TableType.LookupTable:
					result += AddAddedDateTimeColumn(table, user);
					result += AddAddedByColumn(table, user);
					result += AddLastModifiedDateTimeColumn(table, user);
					result += AddLastModifiedByColumn(table, user);
					break;
			}
			return result;
		}
		#endregion
		#region AddStandardTablePrimaryKeyColumn
		/// <summary>
		/// Add the standard primary key column to a table.
		/// </summary>
		/// <param name="table">The table to add the column to.</param>
		/// <returns>true if successful, false if not.</returns>
		public static Result AddStandardTablePrimaryKeyColumn(ITable table, IAccessUser user)
		{
			Result result = Result.Success;

			IColumn column = (IColumn)ServerApplication.NewComponent(MetaDataUtils.ColumnClass, null, user);

			string columnName = null;
			// The limit is 30 minus "KEY" = 27. A longer name keeps 26 characters plus "KEY",
			// giving 29, one under the cap. For example, a 40-character table gives a 29-character
			// key column, while a 27-character table gives exactly 30.
			if (table.Name.Length > MetaDataUtils.MaxColumnNameLength - MetaDataUtils.StandardPrimaryKeyColumnNameSuffix.Length)
			{
				columnName = table.Name.Substring(0, MetaDataUtils.MaxColumnNameLength - MetaDataUtils.StandardPrimaryKeyColumnNameSuffix.Length - 1) + MetaDataUtils.StandardPrimaryKeyColumnNameSuffix;
			}
			else
			{
				columnName = table.Name + MetaDataUtils.StandardPrimaryKeyColumnNameSuffix;
			}
			column.Name = columnName;

			// The CommonID is capped with the same rule, using the column-name limit: more than 27
			// characters become 26 + "Key".
			if (table.CommonID.Length > MetaDataUtils.MaxColumnNameLength - MetaDataUtils.StandardPrimaryKeyColumnCommonIDSuffix.Length)
			{
				column.CommonID = table.CommonID.Substring(0, MetaDataUtils.MaxColumnNameLength - MetaDataUtils.StandardPrimaryKeyColumnCommonIDSuffix.Length - 1) + MetaDataUtils.StandardPrimaryKeyColumnCommonIDSuffix;
			}
			else
			{
				column.CommonID = table.CommonID + MetaDataUtils.StandardPrimaryKeyColumnCommonIDSuffix;
			}

			column.SqlType = SqlDatabaseType.Integer;
			column.Description = MetaDataUtils.StandardTablePrimaryKeyColumnDescription;
			column.Table = table;

			result = column.Add();

			return result;
		}
		#endregion
		#region AddAddedDateTimeColumn
		/// <summary>
		/// Add the ADDDTTM column to a table.
		/// </summary>
		/// <param name="table">The table to add the column to.</param>
		/// <returns>true if successful, false if not.</returns>
		public static Result AddAddedDateTimeColumn(ITable table, IAccessUser user)
		{
			Result result = Result.Success;

			IColumn tableColumn = (IColumn)ServerApplication.NewComponent(MetaDataUtils.ColumnClass, null, user);
			IColumn domainColumn = (IColumn)ServerApplication.NewComponent(MetaDataUtils.ColumnClass, null, user);

			// The domain column acts as a template that supplies the definition through Domain. A
			// failed load is added to the result, but the table column is still added.
			result += domainColumn.LoadByDomainName(MetaDataUtils.AddedDateTimeColumnName);

			tableColumn.Domain = domainColumn;

			tableColumn.Table = table;

			result += tableColumn.Add();

			return result;
		}
		#endregion
		#region AddAddedByColumn
		/// <summary>
		/// Add the ADDBY column to a table.
		/// </summary>
		/// <param name="table">The table to add the column to.</param>
		/// <returns>true if successful, false if not.</returns>
		public static Result AddAddedByColumn(ITable table, IAccessUser user)
		{
			Result result = Result.Success;

			IColumn tableColumn = (IColumn)ServerApplication.NewComponent(MetaDataUtils.ColumnClass, null, user);
			IColumn domainColumn = (IColumn)ServerApplication.NewComponent(MetaDataUtils.ColumnClass, null, user);

			result += domainColumn.LoadByDomainName(MetaDataUtils.AddedByColumnName);

			tableColumn.Domain = domainColumn;
			tableColumn.Table = table;

			result += tableColumn.Add();

			return result;
		}
		#endregion
		#region AddLastModifiedDateTimeColumn
		/// <summary>
		/// Add the MODDTTM column to a table.
		/// </summary>
		/// <param name="table">The table to add the column to.</param>
		/// <returns>true if successful, false if not.</returns>
		public static Result AddLastModifiedDateTimeColumn(ITable table, IAccessUser user)
		{
			Result result = Result.Success;

			IColumn tableColumn = (IColumn)ServerApplication.NewComponent(MetaDataUtils.ColumnClass, null, user);
			IColumn domainColumn = (IColumn)ServerApplication.NewComponent(MetaDataUtils.ColumnClass, null, user);

			result += domainColumn.LoadByDomainName(MetaDataUtils.LastModifiedDateTimeColumnName);

			tableColumn.Domain = domainColumn;
			tableColumn.Table = table;

			result += tableColumn.Add();

			return result;
		}
		#endregion
		#region AddLastModifiedByColumn
		/// <summary>
		/// Add the MODBY column to a table.
		/// </summary>
		/// <param name="table">The table to add the column to.</param>
		/// <returns>true if successful, false if not.</returns>
		public static Result AddLastModifiedByColumn(ITable table, IAccessUser user)
		{
			Result result = Result.Success;

			IColumn tableColumn = (IColumn)ServerApplication.NewComponent(MetaDataUtils.ColumnClass, null, user);
			IColumn domainColumn = (IColumn)ServerApplication.NewComponent(MetaDataUtils.ColumnClass, null, user);

			result += domainColumn.LoadByDomainName(MetaDataUtils.LastModifiedByColumnName);

			tableColumn.Domain = domainColumn;
			tableColumn.Table = table;

			result += tableColumn.Add();

			return result;
		}
		#endregion
		#region AddDescriptionColumn
		/// <summary>
		/// Add the DESCRIPT column to a table.
		/// </summary>
		/// <param name="table">The table to add the column to.</param>
		/// <returns>true if successful, false if not.</returns>
		public static Result AddDescriptionColumn(ITable table, IAccessUser user)
		{
			Result result = Result.Success;

			IColumn tableColumn = (IColumn)ServerApplication.NewComponent(MetaDataUtils.ColumnClass, null, user);
			IColumn domainColumn = (IColumn)ServerApplication.NewComponent(MetaDataUtils.ColumnClass, null, user);

			result += domainColumn.LoadByDomainName(MetaDataUtils.DescriptionColumnName);

			tableColumn.Domain = domainColumn;
			tableColumn.Table = table;

			result += tableColumn.Add();

			return result;
		}
		#endregion
		#region AddEffectiveDateColumn
		/// <summary>
		/// Add the EFFDATE column to a table.
		/// </summary>
		/// <param name="table">The table to add the column to.</param>
		/// <returns>true if successful, false if not.</returns>
		public static Result AddEffectiveDateColumn(ITable table, IAccessUser user)
		{
			Result result = Result.Success;

			IColumn tableColumn = (IColumn)ServerApplication.NewComponent(MetaDataUtils.ColumnClass, null, user);
			IColumn domainColumn = (IColumn)ServerApplication.NewComponent(MetaDataUtils.ColumnClass, null, user);

			result += domainColumn.LoadByDomainName(MetaDataUtils.EffectiveDateColumnName);

			tableColumn.Domain = domainColumn;
			tableColumn.Table = table;

			result += tableColumn.Add();

			return result;
		}
		#endregion
		#region AddExpirationDateColumn
		/// <summary>
		/// Add the EXPDATE column to a table.
		/// </summary>
		/// <param name="table">The table to add the column to.</param>
		/// <returns>true if successful, false if not.</returns>
		public static Result AddExpirationDateColumn(ITable table, IAccessUser user)
		{
			Result result = Result.Success;

			IColumn tableColumn = (IColumn)ServerApplication.NewComponent(MetaDataUtils.ColumnClass, null, user);
			IColumn domainColumn = (IColumn)ServerApplication.NewComponent(MetaDataUtils.ColumnClass, null, user);

			result += domainColumn.LoadByDomainName(MetaDataUtils.ExpirationDateColumnName);

			tableColumn.Domain = domainColumn;
			tableColumn.Table = table;


			result += tableColumn.Add();

			return result;
		}
		#endregion
		#region AddCodeColumn
		/// <summary>
		/// Add the CODE column to a table.
		/// </summary>
		/// <param name="table">The table to add the column to.</param>
		/// <returns>true if successful, false if not.</returns>
		public static Result AddCodeColumn(ITable table, IAccessUser user)
		{
			Result result = Result.Success;
			
			IColumn column = (IColumn)ServerApplication.NewComponent(MetaDataUtils.ColumnClass, null, user);
			column.Name = MetaDataUtils.CodeColumnName;
			column.CommonID = MetaDataUtils.CodeColumnCommonID;
			column.SqlType = MetaDataUtils.CodeColumnSqlType;
			// The cast to short holds as long as CodeColumnLength stays within short range.
			column.Length = (short)MetaDataUtils.CodeColumnLength;
			column.Table = table;

			result = column.Add();

			return result;
		}
		#endregion
		#region AddCodePrimaryKeyConstraint
		/// <summary>
		/// Add the CODE column primary key constraint to a table.
		/// </summary>
		/// <param name="table">The table to add the column to.</param>
		/// <returns>true if successful, false if not.</returns>
		public static Result AddCodePrimaryKeyConstraint(ITable table, IAccessUser user)
		{
			Result result = Result.Success;

			IConstraint constraint = (IConstraint)ServerApplication.NewComponent(MetaDataUtils.ConstraintClass, null, user);

			//Compute a maximum size for the constraint name
			int constraintNameMaxLength = MetaDataUtils.MaxConstraintNameLength - ("PK_".Length + MetaDataUtils.CodeColumnName.Length + 1);

			// A table name over 22 characters keeps its first 21, giving 3+21+1+4 = 29. Shorter
			// names give at most 3+22+5 = 30.
			if (table.Name.Length > constraintNameMaxLength)
			{
				constraint.Name = "PK_" + table.Name.Substring(0, constraintNameMaxLength - 1) + "_" + MetaDataUtils.CodeColumnName;
			}
			else
			{
				constraint.Name = "PK_" + table.Name + "_" + MetaDataUtils.CodeColumnName;
			}

			constraint.CommonID = "CodePrimaryKey";
			constraint.Type = ConstraintType.PrimaryKey;
			constraint.Table = table;

			result = constraint.Add();

			IColumnConstraintLink columnConstraintLink = (IColumnConstraintLink)ServerApplication.NewComponent(MetaDataUtils.ColumnConstraintLinkClass, null, user);
			IColumn column = null;
			// Relies on the CODE column having already been added to the table. If several columns
			// match, the last one wins; if none does, the link is built with a null column.
			foreach (IColumn col in table.Columns)
			{
				if (col.Name == MetaDataUtils.CodeColumnName)
				{
					column = col;
				}
			}
			columnConstraintLink.Column = column;
			columnConstraintLink.Constraint = constraint;
			columnConstraintLink.ColumnOrder = 1;

			result += columnConstraintLink.Add();

			return result;
		}
		#endregion
		#region AddStandardTablePrimaryKeyConstraint
		/// <summary>
		/// Add the standard primary key constraint to a table.
		/// </summary>
		/// <param name="table">The table to add the column to.</param>
		/// <returns>true if successful, false if not.</returns>
		public static Result AddStandardTablePrimaryKeyConstraint(ITable table, IAccessUser user)
		{
			Result result = Result.Success;

			IConstraint constraint = (IConstraint)ServerApplication.NewComponent(MetaDataUtils.ConstraintClass, null, user);

			// This must derive exactly the same name as AddStandardTablePrimaryKeyColumn, because
			// the loop below finds the key column by this name. If the two rules differ, no column
			// matches and the link gets a null column.
			string columnName = null;
			if (table.Name.Length > MetaDataUtils.MaxColumnNameLength - MetaDataUtils.StandardPrimaryKeyColumnNameSuffix.Length)
			{
				columnName = table.Name.Substring(0, MetaDataUtils.MaxColumnNameLength - MetaDataUtils.StandardPrimaryKeyColumnNameSuffix.Length - 1) + MetaDataUtils.StandardPrimaryKeyColumnNameSuffix;
			}
			else
			{
				columnName = table.Name + MetaDataUtils.StandardPrimaryKeyColumnNameSuffix;
			}
			
			//Compute a maximum size for the constraint name
			int constraintNameMaxLength = MetaDataUtils.MaxConstraintNameLength - ("PK_".Length);
			string constraintName;
			// Both branches build the same "PK_" + table + "_" + key-column name; only this one
			// can pass 30 characters. The limit here is 27 (30 minus "PK_"). With a 12-character
			// table the key column is 15 characters, giving 3+12+1+15 = 31, cut to 30. The else
			// branch only runs for tables of 11 characters or fewer, whose names reach at most
			// 2*11+7 = 29.
			if (table.Name.Length >= (constraintNameMaxLength - (columnName.Length + 1)))
			{
				//Have to combine the two together
				constraintName = "PK_" + table.Name + "_" + columnName;
				//Cut off maximum lenght at the maximum of 30.
				if (constraintName.Length > MetaDataUtils.MaxConstraintNameLength)
				{
					// The cut can remove the key-column part entirely. Once the table name reaches
					// 27 characters, the name is "PK_" plus the table's first 27 characters.
					constraintName = constraintName.Substring(0, MetaDataUtils.MaxConstraintNameLength);
				}
				constraint.Name = constraintName;
			}
			else
			{
				constraint.Name = "PK_" + table.Name + "_" + columnName;
			}

			// The CommonID is capped at the column-name limit. The suffix "PrimaryKey" is 10
			// characters, so a CommonID over 20 keeps 19 characters plus the suffix, giving 29.
			if (table.CommonID.Length > MetaDataUtils.MaxColumnNameLength - MetaDataUtils.ConstraintCommonIDSuffix.Length)
			{
				constraint.CommonID = table.CommonID.Substring(0, MetaDataUtils.MaxColumnNameLength - MetaDataUtils.ConstraintCommonIDSuffix.Length - 1) + MetaDataUtils.ConstraintCommonIDSuffix;
			}
			else
			{
				constraint.CommonID = table.CommonID + MetaDataUtils.ConstraintCommonIDSuffix;
			}

			constraint.Type = ConstraintType.PrimaryKey;
			constraint.Description = MetaDataUtils.StandardTablePrimaryKeyConstraintDescription;
			// New key values start at 1000 and increase by 1.
			constraint.IdentitySeed = MetaDataUtils.StandardTablePrimaryKeyConstraintIdentitySeed;
			constraint.IdentityStep = MetaDataUtils.StandardTablePrimaryKeyConstraintIdentityStep;
			constraint.Table = table;

			result = constraint.Add();

			IColumnConstraintLink columnConstraintLink = (IColumnConstraintLink)ServerApplication.NewComponent(MetaDataUtils.ColumnConstraintLinkClass, null, user);
			IColumn column = null;
			foreach (IColumn col in table.Columns)
			{
				if (col.Name == columnName)
				{
					column = col;
				}
			}
			columnConstraintLink.Column = column;
			columnConstraintLink.Constraint = constraint;
			columnConstraintLink.ColumnOrder = 1;
			// The link is also placed in the constraint's own link collection before it is stored.
			constraint.ColumnConstraintLinks.Add(columnConstraintLink);

			result += columnConstraintLink.Add();

			return result;
		}
		#endregion
		#region IsMandatoryColumn
		public static bool IsMandatoryColumn(ITable Table, string ColumnName)
		{
			bool isMandatory = false;

			switch(Table.Type)
			{
				case TableType.CodeTable:
					// Array.IndexOf uses exact, case-sensitive equality, so "code" does not match
					// "CODE". Lookup tables always return false even though they receive the audit
					// columns.
					if(Array.IndexOf(MetaDataUtils.MandatoryCodeTableColumnNames, ColumnName) >= 0)
						isMandatory = true;
					break;
				case TableType.StandardTable:
					if(Array.IndexOf(MetaDataUtils.MandatoryTableColumnNames, ColumnName) >= 0)
						isMandatory = true;
					break;
			}

			return isMandatory;
		}
		#endregion
		#endregion
		#region Private Static Constants
		public static readonly String[] MandatoryCodeTableColumnNames = { AddedByColumnName, AddedDateTimeColumnName, 
																																		 CodeColumnName, DescriptionColumnName, 
																																		 EffectiveDateColumnName, ExpirationDateColumnName, 
																																		 LastModifiedByColumnName, LastModifiedDateTimeColumnName};
		/// <summary>
		/// The per-table primary key column is not listed, because its name depends on the table.
		/// </summary>
		public static readonly String[] MandatoryTableColumnNames = { AddedByColumnName, AddedDateTimeColumnName,
																																	 LastModifiedByColumnName, LastModifiedDateTimeColumnName};
		#endregion

	}  // end of class: MetaDataUtils
} // end of namespace: Welririx.MetaData
