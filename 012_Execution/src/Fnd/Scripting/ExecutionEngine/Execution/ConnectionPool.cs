/*
 * Pools one reusable connection per user and server key and hands out clones when the pooled one
 * is busy. Add inserts a connection or overwrites the pooled one, Acquire marks it in use or
 * returns a clone, and Release puts a connection back only if the pooled item still has the
 * creation time recorded at acquisition. Each PoolItem is locked on its own after the pool lock
 * has been released. A timer drops items that have not been acquired within the pool duration.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Threading;

namespace Weltador.Cloud.Scripting.Execution
{
   // Note that immutability of this type also requires that IConnection objects are
   // never used in shared state ...
   public struct ConnectionInfo
   {
      /// <summary>
      /// createdUtc is the pool item's creation time, not the connection's, and Release compares it
      /// to spot items that were replaced in between.
      /// </summary>
      public ConnectionInfo(string key, IConnection connection, DateTime createdUtc)
      {
         mKey = key;
         mConnection = connection;
         mCreatedUtc = createdUtc;
      }

      public string Key
      {
         get { return mKey; }
      }

      public IConnection Connection
      {
         get { return mConnection; }
      }

      public DateTime CreatedUtc
      {
         get { return mCreatedUtc; }
      }

      private string mKey;
      private IConnection mConnection;
      private DateTime mCreatedUtc;
   }

   /// <summary>
   /// The pool dictionary lock covers only lookups, inserts and removals; per-item fields are
   /// guarded by locking the PoolItem itself.
   /// </summary>
   public class ConnectionPool : IDisposable
   {
       private readonly System.Threading.Timer mTimer;
      private readonly TimeSpan mPoolDuration;
      private readonly TimeSpan mTimerPeriod;
      private readonly TimeSpan mTimerDue;
      private int mTimerCount;

      /// <summary>
      /// The user is upper-cased and the URL is not, so "alice" and "Alice" at "srv" both give
      /// "ALICE@srv". A null user or URL throws ArgumentNullException.
      /// </summary>
      public static string Key(string user, string appServerUrl)
      {
         if (user == null) throw new ArgumentNullException("user");
         if (appServerUrl == null) throw new ArgumentNullException("appServerUrl");

         return user.ToUpperInvariant() + "@" + appServerUrl;
      }

      public ConnectionPool()
         : this(null, null, null)
      {
      }

      /// <summary>
      /// Defaults are a 2 hour idle limit, a 30 minute period and a 5 minute first delay, each
      /// overridable by a config value in minutes.
      /// </summary>
      public ConnectionPool(TimeSpan? poolDuration, TimeSpan? timerPeriod, TimeSpan? timerDue)
      {
         mPoolDuration = poolDuration.HasValue ? poolDuration.Value : TimeSpan.FromHours(2);
         mTimerPeriod = timerPeriod.HasValue ? timerPeriod.Value : TimeSpan.FromMinutes(30);
         mTimerDue = timerDue.HasValue ? timerDue.Value : TimeSpan.FromMinutes(5);

         // Read from config
         double value;

         // The duration and the period must be positive; the first delay may be zero.
         if (Double.TryParse(ConfigurationManager.AppSettings["ConnectionPoolDurationMinutes"], out value) && value > 0)
         {
            mPoolDuration = TimeSpan.FromMinutes(value);
         }

         if (Double.TryParse(ConfigurationManager.AppSettings["ConnectionPoolPeriodMinutes"], out value) && value > 0)
         {
            mTimerPeriod = TimeSpan.FromMinutes(value);
         }

         if (Double.TryParse(ConfigurationManager.AppSettings["ConnectionPoolDueMinutes"], out value) && value >= 0)
         {
            mTimerDue = TimeSpan.FromMinutes(value);
         }

         // The duration is passed as the timer state and cast back in TimerProc.
         mTimer = new System.Threading.Timer(TimerProc, mPoolDuration, mTimerDue, mTimerPeriod);
         mTimerCount = 0;
      }

      ~ConnectionPool()
      {
         Dispose(false);
      }

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      public TimeSpan PoolDuration
      {
         get { return mPoolDuration; }
      }

      public TimeSpan TimerPeriod
      {
         get { return mTimerPeriod;}
      }

      public TimeSpan TimerDue
      {
         get { return mTimerDue; }
      }

      public int TimerCount
      {
         get { return mTimerCount; }
      }

      /// <summary>
      /// Only the timer is disposed; pooled connections are simply left in the dictionary.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
         if (disposing)
         {
            mTimer.Dispose();
         }
      }

      /// <summary>
      /// Adds a new idle item, or overwrites an existing item in place with a fresh creation time.
      /// That makes any Release for the old connection a no-op.
      /// </summary>
      public void Add(string key, IConnection connection)
      {
         if (key == null) throw new ArgumentNullException("key");
         if (connection == null) throw new ArgumentNullException("connection");

         PoolItem item;
         lock (mConnectionPool)
         {
            mConnectionPool.TryGetValue(key, out item);
            if (item == null)
            {
               // Not in pool!
               var now = DateTime.UtcNow;
               mConnectionPool.Add(key, new PoolItem { AccessedUtc = now, Connection = connection, CreatedUtc = now, InUse = false });
            }
         }

         // The existing item is updated outside the pool lock, keeping the same PoolItem object
         // that concurrent Acquire callers may have locked.
         if (item != null)
         {
            lock (item)
            {
               // Replace existing element which should be idle
               var now = DateTime.UtcNow;
               item.AccessedUtc = now;
               item.Connection = connection;
               item.CreatedUtc = now;
               item.InUse = false;
            }
         }

      }

      /// <summary>
      /// The result may already be out of date by the time the caller uses it.
      /// </summary>
      public bool Exists(string key)
      {
         if (key == null) throw new ArgumentNullException("key");

         PoolItem item;
         lock (mConnectionPool)
         {
            mConnectionPool.TryGetValue(key, out item);
         }

         return item != null;
      }

      /// <summary>
      /// The first caller gets the pooled connection itself, and every caller while it is in use
      /// gets a clone. Both come back with parameters cleared and the given locale set.
      /// </summary>
      public ConnectionInfo Acquire(string key, string locale)
      {
         if (key == null) throw new ArgumentNullException("key");

         PoolItem item;
         lock (mConnectionPool)
         {
            mConnectionPool.TryGetValue(key, out item);
         }

         if (item == null)
         {
            // A missing key throws KeyNotFoundException, so callers must Add first.
            throw new KeyNotFoundException();
         }

         IConnection connection;

         lock (item)
         {
            item.AccessedUtc = DateTime.UtcNow;
            connection = item.Connection;
            if (item.InUse)
            {
               // Clone it ...
               connection = connection.Clone();
            }
            else
            {
               item.InUse = true;
            }
         }

         // These run outside the item lock, on whichever connection (pooled or clone) this caller
         // owns.
         connection.ClearParameters();
         connection.Locale = locale;
         return new ConnectionInfo(key, connection, item.CreatedUtc);
      }

      /// <summary>
      /// An unknown key or a mismatched creation time leaves the pool unchanged. A released clone
      /// becomes the pooled connection.
      /// </summary>
      public void Release(ConnectionInfo info)
      {
         PoolItem item;
         lock (mConnectionPool)
         {
            mConnectionPool.TryGetValue(info.Key, out item);
         }

         if (item != null)
         {
            lock (item)
            {
               // A differing CreatedUtc means Add replaced the item after this connection was
               // acquired.
               if (item.InUse && item.CreatedUtc == info.CreatedUtc)
               {
                  // This connection was originally in the pool, we must release it.
                  item.InUse = false;

                  // It is possible that the connection is different to the pooled one when
                  // it was originally cloned ... we will therefore use the one we have as
                  // it is more recently used.
                  item.Connection = info.Connection;
               }
            }
         }
      }

      /// <summary>
      /// Removes only the dictionary entry. Later Release calls for the key find nothing and do
      /// nothing.
      /// </summary>
      public void Remove(string key)
      {
         if (key == null) throw new ArgumentNullException("key");

         lock (mConnectionPool)
         {
            mConnectionPool.Remove(key);
         }
      }

      /// <summary>
      /// Skips the tick if a previous sweep still holds mTimerLock.
      /// </summary>
      private void TimerProc(object state)
      {
         if (System.Threading.Monitor.TryEnter(mTimerLock))
         {
            try
            {
               TimeSpan poolDuration = (TimeSpan)state;
               lock (mConnectionPool)
               {
                  // Create a list of candidates for removal ...
                  ICollection<string> culls = new List<string>();
                  // With a 2 hour duration, an item last acquired 2.5 hours ago falls before the
                  // boundary and is culled, even if it is marked in use.
                  DateTime boundary = DateTime.UtcNow - poolDuration;
                  foreach (var entry in mConnectionPool)
                  {
                     PoolItem poolItem = entry.Value;
                     // Locks are taken pool first, then item; Add, Acquire and Release never hold
                     // both at once.
                     lock (poolItem)
                     {
                        if (poolItem.AccessedUtc < boundary)
                        {
                           culls.Add(entry.Key);
                        }
                     }
                  }

                  // Remove all the ones we've got a list of ...
                  foreach (var entry in culls)
                  {
                     // Removal happens after the scan because changing the Dictionary inside
                     // foreach throws.
                     mConnectionPool.Remove(entry);
                  }
               }

               // Counts completed sweeps for the TimerCount property.
               Interlocked.Increment(ref mTimerCount);
            }
            catch (Exception e)
            {
               Trace.TraceWarning("ConnectionPool.TimerProc: {0}", e.Message);
            }
            finally
            {
               Monitor.Exit(mTimerLock);
            }
         }
      }

      /// <summary>
      /// Mutable pool entry; every field is read and written under lock on the instance.
      /// </summary>
      private class PoolItem
      {
         public bool InUse { get; set; }
         public IConnection Connection { get; set; }
         public DateTime CreatedUtc { get; set; }
         /// <summary>
         /// Updated on each Acquire, not on Release, and compared by the timer against the idle
         /// boundary.
         /// </summary>
         public DateTime AccessedUtc { get; set; }
      }

      // state
      private Dictionary<string, PoolItem> mConnectionPool = new Dictionary<string, PoolItem>();
      /// <summary>
      /// Keeps timer callbacks from overlapping.
      /// </summary>
      private object mTimerLock = new object();
   }
}
