<%@ Control language="c#" Codebehind="TableCheckConstraintsView.ascx.designer.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.TableCheckConstraintsView" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<cc1:grid id="TableCheckConstraintsGrid" runat="server" ContentBoundComponent="TableCheckConstraints" AddRuleId="OnNewCheckConstraint" DeleteRuleId="OnDeleteCheckConstraint" RowDoubleClickRuleId="OnEditCheckConstraint">
	<cc1:gridcolumn id="CheckConstraintKeyColumn" runat="server" BoundProperty="Key" PrimaryKey="True" Visible="False"></cc1:gridcolumn>
	<cc1:gridcolumn id="NameColumn" runat="server" BoundProperty="Name" HeaderText="Name"></cc1:gridcolumn>
	<cc1:gridcolumn id="CommonIDColumn" runat="server" BoundProperty="CommonID" HeaderText="Common ID"></cc1:gridcolumn>
	<cc1:gridcolumn id="DescriptionColumn" runat="server" BoundProperty="Description" HeaderText="Description"></cc1:gridcolumn>
	<cc1:gridcolumn id="StatementColumn" runat="server" BoundProperty="CheckStatement" HeaderText="Statement"></cc1:gridcolumn>
	<cc1:gridcolumn id="AddedByColumn" runat="server" BoundProperty="AddedBy" HeaderText="Added By"></cc1:gridcolumn>
	<cc1:gridcolumn id="DateAddedColumn" runat="server" BoundProperty="AddedDateTime" HeaderText="Added"></cc1:gridcolumn>
	<cc1:gridcolumn id="LastModifiedByColumn" runat="server" BoundProperty="LastModifiedBy" HeaderText="Modified By"></cc1:gridcolumn>
	<cc1:gridcolumn id="DateLastModifiedColumn" runat="server" BoundProperty="LastModifiedDateTime" HeaderText="Modified"></cc1:gridcolumn>
</cc1:grid>
