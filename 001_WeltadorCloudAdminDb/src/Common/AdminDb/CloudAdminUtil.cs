/*
 * Maps a ServiceInstance's free-text status column onto a fixed enum, turns that enum and the
 * is_test code into display text, and builds connections to the cloudadmin database. The status
 * and type helpers are extension methods, so they read like members of ServiceInstance.
 * GetStatusDescription calls GetStatus first and then picks either a resource string or the enum
 * name. The two connection factories take the same server, user and password and fix the catalog
 * to cloudadmin; one wraps the connection for the entity model and the other returns a plain
 * SqlConnection.
 */
using System;
using System.Data.EntityClient;
using System.Data.SqlClient;



namespace Weltador.Cloud.AdminDb
{
    public static class CloudAdminUtil
    {
        /// <summary>
        /// Explicit numbers fix each member's integer value. GetStatus in this file only ever
        /// produces Active, Blocked, RegPending, Connected, SystemDoesNotExist and Unknown.
        /// </summary>
        public enum ServiceInstanceStatus
        {
            Active = 0,
            Blocked = 1,
            RegPending = 2,
            Connected = 3,
            SystemDoesNotExist = 4,
            CustomerDoesNotExist = 5,
            Unknown = 6,
            SystemForOtherCustomer = 7,
            NoTransactionsLeft = 8,
            Expired = 9
        }

        public static ServiceInstanceStatus GetStatus(this ServiceInstance serviceInstance)
        {
            if (serviceInstance == null)
            {
                return ServiceInstanceStatus.SystemDoesNotExist;
            }

            // A null or empty status column counts as Active, so rows with no status text need no
            // value.
            if(String.IsNullOrEmpty(serviceInstance.service_instance_status))
            {
                return ServiceInstanceStatus.Active;
            }

            // The status is compared upper-cased, so "Blocked" and "blocked" both map to Blocked.
            // Any other text, for example "ACTIVE", falls through to Unknown.
            switch (serviceInstance.service_instance_status.ToUpper())
            {
                case "BLOCKED":
                    return ServiceInstanceStatus.Blocked;

                case "REGPENDING":
                    return ServiceInstanceStatus.RegPending;

                case "CONNECTED":
                    return ServiceInstanceStatus.Connected;

                default:
                    return ServiceInstanceStatus.Unknown;
            }
        }

        public static string GetStatusDescription(this ServiceInstance serviceInstance)
        {
            ServiceInstanceStatus serviceInstanceStatus = serviceInstance.GetStatus();



            switch (serviceInstanceStatus)
            {
                case ServiceInstanceStatus.RegPending:
                    return Properties.Resources.SERVICE_INSTANCE_STATUS_REG_PENDING;

                case ServiceInstanceStatus.Connected:
                    return Properties.Resources.SERVICE_INSTANCE_STATUS_CONNECTED;

                // Active and Blocked have no resource entry, so they show the enum name, "Active"
                // or "Blocked".
                case ServiceInstanceStatus.Active:
                case ServiceInstanceStatus.Blocked:
                    serviceInstanceStatus = serviceInstance.GetStatus();
                    return serviceInstanceStatus.ToString();

                // Every other status, including SystemDoesNotExist for a null instance, gets the
                // unknown-status text.
                default:
                    return Properties.Resources.SERVICE_INSTANCE_STATUS_UNKNOWN;
            }
        }

        public static string GetTypeDescription(this ServiceInstance serviceInstance)
        {
            // Only 1 and 2 have names; 0 and every other value read as Production.
            switch (serviceInstance.is_test)
            {                
                case 1:
                    return "Test";

                case 2:
                    return "Demo";

                default:
                    return "Production";
            }
        }

        public static cloudadminEntities GetConnection(string dataSource, string userID, string password)
        {
            string providerName = "System.Data.SqlClient";

            // Create the provider-specific connection string.
            string cat = "cloudadmin";

            var builder = new SqlConnectionStringBuilder();
            builder.DataSource = dataSource;
            builder.InitialCatalog = cat;
            builder.UserID = userID;
            builder.Password = password;
            string providerConnectionString = builder.ToString();

            // Initialize the returned EntityConnectionStringBuilder.
            EntityConnectionStringBuilder entityConnectionBuilder = new EntityConnectionStringBuilder();

            entityConnectionBuilder.Provider = providerName;
            entityConnectionBuilder.ProviderConnectionString = providerConnectionString;
            // Points the entity connection at the conceptual, storage and mapping model files,
            // which are embedded as resources in the loaded assemblies.
            entityConnectionBuilder.Metadata = "res://*/CloudAdmin.csdl|res://*/CloudAdmin.ssdl|res://*/CloudAdmin.msl";

            // Return the connection string
            return new cloudadminEntities(new EntityConnection(entityConnectionBuilder.ToString()));
        }

        public static SqlConnection GetSqlConnection(string dataSource, string userID, string password)
        {
            string cat = "cloudadmin";

            var builder = new SqlConnectionStringBuilder();
            builder.DataSource = dataSource;
            builder.InitialCatalog = cat;
            builder.IntegratedSecurity = false;
            builder.UserID = userID;
            builder.Password = password;
            return new SqlConnection(builder.ToString());
        }

    }
}
