<%@ Page language="c#" Codebehind="MultiLicensePopup.aspx.cs" AutoEventWireup="false" Inherits="Welririx.Metadata.MultiLicensePopup" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<html>
	<head><title>System License Popup</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<cc1:NavigationBar id="NavigationBar1" runat="server">
				<cc1:NavigationItem Text="Select" ToolTip="Return the ticked licenses." ClickRuleId="Rule_SelectLicenses"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Clear" ToolTip="Clear the ticks." ClickRuleId="Rule_ClearSelections"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Cancel" ToolTip="Close without changes." ClickRuleId="Rule_CancelSearch"></cc1:NavigationItem>
			</cc1:NavigationBar>
			<cc1:Grid id="gLicenses" runat="server" RowUpdatedRuleId="Rule_MultiLicenseRowChange" RowAddedRuleId="Rule_MultiLicenseRowAdd">
				<cc1:GridColumn id="gcLicense" runat="server" HeaderText="License" PrimaryKey="True" BoundProperty="SystemLicense.Code"></cc1:GridColumn>
				<cc1:GridColumn id="gcDescription" runat="server" HeaderText="Description" BoundProperty="SystemLicense.Description"></cc1:GridColumn>
			</cc1:Grid>
		</form>
	</body>
</html>
