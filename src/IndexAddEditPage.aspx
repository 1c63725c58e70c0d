<%@ Page language="c#" Codebehind="IndexAddEditPage.aspx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.IndexAddEditPage" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<html>
	<head><title>Index</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<cc1:NavigationBar id="NavigationBar" runat="server">
				<cc1:NavigationItem Text="Save" ToolTip="Save the index." ClickRuleId="SaveData"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Apply" Visible="False"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Cancel" ToolTip="Cancel changes." ClickRuleId="DefaultCancelRule"></cc1:NavigationItem>
			</cc1:NavigationBar>
			<cc1:EditBox id="DescriptionEditBox" runat="server" Caption="Description" BoundProperty="Index.Description"></cc1:EditBox>
			<cc1:GroupBox id="IndexPropertiesGroupBox" runat="server">
				<cc1:EditBox id="TableEditBox" runat="server" Caption="Table" Read_only="True" BoundProperty="Index.Table.Name"></cc1:EditBox>
				<cc1:EditBox id="NameEditBox" runat="server" Caption="Name" Required="True" BoundProperty="Index.Name" ChangeRuleId="OnNameChanged"></cc1:EditBox>
				<cc1:EditBox id="CommonIDEditBox" runat="server" Caption="Common ID" BoundProperty="Index.CommonID"></cc1:EditBox>
				<cc1:CheckBox id="UniqueFlagCheckBox" runat="server" Text="Unique" BoundProperty="Index.IsUnique"></cc1:CheckBox>
				<cc1:Grid id="LinkedColumnsGrid" runat="server" AddRuleId="OnNewColumnIndexLink" DeleteRuleId="OnDeleteColumnIndexLink" RowDoubleClickRuleId="OnEditColumnIndexLink">
					<cc1:GridColumn id="ColumnOrderColumn" runat="server" HeaderText="Order"></cc1:GridColumn>
					<cc1:GridColumn id="ColumnNameColumn" runat="server" HeaderText="Column"></cc1:GridColumn>
				</cc1:Grid>
			</cc1:GroupBox>
		</form>
	</body>
</html>
