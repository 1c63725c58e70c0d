// Stand-in for the Welririx framework (its assemblies are not in the repository): what the page runtime asks of the controls.
using System;
using System.Collections.Specialized;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// A control whose value the page runtime reads from the post, binds to a component and hands to the applet.
	/// </summary>
	public interface IStatefulControl
	{
		/// <summary>The control's ID as the markup gives it.</summary>
		string ID { get; }

		/// <summary>Property path from a CompList entry ("Table.Name"); empty when the control is not bound.</summary>
		string BoundProperty { get; }

		/// <summary>
		/// The control's state as GetControlValue returns it and SetControlValue sets it: EditBox string, CheckBox bool,
		/// DropDownBox selected value (string), Label text, Grid GridState, Tree TreeSelectionState.
		/// </summary>
		object Value { get; set; }

		/// <summary>Reads the control's own fields from the posted form.</summary>
		void LoadPostedValue(NameValueCollection form);
	}

	/// <summary>
	/// A command an applet adds to its page (Page.AddCommand); it is applied to its control at once.
	/// </summary>
	public abstract class Command
	{
		/// <summary>Applies the command to the page's control.</summary>
		public abstract Result Apply(Page page);
	}
}
