/*
 * Lists the tables that reference a given table through column-constraint links. ShowAppletView
 * stores the table key and swaps in the view. The key is saved into applet state and read back on
 * later requests. InitialLoad loads the referencing links for that key and adds each link's table
 * once. It then registers the collection under ReferencingTablesID.
 */
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;


namespace Welririx.MetaData
{
	/// <summary>
	/// Summary description for ReferencingTablesApplet.
	/// </summary>
	public class ReferencingTablesApplet : ContainedVisualApplet
	{
		#region Constants

		// components
		private const string ColumnConstraintLinkCollectionClass =	"Welririx.MetaData.ColumnConstraintLinkCollection";

		// metadata component classes
		private const string TableClass =							"Welririx.MetaData.Table";
		private const string TableCollectionClass =					"Welririx.MetaData.TableCollection";


		// controls
		private const string GridID =								"Grid";

		// Comps
		private const string ReferencingTablesID =					"ReferencingTables";

		// Applet State settings
		private const string TableKeySVID =							"TableKey";

		// Misc Constants
		private const int ReferencingTablesCollectionMaxSize	= 4000;
		
		/// <summary>
		/// Caps on how many link and table records the two collections will load.
		/// </summary>
		private const int ReferencingLinksMaxSize				= 6000;


		#endregion Constants




		#region Fields

		/// <summary>
		/// The table whose referencing tables are listed; it stays -1 until ShowAppletView or
		/// RetrieveStateSettings sets it.
		/// </summary>
		private int tableKey = -1;

		#endregion Fields




		#region Methods
		public ReferencingTablesApplet()
		{
		}

		public override Result InitView()
		{
			Result result = Result.Success;
		

			return result;
		}

		#region Overrides
		protected override string PageUrl
		{
			get
			{
				return PagePath + "/ReferencingTablesView.ascx";
			}
		}


		protected override Result InitialLoad()
		{	
			Result result = base.InitialLoad();

			if (result.HasFailed)
			{
				return result;
			}
	

			// Load referencing links
			IColumnConstraintLinkCollection referencingLinks = (IColumnConstraintLinkCollection)ServerApplication.NewComponent(
				ColumnConstraintLinkCollectionClass, null, CurrentUser);

			referencingLinks.MaxCollectionRecords = ReferencingLinksMaxSize;

			// Loads the links whose constraints refer to tableKey, up to ReferencingLinksMaxSize
			// records.
			result += referencingLinks.LoadReferencingLinks(tableKey);

			ITable table = (ITable)ServerApplication.NewComponent(TableClass, null, CurrentUser);
			table.PrimaryKey = tableKey;
			table.LoadByKey();

			ITableCollection childCollection = (ITableCollection)ServerApplication.NewComponent(
				TableCollectionClass, null, CurrentUser);

			childCollection.MaxCollectionRecords = ReferencingTablesCollectionMaxSize;

			IComponent existingTable = null;
			foreach (IColumnConstraintLink link in referencingLinks)
			{
				// Several links can come from the same table; a table is added only when FindByKey
				// leaves existingTable null, so two links from one table yield one entry.
				result += childCollection.FindByKey(link.Column.Table.PrimaryKey, ref existingTable);
				if (existingTable == null)
				{
					childCollection.Add(link.Column.Table);	
				}
			}




			// Add collection/comps to component list
			AddComponent(childCollection, ReferencingTablesID);



			return result;
		}

	

		/// <summary>
		/// Runs the base defaults, empties the component list, then runs the base defaults again;
		/// each step depends on the previous one succeeding.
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
		
		#region State Management

		protected override Result RetrieveStateSettings()
		{
			Result result = base.RetrieveStateSettings();

			if (result.IsSuccess)
			{
				// The cast expects the key to have been saved by SaveStateSettings in an earlier
				// request.
				this.tableKey					= (int)GetStateValue(TableKeySVID);
			}

			return result;
		}

		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);

			SaveStateValue(TableKeySVID,			tableKey);
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();

			ClearStateValue(TableKeySVID);
		}

		#endregion State Management

		#endregion Overrides

		#region Public Methods

		public Result ShowAppletView(int tableKey)
		{
			Result result = Result.Success;

			CompList.Clear();
			result += SetDefaultValues();

			
			// The key is set before SwapView, so the view that is swapped in lists tables for this
			// key.
			this.tableKey				= tableKey;

			result += SwapView("MetaDataView", PageUrl);
			return result;
		}

		#endregion Public Methods


		#endregion Methods


	}
}
