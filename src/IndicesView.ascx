<%@ Control language="c#" Codebehind="IndicesView.ascx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.IndicesView" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<cc1:grid id="IndicesGrid" runat="server" ContentBoundComponent="TableIndices" AddRuleId="OnNewIndex" DeleteRuleId="OnDeleteIndex" RowDoubleClickRuleId="OnEditIndex">
	<cc1:gridcolumn id="IndexKeyColumn" runat="server" BoundProperty="Key" PrimaryKey="True" Visible="False"></cc1:gridcolumn>
	<cc1:gridcolumn id="NameColumn" runat="server" BoundProperty="Name" HeaderText="Name"></cc1:gridcolumn>
	<cc1:gridcolumn id="CommonIDColumn" runat="server" BoundProperty="CommonID" HeaderText="Common ID"></cc1:gridcolumn>
	<cc1:gridcolumn id="DescriptionColumn" runat="server" BoundProperty="Description" HeaderText="Description"></cc1:gridcolumn>
	<cc1:gridcolumn id="UniqueColumn" runat="server" BoundProperty="IsUnique" HeaderText="Unique"></cc1:gridcolumn>
	<cc1:gridcolumn id="AddedByColumn" runat="server" BoundProperty="AddedBy" HeaderText="Added By"></cc1:gridcolumn>
	<cc1:gridcolumn id="AddedDateColumn" runat="server" BoundProperty="AddedDateTime" HeaderText="Added"></cc1:gridcolumn>
	<cc1:gridcolumn id="LastModifiedByColumn" runat="server" BoundProperty="LastModifiedBy" HeaderText="Modified By"></cc1:gridcolumn>
	<cc1:gridcolumn id="LastModifiedDateColumn" runat="server" BoundProperty="LastModifiedDateTime" HeaderText="Modified"></cc1:gridcolumn>
</cc1:grid>
