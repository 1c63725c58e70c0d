<%@ Page language="c#" Codebehind="ColumnConstraintLinkPage.aspx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.ColumnConstraintLinkPage" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<html>
	<head><title>Column-Constraint Link</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<cc1:NavigationBar id="NavigationBar" runat="server">
				<cc1:NavigationItem Text="Save" ToolTip="Save the link." ClickRuleId="SaveData"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Apply" Visible="False"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Cancel" ToolTip="Cancel changes." ClickRuleId="DefaultCancelRule"></cc1:NavigationItem>
			</cc1:NavigationBar>
			<cc1:GroupBox id="ColumnPropertiesGroupBox" runat="server">
				<cc1:EditBox id="ConstraintEditBox" runat="server" Caption="Constraint" Read_only="True" BoundProperty="ColumnConstraintLink.Constraint.Name"></cc1:EditBox>
				<cc1:EditBox id="TableEditBox" runat="server" Caption="Table" Read_only="True" BoundProperty="ColumnConstraintLink.Constraint.Table.Name"></cc1:EditBox>
				<cc1:EditBox id="ColumnOrderEditBox" runat="server" Caption="Column Order" Required="True" BoundProperty="ColumnConstraintLink.ColumnOrder"></cc1:EditBox>
				<cc1:EditBox id="ColumnEditBox" runat="server" Caption="Column" Required="True" Read_only="True" ShowPopupWhenDisabled="True" HasPopupButton="True" PopupRuleId="OnColumnPopup" BoundProperty="DisplayColumn.Name"></cc1:EditBox>
				<cc1:EditBox id="ReferencedTableEditBox" runat="server" Caption="Referenced Table" HasPopupButton="True" PopupRuleId="OnReferencedTablePopup" ChangeRuleId="OnReferencedTableChanged"></cc1:EditBox>
				<cc1:EditBox id="ReferencedColumnEditBox" runat="server" Caption="Referenced Column" Enabled="False" HasPopupButton="True" PopupRuleId="OnReferencedColumnPopup" BoundProperty="DisplayReferencedColumn.Name"></cc1:EditBox>
			</cc1:GroupBox>
		</form>
	</body>
</html>
