/*
 * Copies a metadata table definition, with its columns, column and table check constraints,
 * constraints, indices and their column links, under a new name, product family and common ID.
 * InitView loads the source table and opens the modal page. The page fills the empty "NewTable"
 * component, OnValueChanged checks the common ID, and OnCloneTable validates before CloneIT writes
 * the copy. CloneIT adds the bare table first and then its children, each in its own transaction.
 * It must clone columns before constraints and indices, because hColumnKeys, filled by column
 * cloning, is what lets the link cloning repoint links at the new columns. TableKey, TableName,
 * NewTableName and page survive between requests through the save and retrieve state overrides.
 */
using System;
using System.Data;
using System.Collections;
using Welririx.UI.Web;
using Welririx.Core;
using Welririx.Core.Business;


namespace Welririx.MetaData
{
	/// <summary>
	///  Clones a Table together with its Columns, Constraints, Check Constraints and Indices
	/// </summary>
	[AppletRequirement("Table")]
	public class CloneTableApplet : ChildVisualApplet 
	{
		#region Variables
		/// <summary>
		/// Component IDs in CompList: the loaded source table and the empty table the page binds
		/// its new family and common ID to.
		/// </summary>
		const string TableID = "Table";
		const string NewTableID = "NewTable";
		const string FamilyDropDownBoxID = "FamilyDropDownBox";
		/// <summary>
		/// Control IDs on the page; sProdFamilyNameDropDown holds the same value as
		/// FamilyDropDownBoxID.
		/// </summary>
		const string sNewTableNameEditBox = "ebClonedName";
		const string sTableNameEditBox = "ebInitialTableName";
		const string sProdFamilyNameDropDown = "FamilyDropDownBox";
		const string sCommonIDEditBox = "ebCommonID";
		/// <summary>
		/// Full class names handed to ServerApplication.NewComponent to create each kind of
		/// metadata component.
		/// </summary>
		const string CheckConstraintClass = "Welririx.MetaData.CheckConstraint";
		const string ColumnClass = "Welririx.MetaData.Column";
		const string ColumnConstraintLinkClass = "Welririx.MetaData.ColumnConstraintLink";
		const string ColumnIndexLinkClass = "Welririx.MetaData.ColumnIndexLink";
		const string ConstraintClass = "Welririx.MetaData.Constraint";
		const string DomainClass = "Welririx.MetaData.Domain";
		const string IndexClass = "Welririx.MetaData.Index";
		const string TableClass = "Welririx.MetaData.Table";

		private const string WindowTitle = "Clone A Table";
		private const int WindowWidth = 380;
		private const int WindowHeight = 220;

		/// <summary>
		/// Keys under which SaveStateSettings stores and RetrieveStateSettings reads the fields
		/// below.
		/// </summary>
		private const string TableKeySVID = "TableKey";
		private const string TableNameSV = "TableName";
		private const string NewTableNameSV = "NewTableName";
		private const string CloneTablePageSV = "page";

		private const string DBTable = "MetaData.DBTable";
		private const string DBProdFamily = "MetaData.ProductFamily";
		/// <summary>
		/// Generated constraint, index and check constraint names are cut to at most 30 characters.
		/// </summary>
		private const int ConstraintCharLimit = 30;
		private const int IndexCharLimit = 30;
		private const int CheckConstraintCharLimit = 30;

		// Access members

		private int TableKey;
		/// <summary>
		/// Source family key from InitialLoad, replaced by the copy's family key once CloneIT adds
		/// the new table; passed to CloseModalView.
		/// </summary>
		private int ProductFamilyKey;
		private string TableName;
		private string NewTableName;
		private CloneTablePage page;
		/// <summary>
		/// Maps a source constraint or index name to the new key; only the per-link overloads add
		/// to it, and Hashtable.Add throws if the same name is added twice.
		/// </summary>
		private Hashtable hInsertedConstraints;
		/// <summary>
		/// Source column key to new column key, rebuilt empty by each CloneIT. An entry exists only
		/// for a column whose add succeeded, and link cloning skips every link whose column has no
		/// entry.
		/// </summary>
		private Hashtable hColumnKeys;
		#endregion

		public CloneTableApplet ()
		{
		}

		/// <summary>
		/// Loads the source table by key and, on success, registers it under TableID and opens the
		/// modal page; results are combined with +=.
		/// </summary>
		public Result InitView(int tableKey)
		{
			Result result = Result.Success;

			// Load the Current table
			ITable table = (ITable)ServerApplication.NewComponent(TableClass, null, CurrentUser);
			table.Key = tableKey;
			result = table.LoadByKey();
			if (result.IsSuccess) 
			{
				AddComponent(table, TableID);
				this.TableKey = tableKey;

				result += OpenModalWindow(this.PageUrl, WindowWidth, WindowHeight, WindowTitle);
			}

			// The empty target table is registered whether or not the source loaded, so the page
			// always has a component under NewTableID.
			ITable newTable = (ITable)ServerApplication.NewComponent(TableClass, null, CurrentUser);
			if(newTable != null)
			{
				AddComponent(newTable, NewTableID);
			}

			return result;
		}

