/*
 * Lists the constraints of one table in a grid and handles adding, editing and deleting them.
 * ShowAppletView stores the table key and swaps in the view, and the key is carried between
 * requests through the save, retrieve and clean-up state overrides. InitialLoad loads the table
 * and its constraints sorted by name, registers both in CompList, fills the grid and then applies
 * permissions. The add and edit handlers open a child applet whose close callback reloads the
 * affected constraint and rebuilds the grid from CompList. Deletion takes the keys removed in the
 * grid, skips mandatory constraints and deletes each of the others in its own transaction after
 * updating the table's change date.
 */
using System;
using System.Data;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core.Business;
using Welririx.Search;
using System.Drawing;

namespace Welririx.MetaData
{
	public class ConstraintsApplet: ContainedVisualApplet
	{
		#region Constructor
		public ConstraintsApplet()
		{
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Does nothing and reports success; all loading happens in InitialLoad.
		/// </summary>
		public override Result InitView()
		{
			Result result = Result.Success;

			

			return result;
		}

		/// <summary>
		/// Return the aspx url for this view.
		/// </summary>
		protected override string PageUrl
		{
			get
			{
				return PagePath + "/ConstraintsView.ascx";
			}
		}
		#endregion

        #region Constants
        /// <summary>
        /// Class names passed to ServerApplication.NewComponent to create the business components.
        /// </summary>
        private const string ConstraintClass = "Welririx.MetaData.Constraint";
        private const string ConstraintCollectionClass = "Welririx.MetaData.ConstraintCollection";
        private const string TableClass = "Welririx.MetaData.Table";

        /// <summary>
        /// Key under which tableKey is stored in the applet state.
        /// </summary>
        private const string TableKeySVID = "TableKey";

        /// <summary>
        /// IDs used to register the components in CompList; the event handlers and
        /// IsMandatoryConstraint fetch them back by these IDs.
        /// </summary>
        private const string ConstraintsID = "TableConstraints";
        private const string TableID = "Table";

        // Controls
        private const string ConstraintsGridID = "ConstraintsGrid";

		/// <summary>
		/// Both monikers name the same child applet. Add and edit are told apart only by the
		/// arguments CallChildApplet passes to it.
		/// </summary>
		private const string ConstraintAddAppletMoniker = "Welririx.MetaData.ConstraintAddEditApplet";
		private const string ConstraintEditAppletMoniker = "Welririx.MetaData.ConstraintAddEditApplet";
		/// <summary>
		/// Foreground colour for the rows of constraints that IsMandatoryConstraint reports as
		/// mandatory.
		/// </summary>
		private static readonly Color RequiredConstraintRowColor = Color.Red;
		private const string CodeColumnName			= "CODE";

		#endregion
		//
		protected override Result InitialLoad()
		{
			Result result	= base.InitialLoad();

            // If the base load fails, the method stops before any database work.
            if (result.HasFailed)
            {
                return result;
            }

			// Database lookups

			ITable		table	= (ITable)ServerApplication.NewComponent(TableClass, null, CurrentUser);

			// tableKey has already been set by ShowAppletView or by RetrieveStateSettings.
			table.PrimaryKey	= tableKey;
			result += table.LoadByKey();

			// The sort order is set before Load so the collection arrives ordered by name, and the
			// grid rows follow that order.
			result += table.Constraints.SetOrderBy("Name", OrderByDirection.Ascending);
			result += table.Constraints.Load();
			IConstraintCollection constraints	= table.Constraints;

			// Add components to the collection
			AddComponent(constraints, ConstraintsID);
			// The table must be registered before the loop, because IsMandatoryConstraint looks it
			// up from CompList by TableID.
			AddComponent(table, TableID);

			// InitialLoad writes to the Grid control itself, while the later handlers write to its
			// GridState.
			Grid	grid	= FindControl(ControlDecorator + ConstraintsGridID) as Grid;

			foreach (IConstraint constraint in constraints)
			{
				// Each row is keyed by the constraint's primary key, which is what the grid later
				// returns in DeletedKeys.
				string	rowIndex	= grid.AddRow(constraint.PrimaryKey);

				result	+= grid.SetCellData(rowIndex, "NameColumn", constraint.Name);
				result	+= grid.SetCellData(rowIndex, "TypeColumn", constraint.Type);
				result	+= grid.SetCellData(rowIndex, "CommonIDColumn", constraint.CommonID);
				result	+= grid.SetCellData(rowIndex, "DescriptionColumn", constraint.Description);
				result	+= grid.SetCellData(rowIndex, "IdentitySeedColumn", constraint.IdentitySeed);
				result	+= grid.SetCellData(rowIndex, "IdentityStepColumn", constraint.IdentityStep);
				result	+= grid.SetCellData(rowIndex, "DeleteRuleColumn", constraint.DeleteRule);
				result	+= grid.SetCellData(rowIndex, "CardinalityChildColumn", constraint.CardinalityChild);
				result	+= grid.SetCellData(rowIndex, "CardinalityParentColumn", constraint.CardinalityParent);
				result	+= grid.SetCellData(rowIndex, "CardinalityUsedByAppColumn", constraint.IsCardinalityUsedByTheApplication);
				result	+= grid.SetCellData(rowIndex, "AddedByColumn", constraint.AddedBy);
				result	+= grid.SetCellData(rowIndex, "AddedDateTimeColumn", constraint.AddedDateTime);
				result	+= grid.SetCellData(rowIndex, "LastModifiedByColumn", constraint.LastModifiedBy);
				result	+= grid.SetCellData(rowIndex, "LastModifiedDateTimeColumn", constraint.LastModifiedDateTime);
				result	+= grid.SetCellData(rowIndex, "OldKeyColumn", constraint.OldV7Column);

				if (IsMandatoryConstraint(constraint.Name))
				{
					result	+= grid.SetRowForeground(rowIndex, RequiredConstraintRowColor);
				}
			}

            // Runs after the rows are filled and may turn off add and delete on the same grid.
            result += ApplyUserPermissions();

			return result;
		}

		//
		protected override Result SetDefaultValues()
		{
			// Resets the defaults, clears CompList and resets the defaults again. The second base
			// result replaces the first, and each later step runs only while the previous one
			// succeeded.
			Result		result;

			result  = Result.Success;

			result  = base.SetDefaultValues ();

			if (result.IsSuccess)
				CompList.Clear();

			if (result.IsSuccess)
				result	= base.SetDefaultValues();

			return result;
		}

		/// <summary>
		/// -1 until a table key arrives from ShowAppletView or from the saved state.
		/// </summary>
		private int tableKey				= -1;

		// Retrieves the applet state values
		protected override Result RetrieveStateSettings()
		{
			Result result	= base.RetrieveStateSettings();

			if (result.IsSuccess)
			{
                // The unboxing cast requires that a table key was saved under TableKeySVID on an
                // earlier request.
                tableKey = (int)GetStateValue(TableKeySVID);
			}

			return result;
		}

		// Save Applet State Information
		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings (final);

            SaveStateValue(TableKeySVID, tableKey);
		}

