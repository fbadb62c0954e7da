/*
 * Static permission checks that test an access-level bitmask against single-bit privilege flags.
 * The overloads that take a user ID look up the level through GetAccessLevel and then apply the
 * same bitwise test as the integer overloads. A stored level of exactly FULL_ACCESS is widened to
 * a larger mask before testing, so a super user passes checks for other flags as well.
 */
using System;
using System.Collections.Generic;


namespace Weltador.Cloud.AdminDb
{
   public class AccessControl : CloudadminDataSource
   {
      public const int FULL_ACCESS               = 1; 
      /// <summary>
      /// Used in place of an access level equal to FULL_ACCESS. For DEVELOPER_ACCESS, 503 &amp; 2 =
      /// 2, so a level of 1 is granted that privilege.
      /// </summary>
      private const int FULL_ACCESS_EQUIVALENT    = 503;
      public const int DEVELOPER_ACCESS           = 2; 
      public const int TRANSACTION_LOG_ACCESS     = 4; 
      public const int CUSTOMER_INFO_READONLY_ACCESS = 8;
      public const int CUSTOMER_INFO_MGMT_ACCESS  = 16;
      public const int TEST_UPLINK_ACCESS         = 32;
      public const int PUBLISH_APPLICATIONS      = 64;
      public const int PUBLISH_APP_AS_PUBLIC     = 128;
      public const int SYSTEM_LOG_ACCESS          = 256;

      /// <summary>
      /// The getter builds a new list on each call, holding three fixed pairs whose flags are all
      /// false. The setter discards its value.
      /// </summary>
      IEnumerable<Tuple<AccessType,bool>> UserAccess
      {
         get 
         {
            return new List<Tuple<AccessType,bool>>() { new Tuple<AccessType,bool>(AccessType.DEVELOPER_ACCESS, false), new Tuple<AccessType,bool>(AccessType.TRANSACTION_LOG_ACCESS, false), new Tuple<AccessType,bool>(AccessType.SYSTEM_LOG_ACCESS, false) };
         }
         set
         {
         }
      }

      /// <summary>
      /// Only bit 1 is tested, so any odd level counts as super user: 3 &amp; 1 = 1.
      /// </summary>
      public static bool IsSuperUser(int accessLevel)
      {
         return IsAccessGranted(accessLevel, FULL_ACCESS);
      }
      public static bool IsSuperUser(string userID)
      {
         return IsSuperUser(GetAccessLevel(userID));
      }
      public static bool IsAccessGranted(string userId, int privilege)
      {
         return IsAccessGranted(GetAccessLevel(userId), privilege);
      }

      /// <summary>
      /// A privilege is granted when any bit of it is set in the level. For level 6 (2|4),
      /// privilege 4 gives 6 &amp; 4 = 4, which is granted, and privilege 8 gives 0, which is
      /// denied. Only the exact value 1 is widened; a level of 3 keeps just bits 1 and 2.
      /// </summary>
      private static bool IsAccessGranted(int accessLevel, int privilege)
      {
         if (accessLevel == FULL_ACCESS)
            accessLevel = FULL_ACCESS_EQUIVALENT;
         return (accessLevel & privilege) > 0;
      }

      public static bool ApplicationManagementAllowed(int accessLevel)
      {
         return IsAccessGranted(accessLevel, DEVELOPER_ACCESS);
      }

      public static bool ApplicationManagementAllowed(string userId)
      {
         return ApplicationManagementAllowed(GetAccessLevel(userId));
      }

      public static bool TransactionLogAccessAllowed(int accessLevel)
      {
         return IsAccessGranted(accessLevel, TRANSACTION_LOG_ACCESS);
      }
      public static bool TransactionLogAccessAllowed(string userId)
      {
         return TransactionLogAccessAllowed(GetAccessLevel(userId));
      }

      public static bool SystemLogAccessAllowed(string userId)
      {
         return SystemLogAccessAllowed(GetAccessLevel(userId));
      }

      public static bool SystemLogAccessAllowed(int accessLevel)
      {
         return IsAccessGranted(accessLevel, SYSTEM_LOG_ACCESS);
      }

      public static bool CustomerManagementAllowed(int accessLevel)
      {
         return IsAccessGranted(accessLevel, CUSTOMER_INFO_MGMT_ACCESS);
      }


      /// <summary>
      /// Each call creates its own data source and does its own lookup. An unknown user yields 0,
      /// and 0 &amp; x is 0, so that user fails every check.
      /// </summary>
      private static int GetAccessLevel(string userId) 
      {
         CloudAdminManagementDataSource dataSource = new CloudAdminManagementDataSource();
         CloudAdminManagement management = dataSource.Get(userId);
         if (management == null)
            return 0;
         return (int)management.allowed_access; 
      }

   }
}
