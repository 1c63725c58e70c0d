using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.UI.Servers;

namespace Welririx.MetaData
{
	/// <summary>
	/// Lists the indexes of one table in a grid and opens the add/edit child applet; deletions
	/// stamp the table's latest change date inside the same transaction as the delete.
	/// </summary>
	public class IndicesApplet : ContainedVisualApplet
	{
		#region Constants (Class)

		private const string IndexClass = "Welririx.MetaData.Index";
		private const string IndexCollectionClass = "Welririx.MetaData.IndexCollection";
		private const string TableClass = "Welririx.MetaData.Table";

		private const string TableKeySVID = "TableKey";

		private const string IndicesID = "TableIndices";
		private const string IndicesGridID = "IndicesGrid";
		
		private const string IndexAddAppletMoniker = "Welririx.MetaData.IndexAddEditApplet";
		private const string IndexEditAppletMoniker = "Welririx.MetaData.IndexAddEditApplet";

		#endregion

		#region Fields (Instance)

		/// <summary>
		/// Stays -1 until ShowAppletView sets it; it is carried across postbacks through the state
		/// value so every reload and delete targets the same table.
		/// </summary>
		private int tableKey = -1;

		#endregion

		#region Constructors

		public IndicesApplet() {}

		#endregion

		#region Applet Methods

		public override Result InitView()
		{
			Result result = Result.Success;

			return result;
		}

		#endregion

		#region Super/Sub Class Overridden Methods

		protected override String PageUrl
		{
			get { return this.PagePath + "/IndicesView.ascx"; }
		}

		protected override Result InitialLoad()
		{
			Result result = base.InitialLoad();
			if(result.HasFailed)
			{
				return result;
			}

			// get the index collection
			ITable table = (ITable)ServerApplication.NewComponent(TableClass, null, this.CurrentUser);
			table.PrimaryKey = tableKey;
			table.LoadByKey();
			IIndexCollection indices = table.Indices;
			// The ordering is set on the collection before Load so the grid lists indexes by name
			// ascending.
			indices.SetOrderBy(new object[]{"Name",OrderByDirection.Ascending});
			table.Indices.Load();
			IIndexCollection ics = table.Indices;

			// Add the collection to the applet's component list.
			this.AddComponent(ics, IndicesID);
			result += ApplyUserPermissions();

			return result;
		}

		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;

			// Call the default implementation in base class.
			result = base.SetDefaultValues();
			// The base defaults run twice with the component list cleared in between, so
			// InitialLoad rebuilds the index collection from the database instead of reusing the
			// previous one.
			if(result.IsSuccess)
			{
				// Clear the component list so that defaults are re-set.
				this.CompList.Clear();
			}

			// Call the default implementation in base class.
			if(result.IsSuccess)
			{
				result = base.SetDefaultValues();
			}
			return result;
		}

