/*
 * Deprecated alias of ServerCommandCollection that only forwards the name and optional locale
 * constructors. Code that uses it is flagged through the Obsolete attribute.
 */
using System;

namespace Weltador.Cloud.Scripting
{
   [Obsolete("ServerTransaction is deprecated, please use ServerCommandCollection instead.")]
   public class ServerTransaction : ServerCommandCollection
   {
      public ServerTransaction(String name) : base(name) {}
      public ServerTransaction(String name, String locale) : base(name, locale) {}
   }
}
