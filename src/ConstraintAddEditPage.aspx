<%@ Page language="c#" Codebehind="ConstraintAddEditPage.aspx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.ConstraintAddEditPage" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<html>
	<head><title>Constraint</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<cc1:NavigationBar id="NavigationBar" runat="server">
				<cc1:NavigationItem Text="Save" ToolTip="Save the constraint." ClickRuleId="SaveData"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Apply" Visible="False"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Cancel" ToolTip="Cancel changes." ClickRuleId="DefaultCancelRule"></cc1:NavigationItem>
			</cc1:NavigationBar>
			<cc1:EditBox id="DescriptionEditBox" runat="server" Caption="Description" BoundProperty="Constraint.Description"></cc1:EditBox>
			<cc1:GroupBox id="ConstraintPropertiesGroupBox" runat="server">
				<cc1:EditBox id="TableEditBox" runat="server" Caption="Table" Read_only="True" BoundProperty="Constraint.Table.Name"></cc1:EditBox>
				<cc1:EditBox id="NameEditBox" runat="server" Caption="Name" Required="True" BoundProperty="Constraint.Name" ChangeRuleId="OnNameChanged"></cc1:EditBox>
				<cc1:EditBox id="CommonIDEditBox" runat="server" Caption="Common ID" BoundProperty="Constraint.CommonID"></cc1:EditBox>
				<cc1:DropDownBox id="ConstraintTypeDropDownBox" runat="server" Caption="Type" BoundProperty="Constraint.Type" ChangeRuleId="OnTypeChanged"></cc1:DropDownBox>
				<cc1:EditBox id="IdentitySeedEditBox" runat="server" Caption="Identity Seed" BoundProperty="Constraint.IdentitySeed"></cc1:EditBox>
				<cc1:EditBox id="IdentityStepEditBox" runat="server" Caption="Identity Step" BoundProperty="Constraint.IdentityStep"></cc1:EditBox>
				<cc1:DropDownBox id="DeleteRuleDropDownBox" runat="server" Caption="Delete Rule" BoundProperty="Constraint.DeleteRule"></cc1:DropDownBox>
				<cc1:Label id="CardinalityChildLabel" runat="server"></cc1:Label>
				<cc1:DropDownBox id="CardinalityChildDropDownBox" runat="server" BoundProperty="Constraint.CardinalityChild"></cc1:DropDownBox>
				<cc1:Label id="CardinalityChildLabelEnd" runat="server"></cc1:Label>
				<cc1:Label id="CardinalityParentLabel" runat="server"></cc1:Label>
				<cc1:DropDownBox id="CardinalityParentDropDownBox" runat="server" BoundProperty="Constraint.CardinalityParent"></cc1:DropDownBox>
				<cc1:Label id="CardinalityParentLabelEnd" runat="server"></cc1:Label>
				<cc1:CheckBox id="LinkCheckBox" runat="server" Text="Cardinality used by the application" BoundProperty="Constraint.IsCardinalityUsedByTheApplication"></cc1:CheckBox>
				<cc1:Grid id="LinkedColumnsGrid" runat="server" AddRuleId="OnNewColumnConstraintLink" DeleteRuleId="OnDeleteColumnConstraintLink" RowDoubleClickRuleId="OnEditColumnConstraintLink">
					<cc1:GridColumn id="ColumnOrderColumn" runat="server" HeaderText="Order"></cc1:GridColumn>
					<cc1:GridColumn id="ColumnNameColumn" runat="server" HeaderText="Column"></cc1:GridColumn>
					<cc1:GridColumn id="ReferencedTableColumn" runat="server" HeaderText="Referenced Table"></cc1:GridColumn>
					<cc1:GridColumn id="ReferencedColumnColumn" runat="server" HeaderText="Referenced Column"></cc1:GridColumn>
				</cc1:Grid>
			</cc1:GroupBox>
		</form>
	</body>
</html>