		protected override string PageUrl 
		{
			get 
			{
				return PagePath + "/CloneTablePage.aspx";
			}
		}

		/// <summary>
		/// Fills TableName and ProductFamilyKey from MetaData.DBTable for TableKey and shows the
		/// name. Only the first row is read; if no row matches, Rows[0] throws.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result result = base.InitialLoad();
			if (result.HasFailed) 
			{
				return result;
			}

			DataSet rs = null;
			string sQuery = "SELECT Name, ProdFamilyKey FROM MetaData.DBTable Where TABLEKEY	= " + TableKey;
			result = StaticHelpers.ExecuteAQuery(sQuery, CurrentUser.GetProvider(), out rs);

			if(result.IsSuccess)
			{
				TableName = rs.Tables[0].Rows[0][0].ToString();
				ProductFamilyKey = ServerApplication.GetInt(rs.Tables[0].Rows[0][1]);

				SetControlValue(sTableNameEditBox, TableName);
			}

			return result;
		}

		/// <summary>
		/// Base defaults run, the component list is cleared, then base defaults run again on the
		/// empty list. The clear drops every component registered so far, including those under
		/// TableID and NewTableID.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;

			result = base.SetDefaultValues();
			if (result.IsSuccess) 
			{
				CompList.Clear();
			}
			if (result.IsSuccess) 
			{
				result = base.SetDefaultValues();
			}

