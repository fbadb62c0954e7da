<%@ Page Title="System Log" Language="C#" MasterPageFile="~/JalreLio.Master" AutoEventWireup="true" Inherits="Weltador.TouchApps.OnPremise.ServerRole.SystemLogs" %>
<asp:Content ID="MainContent" ContentPlaceHolderID="mainContentPlaceHolder" runat="server">
    <h3>System Log</h3>
    <table>
        <tr>
            <td>Category</td><td><asp:DropDownList ID="CategoryList" runat="server" DataTextField="Value" DataValueField="Key" /></td>
            <td>From</td><td><input type="text" id="SvrFrom" runat="server" /></td>
        </tr>
        <tr>
            <td>Source</td><td><asp:DropDownList ID="SourceList" runat="server" DataTextField="Value" DataValueField="Key" /></td>
            <td>To</td><td><input type="text" id="SvrTo" runat="server" /></td>
        </tr>
    </table>
    <asp:Button ID="Button_View" runat="server" Text="View" OnClick="Generate_Click" />
    <asp:Button ID="Button_Export" runat="server" Text="Export to Excel" OnClick="Export_To_Excel" />
    <asp:Label ID="statusMessage" runat="server" />
    <asp:Label ID="LabelMessage" runat="server" />
    <asp:GridView ID="GridViewSystemLog" runat="server" AutoGenerateColumns="false" AllowPaging="true" AllowSorting="true" PageSize="25" CssClass="table"
        OnPageIndexChanging="GridView_PageIndexChanging" OnSorting="GridView_Sorting">
        <Columns>
            <asp:BoundField DataField="LogDate" HeaderText="Log Date" SortExpression="logdate" />
            <asp:BoundField DataField="Category" HeaderText="Category" SortExpression="category" />
            <asp:BoundField DataField="Source" HeaderText="Source" SortExpression="source" />
            <asp:BoundField DataField="Message" HeaderText="Message" SortExpression="message" />
        </Columns>
    </asp:GridView>
</asp:Content>
