<%@ Page Title="Home" Language="C#" MasterPageFile="~/JalreLio.Master" Inherits="JalreLio.WebRole.Home" %>
<asp:Content ID="HomeContent" ContentPlaceHolderID="mainContentPlaceHolder" runat="server">
    <h2>WELTADOR Touch Apps Server</h2>
    <asp:Literal ID="Literal1" runat="server" />
    <p><a href="SignIn.aspx">Sign in</a> to administer the systems and apps, or get the client apps from the <a href="Downloads.aspx">Downloads</a>.</p>
</asp:Content>
