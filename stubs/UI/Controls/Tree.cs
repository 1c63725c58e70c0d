// Stand-in for the Welririx framework (its assemblies are not in the repository): a tree of nodes loaded on demand.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// Nested lists of nodes. A click on a node selects it and posts SelectionChangeRuleId; "+" on a node not loaded yet
	/// posts NodeExpandRuleId; a double click posts NodeDoubleClick; the selected node shows its MenuCommands as links
	/// posting their rules. The node acted on travels in the hidden field UniqueID$act (UniqueID$op: select, expand, dbl,
	/// menu), the selected node in UniqueID$selnode, ticked nodes (MultiSelect) as UniqueID$chk. Nodes are kept across
	/// posts. XmlFile names an XML file with the first nodes and rule names (see LoadXml).
	/// </summary>
	public class Tree : WebControl, IStatefulControl
	{
		#region Fields
		private readonly TreeNodeWebCollection roots = new TreeNodeWebCollection(null);
		private string selectedId = "";
		private List<string> checkedIds = new List<string>();
		private TreeSelectionState selection;
		#endregion

		#region Properties
		/// <summary>Path of an XML file describing the first nodes (relative to the application root, or to the page).</summary>
		public string XmlFile { get; set; }

		/// <summary>Rule posted by a node click.</summary>
		public string SelectionChangeRuleId
		{
			get { return ControlSupport.Get(ViewState, "SelectionChangeRuleId", "OnSelectionChanged"); }
			set { ViewState["SelectionChangeRuleId"] = value; }
		}

		/// <summary>Rule posted when a node not loaded yet is expanded.</summary>
		public string NodeExpandRuleId
		{
			get { return ControlSupport.Get(ViewState, "NodeExpandRuleId", "PopulateNodeChildren"); }
			set { ViewState["NodeExpandRuleId"] = value; }
		}

		/// <summary>Rule posted by a double click on a node.</summary>
		public string NodeDoubleClick
		{
			get { return ControlSupport.Get(ViewState, "NodeDoubleClick", ""); }
			set { ViewState["NodeDoubleClick"] = value; }
		}

		/// <summary>Nodes get tick boxes; SelectedNodeIds are the ticked nodes.</summary>
		public bool MultiSelect
		{
			get { return ControlSupport.Get(ViewState, "MultiSelect", false); }
			set { ViewState["MultiSelect"] = value; }
		}

		/// <summary>The message shown under the tree for this request.</summary>
		public string ValidationMessage { get; set; }

		/// <summary>Accepted from the markup (texts are shown as given).</summary>
		public bool LocalizeText { get; set; }

		/// <summary>A tree is not bound.</summary>
		public string BoundProperty
		{
			get { return ""; }
		}

		/// <summary>The TreeSelectionState of this request.</summary>
		public object Value
		{
			get
			{
				if (selection == null)
				{
					selection = new TreeSelectionState(selectedId, SelectedIds(null));
				}
				return selection;
			}
			set
			{
				TreeSelectionState given = value as TreeSelectionState;
				if (given != null)
				{
					selection = given;
					selectedId = given.ActionNodeId;
				}
			}
		}
		#endregion

		#region Node commands
		/// <summary>Adds a node at the top level.</summary>
		internal Result AddRootNode(TreeNodeWeb node)
		{
			Result result = Result.Success;
			node.Arrive();
			roots.Add(node);
			return result;
		}

		/// <summary>Adds a node under another; a parent whose children were never loaded stays so (opening it loads them all).</summary>
		internal Result AddNode(string parentId, TreeNodeWeb node)
		{
			Result result = Result.Success;
			TreeNodeWeb parent = Find(parentId);
			if (parent == null)
			{
				result += NotFound(parentId);
				return result;
			}
			node.Arrive();
			parent.Children.Add(node);
			return result;
		}

		/// <summary>Puts a node (with its children) in the place of another.</summary>
		internal Result ReplaceNode(string nodeId, TreeNodeWeb node)
		{
			Result result = Result.Success;
			TreeNodeWeb old = Find(nodeId);
			if (old == null)
			{
				result += NotFound(nodeId);
				return result;
			}
			node.Arrive();
			// A node that comes without children keeps those of the node it replaces.
			if (node.Children.Count == 0 && node.ID == old.ID && old.Loaded)
			{
				foreach (TreeNodeWeb child in old.Children)
				{
					node.Children.Add(child);
				}
				node.Loaded = true;
			}
			node.Expanded = node.Expanded || old.Expanded;
			TreeNodeWebCollection siblings = old.Parent == null ? roots : old.Parent.Children;
			siblings.Replace(siblings.IndexOf(old), node);
			return result;
		}

		/// <summary>Removes a node and its children.</summary>
		internal Result DeleteNode(string nodeId)
		{
			Result result = Result.Success;
			TreeNodeWeb node = Find(nodeId);
			if (node == null)
			{
				return result;
			}
			TreeNodeWebCollection siblings = node.Parent == null ? roots : node.Parent.Children;
			siblings.RemoveAt(siblings.IndexOf(node));
			if (selectedId == nodeId)
			{
				selectedId = "";
			}
			return result;
		}

		/// <summary>Removes a node's children (new ones follow).</summary>
		internal Result ResetNode(string nodeId)
		{
			Result result = Result.Success;
			TreeNodeWeb node = Find(nodeId);
			if (node == null)
			{
				result += NotFound(nodeId);
				return result;
			}
			node.Children.Clear();
			node.Loaded = true;
			return result;
		}

		/// <summary>All of a node's children are there; a node left without children becomes a leaf.</summary>
		internal Result NoMoreNodes(string nodeId)
		{
			Result result = Result.Success;
			TreeNodeWeb node = Find(nodeId);
			if (node == null)
			{
				result += NotFound(nodeId);
				return result;
			}
			node.Loaded = true;
			node.Expanded = true;
			return result;
		}

		/// <summary>The node with an ID anywhere in the tree, or null.</summary>
		internal TreeNodeWeb Find(string nodeId)
		{
			return Find(roots, nodeId);
		}

		private static TreeNodeWeb Find(TreeNodeWebCollection nodes, string nodeId)
		{
			foreach (TreeNodeWeb node in nodes)
			{
				if (node.ID == nodeId)
				{
					return node;
				}
				TreeNodeWeb found = Find(node.Children, nodeId);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		private Result NotFound(string nodeId)
		{
			return new Result(-1, ResultSeverity.Error, "The tree " + ID + " has no node " + nodeId + ".");
		}
		#endregion

		#region Posting
		/// <summary>Reads the node acted on, the selected, expanded and ticked nodes.</summary>
		public void LoadPostedValue(NameValueCollection form)
		{
			if (form == null || form[UniqueID + "$present"] == null)
			{
				return;
			}
			string op = form[UniqueID + "$op"] ?? "";
			string act = form[UniqueID + "$act"] ?? "";
			string posted = form[UniqueID + "$selnode"];
			if (posted != null)
			{
				selectedId = posted;
			}
			string expanded = form[UniqueID + "$exp"];
			if (expanded != null)
			{
				List<string> open = new List<string>(expanded.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
				SetExpanded(roots, open);
			}
			if (act.Length > 0 && op != "expand")
			{
				selectedId = act;
			}
			if (op == "expand")
			{
				TreeNodeWeb node = Find(act);
				if (node != null)
				{
					node.Expanded = true;
					node.Loaded = true;
				}
			}
			selection = new TreeSelectionState(act.Length > 0 ? act : selectedId, SelectedIds(form));
		}

		private ArrayList SelectedIds(NameValueCollection form)
		{
			ArrayList ids = new ArrayList();
			if (MultiSelect)
			{
				if (form != null)
				{
					checkedIds = new List<string>(form.GetValues(UniqueID + "$chk") ?? new string[0]);
				}
				ids.AddRange(checkedIds);
			}
			else if (!string.IsNullOrEmpty(selectedId))
			{
				ids.Add(selectedId);
			}
			return ids;
		}

		private static void SetExpanded(TreeNodeWebCollection nodes, List<string> open)
		{
			foreach (TreeNodeWeb node in nodes)
			{
				node.Expanded = open.Contains(node.ID);
				SetExpanded(node.Children, open);
			}
		}
		#endregion

		#region XML file
		/// <summary>
		/// Reads the XML file: &lt;Tree SelectionChangeRuleId=".." NodeExpandRuleId=".." NodeDoubleClick=".." MultiSelect="true"&gt;
		/// with &lt;Node Id=".." Text=".." IconUrl=".." MightHaveChildren="true" Expanded="false" SortedByText="false"&gt;
		/// elements (nested for children; &lt;MenuCommand Text=".." Rule=".."/&gt; for menu entries). Tree attributes apply
		/// where the markup gave none.
		/// </summary>
		private Result LoadXml(string path)
		{
			Result result = Result.Success;
			XmlDocument document = new XmlDocument();
			document.Load(path);
			XmlElement tree = document.DocumentElement;
			foreach (string name in new[] { "SelectionChangeRuleId", "NodeExpandRuleId", "NodeDoubleClick", "MultiSelect" })
			{
				if (tree.HasAttribute(name) && ViewState[name] == null)
				{
					if (name == "MultiSelect")
					{
						MultiSelect = CheckBox.ToBool(tree.GetAttribute(name));
					}
					else
					{
						ViewState[name] = tree.GetAttribute(name);
					}
				}
			}
			foreach (XmlNode child in tree.ChildNodes)
			{
				if (child is XmlElement && child.Name == "Node")
				{
					result += AddRootNode(ReadXmlNode((XmlElement)child));
				}
			}
			return result;
		}

		private static TreeNodeWeb ReadXmlNode(XmlElement element)
		{
			TreeNodeWeb node = new TreeNodeWeb(element.GetAttribute("Id"), element.GetAttribute("Text"));
			node.IconUrl = element.GetAttribute("IconUrl");
			node.MightHaveChildren = !element.HasAttribute("MightHaveChildren") || CheckBox.ToBool(element.GetAttribute("MightHaveChildren"));
			node.IsInitiallyExpanded = CheckBox.ToBool(element.GetAttribute("Expanded"));
			node.IsSortedByText = CheckBox.ToBool(element.GetAttribute("SortedByText"));
			foreach (XmlNode child in element.ChildNodes)
			{
				XmlElement childElement = child as XmlElement;
				if (childElement == null)
				{
					continue;
				}
				if (childElement.Name == "Node")
				{
					node.Children.Add(ReadXmlNode(childElement));
				}
				else if (childElement.Name == "MenuCommand")
				{
					node.ContextMenu.Add(new MenuCommand(childElement.GetAttribute("Text"), childElement.GetAttribute("Rule")));
				}
			}
			return node;
		}

		/// <summary>The file's path on disk: from the application root, else from the page's folder.</summary>
		private string XmlPath()
		{
			string file = XmlFile.Replace('\\', '/');
			if (file.StartsWith("~") || file.StartsWith("/"))
			{
				return HttpContext.Current.Server.MapPath(file);
			}
			string fromRoot = Path.Combine(HttpRuntime.AppDomainAppPath ?? "", file);
			if (File.Exists(fromRoot))
			{
				return fromRoot;
			}
			return Page != null ? Page.MapPath(file) : fromRoot;
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			if (!string.IsNullOrEmpty(XmlFile))
			{
				try
				{
					LoadXml(XmlPath()).Assert();
				}
				catch (Exception exception)
				{
					ValidationMessage = "The tree file " + XmlFile + " cannot be read: " + exception.Message;
				}
			}
		}
		#endregion

		#region View state
		protected override void LoadViewState(object savedState)
		{
			Triplet triplet = savedState as Triplet;
			base.LoadViewState(triplet != null ? triplet.First : savedState);
			object[] saved = triplet == null ? null : triplet.Second as object[];
			if (saved != null)
			{
				roots.Clear();
				foreach (object node in saved)
				{
					roots.Add(TreeNodeWeb.Load(node));
				}
				object[] selected = triplet.Third as object[];
				if (selected != null && selected.Length == 2)
				{
					selectedId = selected[0] as string ?? "";
					checkedIds = new List<string>(selected[1] as string[] ?? new string[0]);
				}
			}
		}

		protected override object SaveViewState()
		{
			List<object> saved = new List<object>();
			foreach (TreeNodeWeb node in roots)
			{
				saved.Add(node.Save());
			}
			return new Triplet(base.SaveViewState(), saved.ToArray(), new object[] { selectedId, checkedIds.ToArray() });
		}
		#endregion

		#region Rendering
		protected override void Render(HtmlTextWriter writer)
		{
			string c = ClientID;
			string u = ControlSupport.Attr(UniqueID);
			List<string> open = new List<string>();
			CollectExpanded(roots, open);
			writer.Write("<div class=\"wx-tree\" id=\"" + ControlSupport.Attr(c) + "\">");
			writer.Write("<input type=\"hidden\" name=\"" + u + "$present\" value=\"1\" />");
			writer.Write("<input type=\"hidden\" id=\"" + c + "_op\" name=\"" + u + "$op\" value=\"\" />");
			writer.Write("<input type=\"hidden\" id=\"" + c + "_act\" name=\"" + u + "$act\" value=\"\" />");
			writer.Write("<input type=\"hidden\" id=\"" + c + "_sel\" name=\"" + u + "$selnode\" value=\"" + ControlSupport.Attr(selectedId) + "\" />");
			writer.Write("<input type=\"hidden\" id=\"" + c + "_exp\" name=\"" + u + "$exp\" value=\"" + ControlSupport.Attr(string.Join("\n", open)) + "\" />");
			writer.Write("<script type=\"text/javascript\">"
				+ "function wxTree(c,op,id){document.getElementById(c+'_op').value=op;document.getElementById(c+'_act').value=id;"
				+ "if(op!='expand'){document.getElementById(c+'_sel').value=id;}else{wxTreeOpen(c,id,true);}}"
				+ "function wxTreeOpen(c,id,on){var e=document.getElementById(c+'_exp');var l=e.value.split('\\n');var i=l.indexOf(id);"
				+ "if(on&&i<0)l.push(id);if(!on&&i>=0)l.splice(i,1);e.value=l.join('\\n');}"
				+ "function wxTreeMenu(c,m){var l=document.getElementById(c).getElementsByTagName('span');for(var i=0;i<l.length;i++){if(l[i].className=='wx-menu')l[i].style.display=l[i].id==m?'':'none';}}"
				+ "var wxTreeTimer=null;function wxTreeLater(el,f){if(wxTreeTimer)clearTimeout(wxTreeTimer);wxTreeTimer=f?setTimeout(function(){wxTreeTimer=null;f.call(el);},350):null;}"
				+ "function wxTreeToggle(c,id,ul){var u=document.getElementById(ul);var on=u.style.display=='none';u.style.display=on?'':'none';wxTreeOpen(c,id,on);return false;}"
				+ "</script>");
			int counter = 0;
			writer.Write("<ul class=\"wx-treenodes\" style=\"list-style:none;padding-left:0\">");
			foreach (TreeNodeWeb node in roots.Ordered(false))
			{
				RenderNode(writer, node, ref counter);
			}
			writer.Write("</ul>");
			FieldControl.RenderValidationMessage(writer, ValidationMessage);
			writer.Write("</div>");
		}

		private void RenderNode(HtmlTextWriter writer, TreeNodeWeb node, ref int counter)
		{
			string c = ControlSupport.Js(ClientID);
			string id = ControlSupport.Js(node.ID);
			bool enabled = Enabled;
			counter++;
			string listId = ClientID + "_n" + counter;
			writer.Write("<li data-node=\"" + ControlSupport.Attr(node.ID) + "\">");
			if (!node.Loaded && node.MightHaveChildren)
			{
				string script = "wxTree('" + c + "','expand','" + id + "');" + ControlSupport.RuleScript(this, NodeExpandRuleId, node.ID);
				writer.Write("<a href=\"javascript:void(0)\" class=\"wx-expand\" onclick=\"" + ControlSupport.Attr(enabled ? script : "return false;") + "\">[+]</a> ");
			}
			else if (node.Children.Count > 0)
			{
				writer.Write("<a href=\"javascript:void(0)\" class=\"wx-toggle\" onclick=\"" + ControlSupport.Attr("return wxTreeToggle('" + c + "','" + id + "','" + listId + "');") + "\">"
					+ (node.Expanded ? "[-]" : "[+]") + "</a> ");
			}
			else
			{
				writer.Write("<span class=\"wx-leaf\">&middot;</span> ");
			}
			if (MultiSelect)
			{
				writer.Write("<input type=\"checkbox\" name=\"" + ControlSupport.Attr(UniqueID) + "$chk\" value=\"" + ControlSupport.Attr(node.ID) + "\""
					+ (checkedIds.Contains(node.ID) ? " checked=\"checked\"" : "") + (enabled ? "" : " disabled=\"disabled\"") + " /> ");
			}
			// A file is shown; a built-in icon name ("folder", "page", "none") has no picture here.
			if (!string.IsNullOrEmpty(node.IconUrl) && node.IconUrl.Contains("."))
			{
				writer.Write("<img src=\"" + ControlSupport.Attr(node.IconUrl) + "\" alt=\"\" width=\"16\" height=\"16\" /> ");
			}
			bool selected = node.ID == selectedId;
			string click = "wxTree('" + c + "','select','" + id + "');wxTreeMenu('" + c + "','" + listId + "_m');"
				+ (string.IsNullOrEmpty(SelectionChangeRuleId) ? "" : ControlSupport.RuleScript(this, SelectionChangeRuleId, node.ID));
			if (!string.IsNullOrEmpty(NodeDoubleClick))
			{
				// A click waits a moment so that a double click can replace it.
				click = "wxTreeLater(this,function(){" + click + "});";
			}
			writer.Write("<a href=\"javascript:void(0)\" class=\"wx-node" + (selected ? " wx-selected\" style=\"font-weight:bold" : "") + "\"");
			if (enabled)
			{
				writer.Write(" onclick=\"" + ControlSupport.Attr(click) + "\"");
				if (!string.IsNullOrEmpty(NodeDoubleClick))
				{
					writer.Write(" ondblclick=\"" + ControlSupport.Attr("wxTreeLater(null,null);wxTree('" + c + "','dbl','" + id + "');" + ControlSupport.RuleScript(this, NodeDoubleClick, node.ID)) + "\"");
				}
			}
			writer.Write(">" + ControlSupport.Html(node.DisplayText) + "</a>");
			if (enabled && node.ContextMenu.Count > 0)
			{
				writer.Write(" <span class=\"wx-menu\" id=\"" + listId + "_m\" style=\"font-size:smaller" + (selected ? "" : ";display:none") + "\">");
				foreach (object item in node.ContextMenu)
				{
					MenuCommand command = item as MenuCommand;
					if (command != null)
					{
						writer.Write("[<a href=\"javascript:void(0)\" onclick=\"" + ControlSupport.Attr("wxTree('" + c + "','menu','" + id + "');" + ControlSupport.RuleScript(this, command.RuleName, node.ID))
							+ "\">" + ControlSupport.Html(command.Text) + "</a>] ");
					}
				}
				writer.Write("</span>");
			}
			if (node.Children.Count > 0)
			{
				RenderChildList(writer, node, listId, ref counter);
			}
			writer.Write("</li>");
		}

		private void RenderChildList(HtmlTextWriter writer, TreeNodeWeb node, string listId, ref int counter)
		{
			writer.Write("<ul class=\"wx-treenodes\" id=\"" + listId + "\" style=\"list-style:none;padding-left:1.2em" + (node.Expanded ? "" : ";display:none") + "\">");
			foreach (TreeNodeWeb child in node.Children.Ordered(node.IsSortedByText))
			{
				RenderNode(writer, child, ref counter);
			}
			writer.Write("</ul>");
		}

		private static void CollectExpanded(TreeNodeWebCollection nodes, List<string> open)
		{
			foreach (TreeNodeWeb node in nodes)
			{
				if (node.Expanded)
				{
					open.Add(node.ID);
				}
				CollectExpanded(node.Children, open);
			}
		}
		#endregion
	}
}
