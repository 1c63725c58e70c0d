<%@ Import namespace="System.Web.UI.HtmlControls" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<%@ Page language="c#" Codebehind="FilterEditPopup.aspx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.FilterEditPopup" %>

<html>
	<head>
		<title></title>
        	<link rel="stylesheet" href="css/NewLook.css" />

</head>
	<body>
		<form id="Form2" method="post" runat="server">
			<cc1:navigationbar id="NavigationBar1" runat="server">
				<cc1:NavigationItem Text="Save" ToolTip="Save filter." ClickRuleId="OnSaveClicked"></cc1:NavigationItem>
				<cc1:NavigationItem Text="Cancel" ToolTip="Cancel changes." ClickRuleId="OnCancelClicked"></cc1:NavigationItem>
			</cc1:navigationbar>
			<cc1:groupbox id="GroupBox1" runat="server">
				<cc1:editbox id="FilterName" runat="server" Caption="Name" Required="True" BoundProperty="Name"></cc1:editbox>
				<cc1:editbox id="FilterDescription" runat="server" Caption="Description" Required="True" BoundProperty="Description"></cc1:editbox>
				<cc1:editbox id="FilterTable" runat="server" Caption="Table" Read_only="True" BoundProperty="Table.Name"></cc1:editbox>
				<cc1:editbox id="FilterDefinition" runat="server" Caption="Definition" MaxLines="4" MinLines="4" MaxLength="256" Required="True" BoundProperty="Definition"></cc1:editbox>
				<cc1:checkbox id="FilterEnabled" runat="server" Text="Enabled" BoundProperty="Enabled"></cc1:checkbox>
				<cc1:label id="Label2" runat="server" FONTBOLD="True">Roles associated with filter:</cc1:label>
				<cc1:grid id="RolesGrid" runat="server" ContentBoundComponent="RoleFilterAssociations" PrimaryKey="Key" AddRuleId="OnRoleAddClicked" DeleteRuleId="OnRoleDeleteClicked">
					<cc1:gridcolumn id="Key" runat="server" Visible="False" CanDelete="False" BoundProperty="AccessRole.RoleKey"></cc1:gridcolumn>
					<cc1:gridcolumn id="Role" runat="server" BoundProperty="AccessRole.RoleName" HeaderText="Role" CanEdit="False" CanDelete="True" CanAdd="True">
						<CC1:TEXTBOXCOLUMNSETTINGS WIDTH="100px"></CC1:TEXTBOXCOLUMNSETTINGS>
					</cc1:gridcolumn>
				</cc1:grid>
			</cc1:groupbox>
		</form>
	</body>
</html>
