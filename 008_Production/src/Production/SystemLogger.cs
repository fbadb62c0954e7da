/*
 * Lazily creates one shared logger that writes categorized entries to the system log through
 * SystemLogDataSource and passes query calls straight through to it. The SystemLogging app setting
 * is read once, when the instance is constructed, and gates every write. The Create…LogEntry
 * helpers only fix the category, source, customer and message text before calling CreateLogEntry.
 * Database errors on write are traced and swallowed, so a logging failure never reaches the
 * caller.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Diagnostics;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.AdminDb;


namespace Weltador.Cloud.Production
{
   /// <summary>
   /// Singleton class. Logs information to the adb_system_log database.
   /// </summary>
   class CloudSystemLogger : ISystemLogger
   {
      /// <summary>
      /// Guards the one-time construction inside Instance.
      /// </summary>
      private static readonly object lockObj = new object();
      private static CloudSystemLogger mInstance;

      private SystemLogDataSource mDataSource;
      /// <summary>
      /// Stays false unless the setting parses as a boolean; "true" in any letter case turns
      /// logging on.
      /// </summary>
      private static bool SystemLoggingOn = false;

      private CloudSystemLogger()
      {
         bool.TryParse( ConfigurationManager.AppSettings["SystemLogging"], out SystemLoggingOn );
         mDataSource = new SystemLogDataSource();
      }

      public static ISystemLogger Instance
      {
         get
         {
            // The outer check skips the lock once the instance exists. The inner check stops two
            // threads that both saw null from each building a logger.
            if( mInstance == null )
            {
               lock( lockObj )
               {
                  if( mInstance == null )
                  {
                     mInstance = new CloudSystemLogger();
                  }
               }
            }
            return mInstance;
         }
      }

      /// <summary>
      /// Query methods
      /// </summary>
      public IDictionary<string, string> GetCategoryList()
      {
         // Served by the static SystemLogUtil, not by the instance's data source.
         return SystemLogUtil.GetCategoryList();
      }

      public IDictionary<string, string> GetSourceList()
      {
         return SystemLogUtil.GetSourceList();
      }

      public IEnumerable<SystemLogView> SelectForVendor( string category, string source, string userID, string vendorID, DateTime? fromDate, DateTime? toDate )
      {
         return mDataSource.SelectForVendor( category, source, userID, vendorID, fromDate, toDate );
      }

      public IEnumerable<SystemLogView> SelectForCustomer( string category, string source, string customerID, DateTime? fromDate, DateTime? toDate )
      {
         return mDataSource.SelectForCustomer( category, source, customerID, fromDate, toDate );
      }
     
      public IEnumerable<SystemLogView> Select( string category, string source, List<string> customers, DateTime? fromDate, DateTime? toDate )
      {
         return mDataSource.Select( category, source, customers, fromDate, toDate );
      }

      public void CreateClientAccessLogEntry( string message )
      {
         // Client access entries carry no customer ID.
         CreateLogEntry( LogCategory.Access, LogSource.AppSrv, null, message );
      }

      public void CreateConfigurationUpdateLogEntry( LogSource source, string customer, string message )
      {
         CreateLogEntry( LogCategory.Configuration, source, customer, message );
      }

      public void CreateAppManagementLogEntry( LogSource source, string customer, string message )
      {
         CreateLogEntry( LogCategory.AppManager, source, customer, message );
      }

      public void CreateFailedAuthorizationLogEntry( LogSource source, string customer, string user, string privilege )
      {
         // For user "u1" and privilege "Admin" the message reads: u1 tried to log in. Lacking
         // privilege: "Admin".
         CreateLogEntry( LogCategory.Authorization, source, customer, string.Format( "{0} tried to log in. Lacking privilege: \"{1}\".", user, privilege ) );
      }

      public void CreateFailedAuthenticationLogEntry( LogSource source, string customer, string user, string errorMsg )
      {
         CreateLogEntry( LogCategory.Authentication, source, customer, string.Format( "{0} tried to log in and got the error: \"{1}\".", user, errorMsg ) );
      }

      public void CreateSignInLogEntry( LogSource source, string user, string systemId )
      {
         if( systemId != null )
         {
            // Resolves the customer through service instance, then service order. If either lookup
            // returns null, the entry is still written, but with a null customer.
            ServiceInstance si = ProductionStorageUtil.GetServiceInstance( systemId );
            ServiceOrderDataSource dataSource = new ServiceOrderDataSource();
            ServiceOrder so = ( si != null ) ? dataSource.Get( si.service_order_id ) : null;
            CreateLogEntry( LogCategory.Access, source, ( so != null ) ? so.weltador_customer_id : null, string.Format( "{0} logged in to system \"{1}\".", user, systemId ) );
         }
         else
         {
            CreateLogEntry( LogCategory.Access, source, null, string.Format( "{0} logged in.", user ) );
         }
      }

      /// <summary>
      /// Make an entry in the adb_system_log table.
      /// </summary>
      public void CreateLogEntry( LogCategory category, LogSource source, string customerID, string message )
      {
         // When logging is off, entries are dropped without touching the database.
         if( SystemLoggingOn )
         {
            try
            {
               mDataSource.CreateLogEntry( category, source, customerID, message );
            }
            catch( Exception exc )
            {  // In case the database operation fails
               Trace.TraceError( "CreateLogEntry: " + exc.Message );
            }
         }
      }
   }   
}
