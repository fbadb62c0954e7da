<%@ Page Title="Downloads" Language="C#" MasterPageFile="~/JalreLio.Master" Inherits="Weltador.TouchApps.OnPremise.ServerRole.Downloads" %>
<asp:Content ID="DownloadsContent" ContentPlaceHolderID="mainContentPlaceHolder" runat="server">
    <h2>Downloads</h2>
    <div id="downloadsList" runat="server" class="downloadsList"></div>
</asp:Content>
