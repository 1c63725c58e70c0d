// Stand-in for the Welririx framework (its assemblies are not in the repository): applets that search a table and list the rows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Search
{
	/// <summary>
	/// A search: its view holds search fields (controls bound to qualified common IDs such as "LogInfo.ReportedError";
	/// a filled text field searches with LIKE '%text%', a SearchRange limits its SearchField to the dates From..To) and a grid
	/// whose columns are bound to qualified common IDs. PerformSearch (also a rule) runs the SELECT built from the fields
	/// and the applet's own conditions and fills the grid. The product family is the conditions' one, else the last part
	/// of the applet's namespace.
	/// </summary>
	public abstract class SearchApplet : VisualApplet
	{
		#region Constants
		/// <summary>The prefix of the search view's check boxes as the applets address them.</summary>
		protected const string SearchControlPrefix = "SearchCheck_";
		private const string FamilySVID = "__SearchTable";
		#endregion

		#region Properties
		/// <summary>The title of the search's page.</summary>
		protected string DefaultTitle
		{
			get { return record.Title; }
			set { record.Title = value; }
		}
		#endregion

		#region Methods
		public Result InitView(bool modal, string url)
		{
			return InitView(modal, false, url);
		}

		/// <summary>
		/// Shows the search; a modal one called by a dialog takes the dialog's place, so that its Close returns where the
		/// dialog's Cancel would.
		/// </summary>
		public Result InitView(bool modal, bool flag, string url)
		{
			VisualApplet caller;
			if (modal && AppletRuntime.Live.TryGetValue(record.ParentId ?? "", out caller) && caller.record.ParentId != null)
			{
				record.ParentId = caller.record.ParentId;
				caller.Dismiss();
			}
			return SetViewPage(url);
		}

		/// <summary>Runs the search (the rule of a Search button).</summary>
		public virtual Result PerformSearch()
		{
			return PerformSearchAddingWhereOps(null);
		}

		internal override Control ResolveControl(string controlID)
		{
			Control control = base.ResolveControl(controlID);
			if (control == null && controlID != null && controlID.StartsWith(SearchControlPrefix))
				control = base.ResolveControl(controlID.Substring(SearchControlPrefix.Length));
			return control;
		}

		/// <summary>
		/// Runs the search with these conditions added to the search fields' ones, and lists the rows in the view's grid.
		/// </summary>
		protected Result PerformSearchAddingWhereOps(DBOperativeCollection whereCollection)
		{
			Result result = Result.Success;
			Grid grid = Page == null ? null : Page.StatefulControls(Container).OfType<Grid>().FirstOrDefault(g => Page.OwnerOf(g) == this);
			List<IDOperativeByCommonID> conditions = new List<IDOperativeByCommonID>();
			if (whereCollection != null)
				foreach (IDOperativeByCommonID condition in whereCollection)
					conditions.Add(condition);

			string family = conditions.Select(c => c.ProductFamily).FirstOrDefault()
				?? (GetStateValue(FamilySVID) as string)
				?? GetType().Namespace.Substring(GetType().Namespace.LastIndexOf('.') + 1);
			SaveStateValue(FamilySVID, family);

			// The search fields.
			if (Page != null)
			{
				foreach (IStatefulControl field in Page.StatefulControls(Container))
				{
					SearchRange range = field as SearchRange;
					if (range != null && range.SearchField.IndexOf('.') > 0 && Page.OwnerOf(range) == this)
					{
						if (!AddRangeEnd(conditions, family, range.SearchField, ComparisonOperator.GreaterThanOrEqualTo, range.From)
							| !AddRangeEnd(conditions, family, range.SearchField, ComparisonOperator.LessThanOrEqualTo, range.To))
							SetValidationMessage(range.ID, "A date is required.");
						continue;
					}
					string text = field.Value as string;
					if (field is Grid || string.IsNullOrEmpty(field.BoundProperty) || field.BoundProperty.IndexOf('.') < 1
						|| string.IsNullOrWhiteSpace(text) || Page.OwnerOf((Control)field) != this)
						continue;
					conditions.Add(new IDOperativeByCommonID(family, field.BoundProperty, ComparisonOperator.Like, "%" + text.Trim() + "%"));
				}
				if (Page.HasValidationMessages(this))
					return result;
			}

			// The grid's columns are the columns selected.
			DBOperativeCollection columns = new DBOperativeCollection();
			string keyColumn = null;
			if (grid != null)
			{
				foreach (Control child in grid.Controls)
				{
					GridColumn column = child as GridColumn;
					if (column == null || string.IsNullOrEmpty(column.BoundProperty) || column.BoundProperty.IndexOf('.') < 1)
						continue;
					columns.Add(new IDOperativeByCommonID(family, column.BoundProperty));
					if (column.PrimaryKey || keyColumn == null)
						keyColumn = column.BoundProperty;
				}
			}
			if (columns.Count == 0 && conditions.Count == 0)
			{
				result += new Result(-1, ResultSeverity.Warning, "The search names no table.");
				return result;
			}

			SqlBuilder builder = new SqlBuilder(CurrentUser.GetProvider());
			builder.InitializeQuery();
			if (columns.Count > 0)
				builder.SetAllSelectColumns(columns);
			DBOperativeCollection where = new DBOperativeCollection();
			foreach (IDOperativeByCommonID condition in conditions)
				where.Add(condition);
			builder.AddWhere(where);
			if (keyColumn != null)
				result += builder.AddOrderBy(family, keyColumn);
			DataSetPager pager;
			result += builder.ExecuteSql(out pager);
			if (result.HasFailed)
			{
				AddMessage(result.Description);
				return result;
			}
			if (grid != null && pager != null && pager.Tables.Count > 0)
				result += grid.AddData(pager.Tables[0], true);
			return result;
		}

		/// <summary>
		/// A search range's end as a condition on a date; an empty end adds none. False when the end is not a date.
		/// </summary>
		private static bool AddRangeEnd(List<IDOperativeByCommonID> conditions, string family, string field, ComparisonOperator op, string text)
		{
			DateTime date;
			if (string.IsNullOrWhiteSpace(text))
				return true;
			if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
				return false;
			conditions.Add(new IDOperativeByCommonID(family, field, op, date));
			return true;
		}
		#endregion
	}
}
