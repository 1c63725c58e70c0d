<%@ Page language="c#" Codebehind="ColumnCheckConstraintAddEditPage.aspx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.ColumnCheckConstraintAddEditPage" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<html>
	<head><title>Column Check Constraint</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<cc1:NavigationBar id="NavigationBar" runat="server">
				<cc1:NavigationItem Text="Save" ToolTip="Save the check constraint." ClickRuleId="SaveData"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Apply" Visible="False"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Cancel" ToolTip="Cancel changes." ClickRuleId="DefaultCancelRule"></cc1:NavigationItem>
			</cc1:NavigationBar>
			<cc1:EditBox id="DescriptionEditBox" runat="server" Caption="Description" BoundProperty="ColumnCheckConstraint.Description"></cc1:EditBox>
			<cc1:GroupBox id="ColumnPropertiesGroupBox" runat="server">
				<cc1:EditBox id="ColumnEditBox" runat="server" Caption="Column" Read_only="True"></cc1:EditBox>
				<cc1:EditBox id="NameEditBox" runat="server" Caption="Name" Required="True" BoundProperty="ColumnCheckConstraint.Name" ChangeRuleId="OnNameChanged"></cc1:EditBox>
				<cc1:EditBox id="CommonIDEditBox" runat="server" Caption="Common ID" BoundProperty="ColumnCheckConstraint.CommonID"></cc1:EditBox>
				<cc1:EditBox id="StatementEditBox" runat="server" Caption="Statement" MaxLines="4" MinLines="4" BoundProperty="ColumnCheckConstraint.CheckStatement"></cc1:EditBox>
				<cc1:EditBox id="EnumCollectionEditBox" runat="server" Caption="Enum Collection" Read_only="True" ShowPopupWhenDisabled="True" HasPopupButton="True" PopupRuleId="OnEnumCollectionPopup" BoundProperty="SelectedEnumCollection.Name"></cc1:EditBox>
			</cc1:GroupBox>
		</form>
	</body>
</html>
