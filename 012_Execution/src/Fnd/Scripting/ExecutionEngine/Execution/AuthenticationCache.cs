/*
 * Caches authentication outcomes per combination of server, user and password so that only one
 * caller at a time checks a credential while the others wait or are refused. Acquire looks up or
 * creates an AuthenticationItem under the dictionary lock and returns an action: Authenticate,
 * Wait or Block. The authenticating thread holds the item's monitor until Release, which drops the
 * entry or stamps a block expiry on it before letting waiters go. A timer periodically removes
 * items whose expiry has passed. Setting the duration to zero turns the cache off, and every
 * caller is then told to authenticate.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Threading;

namespace Weltador.Cloud.Scripting.Execution
{
   /// <summary>
   /// Holds the state for one credential key: each originator with the token it last used, whether
   /// a check is running, and until when a failed result keeps blocking.
   /// </summary>
   public class AuthenticationItem
   {
      /// <summary>
      /// Besides mapping originator to token, this dictionary is the monitor that guards every
      /// field of the item.
      /// </summary>
      private Dictionary<string, string> _originatorAndToken;
      /// <summary>
      /// Null means no failed result is in force; a value means callers are blocked until that UTC
      /// time.
      /// </summary>
      private DateTime? _expiryUtc;
      /// <summary>
      /// Held by the authenticating thread from AcquireAuthenticationLock until
      /// ReleaseAuthenticationLock, so waiters can block on it with a timeout.
      /// </summary>
      private object _authenticationLock;
      private bool _authenticating;

      /// <summary>
      /// The creating thread becomes the authenticator and holds _authenticationLock when the
      /// constructor returns.
      /// </summary>
      internal AuthenticationItem(string originator, string token)
      {
         _originatorAndToken = new Dictionary<string, string>();
         _expiryUtc = null;
         _authenticationLock = new object();

         lock (_originatorAndToken)
         {
            AcquireAuthenticationLock(originator, token);
         }
      }

      /// <summary>
      /// Callers must already hold the _originatorAndToken lock. The token is recorded so a later
      /// retry by the same originator with the same token is blocked.
      /// </summary>
      private AuthenticationAction AcquireAuthenticationLock(string originator, string token)
      {
         _originatorAndToken[originator] = token;
         _authenticating = true;
         System.Threading.Monitor.Enter(_authenticationLock);
         return AuthenticationAction.Authenticate;
      }

      /// <summary>
      /// Must run on the thread that acquired _authenticationLock, because Monitor.Exit on any
      /// other thread throws SynchronizationLockException. The expiry is stored before the exit so
      /// released waiters read the final result.
      /// </summary>
      internal void ReleaseAuthenticationLock(DateTime? expiryUtc)
      {
         lock (_originatorAndToken)
         {
            _authenticating = false;
            _expiryUtc = expiryUtc;
            Monitor.Exit(_authenticationLock);
         }
      }

      /// <summary>
      /// Returns true when the check succeeded (no expiry stored) and false when a failure was
      /// recorded. Returns null if either lock wait times out.
      /// </summary>
      public bool? WaitForAuthentication(TimeSpan timeout)
      {
         if (timeout <= TimeSpan.Zero)
         {
            // use default timeout
            timeout = TimeSpan.FromSeconds(30);
         }

         // This succeeds only after the authenticator has called ReleaseAuthenticationLock, so it
         // blocks for the length of the running check.
         if (System.Threading.Monitor.TryEnter(_authenticationLock, timeout))
         {
            try
            {
               // The inner wait is a third of the outer one, e.g. 10 seconds under the 30 second
               // default.
               if (System.Threading.Monitor.TryEnter(_originatorAndToken, TimeSpan.FromSeconds(timeout.TotalSeconds / 3)))
               {
                  try
                  {
                     return _expiryUtc == null;
                  }
                  finally
                  {
                     System.Threading.Monitor.Exit(_originatorAndToken);
                  }
               }
               else
               {
                  Trace.TraceWarning("Timed out waiting for Authentication Item lock");
               }
            }
            finally
            {
               Monitor.Exit(_authenticationLock);
            }
         }
         else
         {
            Trace.TraceWarning("Timed out waiting for Authentication lock");
         }
         return null;
      }

      /// <summary>
      /// Called under the cache lock for an existing item. A running check gives Wait. A lapsed
      /// expiry clears the history and makes this caller authenticate. A known originator with the
      /// same token gives Block, and with a different token it authenticates again. A new
      /// originator is recorded and blocked.
      /// </summary>
      internal AuthenticationAction GetAction(string originator, string token)
      {
         lock (_originatorAndToken)
         {
            if (_authenticating)
            {
               // Need to wait ...
               _originatorAndToken[originator] = token;
               return AuthenticationAction.Wait;
            }

            if (_expiryUtc.HasValue)
            {
               if(_expiryUtc.Value < DateTime.UtcNow)
               {
                  // Authentication has expired ...
                  _expiryUtc = null;
                  _originatorAndToken.Clear();
                  return AcquireAuthenticationLock(originator, token);
               }
            }

            string previousToken;
            if (_originatorAndToken.TryGetValue(originator, out previousToken))
            {
               // Ordinal comparison, so tokens must match exactly, including case.
               if (string.Equals(token, previousToken, StringComparison.Ordinal))
               {
                  return AuthenticationAction.Block;
               }

               // New attempt by the same originator using a different token, require authentication again ...
               return AcquireAuthenticationLock(originator, token);
            }

            _originatorAndToken.Add(originator, token);
         }

         return AuthenticationAction.Block;
      }

      /// <summary>
      /// Strictly before nowUtc; an item with no expiry never counts as expired.
      /// </summary>
      internal bool Expired(DateTime nowUtc)
      {
         lock (_originatorAndToken)
         {
            return _expiryUtc.HasValue && _expiryUtc.Value < nowUtc;
         }
      }
   }

   /// <summary>
   /// Returned by Acquire and handed back unchanged to Release, which needs the key to remove the
   /// entry and the item to release its waiters.
   /// </summary>
   public struct AuthenticationInfo
   {
       internal AuthenticationInfo(string key, AuthenticationItem item, AuthenticationAction action)
      {
         _key = key;
         _item = item;
         _action = action;
      }

      public string Key
      {
         get { return _key; }
      }

      public AuthenticationItem Item
      {
         get { return _item; }
      }

      public AuthenticationAction Action
      {
         get { return _action; }
      }

      private string _key;
      private AuthenticationItem _item;
      private AuthenticationAction _action;
   }

   /// <summary>
   /// Waiting callers share an AuthenticationItem through the dictionary, and the dictionary itself
   /// is the lock for lookups, inserts and the timer's sweep.
   /// </summary>
   public class AuthenticationCache : IDisposable
   {
      /// <summary>
      /// A control character that separates the connection key from the password in cache keys.
      /// </summary>
      const char DELIMITER = '\u001F';

      /// <summary>
      /// For user "bob", server "srv" and password "p", the key is "BOB@srv", then the delimiter,
      /// then "p". Different passwords therefore get separate entries.
      /// </summary>
      public static string Key(string appServerUrl, string user, string pwd)
      {
         return ConnectionPool.Key(user, appServerUrl) + DELIMITER + pwd;
      }

      public AuthenticationCache()
         : this(null, null, null)
      {
      }

      /// <summary>
      /// Defaults are a 1 hour duration, a 31 minute timer period and a 4 minute first delay. Each
      /// setting can be overridden by a config value in minutes that parses as a number.
      /// </summary>
      public AuthenticationCache(TimeSpan? cacheDuration, TimeSpan? timerPeriod, TimeSpan? timerDue)
      {
         mCacheDuration = cacheDuration.HasValue ? cacheDuration.Value : TimeSpan.FromHours(1);
         mTimerPeriod = timerPeriod.HasValue ? timerPeriod.Value : TimeSpan.FromMinutes(31);
         mTimerDue = timerDue.HasValue ? timerDue.Value : TimeSpan.FromMinutes(4);
         mTimerCount = 0;

         // Read from config
         double value;

         // Zero is accepted here, and it disables the cache below.
         if (Double.TryParse(ConfigurationManager.AppSettings["AuthenticationCacheDurationMinutes"], out value) && value >= 0)
         {
            mCacheDuration = TimeSpan.FromMinutes(value);
         }

         // The period must be positive; a value that fails to parse or is zero or less keeps the
         // default.
         if (Double.TryParse(ConfigurationManager.AppSettings["AuthenticationCachePeriodMinutes"], out value) && value > 0)
         {
            mTimerPeriod = TimeSpan.FromMinutes(value);
         }

         if (Double.TryParse(ConfigurationManager.AppSettings["AuthenticationCacheDueMinutes"], out value) && value >= 0)
         {
            mTimerDue = TimeSpan.FromMinutes(value);
         }

         // enable authentication cache if cache duration is greater than zero
         if (mCacheDuration > TimeSpan.Zero)
         {
            // When the duration is zero these fields stay null, and Acquire, Release and Dispose
            // all check for that.
            mAuthenticationCache = new Dictionary<string, AuthenticationItem>();
            mTimerLock = new object();
            mTimer = new System.Threading.Timer(TimerProc, null, mTimerDue, mTimerPeriod);
         }
      }

      /// <summary>
      /// Dispose(false) does nothing, so the finalizer does not touch the timer.
      /// </summary>
      ~AuthenticationCache()
      {
         Dispose(false);
      }

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }


      // Acquire authenticate action ...
      public AuthenticationInfo Acquire(string appServerUrl, string user, string password, string originator, string token)
      {
         // Handle disabled authentication cache
         if (mAuthenticationCache == null)
         {
            // With the cache disabled, Key and Item are null, so callers must not touch info.Item
            // in this case.
            return new AuthenticationInfo(null, null, AuthenticationAction.Authenticate);
         }

         string key = Key(appServerUrl, user, password);
         lock (mAuthenticationCache)
         {
            AuthenticationItem item;
            // The lookup and any insert happen under one lock, so two callers with the same key
            // cannot both create an item.
            mAuthenticationCache.TryGetValue(key, out item);

            if (item == null)
            {
               // First entry for this combination, initiate authentication ...
               item = new AuthenticationItem(originator, token);
               mAuthenticationCache.Add(key, item);
               // The constructor has already taken the item's authentication lock on this thread.
               return new AuthenticationInfo(key, item, AuthenticationAction.Authenticate);
            }

            return new AuthenticationInfo(key, item, item.GetAction(originator, token));
         }
      }

      /// <summary>
      /// true removes the entry and stores no expiry, so waiters get true. false keeps the entry
      /// and stores now plus CacheDuration, so repeats are blocked and waiters get false. null
      /// removes the entry but still stores an expiry, so waiters get false. Call this on the
      /// thread that got Authenticate.
      /// </summary>
      public void Release(AuthenticationInfo info, bool? success)
      {
         if (mAuthenticationCache != null)
         {
            if (success == null || success.Value)
            {
               // In addition to success success == null is to support connection failure, which
               // should not be regarded as a real authentication attempt. Remove cached item ...
               lock (mAuthenticationCache)
               {
                  mAuthenticationCache.Remove(info.Key);
               }
            }

            // Release any threads that were waiting for the authentication ...
            info.Item.ReleaseAuthenticationLock(success == null || success.Value == false ? DateTime.UtcNow + mCacheDuration : (DateTime?)null);
         }
      }

      public TimeSpan CacheDuration
      {
         get { return mCacheDuration; }
      }

      public TimeSpan TimerPeriod
      {
         get { return mTimerPeriod; }
      }

      public TimeSpan TimerDue
      {
         get { return mTimerDue; }
      }

      public int TimerCount
      {
         get { return mTimerCount; }
      }

      private void TimerProc(object state)
      {
         // TryEnter without a timeout skips a tick outright if the previous sweep is still
         // running.
         if (System.Threading.Monitor.TryEnter(mTimerLock))
         {
            try
            {
               // The whole scan runs under the cache lock, so Acquire calls wait for it to finish.
               lock (mAuthenticationCache)
               {
                  // Create a list of expired items ...
                  ICollection<string> expired = new List<string>();
                  DateTime utcNow = DateTime.UtcNow;
                  // Expired keys are collected first because removing from a Dictionary during
                  // foreach throws.
                  foreach (var entry in mAuthenticationCache)
                  {
                     if (entry.Value.Expired(utcNow))
                     {
                        expired.Add(entry.Key);
                     }
                  }

                  // Remove all the expired items from the cache ...
                  foreach (var entry in expired)
                  {
                     mAuthenticationCache.Remove(entry);
                  }
               }

               // Counts completed sweeps. A sweep that throws is logged and not counted.
               Interlocked.Increment(ref mTimerCount);
            }
            catch (Exception e)
            {
               Trace.TraceWarning("AuthenticationCache.TimerProc: {0}", e.Message);
            }
            finally
            {
               Monitor.Exit(mTimerLock);
            }
         }
      }

      /// <summary>
      /// Disposing stops only the timer; cached items and any held authentication locks are left
      /// untouched.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
         if (disposing)
         {
            if (mTimer != null)
            {
               mTimer.Dispose();
            }
         }
      }

      // state
      private readonly System.Threading.Timer mTimer;
      /// <summary>
      /// Only used to keep timer callbacks from overlapping.
      /// </summary>
      private object mTimerLock;
      /// <summary>
      /// Null when the cache is disabled.
      /// </summary>
      private Dictionary<string, AuthenticationItem> mAuthenticationCache;
      private readonly TimeSpan mCacheDuration;  // How Long to leave items in cache unused
      private readonly TimeSpan mTimerPeriod; // When to check if any item is expired
      private readonly TimeSpan mTimerDue; // Delay before first make expiration check
      /// <summary>
      /// Changed only through Interlocked and read by TimerCount.
      /// </summary>
      private int mTimerCount;
   }
}
