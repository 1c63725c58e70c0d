// Stand-in for the Welririx framework (its assemblies are not in the repository): the commands an applet sends to its page's controls.
using System;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	#region Base
	/// <summary>
	/// A command aimed at one control of the page (found by FindWelririxControl).
	/// </summary>
	public abstract class ControlCommand : Command
	{
		protected ControlCommand(string controlID)
		{
			ControlID = controlID;
		}

		/// <summary>The ID of the control the command is for.</summary>
		public string ControlID { get; private set; }

		/// <summary>The target control as T, or null with a failed result.</summary>
		protected T Find<T>(Page page, ref Result result) where T : class
		{
			Control control = page == null ? null : page.FindWelririxControl(ControlID);
			T target = control as T;
			if (target == null)
			{
				result += new Result(-1, ResultSeverity.Error, GetType().Name + ": the page has no " + typeof(T).Name + " with ID " + ControlID + ".");
			}
			return target;
		}
	}

	/// <summary>
	/// A command aimed at one control of a given kind: it is applied when the page has that control.
	/// </summary>
	public abstract class ControlCommand<T> : ControlCommand where T : class
	{
		protected ControlCommand(string controlID) : base(controlID)
		{
		}

		public override Result Apply(Page page)
		{
			Result result = Result.Success;
			T control = Find<T>(page, ref result);
			if (control != null)
			{
				result += ApplyTo(control);
			}
			return result;
		}

		/// <summary>Applies the command to its control.</summary>
		protected abstract Result ApplyTo(T control);
	}
	#endregion

	#region Control commands
	/// <summary>Sets a property of a control by name ("enabled", "Visible", "ShowPopupWhenDisabled", ...; case-insensitive).</summary>
	public class CmdSetControlAttribute : ControlCommand
	{
		public CmdSetControlAttribute(string controlID, string attribute, object value) : base(controlID)
		{
			Attribute = attribute;
			AttributeValue = value;
		}

		public string Attribute { get; private set; }

		public object AttributeValue { get; private set; }

		public override Result Apply(Page page)
		{
			Result result = Result.Success;
			Control control = Find<Control>(page, ref result);
			if (control == null)
			{
				return result;
			}
			PropertyInfo property = ControlSupport.FindProperty(control.GetType(), Attribute);
			if (property == null || !property.CanWrite)
			{
				WebControl webControl = control as WebControl;
				if (webControl != null)
				{
					webControl.Attributes[Attribute] = ControlSupport.Format(AttributeValue);
					return result;
				}
				result += new Result(-1, ResultSeverity.Error, "The control " + ControlID + " has no property " + Attribute + ".");
				return result;
			}
			object value = AttributeValue;
			if (property.PropertyType == typeof(bool))
			{
				value = CheckBox.ToBool(value);
			}
			else if (property.PropertyType.IsEnum)
			{
				value = value is string ? Enum.Parse(property.PropertyType, (string)value, true) : Enum.ToObject(property.PropertyType, value);
			}
			else if (value != null && !property.PropertyType.IsInstanceOfType(value))
			{
				value = Convert.ChangeType(value, property.PropertyType, System.Globalization.CultureInfo.InvariantCulture);
			}
			property.SetValue(control, value, null);
			return result;
		}
	}

	/// <summary>Sets a control's value (its IStatefulControl.Value), and a bound control's component property, as SetControlValue.</summary>
	public class CmdSetControlValue : ControlCommand
	{
		public CmdSetControlValue(string controlID, object value) : base(controlID)
		{
			ControlValue = value;
		}

		public object ControlValue { get; private set; }

		public override Result Apply(Page page)
		{
			Result result = Result.Success;
			IStatefulControl control = Find<IStatefulControl>(page, ref result);
			Welririx.UI.Web.VisualApplet owner = control == null ? null : page.OwnerOf((Control)control);
			if (owner != null)
			{
				result += owner.SetValueOf(control, ControlValue);
			}
			else if (control != null)
			{
				control.Value = ControlValue;
			}
			return result;
		}
	}

	/// <summary>Shows a validation message beside a control.</summary>
	public class CmdSetValidationMsg : ControlCommand
	{
		public CmdSetValidationMsg(string controlID, string message) : base(controlID)
		{
			Message = message;
		}

		public string Message { get; private set; }

		public override Result Apply(Page page)
		{
			Result result = Result.Success;
			Control control = Find<Control>(page, ref result);
			if (control == null)
			{
				return result;
			}
			PropertyInfo property = control.GetType().GetProperty("ValidationMessage");
			if (property != null)
			{
				property.SetValue(control, Message, null);
			}
			return result;
		}
	}

	/// <summary>Puts the cursor in a control when the page shows.</summary>
	public class CmdSetFocus : ControlCommand<Control>
	{
		public CmdSetFocus(string controlID) : base(controlID)
		{
		}

		protected override Result ApplyTo(Control control)
		{
			control.Page.ClientScript.RegisterStartupScript(typeof(CmdSetFocus), "focus",
				"var wxFocus=document.getElementById('" + ControlSupport.Js(control.ClientID) + "');if(wxFocus&&wxFocus.focus)wxFocus.focus();", true);
			return Result.Success;
		}
	}
	#endregion

	#region Button commands
	/// <summary>Shows or hides an internal button: a control with that ID, else a NavigationItem with that ID.</summary>
	public class CmdSetInternalButtonVisible : ControlCommand
	{
		public CmdSetInternalButtonVisible(string buttonID, bool visible) : base(buttonID)
		{
			IsVisible = visible;
		}

		public bool IsVisible { get; private set; }

		public override Result Apply(Page page)
		{
			Result result = Result.Success;
			Control control = page.FindWelririxControl(ControlID);
			if (control != null)
			{
				control.Visible = IsVisible;
				return result;
			}
			NavigationItem item = FindItem(page, null, ControlID);
			if (item == null)
			{
				result += new Result(0, ResultSeverity.Information, "The page has no button " + ControlID + ".");
				return result;
			}
			item.Visible = IsVisible;
			return result;
		}

		/// <summary>The NavigationItem with an ID in a named bar (or in any bar of the page).</summary>
		internal static NavigationItem FindItem(Page page, string barID, string itemID)
		{
			NavigationBar bar = barID == null ? null : page.FindWelririxControl(barID) as NavigationBar;
			if (bar != null)
			{
				return bar.FindItem(itemID);
			}
			return FindItem(page, itemID);
		}

		private static NavigationItem FindItem(Control parent, string itemID)
		{
			foreach (Control child in parent.Controls)
			{
				NavigationBar bar = child as NavigationBar;
				NavigationItem item = bar != null ? bar.FindItem(itemID) : FindItem(child, itemID);
				if (item != null)
				{
					return item;
				}
			}
			return null;
		}
	}

	/// <summary>Disables or enables a button of a NavigationBar (or a Button control with that ID).</summary>
	public class CmdSetInternalButtonDisabled : ControlCommand
	{
		public CmdSetInternalButtonDisabled(string navigationBarID, string buttonID, bool disabled) : base(navigationBarID)
		{
			ButtonID = buttonID;
			Disabled = disabled;
		}

		public string ButtonID { get; private set; }

		public bool Disabled { get; private set; }

		public override Result Apply(Page page)
		{
			Result result = Result.Success;
			NavigationItem item = CmdSetInternalButtonVisible.FindItem(page, ControlID, ButtonID);
			if (item != null)
			{
				item.Enabled = !Disabled;
				return result;
			}
			WebControl button = page.FindWelririxControl(ButtonID) as WebControl;
			if (button == null)
			{
				result += new Result(0, ResultSeverity.Information, "The page has no button " + ButtonID + " in " + ControlID + ".");
				return result;
			}
			button.Enabled = !Disabled;
			return result;
		}
	}
	#endregion

	#region Drop-down commands
	/// <summary>Adds an entry to a drop-down box.</summary>
	public class CmdAddDropDownSelection : ControlCommand<DropDownBox>
	{
		public CmdAddDropDownSelection(string controlID, string text, string value) : base(controlID)
		{
			Text = text;
			ItemValue = value;
		}

		public string Text { get; private set; }

		public string ItemValue { get; private set; }

		protected override Result ApplyTo(DropDownBox box)
		{
			box.AddItem(new DropDownItem(Text, ItemValue, null));
			return Result.Success;
		}
	}

	/// <summary>Removes the entries with a text (or value) from a drop-down box (filling a bound enum box first).</summary>
	public class CmdRemoveDropDownSelection : ControlCommand<DropDownBox>
	{
		public CmdRemoveDropDownSelection(string controlID, string text) : base(controlID)
		{
			Text = text;
		}

		public string Text { get; private set; }

		protected override Result ApplyTo(DropDownBox box)
		{
			box.RemoveItem(Text);
			return Result.Success;
		}
	}

	/// <summary>Chooses an entry of a drop-down box by value.</summary>
	public class CmdSetDropDownBoxSelectedValue : ControlCommand<DropDownBox>
	{
		public CmdSetDropDownBoxSelectedValue(string controlID, string value) : base(controlID)
		{
			SelectedValue = value;
		}

		public string SelectedValue { get; private set; }

		protected override Result ApplyTo(DropDownBox box)
		{
			box.Value = SelectedValue;
			return Result.Success;
		}
	}
	#endregion

	#region Tree commands
	/// <summary>Adds a node at the top of a tree.</summary>
	public class CmdAddRootTreeNode : ControlCommand<Tree>
	{
		public CmdAddRootTreeNode(string treeID, TreeNodeWeb node) : base(treeID)
		{
			Node = node;
		}

		public TreeNodeWeb Node { get; private set; }

		protected override Result ApplyTo(Tree tree)
		{
			return tree.AddRootNode(Node);
		}
	}

	/// <summary>Adds a node under another.</summary>
	public class CmdAddTreeNode : ControlCommand<Tree>
	{
		public CmdAddTreeNode(string treeID, string parentNodeID, TreeNodeWeb node) : base(treeID)
		{
			ParentNodeID = parentNodeID;
			Node = node;
		}

		public string ParentNodeID { get; private set; }

		public TreeNodeWeb Node { get; private set; }

		protected override Result ApplyTo(Tree tree)
		{
			return tree.AddNode(ParentNodeID, Node);
		}
	}

	/// <summary>Puts a node (with its children) in the place of another.</summary>
	public class CmdTreeReplaceNode : ControlCommand<Tree>
	{
		public CmdTreeReplaceNode(string treeID, string nodeID, TreeNodeWeb node) : base(treeID)
		{
			NodeID = nodeID;
			Node = node;
		}

		public string NodeID { get; private set; }

		public TreeNodeWeb Node { get; private set; }

		protected override Result ApplyTo(Tree tree)
		{
			return tree.ReplaceNode(NodeID, Node);
		}
	}

	/// <summary>Removes a node from a tree.</summary>
	public class CmdTreeDeleteNode : ControlCommand<Tree>
	{
		public CmdTreeDeleteNode(string treeID, string nodeID) : base(treeID)
		{
			NodeID = nodeID;
		}

		public string NodeID { get; private set; }

		protected override Result ApplyTo(Tree tree)
		{
			return tree.DeleteNode(NodeID);
		}
	}

	/// <summary>Removes a node's children (new ones follow).</summary>
	public class CmdResetNode : ControlCommand<Tree>
	{
		public CmdResetNode(string treeID, string nodeID) : base(treeID)
		{
			NodeID = nodeID;
		}

		public string NodeID { get; private set; }

		protected override Result ApplyTo(Tree tree)
		{
			return tree.ResetNode(NodeID);
		}
	}

	/// <summary>Tells a tree that all of a node's children are there.</summary>
	public class CmdNoMoreTreeNodes : ControlCommand<Tree>
	{
		public CmdNoMoreTreeNodes(string treeID, string nodeID) : base(treeID)
		{
			NodeID = nodeID;
		}

		public string NodeID { get; private set; }

		protected override Result ApplyTo(Tree tree)
		{
			return tree.NoMoreNodes(NodeID);
		}
	}
	#endregion
}
