<%@ Control language="c#" Codebehind="ColumnsView.ascx.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.ColumnsView" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<cc1:grid id="ColumnsGrid" runat="server" AddRuleId="OnNewColumn" DeleteRuleId="OnDeleteColumn" RowDoubleClickRuleId="OnEditColumn">
	<cc1:gridcolumn id="NameColumn" runat="server" HeaderText="Name"></cc1:gridcolumn>
	<cc1:gridcolumn id="CommonIDColumn" runat="server" HeaderText="Common ID"></cc1:gridcolumn>
	<cc1:gridcolumn id="CheckConstraintsColumn" runat="server" HeaderText="Check Constraints"></cc1:gridcolumn>
	<cc1:gridcolumn id="DescriptionColumn" runat="server" HeaderText="Description"></cc1:gridcolumn>
	<cc1:gridcolumn id="SqlTypeColumn" runat="server" HeaderText="SQL Type"></cc1:gridcolumn>
	<cc1:gridcolumn id="LengthColumn" runat="server" HeaderText="Length"></cc1:gridcolumn>
	<cc1:gridcolumn id="RequiredColumn" runat="server" HeaderText="Required"></cc1:gridcolumn>
	<cc1:gridcolumn id="RemarksColumn" runat="server" HeaderText="Remarks"></cc1:gridcolumn>
	<cc1:gridcolumn id="DefaultValueColumn" runat="server" HeaderText="Default Value"></cc1:gridcolumn>
	<cc1:gridcolumn id="AddedByColumn" runat="server" HeaderText="Added By"></cc1:gridcolumn>
	<cc1:gridcolumn id="AddedDateTimeColumn" runat="server" HeaderText="Added"></cc1:gridcolumn>
	<cc1:gridcolumn id="LastModifiedByColumn" runat="server" HeaderText="Modified By"></cc1:gridcolumn>
	<cc1:gridcolumn id="LastModifiedDateTimeColumn" runat="server" HeaderText="Modified"></cc1:gridcolumn>
	<cc1:gridcolumn id="OldKeyColumn" runat="server" HeaderText="Old Key"></cc1:gridcolumn>
</cc1:grid>
