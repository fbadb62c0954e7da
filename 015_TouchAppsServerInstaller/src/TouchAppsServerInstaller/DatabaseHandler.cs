/*
 * Wraps a SQL Server connection made through SMO and carries out the installer's database setup
 * plus the reads and writes of its service records. A Connect overload must run first, since every
 * other member uses the server object it sets; methods that open an ADO.NET connection also need
 * DatabaseName set. Setup members look for a database, login, user or role and create it only when
 * missing, using the default database or network service account on null. Record methods run SQL
 * text from Resources with named parameters and read the first result row by column name.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Principal;
using System.Data.SqlClient;
using System.Data;

using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;
using TouchAppsServerInstaller.Properties;
using System.Diagnostics;

namespace TouchAppsServerInstaller
{
   public class DatabaseHandler
   {
      /// <summary>
      /// Instance used when a Connect call passes null for the instance name.
      /// </summary>
      public const string DEFAULT_SQLSERVER_INSTANCE = @"localhost\SQLEXPRESS";
      public const string DEFAULT_DATABASE_NAME = "cloudadmin";

      public const string DEFAULT_ROLE_NAME = "itas";

      /// <summary>
      /// Placeholder customer values that InsertServiceOrder(string, string, string) writes when
      /// called with a null id or name.
      /// </summary>
      public const string DEFAULT_CUSTOMER_ID = "Contoso Customer ID";
      public const string DEFAULT_CUSTOMER_NAME = "Name";

      private Server server;
      /// <summary>
      /// Set only by a successful Connect and never cleared, so it stays true after a later Connect
      /// call fails.
      /// </summary>
      private bool connected = false;


      /// <summary>
      /// Empty until a Connect call has created the SMO server; after that it is the server's name,
      /// even if that connection attempt failed.
      /// </summary>
      public string ServerInstance
      {
         get
         {
            if (server == null)
               return "";

            return server.Name;
         }
      }

      public bool Connected
      {
         get
         {
            return connected;
         }
      }

      public static string DefaultUser
      {
         get
         {
            // Resolved from the well-known SID on each call, giving the localized name of the
            // network service account, e.g. NT AUTHORITY\NETWORK SERVICE on English Windows.
            return new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null).Translate(typeof(NTAccount)).ToString();
         }
      }

      /// <summary>
      /// Connects to a SQL Server
      /// </summary>
      /// <param name="error">returns error message in case of error</param>
      /// <param name="sqlServerInstance">SQL Server Instance</param>
      /// <returns>true if connection is successful</returns>
      public bool Connect(out string error, string sqlServerInstance)
      {
         try
         {
            Trace.TraceInformation("Connecting with Integrated Security.");

            // A new Server replaces any previous one before connecting, so after a failed attempt
            // the handler points at the unconnected server.
            server = new Server();

            server.ConnectionContext.ServerInstance = sqlServerInstance ?? DEFAULT_SQLSERVER_INSTANCE;
            server.ConnectionContext.LoginSecure = true;
            server.ConnectionContext.Connect();

            error = null;
            connected = true;
            return true;
         }
         catch (Exception ex)
         {
            // The error text is the exception message plus, when present, the inner exception's
            // message on a new line; deeper inner exceptions are not included.
            error = ex.Message + (ex.InnerException != null ? Environment.NewLine + ex.InnerException.Message : "");
            return false;
         }
      }

      /// <summary>
      /// Connects to a SQL Server
      /// </summary>
      /// <param name="error">returns error message in case of error</param>
      /// <param name="userName">SQL Server user name or custom user name</param>
      /// <param name="Password">SQL Server password for user or custom user</param>
      /// <param name="sqlServerInstance">SQL Server Instance</param>
      /// <returns>true if connection is successful</returns>
      public bool Connect(out string error, string userName, string Password, string sqlServerInstance = null)
      {
         try
         {
            Trace.TraceInformation("Connecting with SQL Server Credentials.");

            server = new Server();

            server.ConnectionContext.ServerInstance = sqlServerInstance ?? DEFAULT_SQLSERVER_INSTANCE;
            // LoginSecure false switches SMO to SQL Server authentication with the login and
            // password set below.
            server.ConnectionContext.LoginSecure = false;
            server.ConnectionContext.Login = userName;
            server.ConnectionContext.Password = Password;
            server.ConnectionContext.Connect();

            error = null;
            connected = true;
            return true;
         }
         catch (Exception ex)
         {
            error = ex.Message + (ex.InnerException != null ? Environment.NewLine + ex.InnerException.Message : "");
            return false;
         }
      }

      public string DatabaseName { get; set; }

      private SqlConnection GetSqlConnection()
      {
         // The catalog comes from the DatabaseName property, not from any method argument; a null
         // DatabaseName appends an empty value. The connection is returned already open.
         SqlConnection connection = new SqlConnection(server.ConnectionContext.ConnectionString + ";Initial Catalog=" + DatabaseName);
         connection.Open();

         return connection;
      }

      private Database GetDatabase(string databaseName)
      {
         // A null name falls back to the default database; SMO's indexer yields null when no
         // database has the requested name.
         Database db = server.Databases[databaseName ?? DEFAULT_DATABASE_NAME];
         return db;
      }

      /// <summary>
      /// Check if a database exists or not
      /// </summary>
      public bool DatabaseExists(string databaseName = null)
      {
         Database db = server.Databases[databaseName ?? DEFAULT_DATABASE_NAME];
         return db != null;
      }

      /// <summary>
      /// Creates a new database
      /// </summary>
      public void CreateDatabase(string databaseName = null)
      {
         databaseName = databaseName ?? DEFAULT_DATABASE_NAME;
         // Creation happens only when the name is not found, so calling this for an existing
         // database does nothing.
         if (server.Databases[databaseName] == null)
         {
            Database db = new Database(server, databaseName);
            db.Create();
         }
      }

      /// <summary>
      /// Upgrades an existing database
      /// </summary>
      public void UpgradeDatabase(string databaseName = null)
      {
         // Runs the upgrade script from Resources as one batch and expects the database to exist
         // already.
         server.Databases[databaseName ?? DEFAULT_DATABASE_NAME].ExecuteNonQuery(Resources.CloudAdminUpgrade);
      }

      /// <summary>
      /// Check if Applications Schema is Deployed
      /// </summary>
      /// 
      public bool SchemaDeployed(string databaseName = null)
      {
         Database db = server.Databases[databaseName ?? DEFAULT_DATABASE_NAME];
         // Deployment is judged only by whether one fixed schema exists, not by the tables inside
         // it.
         return db.Schemas["ifsapp"] != null;
      }

      public void DeployDatabase(string databaseName = null)
      {
         // The install script from Resources runs through ExecuteNonQuery against the named or
         // default database.
         ExecuteNonQuery(Resources.CloudAdminInstall, databaseName);
      }

      public void ExecuteNonQuery(string sqlCommand, string databaseName = null)
      {
         server.Databases[databaseName ?? DEFAULT_DATABASE_NAME].ExecuteNonQuery(sqlCommand);
      }

      /// <summary>
      /// Check if the login exists or not
      /// </summary>
      public bool LoginExists(string userName = null)
      {
         // With a null name the lookup is for the network service account from DefaultUser.
         Login l = server.Logins[userName ?? DefaultUser];
         return l != null;
      }

      /// <summary>
      /// Create a login using the default account (NETWORK SERVICE)
      /// </summary>
      public void CreateLogin(string userName = null)
      {
         // A call with a single argument binds to this overload, because the other one would need
         // its default password filled in; null creates a Windows login for the network service
         // account.
         Login l = new Login(server, userName ?? DefaultUser);
         l.LoginType = LoginType.WindowsUser;
         l.Create();
      }

      /// <summary>
      /// Create a login
      /// </summary>
      public void CreateLogin(string userName, string password = null)
      {
         Login l = new Login(server, userName);
         // A null or empty password makes a Windows login; otherwise a SQL Server login is created
         // with that password.
         l.LoginType = String.IsNullOrEmpty(password) ? LoginType.WindowsUser : LoginType.SqlLogin;
         if (String.IsNullOrEmpty(password))
         {
            l.Create();
         }
         else
         {
            l.Create(password);
         }
      }

      /// <summary>
      /// Check if a user exists in a database
      /// </summary>
      public bool UserExists(string userName = null, string databaseName = null)
      {
         // Checking the database first makes a missing database return false instead of failing
         // the Users lookup.
         if (!DatabaseExists(databaseName ?? DEFAULT_DATABASE_NAME))
            return false;

         User u = server.Databases[databaseName ?? DEFAULT_DATABASE_NAME].Users[userName ?? DefaultUser];
         return u != null;
      }

      /// <summary>
      /// Create a new user for the default account (NETWORK SERVICE) in a database
      /// </summary>
      public void CreateUser(string userName = null, string databaseName = null)
      {
         Database db = server.Databases[databaseName ?? DEFAULT_DATABASE_NAME];
         // The user is created only when missing. It is mapped to the login of the same name,
         // which SQL Server requires to exist already, so CreateLogin comes first.
         User u = db.Users[userName ?? DefaultUser];
         if (u == null)
         {
            u = new User(db, userName ?? DefaultUser);
            u.Login = userName ?? DefaultUser;
            u.Create();
         }
      }

      public void CreateRoleGrants(string roleName, string databaseName = null)
      {
         // TASRoleGrants is a format string whose {0} receives the role name, so the role name is
         // spliced into the SQL text.
         server.Databases[databaseName ?? DEFAULT_DATABASE_NAME].ExecuteNonQuery(string.Format(Resources.TASRoleGrants, roleName));
      }

      /// <summary>
      /// Create a role
      /// </summary>
      public void CreateRole(string roleName, string databaseName = null)
      {
         Database db = server.Databases[databaseName ?? DEFAULT_DATABASE_NAME];
         // Grants are applied only when the role is newly created; for an existing role,
         // CreateRoleGrants is the way to reapply them.
         if (!db.Roles.Contains(roleName))
         {
            DatabaseRole r = new DatabaseRole(db, roleName);
            r.Create();

            db.ExecuteNonQuery(string.Format(Resources.TASRoleGrants, roleName));
         }
      }

      /// <summary>
      /// Check if the role exists in the database
      /// </summary>
      public bool RoleExists(string roleName, string databaseName = null)
      {
         Database db = server.Databases[databaseName ?? DEFAULT_DATABASE_NAME];
         return db.Roles.Contains(roleName);
      }

      /// <summary>
      /// Check if a user as the role in the database
      /// </summary>
      public bool RoleGranted(string role, string userName = null, string databaseName = null)
      {
         Database db = server.Databases[databaseName ?? DEFAULT_DATABASE_NAME];
         User u = db.Users[userName ?? DefaultUser];
         // A missing user counts as not granted rather than as an error.
         if (u == null)
            return false;

         return u.IsMember(role);
      }

      /// <summary>
      /// Grant a role for the default account (NETWORK SERVICE) in the database
      /// </summary>
      public void GrantRole(string role, string userName = null, string databaseName = null)
      {
         Database db = server.Databases[databaseName ?? DEFAULT_DATABASE_NAME];
         User u = db.Users[userName ?? DefaultUser];
         // The role is added only when the user does not already hold it, so repeated calls do
         // nothing further.
         if (!u.IsMember(role))
            u.AddToRole(role);
      }

      internal ServiceOrder GetServiceOrder()
      {
         // Only the first row of the query is used. Fields are filled by column name, so column
         // order does not matter and unknown columns are ignored. No rows gives null; otherwise a
         // ServiceOrder is returned.
         SqlConnection connection = GetSqlConnection();

         SqlCommand command = connection.CreateCommand();
         command.CommandText = Resources.SELECT_SERVICE_ORDERS;
         SqlDataReader rdr = command.ExecuteReader();

         //Check that there is data returned
         if (!rdr.HasRows)
            return null;

         ServiceOrder si = new ServiceOrder();
         if (rdr.Read())
         {
            for (int i = 0; i < rdr.FieldCount; i++)
            {
               switch (rdr.GetName(i))
               {
                  case "service_order_id":
                     // GetInt32 and GetString need non-null values of those types; a NULL in these
                     // columns throws.
                     si.ServiceOrderID = rdr.GetInt32(i);
                     break;
                  case "weltador_customer_id":
                     si.CustomerID = rdr.GetString(i);
                     break;
                  case "weltador_customer_name":
                     si.CustomerName = rdr.GetString(i);
                     break;
               }
            }
            rdr.Close();
         }
         connection.Close();

         return si;
      }

      public void InsertServiceOrder(string id = null, string name = null, string databaseName = null)
      {
         SqlConnection connection = GetSqlConnection();

         SqlCommand command = connection.CreateCommand();
         command.CommandText = Resources.InsertServiceOrder;
         // A null id or name falls back to the placeholder customer constants.
         command.Parameters.AddWithValue("@weltador_customer_id", (id ?? DEFAULT_CUSTOMER_ID));
         command.Parameters.AddWithValue("@weltador_customer_name", (name ?? DEFAULT_CUSTOMER_NAME));

         command.ExecuteNonQuery();

      }

      internal void InsertServiceOrder(ref ServiceOrder serviceOrder, string databaseName = null)
      {
         SqlConnection connection = GetSqlConnection();

         SqlCommand command = connection.CreateCommand();
         command.CommandText = Resources.InsertServiceOrder;
         command.Parameters.AddWithValue("@weltador_customer_id", serviceOrder.CustomerID);
         command.Parameters.AddWithValue("@weltador_customer_name", serviceOrder.CustomerName);
         command.ExecuteNonQuery();

         // The order is read back after the insert so the caller's ServiceOrder gets the
         // database-assigned ID. GetServiceOrder returns the first row of its query, which must
         // therefore be the new order.
         serviceOrder = GetServiceOrder();

      }

      internal void UpdateServiceOrder(ServiceOrder serviceOrder, string databaseName = null)
      {
         SqlConnection connection = GetSqlConnection();

         SqlCommand command = connection.CreateCommand();
         command.CommandText = Resources.UpdateServiceOrder;
         // The ID picks the row to update, and customer ID and name are the new values.
         command.Parameters.AddWithValue("@service_order_id", serviceOrder.ServiceOrderID);
         command.Parameters.AddWithValue("@weltador_customer_id", serviceOrder.CustomerID);
         command.Parameters.AddWithValue("@weltador_customer_name", serviceOrder.CustomerName);
         command.ExecuteNonQuery();

      }

      public int IsServiceOrderDeployed(string databaseName = null)
      {
         Database db = GetDatabase(databaseName);

         int deployed = 0;
         // The result is the service_order_id of the first row returned, or 0 when the table is
         // missing or empty; e.g. a table holding order 7 returns 7.
         Table table = db.Tables["service_order_tab", "ifsapp"];
         if (table != null)
         {
            String strSQL = "select service_order_id from ifsapp.service_order_tab";
            DataSet data = db.ExecuteWithResults(strSQL);

            // The cast needs an int column; rows after the first are not looked at.
            if(data.Tables[0].Rows.Count > 0)
               deployed = (int)data.Tables[0].Rows[0]["service_order_id"];
         }

         return deployed;
      }

      internal ServiceInstance GetServiceInstance()
      {
         SqlConnection connection = GetSqlConnection();

         SqlCommand command = connection.CreateCommand();
         // Uses the same first-row, by-column-name reading as GetServiceOrder, over the service
         // instance query.
         command.CommandText = Resources.SELECT_SERVICE_INSTANCES;
         SqlDataReader rdr = command.ExecuteReader();

         //Check that there is data returned
         if (!rdr.HasRows)
            return null;

         ServiceInstance si = new ServiceInstance();
         if (rdr.Read())
         {
            for (int i = 0; i < rdr.FieldCount; i++)
            {
               String strName;
               strName = rdr.GetName(i);
               switch (strName)
               {
                  case "service_order_id":
                     si.ServiceOrderID = rdr.GetInt32(i);
                     break;
                  case "service_instance_id":
                     si.ServiceInstanceID = rdr.GetInt32(i);
                     break;
                  case "weltador_installation_id":
                     si.InstallationID = rdr.GetString(i);
                     break;
                  case "cloud_installation_id":
                     si.SystemID = rdr.GetString(i);
                     break;
                  case "application_server_url":
                     si.ApplicationServerURL = rdr.GetString(i);
                     break;
                  case "uplink_ifsapp_version":
                     si.ApplicationsVersion = rdr.GetString(i);
                     break;
                  case "key_container_name":
                     si.KeyContainerName = rdr.GetString(i);
                     break;
                  case "uplink_certificate":
                     // The certificate column is read into a 50000-byte buffer and trimmed to the
                     // count read; e.g. a 1200-byte blob yields a 1200-byte array. Only the first
                     // 50000 bytes are ever read.
                     int bufferSize = 50000;
                     byte[] buffer = new byte[bufferSize];
                     long bytesRead = rdr.GetBytes(i, 0, buffer, 0, bufferSize);
                     si.Certificate = buffer.Take((int)bytesRead).ToArray();
                     break;
                  case "is_test":
                     // is_test is read as a single byte into InstallationType.
                     si.InstallationType = rdr.GetByte(i);
                     break;
                  case "weltador_user":
                     // Casting with "as String" turns a DBNull into null, so NULLs in these two
                     // columns do not throw.
                     si.WeltadorUser = rdr.GetValue(i) as String;
                     break;
                  case "weltador_password":
                     si.WeltadorPassword = rdr.GetValue(i) as String;
                     break;
               }
            }
            rdr.Close();
         }
         connection.Close();

         

         return si;
      }

      public void InsertServiceInstance(ServiceInstance si, string databaseName = null)
      {
         SqlConnection connection = GetSqlConnection();

         SqlCommand command = connection.CreateCommand();
         command.CommandText = Resources.InsertServiceInstance;
         command.Parameters.AddWithValue("@service_order_id", si.ServiceOrderID);
         command.Parameters.AddWithValue("@weltador_installation_id", si.InstallationID);
         command.Parameters.AddWithValue("@cloud_installation_id", si.SystemID);
         command.Parameters.AddWithValue("@is_test", si.InstallationType);
         command.Parameters.AddWithValue("@uplink_ifsapp_version", si.ApplicationsVersion);
         // A new instance row starts with rowversion 1.
         command.Parameters.AddWithValue("@rowversion", 1);
         command.Parameters.AddWithValue("@key_container_name", si.KeyContainerName);
         command.Parameters.AddWithValue("@uplink_certificate", si.Certificate);
         command.Parameters.AddWithValue("@application_server_url", si.ApplicationServerURL);
         // Null user or password values are sent as DBNull.Value so the column receives SQL NULL;
         // a parameter whose value is null would not be supplied to the command at all.
         if (si.WeltadorUser != null)
            command.Parameters.AddWithValue("@weltador_user", si.WeltadorUser);
         else
            command.Parameters.AddWithValue("@weltador_user", DBNull.Value);
         if (si.WeltadorPassword != null)
            command.Parameters.AddWithValue("@weltador_password", si.WeltadorPassword);
         else
            command.Parameters.AddWithValue("@weltador_password", DBNull.Value);

         command.ExecuteNonQuery();

      }

      public void UpdateServiceInstance(ServiceInstance si, string databaseName = null)
      {
         SqlConnection connection = GetSqlConnection();

         SqlCommand command = connection.CreateCommand();
         command.CommandText = Resources.UpdateServiceInstance;
         // The row is matched by service_instance_id; unlike the insert, no rowversion parameter
         // is bound.
         command.Parameters.AddWithValue("@service_instance_id", si.ServiceInstanceID);
         command.Parameters.AddWithValue("@weltador_installation_id", si.InstallationID);
         command.Parameters.AddWithValue("@cloud_installation_id", si.SystemID);
         command.Parameters.AddWithValue("@is_test", si.InstallationType);
         command.Parameters.AddWithValue("@uplink_ifsapp_version", si.ApplicationsVersion);
         command.Parameters.AddWithValue("@key_container_name", si.KeyContainerName);
         command.Parameters.AddWithValue("@uplink_certificate", si.Certificate);
         command.Parameters.AddWithValue("@application_server_url", si.ApplicationServerURL);
         if (si.WeltadorUser != null)
            command.Parameters.AddWithValue("@weltador_user", si.WeltadorUser);
         else
            command.Parameters.AddWithValue("@weltador_user", DBNull.Value);
         if (si.WeltadorPassword != null)
            command.Parameters.AddWithValue("@weltador_password", si.WeltadorPassword);
         else
            command.Parameters.AddWithValue("@weltador_password", DBNull.Value);

         command.ExecuteNonQuery();

      }

      public bool IsServiceInstanceDeployed(string databaseName = null)
      {
         Database db = GetDatabase(databaseName);

         bool deployed = false;
         // True only when the table exists and holds at least one row; a missing table gives false
         // rather than an error.
         Table table = db.Tables["service_instance_tab", "ifsapp"];
         if (table != null)
         {
            String strSQL = "select service_order_id from ifsapp.service_instance_tab";
            DataSet data = db.ExecuteWithResults(strSQL);

            deployed = data.Tables[0].Rows.Count > 0;
         }

         return deployed;
      }

      internal TransactionOrder GetTransactionOrder()
      {
         SqlConnection connection = GetSqlConnection();

         SqlCommand command = connection.CreateCommand();
         // Reads the first row by column name, as GetServiceOrder does; no rows gives null.
         command.CommandText = Resources.SELECT_TRANSACTION_ORDERS;
         SqlDataReader rdr = command.ExecuteReader();

         //Check that there is data returned
         if (!rdr.HasRows)
            return null;

         TransactionOrder si = new TransactionOrder();
         if (rdr.Read())
         {
            for (int i = 0; i < rdr.FieldCount; i++)
            {
               switch (rdr.GetName(i))
               {
                  case "service_order_id":
                     si.ServiceOrderID = rdr.GetInt32(i);
                     break;
                  case "transaction_order_id":
                     si.TransactionOrderID = rdr.GetInt32(i);
                     break;
                  case "ordered_quantity":
                     si.OrderedQuatnity = rdr.GetInt32(i);
                     break;
                  case "remaining_quantity":
                     si.RemainingQuantity = rdr.GetInt32(i);
                     break;
                  case "start_date":
                     // GetDateTime needs non-null date columns; a NULL start or expire date
                     // throws.
                     si.StartDate = rdr.GetDateTime(i);
                     break;
                  case "expire_date":
                     si.ExpireDate = rdr.GetDateTime(i);
                     break;
               }
            }
            rdr.Close();
         }
         connection.Close();
         return si;
      }

      internal int InsertTransactionOrder(TransactionOrder si, string databaseName = null)
      {
         SqlConnection connection = GetSqlConnection();

         SqlCommand command = connection.CreateCommand();
         command.CommandText = Resources.InsertTransactionOrder;
         command.Parameters.AddWithValue("@service_order_id", si.ServiceOrderID);
         command.Parameters.AddWithValue("@transaction_order_id", si.TransactionOrderID);
         command.Parameters.AddWithValue("@ordered_quantity", si.OrderedQuatnity);
         command.Parameters.AddWithValue("@remaining_quantity", si.RemainingQuantity);
         command.Parameters.AddWithValue("@start_date", si.StartDate);
         command.Parameters.AddWithValue("@expire_date", si.ExpireDate);
         command.Parameters.AddWithValue("@application_server_url", si.ExpireDate);

         // The row count reported by ExecuteNonQuery is passed back to the caller.
         int rowsAffected = command.ExecuteNonQuery();

         return rowsAffected;
      }

      internal Boolean? HasUsageLogUpload()
      {
         SqlConnection connection = GetSqlConnection();

         SqlCommand command = connection.CreateCommand();
         command.CommandText = Resources.SELECT_UPLOAD;
         // The id matches Upload.USAGE_LOG_ID, which InsertUsageLogUpload writes.
         command.Parameters.AddWithValue("@upload_id", "Usage Log");

         SqlDataReader rdr;
         try
         {
            // Only executing the query is guarded; opening the connection can still throw.
            rdr = command.ExecuteReader();
         }
         catch (SqlException ex)
         {
            //If table cloud_service_upload_tab does not exist, just log the issue and continue
            if (ex.Number == 208)
            {
               // SQL Server error 208 is the invalid object name error; returning null lets the
               // caller tell "could not check" apart from false (no row) and true (row found).
               Trace.TraceWarning(string.Concat("Not able to check usage log in cloud_service_upload_tab. \nOriginal Exception: \nErrorCode = ", ex.Number, ", Message = " , ex.Message));
               return null;
            }
            // Any other SQL error is rethrown with its original stack trace.
            throw;
         }

         //Check that there is data returned
         if (!rdr.HasRows)
            return new bool?(false);

         // The row contents are not read; the presence of any row is the whole answer.
         if (rdr.Read())
            rdr.Close();
         connection.Close();
         return new bool?(true);
      }

      internal void DeleteUsageLogUpload()
      {
         SqlConnection connection = GetSqlConnection();

         SqlCommand command = connection.CreateCommand();
         command.CommandText = Resources.DELETE_UPLOAD;
         // Deletes every upload row with the fixed usage log id.
         command.Parameters.AddWithValue("@upload_id", "Usage Log");
         command.ExecuteNonQuery();

      }

      internal void InsertUsageLogUpload()
      {
         // CreateUsageLog supplies the id, a completion time truncated to hundredths of a second,
         // and a due time rounded up to whole weeks after a fixed reference; e.g. completion 10
         // days after the reference gives ceiling(10/7)=2 weeks, so due is at 14 days.
         Upload upload = Upload.CreateUsageLog();

         SqlConnection connection = GetSqlConnection();

         SqlCommand command = connection.CreateCommand();
         command.CommandText = Resources.InsertUpload;
         command.Parameters.AddWithValue("@upload_id", upload.UploadID);
         command.Parameters.AddWithValue("@due_utc", upload.DueUtc);
         command.Parameters.AddWithValue("@completed_utc", upload.CompletedUtc);
         command.ExecuteNonQuery();

      }


      public void Test()
      {
      }

   }
}
