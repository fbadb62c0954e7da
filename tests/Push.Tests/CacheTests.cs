/*
 * Exercises the two shared caches from CacheManager. DefaultCache files items by key within a
 * region derived from their type and keeps them until they are removed by key or by region.
 * AbsoluteCache drops an item once its lifetime has passed.
 */
using System.Linq;
using System.Threading;
using Weltador.Cloud.Interfaces;
using Weltador.Cloud.Production.Cache;
using Xunit;

namespace Weltador.Cloud.Push.Tests
{
   public class CachedToken
   {
      public string CustomerShortName { get; set; }
   }

   public class CacheTests
   {
      // The region CacheItem's clients name: the type's full name without dots.
      private const string TokenRegion = "WeltadorCloudPushTestsCachedToken";

      [Fact]
      public void DefaultCacheKeepsAnItemUntilItIsRemovedByKeyOrRegion()
      {
         IServerCache cache = CacheManager.DefaultCache;
         var token = new CachedToken() { CustomerShortName = "SYS1" };
         // Put<T> and Get<T> use T's region implicitly, so the same item can also be reached with
         // Get(key, TokenRegion).
         cache.Put<CachedToken>("SYS1", token);
         cache.Put<CachedToken>("SYS2", new CachedToken() { CustomerShortName = "SYS2" });

         Assert.Same(token, cache.Get<CachedToken>("SYS1"));
         Assert.Same(token, cache.Get("SYS1", TokenRegion));
         // The keys are sorted before comparing because the test does not depend on the order the
         // region enumerates them in.
         Assert.Equal(new[] { "SYS1", "SYS2" }, cache.GetObjectsInRegion(TokenRegion).Select(x => x.Key).OrderBy(x => x));

         Assert.True(cache.Remove("SYS1", TokenRegion));
         Assert.Null(cache.Get<CachedToken>("SYS1"));
         // RemoveAll clears every key left in the region and reports true.
         Assert.True(cache.RemoveAll(TokenRegion));
         Assert.Empty(cache.GetObjectsInRegion(TokenRegion));
      }

      [Fact]
      public void AbsoluteCacheDropsAnItemWhenItsTimeIsUp()
      {
         IServerCache cache = CacheManager.AbsoluteCache;
         cache.Put<string>("code", "123456");
         Assert.Equal("123456", cache.Get<string>("code"));

         // The test expects AbsoluteCache's lifetime to be under 1.5 seconds, so the item is gone
         // after this sleep.
         Thread.Sleep(1500);
         Assert.Null(cache.Get<string>("code"));
      }
   }
}
