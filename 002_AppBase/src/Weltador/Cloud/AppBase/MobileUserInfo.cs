/*
 * Declares a read-only entity over the user table whose default filter keeps only the current
 * session user's row, mapping that row's identity and description columns.
 */
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Scripting;
using Weltador.Cloud.Base;
using Weltador.Fnd.Data;

namespace Weltador.Cloud.AppBase
{
   [EntityAttribute("FndUser", "FND_USER", "ManageDeviceApp", PackageName = "FND_USER_API", TableName = "FND_USER_TAB", DefaultWhere="IDENTITY = FND_SESSION_API.GET_FND_USER()", WriteEnabled = false,  DeliveryMethod = EntityAttribute.DeliveryType.OfflineAsynchronous, DefaultSchedule = "DAILY AT 23:00", SystemEntity = true )]
    public abstract class MobileUserInfo : DynamicEntityResource
    {

        /// <summary>
        /// The key maps to the table's IDENTITY column, which is the same column the default filter
        /// compares with the session user.
        /// </summary>
        [FieldAttribute("USER_ID", Key = true, SqlExpression = "IDENTITY", TableColumnName = "IDENTITY")]
        public string user_id { get; set; }

        [FieldAttribute("USER_NAME", SqlExpression = "DESCRIPTION", TableColumnName = "DESCRIPTION")]
        public string user_name { get; set; }

        /// <summary>
        /// These three columns have SqlExpression NULL, so the query itself supplies no value for
        /// them.
        /// </summary>
        [FieldAttribute("GPS_ENABLED", SqlExpression = "NULL", IgnoreInResult = true)]
        public string gps_enabled { get; set; }
        
        [FieldAttribute("SERVER_APP_VERSION", SqlExpression = "NULL", IgnoreInResult = true)]
        public string server_app_version { get; set; }

        [FieldAttribute("BING_VRTMAP_KEY", SqlExpression = "NULL", IgnoreInResult = true)]
        public string bing_vrtmap_key { get; set; }
    }
}
