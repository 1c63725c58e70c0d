<%@ Page language="c#" Codebehind="ColumnIndexLinkPage.aspx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.ColumnIndexLinkPage" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<html>
	<head><title>Column-Index Link</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<cc1:NavigationBar id="NavigationBar" runat="server">
				<cc1:NavigationItem Text="Save" ToolTip="Save the link." ClickRuleId="SaveData"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Apply" Visible="False"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Cancel" ToolTip="Cancel changes." ClickRuleId="DefaultCancelRule"></cc1:NavigationItem>
			</cc1:NavigationBar>
			<cc1:GroupBox id="ColumnIndexLinkPropertiesGroupBox" runat="server">
				<cc1:EditBox id="IndexEditBox" runat="server" Caption="Index" Read_only="True" BoundProperty="ColumnIndexLink.Index.Name"></cc1:EditBox>
				<cc1:EditBox id="TableEditBox" runat="server" Caption="Table" Read_only="True" BoundProperty="ColumnIndexLink.Index.Table.Name"></cc1:EditBox>
				<cc1:EditBox id="ColumnOrderEditBox" runat="server" Caption="Column Order" BoundProperty="ColumnIndexLink.ColumnOrder"></cc1:EditBox>
				<cc1:EditBox id="ColumnEditBox" runat="server" Caption="Column" Required="True" Read_only="True" ShowPopupWhenDisabled="True" HasPopupButton="True" PopupRuleId="OnColumnPopup" BoundProperty="DisplayColumn.Name"></cc1:EditBox>
			</cc1:GroupBox>
		</form>
	</body>
</html>