			return result;
		}

		protected override Result RetrieveStateSettings()
		{
			Result result = base.RetrieveStateSettings();

			if ( result.IsSuccess ) 
			{
				// The int unboxing throws if no value was saved under this key, so
				// SaveStateSettings must have run in an earlier request.
				TableKey = (int)GetStateValue(TableKeySVID);
				TableName = (string)GetStateValue(TableNameSV);
				NewTableName = (string)GetStateValue(NewTableNameSV);
				page = (CloneTablePage) GetStateValue(CloneTablePageSV);
			}

			return result;
		}

		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);
			SaveStateValue(TableKeySVID, TableKey);
			SaveStateValue(TableNameSV, TableName);
			SaveStateValue(NewTableNameSV, NewTableName);
			SaveStateValue(CloneTablePageSV, page);
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue(TableKeySVID);
			ClearStateValue(TableNameSV);
			ClearStateValue(NewTableNameSV);
			ClearStateValue(CloneTablePageSV);
		}

		#region SetValidationEvent

		/// <summary>
		/// Keeps the common ID box consistent with the chosen family. An empty box is filled with
		/// the source's common ID when another family is picked. A non-empty box is checked for an
		/// existing table with that ID in the chosen family, and on a match it returns error 11950
		/// and empties the box.
		/// </summary>
		public Result OnValueChanged()
		{
			Result result = Result.Success;
			string sQuery;
			DataSet rs;

			int familyKey = Converter.CastToInt(GetControlValue(FamilyDropDownBoxID));
			string sCommonID = GetControlValue(sCommonIDEditBox).ToString(); 

			if (GetControlValue(sCommonIDEditBox).ToString() == "")
			{
				ITable table = (ITable) CompList.GetByID(TableID);

				// Example: source in family 5 with common ID "ABC", user picks family 7 with an
				// empty box; the box becomes "ABC". In family 5 the box stays empty.
				if(table.ProductFamily.ProductFamilyKey != familyKey)
				{
					SetControlValue(sCommonIDEditBox, table.CommonID);
				}
				else
				{
					if(table.CommonID == sCommonID)
					{
						SetControlValue(sCommonIDEditBox, "");
					}
				}
			}
			else
			{
				
				// The family key is written as a quoted literal; single quotes in the common ID
				// are doubled so the value stays one SQL string.
				sQuery = "SELECT * FROM MetaData.DBTable WHERE PRODFAMILYKEY = '" + familyKey + "' and COMMONID = '" + sCommonID.Replace("'", "''") + "'";
				result = StaticHelpers.ExecuteAQuery(sQuery, CurrentUser.GetProvider(), out rs);
				if(rs.Tables[0].Rows.Count>0)
				{
					result = new Result(11950L, ResultSeverity.Error, "This COMMMONID already exists in this Product Family: " + sCommonID);
					SetControlValue(sCommonIDEditBox, "");
				}
			}

			return result;
		}

		#endregion

		#region CloneTable
		/// <summary>
		/// Runs the checks in order: the upper-cased new name must not exist in any family, the
		/// family must validate, and the common ID must differ from the source's and be unused in
		/// the target family. Failing checks only set validation messages and leave result as it
		/// was, so the window stays open; CloneIT and closing run only when all pass.
		/// </summary>
		public Result OnCloneTable()
		{
			Result result = Result.Success;

			NewTableName = GetControlValue(sNewTableNameEditBox).ToString().ToUpper();

			DataSet rs;

			string sQuery = "SELECT Name FROM MetaData.DBTable WHERE Name = '" + NewTableName.Replace("'", "''") + "'";
			result = StaticHelpers.ExecuteAQuery(sQuery, CurrentUser.GetProvider(), out rs);

			if (result.IsSuccess) 
			{
				if (rs.Tables[0].Rows.Count > 0) 
				{
					SetValidationMessage(sNewTableNameEditBox, "New table name already existed.");
				}
				else 
				{
					ITable oldTable = (ITable)CompList.GetByID(TableID);
					ITable newTable = (ITable)CompList.GetByID(NewTableID);

					if(null != oldTable && null != newTable)
					{
						string msg;

						result = ValidateProductFamily(newTable, out msg);
						// ValidateProductFamily reports every refusal as NoDataFound with a
						// message. Only a successful validation lets the clone go ahead.
						if (result.IsSuccess)
						{
							// Same family and same common ID would give the copy the source's
							// identity within that family.
							if( oldTable.ProductFamily.ProductFamilyKey == newTable.ProductFamily.ProductFamilyKey && oldTable.CommonID == newTable.CommonID )
							{
								SetValidationMessage(sCommonIDEditBox, "Common ID must be named differently within the same Product Family.");
							}
							else
							{
								// A null common ID is searched as an empty string.
								sQuery = "SELECT * FROM MetaData.DBTable WHERE PRODFAMILYKEY = '" + newTable.ProductFamily.ProductFamilyKey + "' and COMMONID = '" + (newTable.CommonID ?? "").Replace("'", "''") + "'";
								result = StaticHelpers.ExecuteAQuery(sQuery, CurrentUser.GetProvider(), out rs);

								if (rs.Tables[0].Rows.Count>0)
								{
									SetValidationMessage(sCommonIDEditBox, "Common ID already existed.");
								}
								else
								{
									result = CloneIT(newTable.ProductFamily.ProductFamilyKey, newTable.CommonID);
									if(result.IsSuccess) 
									{
										// CloneIT has already replaced TableKey, TableName and
										// ProductFamilyKey with the copy's values, so the modal
										// closes reporting the new table.
										result = CloseModalView(true, TableName, TableKey, ProductFamilyKey);
									}
								}
							}
						}
						else
						{
							SetValidationMessage(FamilyDropDownBoxID, msg);
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Builds the new table from a full copy of the source, then empties its child collections
		/// so Add inserts the table row alone. Children are added afterwards one by one, each in
		/// its own transaction, so a later failure leaves the table and earlier children in place.
		/// An exception rolls back the table transaction and is rethrown as a ResultException
		/// carrying code 6008.
		/// </summary>
		private Result CloneIT(int prodFamilyKey, string commonID)
		{
			Result result = Result.Success;

			hColumnKeys = new Hashtable();

			ITable oTable = null;
			oTable = (ITable) ServerApplication.NewComponent(TableClass, null, CurrentUser);
			oTable.Key = TableKey;

			// load old table and Columns:
			oTable.LoadByKey();

			// set up new table:
			ITable nTable = (ITable) ServerApplication.NewComponent(TableClass, null, CurrentUser);
			// CopyFrom takes every source setting; name, family and common ID are then overridden
			// with the values chosen on the page.
			nTable.CopyFrom(oTable);
			nTable.Name = NewTableName;
			IProductFamily prodFamily = (IProductFamily) ServerApplication.NewComponent("Welririx.MetaData.ProductFamily", null, CurrentUser);
			prodFamily.PrimaryKey = prodFamilyKey;
			prodFamily.LoadByKey();
			nTable.ProductFamily = prodFamily;
			nTable.CommonID = commonID;
			// Remove existing Constraints:
			nTable.Constraints.Clear();
			nTable.CheckConstraints.Clear();
			nTable.Indices.Clear();
			// Clear Columns
			nTable.Columns.Clear();
			// Save the Table
			nTable.BeginTransaction();
			try
			{
				result = nTable.Add();
				if (result.IsSuccess) 
					
				{
					nTable.CommitTransaction();
					// TableKey must hold the new key before children are cloned, because
					// CloneTheColumn and CloneTheCheckConstraint read it as the parent of what
					// they add.
					TableKey = nTable.Key;
					TableName = nTable.Name;
					ProductFamilyKey = (int)nTable.ProductFamily.PrimaryKey;

					//set the number of cp for each column to be:
					int cpNumber = 1;
					int constraintNumber = 1;
					int indexNumber = 1;

					//foreach IT column:
					foreach (IColumn colm in oTable.Columns)
					{
						// Results are combined with +=, so cloning carries on to the remaining
						// columns after one fails.
						result += CloneTheColumn(oTable, colm, cpNumber, constraintNumber, indexNumber);
					}
					//Clone the constraint link
					if (hColumnKeys.Count > 0)
					{
						// Constraints and indices are cloned only when at least one column was
						// copied, since their column links need the new column keys.
						result += CloneTheConstraintLink(oTable, TableKey, constraintNumber);
					}

					//Clone the Index link
					if (hColumnKeys.Count > 0)
					{
						result += CloneTheIndexLink(oTable, TableKey, indexNumber);
					}

					//foreach IT Table:
					if (result.IsSuccess) 
					{
						// Table-level check constraints run only if everything so far succeeded;
						// cpNumber++ numbers them 1, 2, 3 in collection order.
						foreach (ICheckConstraint tableCP in oTable.CheckConstraints)
						{
							result += CloneTheCheckConstraint(oTable, tableCP, true, 0, cpNumber++);
						}
					}

				}
					// Rollback on Fail
				else 
				{
					nTable.RollBackTransaction();
				}
			}
			catch (Exception e)
			{
				nTable.RollBackTransaction();
				result += new Result(6008L, ResultSeverity.Error, e.Message);
				throw new ResultException(result);
			}
			return result;
		}


		/// <summary>
		/// Creates one column under the new table, then its check constraints against the new
		/// column key, and records the old-to-new key mapping. If the source column fails to load,
		/// nothing is added or mapped, and links to that column are later skipped.
		/// </summary>
		private Result CloneTheColumn(ITable oldTable, IColumn oldColumn, int checkConstraintNumber, int constraintNumber, int indexNumber)
		{
			Result result = Result.Success;

			int newColumntKey;
            
			IColumn newColumn = (IColumn) ServerApplication.NewComponent(ColumnClass, null, CurrentUser);
			newColumn.CopyFrom(oldColumn);
			newColumn.ColumnConstraintLinks.Clear();
			newColumn.CheckConstraints.Clear();
			newColumn.ColumnIndexLinks.Clear();
			// The copied column still refers to the source table; clearing the reference and
			// setting TableKey moves it under the new table.
			newColumn.Table.Clear();
			newColumn.Table.Key = TableKey;

			// Load Column
			result = oldColumn.Load();

			if (result.IsSuccess)
			{
				// The domain is copied only after Load, so the loaded domain of the source column
				// is used.
				newColumn.Domain.CopyFrom(oldColumn.Domain);

				newColumn.BeginTransaction();
				result = newColumn.Add();

				// Clone the Check Constraints:
				if (result.IsSuccess)
				{
					newColumn.CommitTransaction();
					newColumntKey = newColumn.Key;

					foreach (ICheckConstraint cp in oldColumn.CheckConstraints)
					{
						result += CloneTheCheckConstraint(oldTable, cp, false, newColumntKey, checkConstraintNumber++);
					}

					// Recorded only after a successful add; Hashtable.Add throws if the same
					// source column key is seen twice in one CloneIT.
					hColumnKeys.Add(oldColumn.Key, newColumntKey);
				}
				// Rollback on Fail
				else 
				{
					newColumn.RollBackTransaction();
					return result;

				}
			}
			return result;
		}


		/// <summary>
		/// Copies one check constraint under a derived name and attaches it to the new column, or
		/// to the new table when isTable is true. Every occurrence of the old table name in the
		/// name is replaced with the new one. If nothing was replaced, a name is built as
		/// CC_&lt;new table&gt;_&lt;column key&gt;_&lt;number&gt;.
		/// </summary>
		private Result CloneTheCheckConstraint(ITable oldTable, ICheckConstraint oldCheckConstraint, bool isTable, int columnKey, int checkConstraintNumber)
		{
			Result result = Result.Success;

			result = oldCheckConstraint.Load();
			if(result.IsSuccess)
			{
				ICheckConstraint newCheckConstraint = (ICheckConstraint) ServerApplication.NewComponent(CheckConstraintClass, null, CurrentUser);
				newCheckConstraint.CopyFrom(oldCheckConstraint);
				string oldName = oldCheckConstraint.Name;
				string newName = oldName.Replace(oldTable.Name, NewTableName);

				// If the replace function doesn't hit any replacements,
				// we need to name our own.
				if (newName.CompareTo(oldName) == 0)
				{
					oldCheckConstraint.Column.Load();
					newName = "CC_" + NewTableName + "_" + oldCheckConstraint.Column.Key + "_" + checkConstraintNumber;
					// Keeps the tail of "<new table>_<column key>". Example:
					// CUSTOMER_ORDER_HISTORY, key 1234, number 1 gives a 32-character name; length
					// = 30-1-2-2 = 25, the tail is STOMER_ORDER_HISTORY_1234, and
					// CC_STOMER_ORDER_HISTORY_1234_1 is exactly 30. An untrimmed name over 30
					// guarantees that the tail source is longer than length, so Substring stays in
					// range.
					if (newName.Length > CheckConstraintCharLimit)
					{
						int length = CheckConstraintCharLimit - checkConstraintNumber.ToString().Length - "CC".Length - 2;
						string oTableName = NewTableName + "_" + oldCheckConstraint.Column.Key;
						oTableName = oTableName.Substring(oTableName.Length - length, length);
						newName = "CC_" + oTableName + "_" + checkConstraintNumber;
					}
				}

				// A name produced by replacement can still exceed 30 characters; that name is cut
				// from the front, keeping its first 30.
				if (newName.Length <= CheckConstraintCharLimit)
				{
					newCheckConstraint.Name = newName;
				}
				else
				{
					newCheckConstraint.Name = newName.Substring(0, CheckConstraintCharLimit);
				}

				if (!isTable)
				{
					newCheckConstraint.Column.Key = columnKey;
				}
				else
				{
					newCheckConstraint.Table.Key = TableKey;
				}
				newCheckConstraint.BeginTransaction();

				result = newCheckConstraint.Add();

				if (result.IsSuccess)
				{
					newCheckConstraint.CommitTransaction();
				}
				else
				{
					newCheckConstraint.RollBackTransaction();
				}
			}

			return result;
		}

		/// <summary>
		/// Copies each source constraint by loading a fresh instance with the same key, pointing it
		/// at the new table, renaming it and adding it. Each of the constraint's column links is
		/// then copied onto the mapped new columns. result is reassigned at every step, so the
		/// returned value reports the last load or add performed.
		/// </summary>
		private Result CloneTheConstraintLink(ITable oldTable, int newTableKey, int constraintNumber)
		{
			Result result = Result.Success;

			foreach (IConstraint co in oldTable.Constraints)
			{
				IConstraint nConstraint = (IConstraint) ServerApplication.NewComponent(ConstraintClass, null, CurrentUser);
				nConstraint.Key = co.Key;
				result = nConstraint.LoadByKey();
				if (result.IsSuccess) 
				{
					nConstraint.Table.Key = newTableKey;

					result = ConvertConstraintName(ref nConstraint, oldTable.Name, constraintNumber);

					nConstraint.BeginTransaction();
					result = nConstraint.Add();
					if(result.IsSuccess)
					{
						nConstraint.CommitTransaction();
						// foreach of the old constraint's columns
						foreach (IColumnConstraintLink cocl in co.ColumnConstraintLinks)
						{
							// Links whose column has no entry in hColumnKeys are not copied, so a
							// constraint can be added with fewer columns than the source had.
							if (hColumnKeys.Contains(cocl.Column.Key))
							{
								IColumnConstraintLink ncocl = (IColumnConstraintLink) ServerApplication.NewComponent(ColumnConstraintLinkClass, null, CurrentUser);
								ncocl.CopyFrom(cocl);
								ncocl.Constraint.Key = nConstraint.Key;
								ncocl.Column.Key = (int)hColumnKeys[cocl.Column.Key];
								ncocl.BeginTransaction();
								result = ncocl.Add();
								if(result.IsSuccess)
								{
									ncocl.CommitTransaction();
								}
								else
								{
									ncocl.RollBackTransaction();
								}
							}
						}
					}
					else
					{
						nConstraint.RollBackTransaction();
					}
				}

			}	

			return result;
		}

		/// <summary>
		/// Per-link variant: loads the link's constraint, copies it under a derived name, records
		/// it in hInsertedConstraints and adds one link pointing at columnKey, keeping the source
		/// link's referenced column.
		/// </summary>
		private Result CloneTheConstraintLink(ITable oldTable, IColumnConstraintLink oldColumnConstraintLink, int columnKey, int constraintNumber, bool bReloadHashtable)
		{
			Result result = Result.Success;

			IConstraint newConstraint = (IConstraint) ServerApplication.NewComponent(ConstraintClass, null, CurrentUser);

			// load the constraint:
			oldColumnConstraintLink.Constraint.Load();
			newConstraint.CopyFrom(oldColumnConstraintLink.Constraint);
			string oldName = newConstraint.Name;
			string oldCommonID = newConstraint.CommonID;
			string constraintKey = newConstraint.Key.ToString();
			string newName = oldName.Replace(oldTable.Name, NewTableName);
			// If the replace function doesn't hit any replacements,
			// we need to name our own.
			if (newName.CompareTo(oldName) == 0)
			{
				string prefix;
				// The prefix depends on the constraint type; any type other than primary, foreign
				// or unique key gets "UT".
				switch (newConstraint.Type)
				{
					case ConstraintType.PrimaryKey:
						prefix = "PK";
						break;
					case ConstraintType.ForeignKey:
						prefix = "FK";
						break;
					case ConstraintType.UniqueKey:
						prefix = "U";
						break;
					default:
						prefix = "UT";
						break;
				}
				newName = prefix + "_" + NewTableName + "_" + newConstraint.Key + "_" + constraintNumber;
				if (newName.Length > ConstraintCharLimit)
				{
					int length = ConstraintCharLimit - constraintNumber.ToString().Length - prefix.Length - 2;
					string oTableName = NewTableName + "_" + newConstraint.Key;
					oTableName = oTableName.Substring(oTableName.Length - length, length);
					newName = prefix + "_" + oTableName + "_" + constraintNumber;
				}
			}

			if (newName.Length <= ConstraintCharLimit)
			{
				newConstraint.Name = newName;
			}
			else
			{
				newConstraint.Name = newName.Substring(0, ConstraintCharLimit);
			}
			// CommonID takes the generated name before the 30-character cut, so it can be longer
			// than Name.
			newConstraint.CommonID = newName;
			newConstraint.Table.Key = TableKey;

			newConstraint.BeginTransaction();
			result = newConstraint.Add();
			if (result.IsSuccess)
			{
				newConstraint.CommitTransaction();
				// Add a new constraint the new constraint hash
				hInsertedConstraints.Add(oldColumnConstraintLink.Constraint.Name, newConstraint.Key);

				IColumnConstraintLink newColumnConstraintLink = (IColumnConstraintLink) ServerApplication.NewComponent(ColumnConstraintLinkClass, null, CurrentUser);
				newColumnConstraintLink.CopyFrom(oldColumnConstraintLink);
				newColumnConstraintLink.Constraint.Key = newConstraint.Key;
				newColumnConstraintLink.Column.Key = columnKey;
				newColumnConstraintLink.ReferencedColumn = oldColumnConstraintLink.ReferencedColumn;
				newColumnConstraintLink.BeginTransaction();
				result = newColumnConstraintLink.Add();
				if (result.IsSuccess)
				{
					newColumnConstraintLink.CommitTransaction();
				}
				else
				{
					newColumnConstraintLink.RollBackTransaction();
				}
			}
			else
			{
				newConstraint.RollBackTransaction();
			}
			return result;
		}

		/// <summary>
		/// Index counterpart of the constraint cloning above: each source index is reloaded by key,
		/// moved to the new table and renamed by ConvertIndexName, which also avoids names already
		/// in METADATA.DBINDEX. The index's column links are then copied onto the mapped new
		/// columns.
		/// </summary>
		private Result CloneTheIndexLink(ITable oldTable, int newTableKey, int indexNumber)
		{
			Result result = Result.Success;

			foreach (IIndex i in oldTable.Indices)
			{
				IIndex nIndex = (IIndex) ServerApplication.NewComponent(IndexClass, null, CurrentUser);
				nIndex.Key = i.Key;
				result = nIndex.LoadByKey();
				if (result.IsSuccess) 
				{
					nIndex.Table.Key = newTableKey;

					result = ConvertIndexName(ref nIndex, oldTable.Name, indexNumber);

					nIndex.BeginTransaction();
					result = nIndex.Add();
					if(result.IsSuccess)
					{
						nIndex.CommitTransaction();
						// foreach of the old index's columns
						foreach (IColumnIndexLink cil in i.ColumnIndexLinks)
						{
							if (hColumnKeys.Contains(cil.Column.Key))
							{
								IColumnIndexLink ncil = (IColumnIndexLink) ServerApplication.NewComponent(ColumnIndexLinkClass, null, CurrentUser);
								ncil.CopyFrom(cil);
								ncil.Index.Key = nIndex.Key;
								ncil.Column.Key = (int)hColumnKeys[cil.Column.Key];
								ncil.BeginTransaction();
								result = ncil.Add();
								if(result.IsSuccess)
								{
									ncil.CommitTransaction();
								}
								else
								{
									ncil.RollBackTransaction();
								}
							}
						}
					}
					else
					{
						nIndex.RollBackTransaction();
					}
				}

			}	

			return result;
		}

		/// <summary>
		/// Per-link variant for one index: names it from the link's column key, avoids existing
		/// index names, adds it under TableKey, records it in hInsertedConstraints and adds one
		/// link pointing at columnKey.
		/// </summary>
		private Result CloneTheIndexLink(ITable oldTable, IColumnIndexLink oldColumnIndexLink, int columnKey, int indexNumber)
		{
			Result result = Result.Success;
			result = oldColumnIndexLink.Index.Load();
			if(result.IsSuccess)
			{
				IIndex newIndex = (IIndex) ServerApplication.NewComponent(IndexClass, null, CurrentUser);
			
				newIndex.CopyFrom(oldColumnIndexLink.Index);

				if (result.IsSuccess)
				{
					string constraintKey = oldColumnIndexLink.Index.Key.ToString();
					string oldName = oldColumnIndexLink.Index.Name;

					// Query for indexes with the same name
					string sQuery = "SELECT * FROM METADATA.DBINDEX WHERE NAME LIKE '";

					// The query prefix is completed with the quoted candidate name. In LIKE, an
					// underscore in the name matches any single character, so a name differing
					// only in those positions also counts as taken.
					DataSet rs = null;

					string newName = oldName.Replace(oldTable.Name, NewTableName);
					// If the replace function doesn't hit any replacements,
					// we need to name our own.
					if (newName.CompareTo(oldName) == 0)
					{
						oldColumnIndexLink.Column.Load();
						newName = "NDX_" + NewTableName + "_" + oldColumnIndexLink.Column.Key + "_" + indexNumber;

						if (newName.Length > IndexCharLimit)
						{
							int length = IndexCharLimit - indexNumber.ToString().Length - "NDX".Length - 2;
							string oTableName = NewTableName + "_" + oldColumnIndexLink.Column.Key;
							oTableName = oTableName.Substring(oTableName.Length - length, length);
							newName = "NDX_" + oTableName + "_" + indexNumber; 
						}
					}

					if (newName.Length <= IndexCharLimit)
					{
						newIndex.Name = newName;
					}
					else
					{
						newIndex.Name = newName.Substring(0, IndexCharLimit);
					}

					result = StaticHelpers.ExecuteAQuery(sQuery + newIndex.Name.Replace("'", "''") + "'", CurrentUser.GetProvider(), out rs);

					// if the index already exists, append a number to its name:
					if (rs.Tables[0].Rows.Count > 0)
					{
						// Suffixes accumulate rather than replace. Example: NDX_ORDERS_12_1 taken
						// becomes NDX_ORDERS_12_11, then NDX_ORDERS_12_112, until a query finds no
						// row. Cutting to 28 first keeps a one- or two-digit suffix within 30
						// characters.
						if (newName.Length > 28)
						{
							newName = newName.Substring(0,28);
						}
						newName = newName + indexNumber;
						indexNumber++;
						while ( rs.Tables[0].Rows.Count > 0 )
						{
							rs = null;
							result = StaticHelpers.ExecuteAQuery(sQuery + newName.Replace("'", "''") + "'", CurrentUser.GetProvider(), out rs);
							if (rs.Tables[0].Rows.Count > 0)
							{
								if (newName.Length > 28)
								{
									newName = newName.Substring(0,28);
								}
								newName = newName + indexNumber;
								indexNumber++;
							}
						}
						newIndex.Name = newName;
					}

					newIndex.Table.Key = TableKey;
					newIndex.BeginTransaction();
					result = newIndex.Add();
					if (result.IsSuccess)
					{
						newIndex.CommitTransaction();

						hInsertedConstraints.Add(oldColumnIndexLink.Index.Name, newIndex.Key);
					
						IColumnIndexLink newColumnIndexLink = (IColumnIndexLink) ServerApplication.NewComponent(ColumnIndexLinkClass, null, CurrentUser);
						result = oldColumnIndexLink.Load();
						if(result.IsSuccess)
						{
							newColumnIndexLink.CopyFrom(oldColumnIndexLink);
							newColumnIndexLink.Index.Key = newIndex.Key;
							newColumnIndexLink.Column.Key = columnKey;
							newColumnIndexLink.BeginTransaction();
							result = newColumnIndexLink.Add();
							if (result.IsSuccess)
							{
								newColumnIndexLink.CommitTransaction();
							}
							else
							{
								newColumnIndexLink.RollBackTransaction();
							}
						}
					}
					else
					{
						newIndex.RollBackTransaction();
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Renames a constraint in place with the same replace-or-generate scheme as check
		/// constraints, using a PK, FK, U or UT prefix and the constraint's own key. Example: FK,
		/// CUSTOMER_ORDER_HISTORY, key 4021, number 1 gives 32 characters, trimmed to
		/// FK_STOMER_ORDER_HISTORY_4021_1. It always returns success.
		/// </summary>
		private Result ConvertConstraintName(ref IConstraint oConstraint, string oldTableName, int constraintNumber)
		{
			Result result = Result.Success;

			string oldName = oConstraint.Name;
			string commonID = oConstraint.CommonID;
			string constraintKey = oConstraint.Key.ToString();
			string newName = oldName.Replace(oldTableName, NewTableName);
			// If the replace function doesn't hit any replacements,
			// we need to name our own.
			if (newName.CompareTo(oldName) == 0)
			{
				string prefix;

				switch (oConstraint.Type)
				{
					case ConstraintType.PrimaryKey:
						prefix = "PK";
						break;
					case ConstraintType.ForeignKey:
						prefix = "FK";
						break;
					case ConstraintType.UniqueKey:
						prefix = "U";
						break;
					default:
						prefix = "UT";
						break;
				}
				newName = prefix + "_" + NewTableName + "_" + oConstraint.Key + "_" + constraintNumber;
				if (newName.Length > ConstraintCharLimit)
				{
					int length = ConstraintCharLimit - constraintNumber.ToString().Length - prefix.Length - 2;
					string oTableName = NewTableName + "_" + oConstraint.Key;
					oTableName = oTableName.Substring(oTableName.Length - length, length);
					newName = prefix + "_" + oTableName + "_" + constraintNumber; 
				}
			}

			if (newName.Length <= ConstraintCharLimit)
			{
				oConstraint.Name = newName;
			}
			else
			{
				oConstraint.Name = newName.Substring(0, ConstraintCharLimit);
			}

			return result;
		}

		/// <summary>
		/// Renames an index in place: replacement of the old table name, or NDX_&lt;new
		/// table&gt;_&lt;index key&gt;_&lt;number&gt;. It then appends numbers until
		/// METADATA.DBINDEX has no index by that name, and returns the last query's result.
		/// indexNumber is a local copy, so the caller's counter is unchanged.
		/// </summary>
		private Result ConvertIndexName(ref IIndex oIndex, string oldTableName, int indexNumber)
		{
			Result result = Result.Success;

			string oldName = oIndex.Name;
			string constraintKey = oIndex.Key.ToString();

			// Query for indexes with the same name
			string sQuery = "SELECT * FROM METADATA.DBINDEX WHERE NAME LIKE '";

			DataSet rs = null;

			string newName = oldName.Replace(oldTableName, NewTableName);
			// If the replace function doesn't hit any replacements,
			// we need to name our own.
			if (newName.CompareTo(oldName) == 0)
			{
				// Unlike the per-link variant, the generated name uses the index's own key, not a
				// column key.
				newName = "NDX_" + NewTableName + "_" + constraintKey + "_" + indexNumber;
				if (newName.Length > IndexCharLimit)
				{
					int length = IndexCharLimit - indexNumber.ToString().Length - "NDX".Length - 2;
					string oTableName = NewTableName + "_" + constraintKey;
					oTableName = oTableName.Substring(oTableName.Length - length, length);
					newName = "NDX_" + oTableName + "_" + indexNumber; 
				}
			}
			if (newName.Length <= IndexCharLimit)
			{
				oIndex.Name = newName;
			}
			else
			{
				oIndex.Name = newName.Substring(0, IndexCharLimit);
			}

			result = StaticHelpers.ExecuteAQuery(sQuery + oIndex.Name.Replace("'", "''") + "'", CurrentUser.GetProvider(), out rs);

			// if the index already exists, append a number to its name:
			if (rs.Tables[0].Rows.Count > 0)
			{
				if (newName.Length > 28)
				{
					newName = newName.Substring(0, 28);
				}
				newName = newName + indexNumber;
				indexNumber++;
				while ( rs.Tables[0].Rows.Count > 0 )
				{
					rs = null;
					result = StaticHelpers.ExecuteAQuery(sQuery + newName.Replace("'", "''") + "'", CurrentUser.GetProvider(), out rs);
					if (rs.Tables[0].Rows.Count > 0)
					{
						if (newName.Length > 28)
						{
							newName = newName.Substring(0, 28);
						}
						newName = newName + indexNumber;
						indexNumber++;
					}
				}
				oIndex.Name = newName;
			}
			return result;
		}

		/// <summary>
		/// Refuses the target family when its name contains a space, when no family loads by that
		/// ID, or when it is owned by WELRIRIX and the user lacks the development permission; msg
		/// explains the refusal. The space test uses the untrimmed name, so a leading or trailing
		/// space is refused too. A load failure other than no-data-found is returned as is with an
		/// empty message.
		/// </summary>
		private Result ValidateProductFamily(ITable table, out string msg)
		{
			Result result = Result.Success;
			msg = "";
			string sProductFamilyName = table.ProductFamily.Name.Trim();

			if (table.ProductFamily.Name.IndexOf(' ') != -1)
			{
				msg = "Product family names cannot include spaces.";
				result = Result.NoDataFound;
			}
			else
			{
				if (result.IsSuccess) 
				{
					result = table.ProductFamily.LoadByID();
				}

				if(result.IsNoDataFound)
				{
					msg = "Invalid Name.";
					result = Result.NoDataFound;
				}
				else if (table.ProductFamily.Owner.ToUpper() == "WELRIRIX" && CurrentUser.HasAccess(TableEditorApplet.WelririxDevelopmentPermissionID) == false)
				{
					msg = "User does not have access to clone a table into Welririx Product Fmailies.";
					result = Result.NoDataFound;
				}

			}

			return result;
		}

		#endregion
	}
}
