<%@ Page Title="Meta Data Validation" Language="C#" MasterPageFile="~/JalreLio.Master" Inherits="Weltador.TouchApps.OnPremise.ServerRole.MetaValidation" %>
<asp:Content ID="MetaValidationMain" ContentPlaceHolderID="mainContentPlaceHolder" runat="server">
    <div id="MainContent" runat="server">
        <h2>Meta Data Validation</h2>
        <asp:Label ID="tmp" runat="server" />
        <asp:PlaceHolder ID="AppPlaceHolder" runat="server" />
    </div>
</asp:Content>
