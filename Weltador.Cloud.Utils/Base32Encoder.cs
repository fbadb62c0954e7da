using System.Text;

namespace Weltador.Cloud.Utils
{
   /// <summary>
   /// Base32 encoding (RFC 4648) of two-factor secrets, the form authenticator apps take a key in.
   /// </summary>
   public static class Base32Encoder
   {
      #region [Constants]

      private const string ALPHABET = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

      #endregion

      #region [Methods]

      /// <summary>
      /// Encode bytes as Base32 (RFC 4648 alphabet, without the '=' padding, as authenticator apps expect it).
      /// </summary>
      /// <param name="data">The bytes to encode.</param>
      /// <returns>The Base32 text.</returns>
      public static string GetString(byte[] data)
      {
         StringBuilder result = new StringBuilder((data.Length * 8 + 4) / 5);
         int buffer = 0;
         int bits = 0;
         foreach (byte b in data)
         {
            buffer = (buffer << 8) | b;
            bits += 8;
            while (bits >= 5)
            {
               bits -= 5;
               result.Append(ALPHABET[(buffer >> bits) & 0x1F]);
            }
         }
         if (bits > 0)
         {
            result.Append(ALPHABET[(buffer << (5 - bits)) & 0x1F]);
         }
         return result.ToString();
      }

      #endregion
   }
}
