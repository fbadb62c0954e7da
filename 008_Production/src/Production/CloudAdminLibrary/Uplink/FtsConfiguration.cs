/*
 * Declares combinable bit-flag options for FTS connections and the contract that supplies the FTS
 * server address, options and timeout.
 */
using System;

namespace Weltador.Cloud.Uplink
{
   [Flags]
   public enum FtsOption
   {
      None = 0x0,
      /// <summary>
      /// Defines if the chunked mode is enabled.
      /// </summary>
      SendChunked = 0x1,
      UseDefaultCredentials = 0x2,
      KeepAlive = 0x4,
      Expect100Continue = 0x8,
      PreAuthenticate = 0x10,
      UnsafeAuthenticatedConnectionSharing = 0x20,
      SendHead = 0x40
   }

   public interface IFtsConfiguration
   {
      Uri FtsServerURL { get; }
      /// <summary>
      /// Holds FtsOption bits as a plain int; for example, SendChunked | KeepAlive is 0x5.
      /// </summary>
      int FtsOptions { get; }
      int FtsTimeout { get; }
   }
}