		/// <summary>
		/// Removes the stored table key along with the base state.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings ();
			ClearStateValue (TableKeySVID);
		}

		#region Applet Event Handlers
		/// <summary>
		/// Clears the components and resets the defaults before storing the new key, then swaps in
		/// the constraints view for that table.
		/// </summary>
		public Result ShowAppletView(int tableKey)
		{
			Result		result;

			result		= Result.Success;

			this.CompList.Clear();

			result		+= base.SetDefaultValues ();

			this.tableKey	= tableKey;
			result		+= SwapView("MetaDataView", PagePath + "/ConstraintsView.ascx");

			return result;
		}

		/// <summary>
		/// Opens the add/edit applet in add mode: true, the table key, -1 as no constraint key, and
		/// false for the mandatory flag. OnConstraintAddDialogClose receives the result.
		/// </summary>
		public Result OnNewConstraint()
		{
			Result		result;

			result		= Result.Success;

			result		+= CallChildApplet(ConstraintAddAppletMoniker,
										new EventDelegate(this.OnConstraintAddDialogClose), true, tableKey, -1, false);

			return result;
		}

		/// <summary>
		/// Loads the constraint only to learn its name, so that the child applet can be told
		/// whether the constraint is mandatory. constraintKey must hold a boxed int for the cast
		/// below.
		/// </summary>
		public Result OnEditConstraint(object constraintKey)
		{
			Result		result;

			result		= Result.Success;

			IConstraint		Constraint		= (IConstraint)ServerApplication.NewComponent(ConstraintClass, null, CurrentUser);

			Constraint.PrimaryKey			= constraintKey;

			result		+= Constraint.LoadByKey();

			bool		isMandatoryConstraint	= this.IsMandatoryConstraint(Constraint.Name);

			result		+= CallChildApplet(ConstraintEditAppletMoniker,
				new EventDelegate(this.OnConstraintEditDialogClose), false, tableKey, (int)constraintKey, 
				isMandatoryConstraint);

			return result;
		}

