<%@ Page Title="Security Info" Language="C#" MasterPageFile="~/JalreLio.Master" Inherits="JalreLio.WebRole.SecurityInfoDetail" %>
<asp:Content ID="SecurityInfoMain" ContentPlaceHolderID="mainContentPlaceHolder" runat="server">
    <h2><asp:Literal ID="ltrlTitle" runat="server" /></h2>
    <asp:PlaceHolder ID="SecurityInfoPlaceHolder" runat="server" />
</asp:Content>
