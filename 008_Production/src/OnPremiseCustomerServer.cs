/*
 * Connects one registered system to its on-premise uplink, which is built from the system's
 * service instance record. Server commands and file transfers are passed on to that uplink. At
 * construction it records the instance's uplink_connection_time. CheckUplinkStatus compares that
 * value with the stored record to detect that the uplink was reconfigured. The auth token and the
 * patch set shown for the system are read from, or written to, the admin database.
 */
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.Scripting;
using Weltador.Cloud.Scripting.Execution;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using System;
using System.Reflection;
using System.IO;
using System.Diagnostics;

namespace Weltador.Cloud.Production
{
   public class OnPremiseCustomerServer : CustomerServer
   {
      private OnPremiseUplink uplink;
      private string systemID;
      /// <summary>
      /// Snapshot of the instance's uplink_connection_time at construction; any later difference
      /// means this server object is out of date.
      /// </summary>
      private DateTime? mConfigurationTimestamp = DateTime.MinValue;

      public OnPremiseCustomerServer(string systemID)
      {
         this.systemID = systemID;
         ServiceInstance instance = ProductionStorageUtil.GetServiceInstance(systemID);
         uplink = new OnPremiseUplink(instance);
         uplink.Initialise();
         mConfigurationTimestamp = instance.uplink_connection_time;
         // The version of the assembly running this code, stamped onto every command collection
         // sent through the uplink.
         mCustomerUplinkVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
      }

      public override string AuthToken()
      {
         AppServerSession session = new AppServerSessionDataSource().Get(systemID);
         // Returns null when no session exists for the system.
         if (session == null)
            return null;

         return session.AuthToken;
      }

      public override ServerCommandCollection ExecuteServerCommands(ServerCommandCollection commands)
      {
         uplink.Initialise(); // check if we need to re initialize the current uplink connection

         commands.CustomerUplinkVersion = mCustomerUplinkVersion;

         try
         {
            ServerCommandCollection rs = uplink.ExecuteCommandCollection(commands);
            return rs;
         }
         catch (Exception)
         {
            throw;
         }
      }

      public override void CheckUplinkStatus()
      {
         ServiceInstance instance = ProductionStorageUtil.GetServiceInstance(systemID);
         if (instance != null)
         {
            // Compared as nullable values, so a change from a time to null, or from null to a
            // time, also counts as a restart. A missing instance record raises nothing.
            if (instance.uplink_connection_time != mConfigurationTimestamp)
            {
               throw new UplinkRestartedException("Instance configuration has changed. Customer Server mest be re-initialized", null, this);
            }
         }
      }


      public override void InitializeUplinkComponentMap(string userName)
      {
         // Runs only while no component map is loaded and the user is not "ANNONYMOUS". Errors are
         // traced and swallowed, so a later call can try again if mComponents is still null.
         if (mComponents == null && userName != "ANNONYMOUS")
         {
            try
            {
               if (UpdateComponentInfo(userName))
               {
                  ServiceInstance instance = ProductionStorageUtil.GetServiceInstance(systemID);
                  // When the component info was updated, the base patch set is saved to the
                  // instance record for this system.
                  instance.uplink_ifsapp_service_pack = mBasePatchSet.ToString();
                  ProductionStorageUtil.SaveServiceInstance(instance);
               }
            }
            catch (Exception e)
            {
               Trace.TraceError(e.Message + (e.InnerException != null ? " - " + e.InnerException.Message : ""));
            }
         }
      }

      /// <summary>
      /// Unlike ExecuteServerCommands, this calls the uplink without calling Initialise first.
      /// </summary>
      public override System.IO.Stream GetFtsFile(string fileName, string ticket)
      {
         return uplink.GetFtsFile(fileName, ticket);
      }

      public override void PutFtsFile(string fileName, System.IO.Stream data, String ticket)
      {
         uplink.PutFtsFile(fileName, data, ticket);
      }

      public bool UserInConnectionPool(string user)
      {
         ServiceInstance instance = ProductionStorageUtil.GetServiceInstance(systemID);
         // The pool key combines the user with the instance's application server URL, so the same
         // user on another server is a separate entry.
         String key = ConnectionPool.Key(user, instance.application_server_url);
         return ExecutionContext.UserInConnectionPool(key);
      }
   }
}
