// Stand-in for the Welririx framework (its assemblies are not in the repository): the row of command buttons.
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// One button of a NavigationBar (markup: &lt;cc1:NavigationItem Text=".." ToolTip=".." ClickRuleId=".."/&gt;).
	/// </summary>
	public class NavigationItem
	{
		#region Construction
		public NavigationItem()
		{
			Text = "";
			ToolTip = "";
			ClickRuleId = "";
			ID = "";
			Enabled = true;
			Visible = true;
		}
		#endregion

		#region Properties
		/// <summary>Names the item for CmdSetInternalButtonDisabled / CmdSetInternalButtonVisible.</summary>
		public string ID { get; set; }

		public string Text { get; set; }

		public string ToolTip { get; set; }

		/// <summary>The rule the item posts; a Cancel/Close item without one posts "DefaultCancelRule".</summary>
		public string ClickRuleId { get; set; }

		/// <summary>Makes the item a standard button (its text becomes OK, Cancel, Back or Close).</summary>
		public Button.PredefinedButtons PredefinedType { get; set; }

		public bool Enabled { get; set; }

		public bool Visible { get; set; }
		#endregion
	}

	/// <summary>
	/// A row of buttons, one per NavigationItem written inside it. Changes made to the items by the applet (removed items,
	/// new rules, predefined types, disabled items) are kept across posts.
	/// </summary>
	[ParseChildren(true, "Items")]
	[PersistChildren(false)]
	public class NavigationBar : WebControl
	{
		#region Fields
		private ArrayList items = new ArrayList();
		#endregion

		#region Properties
		/// <summary>The items, in order.</summary>
		[PersistenceMode(PersistenceMode.InnerDefaultProperty)]
		public ArrayList Items
		{
			get { return items; }
		}

		/// <summary>The item at a position.</summary>
		public NavigationItem this[int index]
		{
			get { return (NavigationItem)items[index]; }
		}
		#endregion

		#region Methods
		/// <summary>The item with an ID, or null.</summary>
		internal NavigationItem FindItem(string id)
		{
			foreach (object item in items)
			{
				NavigationItem navigationItem = item as NavigationItem;
				if (navigationItem != null && string.Equals(navigationItem.ID, id, StringComparison.OrdinalIgnoreCase))
				{
					return navigationItem;
				}
			}
			return null;
		}
		#endregion

		#region View state
		protected override void LoadViewState(object savedState)
		{
			Pair pair = savedState as Pair;
			base.LoadViewState(pair != null ? pair.First : savedState);
			object[] saved = pair == null ? null : pair.Second as object[];
			if (saved != null)
			{
				items.Clear();
				foreach (object item in saved)
				{
					object[] fields = item as object[];
					if (fields == null || fields.Length != 7)
					{
						continue;
					}
					NavigationItem navigationItem = new NavigationItem();
					navigationItem.ID = (string)fields[0];
					navigationItem.Text = (string)fields[1];
					navigationItem.ToolTip = (string)fields[2];
					navigationItem.ClickRuleId = (string)fields[3];
					navigationItem.PredefinedType = (Button.PredefinedButtons)(int)fields[4];
					navigationItem.Enabled = (bool)fields[5];
					navigationItem.Visible = (bool)fields[6];
					items.Add(navigationItem);
				}
			}
		}

		protected override object SaveViewState()
		{
			ArrayList saved = new ArrayList();
			foreach (object item in items)
			{
				NavigationItem navigationItem = item as NavigationItem;
				if (navigationItem != null)
				{
					saved.Add(new object[] { navigationItem.ID ?? "", navigationItem.Text ?? "", navigationItem.ToolTip ?? "", navigationItem.ClickRuleId ?? "", (int)navigationItem.PredefinedType, navigationItem.Enabled, navigationItem.Visible });
				}
			}
			return new Pair(base.SaveViewState(), saved.ToArray());
		}
		#endregion

		#region Rendering
		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<div class=\"wx-navigationbar\" id=\"" + ControlSupport.Attr(ClientID) + "\">");
			int index = 0;
			foreach (object item in items)
			{
				NavigationItem navigationItem = item as NavigationItem;
				if (navigationItem != null && navigationItem.Visible)
				{
					string text = navigationItem.PredefinedType != Button.PredefinedButtons.None ? Button.PredefinedText(navigationItem.PredefinedType) : navigationItem.Text;
					string clientID = ClientID + "_" + (string.IsNullOrEmpty(navigationItem.ID) ? "item" + index : navigationItem.ID);
					Button.RenderButton(writer, this, clientID, text, navigationItem.ToolTip, Button.EffectiveRule(navigationItem.ClickRuleId, navigationItem.PredefinedType, navigationItem.Text),
						"", navigationItem.Enabled && Enabled);
					writer.Write(" ");
				}
				index++;
			}
			writer.Write("</div>");
		}
		#endregion
	}
}
