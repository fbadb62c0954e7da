<%@ Page Title="App Configuration" Language="C#" MasterPageFile="~/JalreLio.Master" Inherits="Weltador.Cloud.SharedWebItems.AppConfigDetail" %>
<%@ Register TagPrefix="uc" TagName="AppConfigurationControl" Src="~/AppConfigurationControl.ascx" %>
<asp:Content ID="AppConfigDetailMain" ContentPlaceHolderID="mainContentPlaceHolder" runat="server">
    <h2><asp:Literal ID="ltrlAppConfig" runat="server" /></h2>
    <uc:AppConfigurationControl ID="AppConfigurationControl1" runat="server" />
    <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
    <asp:Button ID="btnBack" runat="server" Text="Back" OnClick="btnBack_Click" />
</asp:Content>
