/*
 * A search popup over database log entries, filtered by three flags. The flags and a starting log
 * key persist between requests through the state overrides. The check box handlers only change the
 * flags, and InitialLoad copies the flags into the check boxes and runs a search. PerformSearch
 * turns the flags into where conditions on the log fields and hands them to the base search.
 */
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core.Business;
using Welririx.Search;

namespace Welririx.MetaData
{
	public class DatabaseLogPopupApplet : SearchApplet
    {
        #region Constants
        private const string IncludeSuccessEntriesCheckBoxID = "IncludeSuccessEntriesCheckBox";
        private const string IncludeWarningEntriesCheckBoxID = "IncludeWarningEntriesCheckBox";
		private const string RecentEntriesCheckBoxID		= "RecentEntriesCheckBox";
		/// <summary>
		/// Prefix that the search layout puts before each check box ID, as the FindControl calls in
		/// InitialLoad show.
		/// </summary>
		private const string SearchAppletControlPrefix		= "SearchCheck_";

		private const string StartingLogKeySVID				= "StartingLogKey";
		private const string IncludeSuccessEntriesSVID		= "IncludeSuccessEntries";
        private const string IncludeWarningEntriesSVID      = "IncludeWarningEntries"; 
		private const string RecentEntriesOnlySVID			= "RecentEntriesOnly";
		#endregion

		#region Private members
        /// <summary>
        /// Lowest log key shown when recentEntriesOnly is set.
        /// </summary>
        private int startingLogKey;
		private bool includeSuccessEntries;
        private bool includeWarningEntries;
		/// <summary>
		/// Starts true, so by default only entries from startingLogKey onward are listed.
		/// </summary>
		private bool recentEntriesOnly						= true;

		#endregion

		#region Constructors

		public DatabaseLogPopupApplet()
		{
		}
		#endregion

		#region Overrides
		public override Result InitView()
		{
			DefaultTitle		= LoadLocalString("DatabaseLogPopupForm");

			return base.InitView(false, PageUrl);
		}

		/// <summary>
		/// Called with a starting key to open the popup, modal or not. The key is stored before the
		/// base InitView runs.
		/// </summary>
		public Result InitView(bool modal, int startingLogKey)
		{
			DefaultTitle		= LoadLocalString("DatabaseLogPopupForm");

			this.startingLogKey		= startingLogKey;

			return base.InitView(modal, false, PageUrl);
		}

		//
		protected override Result InitialLoad()
		{
			Result			result;

			result			= base.InitialLoad ();

			if (result.HasFailed)
			{
				return result;
			}

			// Sets the check boxes from the flags so the form shows the filters the first search
			// used.
			CheckBox	successEntries	= (CheckBox)FindControl(SearchAppletControlPrefix+IncludeSuccessEntriesCheckBoxID);
			successEntries.Checked		= includeSuccessEntries;

            CheckBox warningEntries = (CheckBox)FindControl(SearchAppletControlPrefix + IncludeWarningEntriesCheckBoxID);
            warningEntries.Checked = includeWarningEntries;

			CheckBox cb				= (CheckBox)FindControl(SearchAppletControlPrefix+RecentEntriesCheckBoxID);
			cb.Checked				= recentEntriesOnly;
			
			// The search runs on the first load, so results appear without the user having to
			// search.
			result			+= PerformSearch();

			return result;
		}

		/// <summary>
		/// Return the aspx url for this view.
		/// </summary>
		protected override string PageUrl
		{
			get
			{
				return PagePath + "/DatabaseLogPopup.ascx";
			}
		}

		/// <summary>
		/// Save Retrieve State Information
		/// </summary>
		protected override Result RetrieveStateSettings()
		{
			Result result	= base.RetrieveStateSettings ();

			if (result.IsSuccess)
			{
				// Each unboxing cast requires that SaveStateSettings has stored the value on an
				// earlier request.
				startingLogKey		= (int)GetStateValue(StartingLogKeySVID);

				includeSuccessEntries			= (bool)GetStateValue(IncludeSuccessEntriesSVID);

                includeWarningEntries = (bool)GetStateValue(IncludeWarningEntriesSVID);

				recentEntriesOnly	= (bool)GetStateValue(RecentEntriesOnlySVID);
            }
			return result;
		}

