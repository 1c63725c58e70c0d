<%@ Control Language="c#" AutoEventWireup="false" Codebehind="DatabaseLogPopupView.ascx.cs" Inherits="Welririx.MetaData.DatabaseLogPopup" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<cc1:GroupBox id="DatabaseLogGroupBox" runat="server" Caption="Database Log">
	<cc1:EditBox id="SearchByError" runat="server" Caption="Reported error" BoundProperty="LogInfo.ReportedError"></cc1:EditBox>
	<cc1:EditBox id="SearchBySqlStatement" runat="server" Caption="SQL statement" BoundProperty="LogInfo.SqlStatement"></cc1:EditBox>
	<cc1:Label id="AddDateTimeLabel" runat="server">Added</cc1:Label>
	<cc1:SearchRange id="AddedDateTimeSearchRange" runat="server" SearchField="LogInfo.AddDtTm"></cc1:SearchRange>
	<cc1:CheckBox id="IncludeSuccessEntriesCheckBox" runat="server" Text="Include success entries" CheckedRuleId="OnSuccessEntriesSelected" UncheckedRuleId="OnSuccessEntriesDeselected"></cc1:CheckBox>
	<cc1:CheckBox id="IncludeWarningEntriesCheckBox" runat="server" Text="Include warning entries" CheckedRuleId="OnWarningEntriesSelected" UncheckedRuleId="OnWarningEntriesDeselected"></cc1:CheckBox>
	<cc1:CheckBox id="RecentEntriesCheckBox" runat="server" Text="Recent entries only" CheckedRuleId="OnRecentEntriesSelected" UncheckedRuleId="OnRecentEntriesDeselected"></cc1:CheckBox>
	<cc1:Button id="SearchButton" runat="server" Text="Search" ClickRuleId="PerformSearch"></cc1:Button>
	<cc1:Button id="CloseButton" runat="server" PredefinedType="Close"></cc1:Button>
</cc1:GroupBox>
<cc1:Grid id="LogGrid" runat="server" PrimaryKey="Key">
	<cc1:GridColumn id="Key" runat="server" HeaderText="Key" BoundProperty="LogInfo.Key" PrimaryKey="True"></cc1:GridColumn>
	<cc1:GridColumn id="ReportedError" runat="server" HeaderText="Reported error" BoundProperty="LogInfo.ReportedError"></cc1:GridColumn>
	<cc1:GridColumn id="SqlStatement" runat="server" HeaderText="SQL statement" BoundProperty="LogInfo.SqlStatement"></cc1:GridColumn>
	<cc1:GridColumn id="AddDtTm" runat="server" HeaderText="Added" BoundProperty="LogInfo.AddDtTm"></cc1:GridColumn>
</cc1:Grid>
