namespace Weltador.TouchApps.OnPremise.ServerRole
{
    public partial class DeviceApproval
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl titleDeviceRegister;

        protected global::System.Web.UI.WebControls.CheckBox notApprovedOnly;

        protected global::System.Web.UI.WebControls.Button approveButton;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Div1;

        protected global::System.Web.UI.WebControls.GridView GridViewDeviceRegister;

        protected global::System.Web.UI.WebControls.ObjectDataSource InstanceAppDeviceRegister;
    }
}