		protected override Result RetrieveStateSettings()
		{
			Result result = base.RetrieveStateSettings();
			if(result.IsSuccess)
			{
				// The unboxing cast throws if no table key was saved, so ShowAppletView must have
				// run in an earlier request.
				tableKey = (int)this.GetStateValue(TableKeySVID);
			}
			return result;
		}

		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);
			this.SaveStateValue(TableKeySVID, tableKey);
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();

			this.ClearStateValue(TableKeySVID);
		}

		#endregion

		#region Applet Methods

		public Result ShowAppletView(int tableKey)
		{
			Result result = Result.Success;
			this.CompList.Clear();
			// The component list is cleared before the key changes so the next load does not reuse
			// the previous table's indexes.
			result += base.SetDefaultValues();
			this.tableKey = tableKey;
			result += this.SwapView("MetaDataView", this.PagePath+"/IndicesView.ascx");
			return result;
		}

		public Result OnNewIndex()
		{
			Result result = Result.Success;

			// The argument array is the add flag, the table key and the index key; -1 means no
			// index exists yet.
			result = result + this.CallChildApplet(
				IndexAddAppletMoniker,
				new EventDelegate(this.OnIndexAddDialogClose),
				new object[]{true, this.tableKey, -1});

			return result;
		}

		public Result OnEditIndex(object indexKey)
		{
			Result result = Result.Success;

			result = result + this.CallChildApplet(
				IndexEditAppletMoniker,
				new EventDelegate(this.OnIndexEditDialogClose),
				new object[]{false, this.tableKey, (int)indexKey});

			return result;
		}

		public Result OnDeleteIndex()
		{
			Result result = Result.Success;

			// The row keys come from the grid state; each index is deleted from the database first
			// and, unless that fails, removed from the in-memory collection so the grid matches.
			IIndexCollection ics = (IIndexCollection)this.CompList.GetByID(IndicesID);

			// Get the Grid control.
			GridState gridState = this.GetControlValue(this.ControlDecorator + IndicesGridID) as GridState;

			// Get array of keys of rows that have been deleted. The array
			// may have no items if either the user did not make any deletions
			// or if the deletions have already been processed. To allow the
			// user to delete rows one-by-one (i.e. postback takes place for
			// each deletion), the deleted row keys must be deleted from the
			// list once they've been processed.
			ArrayList deletedKeys = gridState.DeletedKeys;

			// Delete components whose keys are in the list.
			foreach(int key in deletedKeys)
			{
				Result deleteResult = DeleteIndex(key);
				result += deleteResult;
				if(!deleteResult.HasFailed)
				{
					result += ics.RemoveByKey(key);
				}
			}

			// Refreshing the grid clears the processed deleted keys, so a later postback does not
			// delete the same rows again.
			gridState.Refresh(true);

			return result;
		}

		public Result OnIndexAddDialogClose(params object[] args)
		{
			Result result = Result.Success;

			// Fewer than two arguments means the dialog was closed without saving, and nothing is
			// reloaded.
			if(args.Length > 1)
			{
				int newIndexKey = (int)args[0];

				IIndex index = (IIndex)ServerApplication.NewComponent(IndexClass, null, this.CurrentUser);
				index.PrimaryKey = newIndexKey;
				index.LoadByKey();

				IIndexCollection ics = (IIndexCollection)this.CompList.GetByID(IndicesID);
				ics.Add(index);

				// Get the Grid control.
				GridState gridState = this.GetControlValue(this.ControlDecorator + IndicesGridID) as GridState;
				gridState.Refresh(true);
			}
			
			return result;
		}

		public Result OnIndexEditDialogClose(params object[] args)
		{
			Result result = Result.Success;

			if(args.Length > 1)
			{
				int editedIndexKey = (int)args[0];
				IIndex index = null;
				IComponent component = null;
				IIndexCollection ics = (IIndexCollection)this.CompList.GetByID(IndicesID);
				// The edited index is already in the collection, so it is reloaded in place rather
				// than added a second time.
				ics.FindByKey(editedIndexKey, ref component);
				index = (IIndex)component;
				index.LoadByKey();

				// Get the Grid control.
				GridState gridState = this.GetControlValue(this.ControlDecorator + IndicesGridID) as GridState;
				gridState.Refresh(true);
			}
			
			return result;
		}

		protected Result DeleteIndex(int primaryKey)
		{
			Result result = Result.Success;
			
			IIndex index = (IIndex)ServerApplication.NewComponent(IndexClass, null, this.CurrentUser);
			index.PrimaryKey = primaryKey;
			result += index.LoadByKey();
			if(result.HasFailed)
			{
				return result;
			}

			// Stamping the table and deleting the index share this transaction: if either fails
			// both are rolled back, so the table is never marked changed without the delete, or
			// the other way round.
			result += index.BeginTransaction();

			try
			{
				// The table's change date is written before the delete so both changes commit or
				// roll back together.
				result += SetTableModified();
				result += index.Delete();

				if(result.IsSuccess)
				{
					result += index.CommitTransaction();
				}
				else
				{
					result += index.RollBackTransaction();
				}
			}
			catch(Exception e)
			{
				result += index.RollBackTransaction();
				result += new Result(0L, ResultSeverity.Error, string.Empty);
				OpenErrorBox(e);
			}
			
			return result;
		}

		protected Result SetTableModified()
		{
			Result result = Result.Success;
			
			ITable table = (ITable)ServerApplication.NewComponent(TableClass, null, this.CurrentUser);
			table.PrimaryKey = tableKey;
			table.LoadByKey();

			DateTime dateNow = ServerApplication.GetDateNow();
			table.LatestChangeDate = dateNow;

			try
			{
				// An exception here opens an error box and fails the result, so the caller rolls
				// the delete back.
				result += table.Update();
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
				result += new Result(0L, ResultSeverity.Error, string.Empty);
			}
			
			return result;
		}

		protected Result ApplyUserPermissions()
		{
			Result result = Result.Success;
			
			ITable table = (ITable)ServerApplication.NewComponent(TableClass, null, this.CurrentUser);
			table.PrimaryKey = tableKey;
			result += table.LoadByKey();

			// Check if Base Project, cannot update
			if(table.ProductFamily.Owner.ToUpper().CompareTo("WELRIRIX")==0 &&
				!this.CurrentUser.HasAccess((int)UserRight.MaintainWelririxIndex) )
			{
				Grid grid = (Grid)this.FindControl(this.ControlDecorator + IndicesGridID);
				grid.CanAdd = false;
				grid.CanDelete = false;
			}
			
			return result;
		}

		#endregion
	}
}
