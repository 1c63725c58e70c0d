// Stand-in for the Welririx framework (its assemblies are not in the repository): tree nodes, their menus and the tree's selection.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// A context-menu entry of a tree node: its text and the rule it posts (the node is the action node).
	/// </summary>
	public class MenuCommand
	{
		public MenuCommand(string text, string ruleName)
		{
			Text = text ?? "";
			RuleName = ruleName ?? "";
		}

		public string Text { get; set; }

		public string RuleName { get; set; }
	}

	/// <summary>
	/// A node of a Tree: its ID (posted as ActionNodeId / SelectedNodeIds), text, icon, context menu and children.
	/// </summary>
	public class TreeNodeWeb
	{
		#region Construction
		public TreeNodeWeb(string id, string text)
		{
			ID = id ?? "";
			DisplayText = text ?? "";
			IconUrl = "";
			MightHaveChildren = true;
			ContextMenu = new ArrayList();
			Children = new TreeNodeWebCollection(this);
		}
		#endregion

		#region Properties
		/// <summary>The node's ID.</summary>
		public string ID { get; private set; }

		/// <summary>The text shown.</summary>
		public string DisplayText { get; set; }

		/// <summary>The icon shown before the text ("" or "none": no icon).</summary>
		public string IconUrl { get; set; }

		/// <summary>The node may have children not loaded yet: expanding it posts the tree's NodeExpandRuleId.</summary>
		public bool MightHaveChildren { get; set; }

		/// <summary>The node's children are shown in text order (and the node goes in text order among its siblings).</summary>
		public bool IsSortedByText { get; set; }

		/// <summary>The node shows its children when it arrives.</summary>
		public bool IsInitiallyExpanded { get; set; }

		/// <summary>The node's MenuCommands.</summary>
		public ArrayList ContextMenu { get; private set; }

		/// <summary>The child nodes.</summary>
		public TreeNodeWebCollection Children { get; private set; }

		/// <summary>The node that holds this one (null for a root).</summary>
		internal TreeNodeWeb Parent { get; set; }

		/// <summary>The children are all there (no expand rule to post).</summary>
		internal bool Loaded { get; set; }

		/// <summary>The children are shown.</summary>
		internal bool Expanded { get; set; }
		#endregion

		#region State
		/// <summary>Marks a node that arrives by command: given children count as loaded; IsInitiallyExpanded opens it.</summary>
		internal void Arrive()
		{
			if (Children.Count > 0)
			{
				Loaded = true;
			}
			if (IsInitiallyExpanded)
			{
				Expanded = true;
			}
			foreach (TreeNodeWeb child in Children)
			{
				child.Arrive();
			}
		}

		/// <summary>The node (and its subtree) as plain arrays for view state.</summary>
		internal object Save()
		{
			List<string> menu = new List<string>();
			foreach (object item in ContextMenu)
			{
				MenuCommand command = item as MenuCommand;
				if (command != null)
				{
					menu.Add(command.Text);
					menu.Add(command.RuleName);
				}
			}
			List<object> children = new List<object>();
			foreach (TreeNodeWeb child in Children)
			{
				children.Add(child.Save());
			}
			return new object[] { ID, DisplayText, IconUrl ?? "", MightHaveChildren, IsSortedByText, IsInitiallyExpanded, Loaded, Expanded, menu.ToArray(), children.ToArray() };
		}

		/// <summary>A node back from view state.</summary>
		internal static TreeNodeWeb Load(object state)
		{
			object[] fields = (object[])state;
			TreeNodeWeb node = new TreeNodeWeb((string)fields[0], (string)fields[1]);
			node.IconUrl = (string)fields[2];
			node.MightHaveChildren = (bool)fields[3];
			node.IsSortedByText = (bool)fields[4];
			node.IsInitiallyExpanded = (bool)fields[5];
			node.Loaded = (bool)fields[6];
			node.Expanded = (bool)fields[7];
			string[] menu = (string[])fields[8];
			for (int i = 0; i + 1 < menu.Length; i += 2)
			{
				node.ContextMenu.Add(new MenuCommand(menu[i], menu[i + 1]));
			}
			foreach (object child in (object[])fields[9])
			{
				node.Children.Add(Load(child));
			}
			return node;
		}
		#endregion
	}

	/// <summary>
	/// The children of a tree node (or the roots of a tree).
	/// </summary>
	public class TreeNodeWebCollection : IEnumerable
	{
		#region Fields
		private readonly List<TreeNodeWeb> nodes = new List<TreeNodeWeb>();
		private readonly TreeNodeWeb owner;
		#endregion

		internal TreeNodeWebCollection(TreeNodeWeb owner)
		{
			this.owner = owner;
		}

		#region Members
		public int Count
		{
			get { return nodes.Count; }
		}

		public TreeNodeWeb this[int index]
		{
			get { return nodes[index]; }
		}

		/// <summary>Adds a node at the end (in text order when the node is sorted by text).</summary>
		public void Add(TreeNodeWeb node)
		{
			if (node == null)
			{
				return;
			}
			node.Parent = owner;
			int index = nodes.Count;
			if (node.IsSortedByText)
			{
				index = nodes.FindIndex(n => string.Compare(n.DisplayText, node.DisplayText, StringComparison.CurrentCultureIgnoreCase) > 0);
				if (index < 0)
				{
					index = nodes.Count;
				}
			}
			nodes.Insert(index, node);
		}

		public IEnumerator GetEnumerator()
		{
			return nodes.GetEnumerator();
		}
		#endregion

		#region Internals
		internal int IndexOf(TreeNodeWeb node)
		{
			return nodes.IndexOf(node);
		}

		internal void RemoveAt(int index)
		{
			nodes.RemoveAt(index);
		}

		internal void Replace(int index, TreeNodeWeb node)
		{
			node.Parent = owner;
			nodes[index] = node;
		}

		internal void Clear()
		{
			nodes.Clear();
		}

		/// <summary>The nodes in the order they show.</summary>
		internal List<TreeNodeWeb> Ordered(bool sortByText)
		{
			List<TreeNodeWeb> ordered = new List<TreeNodeWeb>(nodes);
			if (sortByText)
			{
				ordered.Sort((a, b) => string.Compare(a.DisplayText, b.DisplayText, StringComparison.CurrentCultureIgnoreCase));
			}
			return ordered;
		}
		#endregion
	}

	/// <summary>
	/// What a post did to a Tree (its Value): the node acted on and the chosen nodes.
	/// </summary>
	public class TreeSelectionState
	{
		internal TreeSelectionState(string actionNodeId, ArrayList selectedNodeIds)
		{
			ActionNodeId = actionNodeId ?? "";
			SelectedNodeIds = selectedNodeIds ?? new ArrayList();
		}

		/// <summary>The node clicked, expanded, double-clicked or whose menu was used (else the selected node; "" for none).</summary>
		public string ActionNodeId { get; private set; }

		/// <summary>The IDs of the ticked nodes (MultiSelect), else of the selected node.</summary>
		public ArrayList SelectedNodeIds { get; private set; }
	}
}
