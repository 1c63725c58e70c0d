<%@ Control language="c#" Codebehind="TableEditorPage.ascx.designer.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.TableEditorPage" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<cc1:EditBox id="NameEditBox" runat="server" Caption="Name" Required="True" MaxLength="30" BoundProperty="Table.Name" ChangeRuleId="OnNameChanged"></cc1:EditBox>
<cc1:EditBox id="CommonIDEditBox" runat="server" Caption="Common ID" Required="True" MaxLength="30" BoundProperty="Table.CommonID" ChangeRuleId="OnDataChanged"></cc1:EditBox>
<cc1:DropDownBox id="TypeDropDownBox" runat="server" Caption="Type" BoundProperty="Table.Type" ChangeRuleId="OnTableTypeChanged"></cc1:DropDownBox>
<cc1:EditBox id="DescriptionBox" runat="server" Caption="Description" MaxLength="256" BoundProperty="Table.Description" ChangeRuleId="OnDataChanged"></cc1:EditBox>
<cc1:EditBox id="RemarksBox" runat="server" Caption="Remarks" MaxLines="4" MinLines="4" MaxLength="1024" BoundProperty="Table.Remarks" ChangeRuleId="OnDataChanged"></cc1:EditBox>
<cc1:CheckBox id="NullRecCheckBox" runat="server" Text="Has a null record" BoundProperty="Table.HasANullRec" ClickRuleId="OnDataChanged"></cc1:CheckBox>
<cc1:CheckBox id="DeploymentCheckBox" runat="server" Text="Deployed" CheckedRuleId="OnDeploymentFlagSelect" UncheckedRuleId="OnDeploymentFlagDeselect"></cc1:CheckBox>
<cc1:CheckBox id="RequiresLicenseCheckBox" runat="server" Text="Requires licence" BoundProperty="Table.RequiresLicense" ClickRuleId="OnDataChanged"></cc1:CheckBox>
<cc1:EditBox id="SystemLicenseEditBox" runat="server" Caption="System licence" BoundProperty="Table.SystemLicenseValue" HasPopupButton="True" PopupRuleId="OnSystemLicensePopup" ChangeRuleId="OnDataChanged"></cc1:EditBox>
<cc1:CheckBox id="ReadyForReleaseCheckBox" runat="server" Text="Ready for release"></cc1:CheckBox>
<cc1:EditBox id="TableSystemLicenseEditBox" runat="server" Caption="Table system licence"></cc1:EditBox>
