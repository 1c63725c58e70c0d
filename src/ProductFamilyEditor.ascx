<%@ Control language="c#" Codebehind="ProductFamilyEditorPage.cs" AutoEventWireup="false" Inherits="Welririx.MetaData.ProductFamilyEditorPage" %>
<%@ Register TagPrefix="cc1" Namespace="Welririx.UI.Web.Controls" Assembly="ServerControls" %>
<cc1:EditBox id="ProductFamilyName" runat="server" Caption="Name" Required="True" ChangeRuleId="OnDataChanged"></cc1:EditBox>
<cc1:EditBox id="ProductFamilyOwner" runat="server" Caption="Owner" BoundProperty="ProductFamily.Owner" ChangeRuleId="OnDataChanged"></cc1:EditBox>
<cc1:EditBox id="SystemLicenseEditBox" runat="server" Caption="System Licenses" BoundProperty="ProductFamily.SystemLicenseValue" HasPopupButton="True" PopupRuleId="OnSystemLicensePopup" ChangeRuleId="OnDataChanged"></cc1:EditBox>