		/// <summary>
		/// Deletes the constraints the user removed in the grid, then rebuilds the grid from the
		/// collection.
		/// </summary>
		public Result OnDeleteConstraint()
		{
			Result			result;

			result			= Result.Success;

			IConstraintCollection	constraints		= (IConstraintCollection)CompList.GetByID(ConstraintsID);

			GridState				gridState		= GetControlValue(ControlDecorator + ConstraintsGridID) as GridState;
			// Primary keys of the rows removed on the client, matching the keys given to AddRow.
			System.Collections.ArrayList deletedKeys= gridState.DeletedKeys;

			// Keys come from the grid's client-side deletions; mandatory constraints are silently
			// kept in the collection and reappear when the grid is repopulated, as are constraints
			// whose delete failed.
			foreach (int primaryKey in deletedKeys)
			{
				IComponent	component			= null;
				constraints.FindByKey (primaryKey, ref component);
				IConstraint	Constraint			= (IConstraint)component;

				if (!IsMandatoryConstraint(Constraint.Name))
				{
					Result	deleteResult		= this.DeleteConstraint(primaryKey);
					result			+= deleteResult;

					if (!deleteResult.HasFailed)
					{
						// A key leaves the collection only after its database delete succeeded.
						constraints.RemoveByKey(primaryKey);
					}
				}
			}

            // The grid state is refreshed before PopulateGrid rewrites every row from the
            // collection.
            gridState.Refresh(true);
			result			+= this.PopulateGrid();

			return result;
		}

		/// <summary>
		/// args[0] carries the new constraint's key, and the callback acts only when at least two
		/// arguments arrive. A key above zero means a constraint was created: it is loaded and
		/// added to the collection. For example, with args {0, x} nothing is loaded and the grid is
		/// only repopulated.
		/// </summary>
		public Result OnConstraintAddDialogClose(params object[] args)
		{
			Result result	= Result.Success;

			if (args.Length > 1)
			{
				int primaryKey				= (int)args[0];

				if (primaryKey > 0)
				{
					IConstraint					  constraint		= (IConstraint)ServerApplication.NewComponent(ConstraintClass, null, CurrentUser);

					constraint.PrimaryKey					= primaryKey;
					constraint.LoadByKey();

					IConstraintCollection	  constraints		= (IConstraintCollection)CompList.GetByID(ConstraintsID);
					constraints.Add(constraint);

					GridState					  gridState			= GetControlValue(ControlDecorator + ConstraintsGridID) as GridState;
                    gridState.Refresh(true);
				}

				//populate grid and get the changes
				result						+= this.PopulateGrid();
			}

			return result;
		}

		/// <summary>
		/// Reloads the edited constraint in place inside the CompList collection, so the rebuilt
		/// grid shows its new values.
		/// </summary>
		public Result OnConstraintEditDialogClose(params object[] args)
		{
			Result result	= Result.Success;

			if (args.Length > 1)
			{
				int primaryKey					= (int)args[0];

				IConstraint					constraint		= null;
				IComponent					Component			= null;

				IConstraintCollection	constraints		= (IConstraintCollection)CompList.GetByID(ConstraintsID);
				constraints.FindByKey (primaryKey, ref Component);

				constraint			= (IConstraint)Component;
				constraint.LoadByKey();


				GridState				gridState		= GetControlValue(ControlDecorator + ConstraintsGridID) as GridState;
				gridState.Refresh(true);

				this.PopulateGrid();
			}

			return result;
		}
		#endregion

		#region helper methods
		/// <summary>
		/// Loads the constraint and returns at once if that fails. Otherwise it opens a
		/// transaction, stamps the table as modified, deletes the constraint, and commits only if
		/// the result accumulated since the load is still a success; any other outcome rolls back.
		/// </summary>
		protected Result DeleteConstraint(int primaryKey)
		{
			Result			result			= Result.Success;

			IConstraint		constraint		= (IConstraint)ServerApplication.NewComponent(ConstraintClass, null, CurrentUser);
			constraint.PrimaryKey			= primaryKey;
			result							+= constraint.LoadByKey();

			if (result.HasFailed)
			{
				return result;
			}

			result		+= constraint.BeginTransaction ();

			try 
			{
				// SetTableModified runs first, so its failure also makes the check below roll the
				// delete back.
				result			+= this.SetTableModified();

				//delete changes made.
				result			+= constraint.Delete();

				if (result.IsSuccess)
				{
					result		+= constraint.CommitTransaction ();
				}
				else
				{
					result		+= constraint.RollBackTransaction ();
				}
			} 
			catch (System.Exception e) 
			{
				// On an exception it rolls back, adds an error-severity result and shows the
				// exception in an error box.
				result			+= constraint.RollBackTransaction();
				result			+= new Result(0L, ResultSeverity.Error, string.Empty);
				OpenErrorBox (e);
			}

			return result;
		}


