<%@ Control language="c#" Codebehind="ConstraintsView.ascx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.ConstraintsView" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<cc1:grid id="ConstraintsGrid" runat="server" AddRuleId="OnNewConstraint" DeleteRuleId="OnDeleteConstraint" RowDoubleClickRuleId="OnEditConstraint">
	<cc1:gridcolumn id="NameColumn" runat="server" HeaderText="Name"></cc1:gridcolumn>
	<cc1:gridcolumn id="TypeColumn" runat="server" HeaderText="Type"></cc1:gridcolumn>
	<cc1:gridcolumn id="CommonIDColumn" runat="server" HeaderText="Common ID"></cc1:gridcolumn>
	<cc1:gridcolumn id="DescriptionColumn" runat="server" HeaderText="Description"></cc1:gridcolumn>
	<cc1:gridcolumn id="IdentitySeedColumn" runat="server" HeaderText="Identity Seed"></cc1:gridcolumn>
	<cc1:gridcolumn id="IdentityStepColumn" runat="server" HeaderText="Identity Step"></cc1:gridcolumn>
	<cc1:gridcolumn id="DeleteRuleColumn" runat="server" HeaderText="Delete Rule"></cc1:gridcolumn>
	<cc1:gridcolumn id="CardinalityChildColumn" runat="server" HeaderText="Cardinality Child"></cc1:gridcolumn>
	<cc1:gridcolumn id="CardinalityParentColumn" runat="server" HeaderText="Cardinality Parent"></cc1:gridcolumn>
	<cc1:gridcolumn id="CardinalityUsedByAppColumn" runat="server" HeaderText="Cardinality Used"></cc1:gridcolumn>
	<cc1:gridcolumn id="AddedByColumn" runat="server" HeaderText="Added By"></cc1:gridcolumn>
	<cc1:gridcolumn id="AddedDateTimeColumn" runat="server" HeaderText="Added"></cc1:gridcolumn>
	<cc1:gridcolumn id="LastModifiedByColumn" runat="server" HeaderText="Modified By"></cc1:gridcolumn>
	<cc1:gridcolumn id="LastModifiedDateTimeColumn" runat="server" HeaderText="Modified"></cc1:gridcolumn>
	<cc1:gridcolumn id="OldKeyColumn" runat="server" HeaderText="Old Key"></cc1:gridcolumn>
</cc1:grid>
