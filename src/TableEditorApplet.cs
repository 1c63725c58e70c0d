/*
 * Drives the editor view for one metadata table record. ShowAppletView clears the component list,
 * loads the table by key and registers it under TableID; almost every other method reads that same
 * table back from CompList, so ShowAppletView must run first. InitialLoad fills the type drop-down
 * and deployment checkbox, loads two optional DBTABLE columns with direct ADO.NET queries, and
 * queues enable/visibility commands based on permissions. Event handlers change the table's status
 * or type and ask the parent to enable saving. SaveData validates, sets the status, adds the
 * columns each table type requires, and updates inside a transaction.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OracleClient;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.MetaData
{
	/// <summary>
	/// This applet is responsible for rendering a view for editing a Table. 
	/// 
	/// This applet work in conjunction with MetaDataApplet and TreeNodeApplets.
	/// </summary>
	public class TableEditorApplet : ContainedVisualApplet
	{
		#region constants

		/// <summary>
		/// Columns of METADATA.DBTABLE that may be absent; their controls are shown and filled only
		/// when ColumnExist finds them in the table schema.
		/// </summary>
		private const string ReadyForRelease = "READYFORRELEASE";
		private const string TableSystemLicense = "SYSTEMLICENSE";

		/// <summary>
		/// Class names passed to ServerApplication.NewComponent to create the table, column,
		/// constraint and link components.
		/// </summary>
		private const string ColumnClass = "Welririx.MetaData.Column";
		private const string ColumnConstraintLinkClass = "Welririx.MetaData.ColumnConstraintLink";
		private const string ConstraintClass = "Welririx.MetaData.Constraint";
		private const string TableClass = "Welririx.MetaData.Table";

		/// <summary>
		/// These are the key-values that this applet needs in the
		/// VolatileContextDictionary in order to function correctly.
		/// </summary>
		private const string TableID = "Table";

		/// <summary>
		/// Undecorated control IDs: FindControl and ChangeControlVisibility use them as they are,
		/// while page commands prepend ControlDecorator.
		/// </summary>
		private const string CommonIDEditBoxID = "CommonIDEditBox";
		private const string DeploymentCheckBoxID = "DeploymentCheckBox";
		private const string ReadyForReleaseCheckBoxID = "ReadyForReleaseCheckBox";
		private const string TableSystemLicenseEditBoxID = "TableSystemLicenseEditBox";
		private const string DescriptionEditBoxID = "DescriptionBox";
		private const string NameEditBoxID = "NameEditBox";
		private const string NullRecCheckBoxID = "NullRecCheckBox";
		private const string RemarksEditBoxID = "RemarksBox";
		private const string TypeDropDownBoxID = "TypeDropDownBox";
		private const string SystemLicenseEditBoxID = "SystemLicenseEditBox";
		private const string RequiresLicenseCheckBox = "RequiresLicenseCheckBox";

		private const MetaDataTableStatus DeploymentFlag = MetaDataTableStatus.Deployed;

		/// <summary>
		/// Names that AddRequiredColumns checks with HasColumn; apart from CODE, each is also the
		/// domain name loaded to build the missing column.
		/// </summary>
		private const string AddedByColumnName = "ADDBY";
		private const string AddedDateTimeColumnName = "ADDDTTM";
		/// <summary>
		/// CODE is built without a domain, so AddCodeColumn sets this CommonID, SQL type and length
		/// of 10 directly.
		/// </summary>
		private const string CodeColumnCommonID = "Code";
		private const string CodeColumnName = "CODE";
		private const int CodeColumnLength = 10;
		private const SqlDatabaseType CodeColumnSqlType = SqlDatabaseType.VarChar;
		private const string DescriptionColumnName = "DESCRIPT";
		private const string EffectiveDateColumnName = "EFFDATE";
		private const string ExpirationDateColumnName = "EXPDATE";
		private const string LastModifiedByColumnName = "MODBY";
		private const string LastModifiedDateTimeColumnName = "MODDTTM";
		/// <summary>
		/// Permission checked through CurrentUser.HasAccess in ApplyUserPermissions; it is internal
		/// so other classes in the assembly can read it.
		/// </summary>
		internal const int WelririxDevelopmentPermissionID = 1807;

		/// <summary>
		/// HasColumn treats a domain key at or below this value as "no domain" and then compares
		/// the column's own name instead.
		/// </summary>
		private const int NullPrimaryKey = 1;
		/// <summary>
		/// Holds -1 until ShowAppletView stores the key of the table being shown.
		/// </summary>
		private int tableKey = -1;
		#endregion constants

		/// <summary>
		/// Returns the name of the edited table.
		/// </summary>
		public string DisplayText
		{
			// Returns an empty string while no table component is registered, for example before
			// ShowAppletView has run.
			get
			{
				string displayText = "";
				// Get applet component with table information
				ITable table = (ITable) this.CompList.GetByID(TableID);
				if(table != null)
				{
					displayText = table.Name;
				}
				return displayText;
			}
		}

		/// <summary>
		/// This property returns the type of treenode that this applet represents
		/// </summary>
		public MetaDataTreeNodeType NodeType
		{
			get
			{
				return MetaDataTreeNodeType.TableNode;
			}
		}

		/// <summary>
		/// property to determine whether the a node with this applet will have a plus sign.
		/// </summary>
		public bool CouldHaveChildren
		{
			get
			{
				return true;
			}
		}

		public TableEditorApplet() : base()
		{

		}

		/// <summary>
		/// Does nothing and always reports success; the view is set up in InitialLoad.
		/// </summary>
		public override Result InitView()
		{
			Result result = Result.Success;

			return result;
		}

		protected override string PageUrl
		{
			get
			{
				// Same control path that ShowAppletView swaps into the MetaDataView region.
				return PagePath + "/TableEditor.ascx";
			}
		}

		protected override Result InitialLoad()
		{
			// If the base load fails, the method returns at once and none of the page commands
			// below are queued.
			Result result = base.InitialLoad();

			if(result.HasFailed)
			{
				return result;
			}

			// Relies on ShowAppletView having registered the table; a null here would fail at
			// table.Type below.
			ITable table = (ITable)this.CompList.GetByID(TableID);

			//Adding TypeDropDownBox settings
			foreach(string TableTypeName in Enum.GetNames(typeof(TableType)))
			{
				// Every TableType name except None becomes an option whose text and value are both
				// the enum name, e.g. Base gives ("Base", "Base").
				if(TableTypeName != TableType.None.ToString())
					result += this.Page.AddCommand(new CmdAddDropDownSelection(this.ControlDecorator + TypeDropDownBoxID, TableTypeName, TableTypeName));
			}

			// Selects the stored type, then writes the same string as the control's value with the
			// next command.
			result += this.Page.AddCommand(new CmdSetDropDownBoxSelectedValue(this.ControlDecorator + TypeDropDownBoxID, Converter.CastToString(table.Type)));

			string tableType = Converter.CastToString(table.Type);
			result += this.Page.AddCommand(new CmdSetControlValue(this.ControlDecorator + TypeDropDownBoxID, tableType));

			// Bit test on the status flags: true only when the Deployed bit is set, whatever other
			// bits are set.
			bool isDeployed = ((table.TableStatus & MetaDataTableStatus.Deployed) == MetaDataTableStatus.Deployed);
			result += this.Page.AddCommand(new CmdSetControlValue(this.ControlDecorator + DeploymentCheckBoxID, Converter.CastToString(isDeployed)));

			// Shows and fills the two optional controls before ApplyUserPermissions runs, and
			// ApplyUserPermissions then disables both of them.
			LoadColumnsOutsideOfSchema();

			// A Base table always has a null record, so HasANullRec is set to true on its initial
			// load, before permissions disable any controls. Other types keep their stored value.
			if(table.Type == TableType.Base)
				table.HasANullRec = true;
			// Queues the enable/disable commands and sets whether the system-license box and the
			// deployment checkbox are visible.
			result += this.ApplyUserPermissions();

			//Check for DEVELOPMENT runtime 
			if(ServerApplication.SysConfig.RuntimeMode == Welririx.Core.ConfigurationNew.Derived.Welririx8.Welririx8Config.RuntimeModes.Development)
			{
				// Runs after ApplyUserPermissions, so in Development runtime mode the deployment
				// checkbox ends up hidden even for users the permission check just showed it to.
				this.ChangeControlVisibility(TableEditorApplet.DeploymentCheckBoxID, false);
			}

			return result;

		}

		private void LoadColumnsOutsideOfSchema()
		{
			// Visibility is decided for each column on its own, and both value loads check
			// existence again, so a missing column leaves its control hidden and unchanged.
			this.ShowControlIfColumnExists(TableEditorApplet.ReadyForReleaseCheckBoxID, TableEditorApplet.ReadyForRelease);
			this.ShowControlIfColumnExists(TableEditorApplet.TableSystemLicenseEditBoxID, TableEditorApplet.TableSystemLicense);
			this.LoadInternalControlValue(TableEditorApplet.ReadyForReleaseCheckBoxID, TableEditorApplet.ReadyForRelease);
			this.LoadInternalControlValue(TableEditorApplet.TableSystemLicenseEditBoxID, TableEditorApplet.TableSystemLicense);
		}

		/// <summary>
		/// Reads one DBTABLE value for the current table's key. A CheckBox is checked only when the
		/// value is exactly "Y"; an EditBox gets the raw text; any other control type is ignored.
		/// When there is no row or the value is NULL, GetScalarValue returns "", so the checkbox is
		/// cleared and the edit box emptied.
		/// </summary>
		private void LoadInternalControlValue(string ControlID, string Column)
		{
			ITable table = (ITable)this.CompList.GetByID(TableEditorApplet.TableID);
			if(this.ColumnExist(Column))
			{
				// Each call opens and closes its own connection through GetScalarValue, so this
				// runs one query per control.
				string Value = this.GetScalarValue("Select " + Column + " From METADATA.DBTABLE Where TABLEKEY = " + table.Key);
				if (this.FindControl(ControlID) is CheckBox)
				{
					((CheckBox)this.FindControl(ControlID)).Checked = (Value == "Y" ? true : false);
				}
				else if (this.FindControl(ControlID) is EditBox)
				{
					((EditBox)this.FindControl(ControlID)).Text = Value;
				}
			}
		}

		/// <summary>
		/// A control whose column is absent is hidden, so a schema without that column shows no
		/// control for it.
		/// </summary>
		private void ShowControlIfColumnExists(string ControlID, string Column)
		{
			bool IsVisible = false;

			if(this.ColumnExist(Column))
			{
				IsVisible = true;
			}

			this.ChangeControlVisibility(ControlID, IsVisible);
		}

		/// <summary>
		/// Overload for callers that only need to know whether the column exists; the quotation
		/// flag is discarded.
		/// </summary>
		private bool ColumnExist(string Column)
		{
			bool NeedsQuotation = false;
			return ColumnExist(Column, out NeedsQuotation);
		}

		/// <summary>
		/// Fetches only the schema (no rows) of METADATA.DBTABLE through FillSchema and looks up
		/// the column. NeedsQuotation is true only when the column's .NET type is System.String; it
		/// stays false for every other type and when the column is missing. Each call runs a new
		/// schema query.
		/// </summary>
		private bool ColumnExist(string Column, out bool NeedsQuotation)
		{
			NeedsQuotation = false;
			DataSet dataSet = new DataSet();
			DataTable dataTable = null;

			IDbDataAdapter dataAdapter = GetDataAdapter("Select * From METADATA.DBTABLE");
	
			dataAdapter.FillSchema(dataSet, SchemaType.Source);
			// FillSchema for a single SELECT produces one DataTable, so index 0 is DBTABLE.
			dataTable = dataSet.Tables[0];

			bool Ok = dataTable.Columns.Contains(Column);

			if(Ok)
			{
				System.Data.DataColumn dataColumn = dataTable.Columns[Column];
				string dataColumnType = dataColumn.DataType.FullName;

				switch(dataColumnType)
				{
					case "System.String":
						NeedsQuotation = true;
						break;
				}
			}

			return Ok;
		}

		/// <summary>
		/// A CheckBox is changed through IsVisible and an EditBox through Visible; a control of any
		/// other type, or one that is not found, is left as it is.
		/// </summary>
		private void ChangeControlVisibility(string ControlID, bool Visible)
		{
			if (this.FindControl(ControlID) is CheckBox)
			{
				((CheckBox)this.FindControl(ControlID)).IsVisible = Visible;
			}
			else if (this.FindControl(ControlID) is EditBox)
			{
				((EditBox)this.FindControl(ControlID)).Visible = Visible;
			}
		}

		/// <summary>
		/// Any vendor other than MicrosoftSQLServer falls through to the Oracle adapter. The
		/// adapter receives the connection string and opens and closes its own connection during
		/// FillSchema.
		/// </summary>
		private IDbDataAdapter GetDataAdapter(string SelectStatement)
		{
			IDbDataAdapter dataAdapter = null;
			if(this.CurrentUser.UsersDefaultProvider.PlatformVendor == PlatformVendor.MicrosoftSQLServer)
			{
				dataAdapter = new SqlDataAdapter(SelectStatement, this.CurrentUser.UsersDefaultProvider.ConnectionString);
			}
			else
			{
				dataAdapter = new OracleDataAdapter(SelectStatement, this.CurrentUser.UsersDefaultProvider.ConnectionString);			
			}
			return dataAdapter;
		}

		/// <summary>
		/// Runs a single-value query on a new connection for the user's default provider and
		/// chooses SqlCommand or OracleCommand the same way GetDataAdapter does. Returns "" for
		/// DBNull or for no row, and otherwise the value's string form, so a stored Y comes back as
		/// "Y".
		/// </summary>
		private string GetScalarValue(string SelectStatement)
		{
			IDbCommand command = null;
			if(this.CurrentUser.UsersDefaultProvider.PlatformVendor == PlatformVendor.MicrosoftSQLServer)
			{
				command = new SqlCommand(SelectStatement, new SqlConnection(this.CurrentUser.UsersDefaultProvider.ConnectionString));
			}
			else
			{
				command = new OracleCommand(SelectStatement, new OracleConnection(this.CurrentUser.UsersDefaultProvider.ConnectionString));
			}

			string returnValue = "";

			object scalarValue = "";
			try
			{
				command.Connection.Open();

				// ExecuteScalar returns the first column of the first row, or null when the query
				// returns no rows.
				scalarValue = command.ExecuteScalar();
			}
			finally
			{
				// clean up
				try
				{
					// Close and Dispose run only when the connection is not already closed. Any
					// exception raised by the cleanup is swallowed, so an exception from the query
					// itself still propagates unchanged.
					if(command.Connection.State != ConnectionState.Closed)
					{
						command.Connection.Close();
						command.Dispose();
					}
				}
				catch
				{
				}
			}

			if(!Convert.IsDBNull(scalarValue))
			{
				returnValue = Convert.ToString(scalarValue);
			}

			return returnValue;
		}

		/// <summary>
		/// This method is called via SwapUserControlWithReflection inside
		/// MetaDataApplet.cs whenever an event in MetaDataApplet requires
		/// another sub-component applet to be loaded.
		/// </summary>
		/// <returns>A Result indicating the success state of this function.</returns>
		protected override Result SetDefaultValues()
		{
			// Default values are read, the component list is cleared, and the defaults are read
			// again. Each later step runs only if the step before it succeeded, and the second
			// read's result replaces the first.
			Result result = Result.Success;
			result = base.SetDefaultValues();

			// we dont want to overwrite any other component
			// that may have been previously loaded
			if(result.IsSuccess)
				this.CompList.Clear();

			if(result.IsSuccess)
			{
				// Read the default values again
				result = base.SetDefaultValues();
			}

			return result;
		}

		/// <summary>
		/// This method is called via the MetaDataApplet when someone tries
		/// to click on a specific table in the tree node.
		/// </summary>
		/// <param name="tableKey"></param>
		/// <returns></returns>
		public Result ShowAppletView(int tableKey)
		{
			// Called with the key of the table picked in the tree; afterwards CompList holds that
			// table under TableID for every other method.
			Result result = Result.Success;

			// clear the component list before reading the default values
			this.CompList.Clear();

			// Called before the table is registered, because SetDefaultValues clears CompList and
			// would otherwise remove it.
			result += this.SetDefaultValues();

			// A new table component is created on every call and loaded by key; the key is also
			// kept in tableKey.
			ITable tableInfo = (ITable)ServerApplication.NewComponent( TableEditorApplet.TableClass, null, this.CurrentUser );
			this.tableKey = tableKey;

			tableInfo.Key = tableKey;
			tableInfo.LoadByKey();

			// Add to complist
			base.AddComponent(tableInfo, TableEditorApplet.TableID);

			// The swap comes after registration, so the table is already in CompList when the view
			// is loaded.
			result += this.SwapView("MetaDataView", PagePath + "/TableEditor.ascx");

			return result;
		}

		/// <summary>
		/// Save Data back to the database
		/// </summary>
		/// <returns>A Result indicating the success state of this function.</returns>
		public Result SaveData()
		{
			// If validation fails, nothing is written and the returned result stays Success; the
			// failure is reported only through the validation messages on the page.
			Result result = Result.Success;


			ITable table = (ITable)this.CompList.GetByID(TableEditorApplet.TableID);

			if(ValidatePageControls())
			{

				// The name is upper-cased before the transaction starts, the same as OnNameChanged
				// does.
				table.Name = table.Name.ToUpper();

				result += table.BeginTransaction();

				try
				{
					// The change date comes from ServerApplication.GetDateNow and is set inside
					// the transaction together with the status.
					DateTime currentDate = ServerApplication.GetDateNow();
					table.LatestChangeDate = currentDate;

					// Always set the deployment flag when saving!
					table.TableStatus = table.TableStatus | MetaDataTableStatus.Deployed;

					// For an enhancement product family the status is replaced outright with New,
					// which drops the Deployed bit set just above and every other bit.
					if(table.ProductFamily.IsEnhancementFamily)
					{
						table.TableStatus = MetaDataTableStatus.New;
					}

					// Required columns are added only while the accumulated result is still
					// successful, for example when BeginTransaction succeeded, and always before
					// Update.
					if(result.IsSuccess)
					{
						result += this.AddRequiredColumns(table);
					}

					// Update runs even when earlier steps failed; the accumulated result then
					// decides between commit and rollback.
					result += table.Update();


					if(result.IsSuccess)
					{
						result += table.CommitTransaction();
					}
					else
					{
						result += table.RollBackTransaction();
					}
				}
				catch (Exception exc)
				{
					// On any exception the transaction is rolled back, the error is shown in a
					// box, and an Error-severity result is appended so the caller sees the
					// failure.
					result += table.RollBackTransaction();
					this.OpenErrorBox(exc);
					result += new Result(0L, ResultSeverity.Error, string.Empty);
				}
			}
			return result;
		}

		/// <summary>
		/// This function is called whenever a data change occurs..
		/// so that we can enable the save button and autosave..
		/// </summary>
		/// <returns></returns>
		public Result OnDataChanged()
		{
			// Asks the parent through the EnableSaveButton delegate with true and always returns
			// Success.
			Result result = Result.Success;

			// enable the save button...
			this.CallParentDelegate("EnableSaveButton", new object [] {true});

			return result;
		}

		/// <summary>
		/// OR sets only the Deployed bit and keeps every other status bit.
		/// </summary>
		public Result OnDeploymentFlagSelect()
		{
			Result result = Result.Success;
			ITable table = (ITable)this.CompList.GetByID(TableEditorApplet.TableID);

			table.TableStatus = table.TableStatus | MetaDataTableStatus.Deployed;

			result += this.OnDataChanged();

			return result;
		}

		/// <summary>
		/// AND NOT clears only the Deployed bit; for example, a status of Deployed plus another
		/// flag keeps just the other flag.
		/// </summary>
		public Result OnDeploymentFlagDeselect()
		{
			Result result = Result.Success;
			ITable table = (ITable)this.CompList.GetByID(TableEditorApplet.TableID);


			table.TableStatus = table.TableStatus & ~MetaDataTableStatus.Deployed;

			result += this.OnDataChanged();

			return result;
		}

		/// <summary>
		/// Upper-cases the name in the component only; unlike the other handlers, it does not call
		/// OnDataChanged.
		/// </summary>
		public Result OnNameChanged()
		{
			Result result = Result.Success;
			ITable table = (ITable)this.CompList.GetByID(TableEditorApplet.TableID);
			table.Name = table.Name.ToUpper();

			return result;
		}

		/// <summary>
		/// Marks the data as changed, then applies the null-record rule for the newly chosen type.
		/// </summary>
		public Result OnTableTypeChanged()
		{
			Result result = Result.Success;

			result += this.OnDataChanged();
			result += this.ApplyTableTypeSelection();

			return result;
		}

		public Result OnSystemLicensePopup()
		{
			Result result = Result.Success;
			// If GetDecoratedName returns "", the popup opens with an empty license string;
			// otherwise the current value is read from the posted control values.
			string decoratedName = this.GetDecoratedName(SystemLicenseEditBoxID);
			string systemLicense = "";
			if(!decoratedName.Equals(""))
				systemLicense = (string)this.VContext.ControlValues[decoratedName];
			// OnSystemLicensePopupClosed is passed as the callback that receives the popup's
			// result.
			result = this.CallChildApplet("Welririx.Metadata.MultiLicensePopupApplet", new EventDelegate(OnSystemLicensePopupClosed), 
										  new object[] {systemLicense});
			return result;
		}

		public Result OnSystemLicensePopupClosed(params object[] args)
		{
			Result result = Result.Success;

			// Only a string first argument is written back, into the control that raised the
			// event; focus returns to that control only if the write succeeded.
			if(args.Length > 0 && args[0] is string)
				result = this.SetControlValue(this.VContext.SourceID, (string)args[0]);


			if(result.IsSuccess)
				result = this.Page.AddCommand(new CmdSetFocus(this.VContext.SourceID));

			return result;
		}

		/// <summary>
		/// A Base table is forced to have a null record and its checkbox is disabled. Any other
		/// type re-enables the checkbox but keeps the stored HasANullRec.
		/// </summary>
		protected Result ApplyTableTypeSelection()
		{
			Result result = Result.Success;

			ITable table = (ITable)this.CompList.GetByID(TableEditorApplet.TableID);

			if(table.Type == TableType.Base)
			{
				table.HasANullRec = true;
				result += this.Page.AddCommand(new CmdSetControlAttribute(this.ControlDecorator + TableEditorApplet.NullRecCheckBoxID, "enabled", false));
			}
			else
			{
				result += this.Page.AddCommand(new CmdSetControlAttribute(this.ControlDecorator + TableEditorApplet.NullRecCheckBoxID, "enabled", true));
			}

			return result;
		}

		protected Result AddRequiredColumns( ITable table )
		{
			Result result = Result.Success;
			// Base tables get CODE, description, effective and expiration dates, four audit
			// columns and a CODE primary key. QueryDisplay tables get only the four audit columns,
			// and other types get nothing. A column is added only when HasColumn finds none with
			// that name.
			switch(table.Type)
			{
				case TableType.Base:
					if(!this.HasColumn(CodeColumnName))
						result += this.AddCodeColumn(table);

					if(!this.HasColumn(DescriptionColumnName))
						result += this.AddDescriptionColumn(table);

					if(!this.HasColumn(EffectiveDateColumnName))
						result += this.AddEffectiveDateColumn(table);

					if(!this.HasColumn(ExpirationDateColumnName))
						result += this.AddExpirationDateColumn(table);

					if(!this.HasColumn(AddedDateTimeColumnName))
						result += this.AddAddedDateTimeColumn(table);

					if(!this.HasColumn(AddedByColumnName))
						result += this.AddAddedByColumn(table);

					if(!this.HasColumn(LastModifiedDateTimeColumnName))
						result += this.AddLastModifiedDateTimeColumn(table);

					if(!this.HasColumn(LastModifiedByColumnName))
						result += this.AddLastModifiedByColumn(table);

					// The expected key name, e.g. table CUSTTYPE gives PK_CUSTTYPE_CODE. If that
					// name is missing and there is no primary key, one is created on CODE; if it
					// is missing but another primary key exists, that key is renamed; if it is
					// present, nothing changes.
					if(!this.HasConstraint("PK_" + table.Name + "_" + CodeColumnName) && !this.HasPrimaryKey())
						result += this.AddCodePrimaryKeyConstraint(table);

					else if(!this.HasConstraint("PK_" + table.Name + "_" + CodeColumnName) && this.HasPrimaryKey())
						result += this.RenamePrimaryKeyConstraint(table);
					break;

				case TableType.QueryDisplay:
					// QueryDisplay also queues a command that enables the null-record checkbox.
					result += this.Page.AddCommand(new CmdSetControlAttribute(this.ControlDecorator + TableEditorApplet.NullRecCheckBoxID, "enabled", true));

					if(!this.HasColumn(AddedDateTimeColumnName))
						result += this.AddAddedDateTimeColumn(table);

					if(!this.HasColumn(AddedByColumnName))
						result += this.AddAddedByColumn(table);

					if(!this.HasColumn(TableEditorApplet.LastModifiedDateTimeColumnName))
						result += this.AddLastModifiedDateTimeColumn(table);

					if(!this.HasColumn(TableEditorApplet.LastModifiedByColumnName))
						result += this.AddLastModifiedByColumn(table);

					break;
			}
			return result;
		}

		/// <summary>
		/// Every domain-based Add method follows this pattern: a second column component is loaded
		/// by domain name and attached as the new column's Domain, the column is tied to the table,
		/// and it is added. A failed domain load is accumulated, but Add still runs.
		/// </summary>
		protected Result AddAddedDateTimeColumn( ITable table )
		{
			Result result = Result.Success;
			IColumn newColumn  = (IColumn) ServerApplication.NewComponent( TableEditorApplet.ColumnClass, null, this.CurrentUser );
			IColumn domain = (IColumn) ServerApplication.NewComponent( TableEditorApplet.ColumnClass, null, this.CurrentUser );

			result += domain.LoadByDomainName(TableEditorApplet.AddedDateTimeColumnName);

			newColumn.Domain = domain;
			newColumn.Table = table;
			result += newColumn.Add();

			return result;
		}

		protected Result AddAddedByColumn( ITable table )
		{
			Result result = Result.Success;
			IColumn newColumn  = (IColumn) ServerApplication.NewComponent( TableEditorApplet.ColumnClass, null, this.CurrentUser );
			IColumn domain = (IColumn) ServerApplication.NewComponent( TableEditorApplet.ColumnClass, null, this.CurrentUser );

			result += domain.LoadByDomainName(TableEditorApplet.AddedByColumnName);

			newColumn.Domain = domain;
			newColumn.Table = table;
			result += newColumn.Add();

			return result;
		}

		protected Result AddLastModifiedDateTimeColumn( ITable table )
		{
			Result result = Result.Success;
			IColumn newColumn  = (IColumn) ServerApplication.NewComponent( TableEditorApplet.ColumnClass, null, this.CurrentUser );
			IColumn domain = (IColumn) ServerApplication.NewComponent( TableEditorApplet.ColumnClass, null, this.CurrentUser );

			result += domain.LoadByDomainName(TableEditorApplet.LastModifiedDateTimeColumnName);

			newColumn.Domain = domain;
			newColumn.Table = table;
			result += newColumn.Add();

			return result;
		}

		protected Result AddLastModifiedByColumn( ITable table )
		{
			Result result = Result.Success;
			IColumn newColumn  = (IColumn) ServerApplication.NewComponent( TableEditorApplet.ColumnClass, null, this.CurrentUser );
			IColumn domain = (IColumn) ServerApplication.NewComponent( TableEditorApplet.ColumnClass, null, this.CurrentUser );

			result += domain.LoadByDomainName(TableEditorApplet.LastModifiedByColumnName);

			newColumn.Domain = domain;
			newColumn.Table = table;
			result += newColumn.Add();

			return result;
		}

		protected Result AddDescriptionColumn( ITable table )
		{
			Result result = Result.Success;
			IColumn newColumn  = (IColumn) ServerApplication.NewComponent( TableEditorApplet.ColumnClass, null, this.CurrentUser );
			IColumn domain = (IColumn) ServerApplication.NewComponent( TableEditorApplet.ColumnClass, null, this.CurrentUser );

			result += domain.LoadByDomainName(TableEditorApplet.DescriptionColumnName);

			newColumn.Domain = domain;
			newColumn.Table = table;
			result += newColumn.Add();

			return result;
		}

		protected Result AddEffectiveDateColumn( ITable table )
		{
			Result result = Result.Success;
			IColumn newColumn  = (IColumn) ServerApplication.NewComponent( TableEditorApplet.ColumnClass, null, this.CurrentUser );
			IColumn domain = (IColumn) ServerApplication.NewComponent( TableEditorApplet.ColumnClass, null, this.CurrentUser );

			result += domain.LoadByDomainName(TableEditorApplet.EffectiveDateColumnName);

			newColumn.Domain = domain;
			newColumn.Table = table;
			result += newColumn.Add();

			return result;
		}

		protected Result AddExpirationDateColumn( ITable table )
		{
			Result result = Result.Success;
			IColumn newColumn  = (IColumn) ServerApplication.NewComponent( TableEditorApplet.ColumnClass, null, this.CurrentUser );
			IColumn domain = (IColumn) ServerApplication.NewComponent( TableEditorApplet.ColumnClass, null, this.CurrentUser );

			result += domain.LoadByDomainName(TableEditorApplet.ExpirationDateColumnName);

			newColumn.Domain = domain;
			newColumn.Table = table;
			result += newColumn.Add();

			return result;
		}

		/// <summary>
		/// CODE is defined directly rather than through a domain, and its Add result replaces the
		/// result instead of adding to it.
		/// </summary>
		protected Result AddCodeColumn( ITable table )
		{
			Result result = Result.Success;
			IColumn newColumn  = (IColumn) ServerApplication.NewComponent( TableEditorApplet.ColumnClass, null, this.CurrentUser );
			newColumn.Name = TableEditorApplet.CodeColumnName;
			newColumn.CommonID = TableEditorApplet.CodeColumnCommonID;
			newColumn.SqlType  = TableEditorApplet.CodeColumnSqlType;
			newColumn.Length = TableEditorApplet.CodeColumnLength;
			newColumn.Table  = table;
			result = newColumn.Add();
			return result;
		}

		protected Result AddCodePrimaryKeyConstraint( ITable table )
		{
			Result result = Result.Success;

			IConstraint newConstraint = (IConstraint) ServerApplication.NewComponent( TableEditorApplet.ConstraintClass, null, this.CurrentUser );
			// Uses the same PK_<table>_CODE pattern that AddRequiredColumns checks, so a later
			// save finds this constraint and does not add it again.
			newConstraint.Name = "PK_" + table.Name + "_" + TableEditorApplet.CodeColumnName;
			newConstraint.CommonID = "CodePrimaryKey";
			newConstraint.Type = ConstraintType.PrimaryKey;
			newConstraint.Table = table;

			result = newConstraint.Add();


			IColumnConstraintLink newColumnConstraintLink = (IColumnConstraintLink) ServerApplication.NewComponent( TableEditorApplet.ColumnConstraintLinkClass, null, this.CurrentUser );

			// Searches table.Columns by the column's own name; if more than one matches, the last
			// match is linked.
			IColumn linkedColumn = null;
			foreach(IColumn col in table.Columns)
			{
				if(col.Name == TableEditorApplet.CodeColumnName)
				{
					linkedColumn = col;
				}
			}						
			
			newColumnConstraintLink.Column = linkedColumn;
			newColumnConstraintLink.Constraint = newConstraint;
			// CODE is the first and only column of this key.
			newColumnConstraintLink.ColumnOrder = 1;
			result += newColumnConstraintLink.Add();

			return result;
		}


		/// <summary>
		/// Copies the key of the first PrimaryKey constraint into a new component, reloads it and
		/// changes only its name. Only a non-zero key triggers the load and the update.
		/// </summary>
		protected Result RenamePrimaryKeyConstraint( ITable table )
		{
			Result result = Result.Success;

			IConstraint constraint = (IConstraint) ServerApplication.NewComponent( TableEditorApplet.ConstraintClass, null, this.CurrentUser );
			foreach(IConstraint cnst in table.Constraints)
			{
				if(cnst.Type == ConstraintType.PrimaryKey)
				{
					constraint.Key = cnst.Key;
					break;
				}
			}

			if(constraint.Key != 0)
			{
				constraint.LoadByKey();
				constraint.Name = "PK_" + table.Name + "_" + TableEditorApplet.CodeColumnName;
				result = constraint.Update();
			}

			return result;
		}

		/// <summary>
		/// A column with a real domain (key above NullPrimaryKey, e.g. 2 or more) is matched by its
		/// domain name, and any other column by its own name. So a column named differently but
		/// built on the ADDBY domain still counts as ADDBY.
		/// </summary>
		protected bool HasColumn( string columnName )
		{
			bool hasColumn = false;
			ITable table = (ITable)this.CompList.GetByID(TableEditorApplet.TableID);

			foreach(IColumn col in table.Columns)
			{
				//It has a domain!!! test its name..
				if(col.Domain.Key > NullPrimaryKey)
				{
					if(col.Domain.Name == columnName)
					{
						hasColumn = true;
						break;
					}
				}
				else//no domain.. that means just like it was created on the table.. so just test itself
				{
					if(col.Name == columnName)
					{
						hasColumn = true;
						break;
					}
				}
			}

			return hasColumn;
		}

		/// <summary>
		/// Exact string comparison of constraint names against the table's constraints.
		/// </summary>
		protected bool HasConstraint(string constraintName)
		{
			bool hasConstraint = false;
			ITable table = (ITable)this.CompList.GetByID(TableEditorApplet.TableID);

			foreach(IConstraint sCnst in table.Constraints)
			{
				if(sCnst.Name == constraintName)
				{
					hasConstraint = true;
					break;
				}
			}
			return hasConstraint;
		}

		/// <summary>
		/// True when any constraint is a PrimaryKey, whatever its name.
		/// </summary>
		protected bool HasPrimaryKey()
		{
			bool hasPrimary = false;
			ITable table = (ITable)this.CompList.GetByID(TableEditorApplet.TableID);

			foreach(IConstraint sCnst in table.Constraints)
			{
				if(sCnst.Type == ConstraintType.PrimaryKey)
				{
					hasPrimary = true;
					break;
				}
			}
			return hasPrimary;
		}

		/// <summary>
		/// When the product family's owner, upper-cased, equals the fixed owner string and the user
		/// lacks the development permission, seven editing controls are disabled.
		/// </summary>
		protected Result ApplyUserPermissions()
		{
			Result result = Result.Success;
			ITable table = (ITable)this.CompList.GetByID(TableEditorApplet.TableID);

			// do the product family check..
			if(table.ProductFamily.Owner.ToUpper().CompareTo("WELRIRIX") == 0 &&  !this.CurrentUser.HasAccess(WelririxDevelopmentPermissionID))
			{
				result += this.Page.AddCommand(new CmdSetControlAttribute(this.ControlDecorator + TableEditorApplet.CommonIDEditBoxID, "enabled", false));
				result += this.Page.AddCommand(new CmdSetControlAttribute(this.ControlDecorator + TableEditorApplet.DescriptionEditBoxID, "enabled", false));
				result += this.Page.AddCommand(new CmdSetControlAttribute(this.ControlDecorator + TableEditorApplet.NameEditBoxID, "enabled", false));
				result += this.Page.AddCommand(new CmdSetControlAttribute(this.ControlDecorator + TableEditorApplet.NullRecCheckBoxID, "enabled", false));
				result += this.Page.AddCommand(new CmdSetControlAttribute(this.ControlDecorator + TableEditorApplet.RemarksEditBoxID, "enabled", false));
				result += this.Page.AddCommand(new CmdSetControlAttribute(this.ControlDecorator + TableEditorApplet.TypeDropDownBoxID, "enabled", false));
				result += this.Page.AddCommand(new CmdSetControlAttribute(this.ControlDecorator + TableEditorApplet.RequiresLicenseCheckBox, "enabled", false));
			}

			// These two controls are disabled for every user, whatever the permission or owner.
			result += this.Page.AddCommand(new CmdSetControlAttribute(this.ControlDecorator + TableEditorApplet.ReadyForReleaseCheckBoxID, "enabled", false));
			result += this.Page.AddCommand(new CmdSetControlAttribute(this.ControlDecorator + TableEditorApplet.TableSystemLicenseEditBoxID, "enabled", false));

			// Users with the permission see the system-license box and the deployment checkbox,
			// and all others have both hidden. The checkbox is changed directly, while the box is
			// changed through a page command.
			if(this.CurrentUser.HasAccess(TableEditorApplet.WelririxDevelopmentPermissionID))
			{
				result += this.Page.AddCommand(new CmdSetControlAttribute(this.ControlDecorator + TableEditorApplet.SystemLicenseEditBoxID, "Visible", true));
				this.ChangeControlVisibility(TableEditorApplet.DeploymentCheckBoxID, true);
			}
			else
			{
				result += this.Page.AddCommand(new CmdSetControlAttribute(this.ControlDecorator + TableEditorApplet.SystemLicenseEditBoxID, "Visible", false));
				this.ChangeControlVisibility(TableEditorApplet.DeploymentCheckBoxID, false);
			}

			return result;
		}

		/// <summary>
		/// Does some additional validation than base class ValidatePageControls.
		/// </summary>
		/// <returns>A boolean value indicating the success state of this function.</returns>
		public new bool ValidatePageControls()
		{
			// `new` hides the base method, so these checks run only when called through this type,
			// as SaveData does. They run only after base validation passes, and each failing check
			// sets its own message, so several problems are flagged at once.
			bool isValid = base.ValidatePageControls();

			if(isValid)
			{
				// Get Business object from CompList
				ITable tmpTable = (ITable)this.CompList.GetByID(TableEditorApplet.TableID);

				if(tmpTable != null)
				{
					// A name such as "MY TABLE" fails here.
					if(tmpTable.Name.IndexOf(" ") != -1)
					{
						this.SetValidationMessage(this.GetDecoratedName(TableEditorApplet.NameEditBoxID), "No space allowed.");
						isValid = false;
					}

					if(tmpTable.CommonID.IndexOf(" ") != -1)
					{
						this.SetValidationMessage(this.GetDecoratedName(TableEditorApplet.CommonIDEditBoxID), "No space allowed.");
						isValid = false;
					}

					// CommonID must pass Validation.IsValidIdentifierWithoutUnderscore as well as
					// the space check above.
					if(!Validation.IsValidIdentifierWithoutUnderscore( tmpTable.CommonID ) )
					{
						this.SetValidationMessage(this.GetDecoratedName(TableEditorApplet.CommonIDEditBoxID), "Needs to start with a letter and only contain letters, underscores and numbers.");
						isValid = false;
					}

					bool isReservedWord = false;
					// Name and CommonID are each checked with MetaDataApplet.IsReservedWord, and
					// each gets its own message when it matches.
					isReservedWord = MetaDataApplet.IsReservedWord(tmpTable.Name);
					if(isReservedWord)
					{
						this.SetValidationMessage(this.GetDecoratedName(TableEditorApplet.NameEditBoxID), "No database reserved words allowed.");
						isValid = false;
					}


					isReservedWord = MetaDataApplet.IsReservedWord(tmpTable.CommonID);
					if(isReservedWord)
					{
						this.SetValidationMessage(this.GetDecoratedName(TableEditorApplet.CommonIDEditBoxID), "No database reserved words allowed.");
						isValid = false;
					}
				}
			}

			return isValid;
		}
	}
}
