namespace Weltador.Cloud.Utils
{
   /// <summary>
   /// The HMAC hash function behind the time-based one-time passwords of <see cref="TotpAuthenticator"/> (RFC 6238).
   /// </summary>
   public enum HashMethod
   {
      /// <summary>HMAC-SHA1, the default of RFC 6238 and of the authenticator apps.</summary>
      SHA1 = 0,

      /// <summary>HMAC-SHA256.</summary>
      SHA256 = 1,

      /// <summary>HMAC-SHA512.</summary>
      SHA512 = 2
   }
}
