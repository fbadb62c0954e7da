using System;

namespace TouchAppsServerInstaller
{
   /// <summary>
   /// Values for one upload record. UploadID is always USAGE_LOG_ID.
   /// </summary>
   class Upload
   {
      public const String USAGE_LOG_ID = "Usage Log";
      public String UploadID { get; set; }
      public DateTime DueUtc { get; set; }
      public DateTime CompletedUtc { get; set; }

      public static Upload CreateUsageLog()
      {
         DateTime completedUtc = System.DateTime.UtcNow;

         // Truncate milliseconds to hundredths of a second
         int digitLength = (completedUtc.Millisecond) / 10; 
         // Example: 987 ms becomes 98 * 10 = 980 ms.
         completedUtc = new DateTime(completedUtc.Year, completedUtc.Month, completedUtc.Day,
                                     completedUtc.Hour, completedUtc.Minute, completedUtc.Second, digitLength*10);

         //Cloud service log data upload date computed in whole weeks from a fixed reference date.
         DateTime d = new DateTime(2016, 1, 2, 4, 0, 0, DateTimeKind.Local).ToUniversalTime();
         // Rounds up to the next whole-week boundary after the reference point. A time 10 days
         // later gives ceiling(10 / 7) = 2, so d + 14 days. A time exactly on a boundary is due at
         // that same moment.
         DateTime dueUtc = d + TimeSpan.FromDays(Math.Ceiling((completedUtc - d).TotalDays / 7) * 7);

         return new Upload
         {
            UploadID = USAGE_LOG_ID,
            DueUtc = dueUtc,
            CompletedUtc = completedUtc
         };
      }
   }
}
