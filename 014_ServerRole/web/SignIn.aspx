<%@ Page Title="Sign In" Language="C#" MasterPageFile="~/JalreLio.Master" Inherits="Weltador.TouchApps.OnPremise.ServerRole.SignIn" %>
<asp:Content ID="SignInContent" ContentPlaceHolderID="mainContentPlaceHolder" runat="server">
    <h2>Sign In</h2>
    <p class="failureNotification"><asp:Literal ID="FailureText" runat="server" /></p>
    <asp:LinkButton ID="LinkButtonErrorDetails" runat="server" Text="Details" Visible="false" CausesValidation="false"
        OnClientClick="alert(this.form.elements['ctl00$mainContentPlaceHolder$HiddenFieldErrorDetail'].value); return false;" />
    <asp:HiddenField ID="HiddenFieldErrorDetail" runat="server" />
    <fieldset class="login">
        <p>
            <asp:Label ID="SystemIdlabel" runat="server" AssociatedControlID="SystemID">System ID:</asp:Label>
            <asp:TextBox ID="SystemID" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="SystemID" ErrorMessage="System ID is required." Text="*" EnableClientScript="false" />
        </p>
        <p>
            <asp:Label ID="UserNameLabel" runat="server" AssociatedControlID="UserName">User Name:</asp:Label>
            <asp:TextBox ID="UserName" runat="server" />
            <asp:RequiredFieldValidator ID="UserNameRequired" runat="server" ControlToValidate="UserName" ErrorMessage="User Name is required." Text="*" EnableClientScript="false" />
        </p>
        <p>
            <asp:Label ID="PasswordLabel" runat="server" AssociatedControlID="Password">Password:</asp:Label>
            <asp:TextBox ID="Password" runat="server" TextMode="Password" />
            <asp:RequiredFieldValidator ID="PasswordRequired" runat="server" ControlToValidate="Password" ErrorMessage="Password is required." Text="*" EnableClientScript="false" />
        </p>
        <p>
            <asp:CheckBox ID="LocalAdmin" runat="server" Text="Local administrator" AutoPostBack="true" OnCheckedChanged="LocalAdmin_CheckedChanged" />
        </p>
        <p>
            <asp:Button ID="LoginButton" runat="server" Text="Sign In" OnClick="LoginButton_Click" />
        </p>
    </fieldset>
</asp:Content>
