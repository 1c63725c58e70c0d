<%@ Control language="c#" Codebehind="FiltersView.ascx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.FiltersView" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<cc1:navigationbar id="NavigationBar" autopromote="False" runat="server">
	<cc1:navigationitem text="Add Filter" tooltip="Add Filter" clickruleid="OnNewFilter"></cc1:navigationitem>
	<cc1:navigationitem text="Edit Filter" tooltip="Edit Filter" clickruleid="OnEditFilter"></cc1:navigationitem>
	<cc1:navigationitem text="Delete Filter" tooltip="Delete Filter" clickruleid="OnDeleteFilter"></cc1:navigationitem>
</cc1:navigationbar>
<cc1:grid id="FiltersGrid" runat="server" LoadingMessagePosition="TopLeft" current_page="0" pagesize="20" content="Filters" CanDelete="False" RowDoubleClickRuleId="OnEditFilter" BorderStyle="None" GridSelectMode="SingleRow" PrimaryKey="Key" CanDeleteAllPages="True" CanReorder="True" ALLOWSORTING="True">
	<cc1:gridcolumn id="Key" runat="server" BoundProperty="Key" Visible="False" CanDelete="False" HeaderText="Key" EnumId="None" PrimaryKey="True"></cc1:gridcolumn>
	<cc1:gridcolumn id="NameColumn" runat="server" BoundProperty="Name" HeaderText="Filter Name"></cc1:gridcolumn>
	<cc1:gridcolumn id="DescriptionColumn" runat="server" BoundProperty="Description" HeaderText="Description"></cc1:gridcolumn>
</cc1:grid>