		/// <summary>
		/// Save Applet State Information
		/// </summary>
		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings (final);

			SaveStateValue(StartingLogKeySVID, startingLogKey);
			SaveStateValue(IncludeSuccessEntriesSVID, includeSuccessEntries);
            SaveStateValue(IncludeWarningEntriesSVID, includeWarningEntries);
			SaveStateValue(RecentEntriesOnlySVID, recentEntriesOnly);
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings ();
			ClearStateValue (StartingLogKeySVID);
			ClearStateValue (IncludeSuccessEntriesSVID);
            ClearStateValue(IncludeWarningEntriesSVID);
			ClearStateValue (RecentEntriesOnlySVID);
		}

		/// <summary>
		/// Starts from an empty set of conditions, which PerformSearchAddingWhereOps creates when
		/// given null.
		/// </summary>
		public override Result PerformSearch()
		{
			Result		result;

			result		= PerformSearchAddingWhereOps(null);

			return result;
		}
		#endregion

		#region Applet Event handlers

		/// <summary>
		/// The check box handlers only flip a flag, which takes effect at the next PerformSearch.
		/// </summary>
		public Result OnSuccessEntriesSelected()
		{
			Result	result;

			result				= Result.Success;

			includeSuccessEntries		= true;

			return result;
		}

		public Result OnSuccessEntriesDeselected()
		{
			Result	result;

			result				= Result.Success;

			includeSuccessEntries		= false;

			return result;
		}

        public Result OnWarningEntriesSelected()
        {
            Result result;

            result                  = Result.Success;

            includeWarningEntries   = true;

            return result;
        }

        public Result OnWarningEntriesDeselected()
        {
            Result result;

            result                  = Result.Success;

            includeWarningEntries   = false;

            return result;
        }

		public Result OnRecentEntriesSelected()
		{
			Result	result;

			result				= Result.Success;

			recentEntriesOnly	= true;

			return result;
		}

		public Result OnRecentEntriesDeselected()
		{
			Result	result;

			result				= Result.Success;

			recentEntriesOnly	= false;

			return result;
		}
		#endregion

		#region helper methods
		/// <summary>
		/// This method is overriden in order to add where qualifier collection from descended class 
		/// </summary>
		/// <returns></returns>
		protected Result PerformSearchAddingWhereOps(DBOperativeCollection whereCollection)
		{
			Result		result;

			result		= Result.Success;

			// A null collection is replaced with a new empty one, so the filters below always have
			// somewhere to go.
			if (whereCollection==null)
				whereCollection = new DBOperativeCollection();

			if (recentEntriesOnly)
			{
				// With startingLogKey 500, for example, only entries whose LogInfo.Key is 500 or
				// more match.
				whereCollection.Add(new IDOperativeByCommonID("MetaData", "LogInfo.Key", 
					ComparisonOperator.GreaterThanOrEqualTo, startingLogKey));
			}

			// Leaving success entries out adds two NotLike conditions, excluding ReportedError
			// values that start with "Success" or with "General Success".
			if (!includeSuccessEntries)
			{
                whereCollection.Add(new IDOperativeByCommonID("MetaData", "LogInfo.ReportedError", 
					ComparisonOperator.NotLike, "Success%"));

                whereCollection.Add(new IDOperativeByCommonID("MetaData", "LogInfo.ReportedError", 
                    ComparisonOperator.NotLike, "General Success%"));
            }

            // Leaving warnings out excludes ReportedError values that start with "Warning".
            if (!includeWarningEntries)
            {
                whereCollection.Add(new IDOperativeByCommonID("MetaData", "LogInfo.ReportedError",
                    ComparisonOperator.NotLike, "Warning%"));
            }

			// The base search runs with the added filters.
			result		+= base.PerformSearchAddingWhereOps (whereCollection);

			return result;
		}
		#endregion
	}
}
