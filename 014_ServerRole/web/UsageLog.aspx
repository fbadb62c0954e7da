<%@ Page Title="Usage Log" Language="C#" MasterPageFile="~/JalreLio.Master" AutoEventWireup="true" Inherits="Weltador.Cloud.SharedWebItems.UsageLog" %>
<asp:Content ID="MainContent" ContentPlaceHolderID="mainContentPlaceHolder" runat="server">
    <h3>Usage Log</h3>
    <table>
        <tr>
            <td>System</td><td><asp:DropDownList ID="SystemList" runat="server" DataTextField="cloud_installation_id" /></td>
        </tr>
        <tr>
            <td>From</td><td><input type="text" id="SvrFrom" runat="server" /></td>
            <td>To</td><td><input type="text" id="SvrTo" runat="server" /></td>
        </tr>
    </table>
    <asp:Button ID="btn_generate" runat="server" Text="View" OnClick="btn_generate_Click" />
    <asp:ImageButton ID="btn_export" runat="server" AlternateText="Export to Excel" ToolTip="Export to Excel" ImageUrl="~/images/excel.png" Visible="false" OnClick="Export_To_Excel" />
    <asp:Label ID="LabelMessage" runat="server" />
    <asp:GridView ID="GridViewTransactionsLog" runat="server" AutoGenerateColumns="false" AllowPaging="true" AllowSorting="true" PageSize="25" CssClass="table"
        OnPageIndexChanging="GridView_PageIndexChanging" OnSorting="GridView_Sorting">
        <Columns>
            <asp:BoundField DataField="timestamp" HeaderText="Timestamp" SortExpression="timestamp" />
            <asp:BoundField DataField="user_id" HeaderText="User" SortExpression="user_id" />
            <asp:BoundField DataField="application_name" HeaderText="Application" SortExpression="application_name" />
            <asp:BoundField DataField="cloud_application_version" HeaderText="Resource Version" SortExpression="cloud_application_version" />
            <asp:BoundField DataField="application_version" HeaderText="Client Version" SortExpression="application_version" />
            <asp:BoundField DataField="client_platform" HeaderText="Client Platform" SortExpression="client_platform" />
            <asp:BoundField DataField="cloud_installation_id" HeaderText="System ID" SortExpression="cloud_installation_id" />
            <asp:BoundField DataField="transaction_desc" HeaderText="Transaction Description" SortExpression="transaction_desc" />
        </Columns>
    </asp:GridView>
</asp:Content>