		/// <summary>
		/// Clears the grid state and rebuilds every row from the CompList collection. It uses the
		/// same column IDs and mandatory-row colouring as InitialLoad, so the two must change
		/// together.
		/// </summary>
		protected Result PopulateGrid()
		{
			Result			result			= Result.Success;

			IConstraintCollection		constraints		= (IConstraintCollection)CompList.GetByID(ConstraintsID);
			GridState		gridState		= 
				GetControlValue(ControlDecorator + ConstraintsGridID) as GridState;

			// Clearing first keeps rows from being duplicated on each rebuild.
			gridState.ClearData();

			string			rowIndex;
			foreach (IConstraint constraint in constraints)
			{
				rowIndex	= gridState.AddRow(constraint.PrimaryKey);

				result	+= gridState.SetCellData(rowIndex, "NameColumn", constraint.Name);
				result	+= gridState.SetCellData(rowIndex, "TypeColumn", constraint.Type);
				result	+= gridState.SetCellData(rowIndex, "CommonIDColumn", constraint.CommonID);
				result	+= gridState.SetCellData(rowIndex, "DescriptionColumn", constraint.Description);
				result	+= gridState.SetCellData(rowIndex, "IdentitySeedColumn", constraint.IdentitySeed);
				result	+= gridState.SetCellData(rowIndex, "IdentityStepColumn", constraint.IdentityStep);
				result	+= gridState.SetCellData(rowIndex, "DeleteRuleColumn", constraint.DeleteRule);
				result	+= gridState.SetCellData(rowIndex, "CardinalityChildColumn", constraint.CardinalityChild);
				result	+= gridState.SetCellData(rowIndex, "CardinalityParentColumn", constraint.CardinalityParent);
				result	+= gridState.SetCellData(rowIndex, "CardinalityUsedByAppColumn", constraint.IsCardinalityUsedByTheApplication);
				result	+= gridState.SetCellData(rowIndex, "AddedByColumn", constraint.AddedBy);
				result	+= gridState.SetCellData(rowIndex, "AddedDateTimeColumn", constraint.AddedDateTime);
				result	+= gridState.SetCellData(rowIndex, "LastModifiedByColumn", constraint.LastModifiedBy);
				result	+= gridState.SetCellData(rowIndex, "LastModifiedDateTimeColumn", constraint.LastModifiedDateTime);
				result	+= gridState.SetCellData(rowIndex, "OldKeyColumn", constraint.OldV7Column);

				if (IsMandatoryConstraint(constraint.Name))
				{
					result	+= gridState.SetRowForeground(rowIndex, RequiredConstraintRowColor);
				}
			}

			return result;
		}

		/// <summary>
		/// Only code tables have a mandatory constraint: the primary key named "PK_" + table name +
		/// "_CODE". A code table named COUNTRY, for example, gives PK_COUNTRY_CODE. The comparison
		/// is case-sensitive, and every other table type returns false.
		/// </summary>
		protected bool IsMandatoryConstraint(string constraintName)
		{
			bool		isMandatory			= false;

			ITable		table				= (ITable)CompList.GetByID(TableID);
			string		expectedPKName;

			switch (table.Type)
			{
				case TableType.CodeTable:
					expectedPKName	= "PK_" + table.Name + "_CODE";

					if (constraintName == expectedPKName)
					{
						isMandatory		= true;
					}
					break;
			}

			return isMandatory;
		}

		/// <summary>
		/// Sets the modified flag and date on the selected table
		/// </summary>
		protected Result SetTableModified()
		{
			Result result		 = Result.Success;

			// Loads a separate copy of the table by tableKey, sets its LatestChangeDate to the
			// server's current date and updates it.
			ITable table		 = (ITable)ServerApplication.NewComponent(TableClass, null, CurrentUser);

			table.PrimaryKey	 = tableKey;

			table.LoadByKey();

            System.DateTime dateNow = ServerApplication.GetDateNow();

            table.LatestChangeDate      = dateNow;

			try 
			{
				result			+= table.Update();
			} 
			catch (System.Exception e) 
			{
				// An exception from Update is shown in an error box and turned into an error
				// result rather than thrown further.
				OpenErrorBox(e);
				result			+= new Result(0L, ResultSeverity.Error, string.Empty);
			}

			return result;
		}

		protected Result ApplyUserPermissions()
		{
			Result result				= Result.Success;

			// Loads its own copy of the table by tableKey instead of using the one in CompList.
			ITable   table		    	= (ITable)ServerApplication.NewComponent(TableClass, null, CurrentUser);
			table.PrimaryKey			= tableKey;
			result						+= table.LoadByKey();

			// Tables owned by WELRIRIX, compared case-insensitively through ToUpper, are locked
			// against add and delete unless the user holds access right 1807. Editing stays
			// possible.
			if (table.ProductFamily.Owner.ToUpper().CompareTo("WELRIRIX") == 0 &&
				!CurrentUser.HasAccess((int)Security.ClassAceessRights.CanEditWelririxTables))
			{
				Grid	grid			= (Grid)FindControl(ControlDecorator + ConstraintsGridID);

				grid.CanAdd				= false;
				grid.CanDelete			= false;
			}
			return result;
		}
		#endregion
	}
}
