/*
 * Creates and removes a user's TOTP second-factor registration. Put builds a TotpAuthenticator
 * from the requested settings and generates a key. It returns the settings actually used, with the
 * key as Base32 in Secret. It also stores the key data together with Pin, encrypted under a key
 * and IV derived from the service instance, app name, user and application id. Delete removes the
 * stored record for that same four-part identity.
 */
using System;
using System.Text;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Utils;

namespace Weltador.Cloud.BaseResources
{
   /// <summary>
   /// Resource for TFA setup.
   /// </summary>
   public class TfaRegistry : Resource
   {
      #region [Fields]

      [Field]
      public HashMethod Hash { get; set; }

      [Field]
      public int Step { get; set; }

      [Field]
      public int Digits { get; set; }

      [Field]
      public int KeyLength { get; set; }

      [Field]
      public bool OneTime { get; set; }

      [Field]
      public string Pin { get; set; }

      [Field]
      public string Secret { get; set; }

      #endregion

      #region [Methods]

      /// <summary>
      /// Create new TFA key.
      /// </summary>
      /// <returns>Resource with new TFA values.</returns>
      public override ResourceList Put()
      {
         // The authenticator's own Hash, Step, Digits and KeyLength are copied back below, so the
         // response shows the values in effect rather than only those requested.
         TotpAuthenticator totpClient = new TotpAuthenticator(Hash, Step, Digits, KeyLength, OneTime);
         byte[] key = totpClient.GenerateKey();

         this.Hash = totpClient.Hash;
         this.Step = totpClient.Step;
         this.Digits = totpClient.Digits;
         this.KeyLength = totpClient.KeyLength;
         this.Secret = Weltador.Cloud.Utils.Base32Encoder.GetString(key);

         // ServiceInstanceId is nullable, and the .Value reads below throw
         // InvalidOperationException when it is null.
         int? instance = this.ServiceInstanceId;
         string systemName = this.ClientInfo.AppName;
         string appId = this.ClientInfo.ApplicationId;

         byte[] data = KeyServices.GetData(totpClient, key, this.Pin);
         // Key and IV derivation take the same four values that identify the database row looked
         // up next.
         byte[] encryptedData = KeyServices.Encrypt(data, KeyServices.DeriveKey(instance.Value, systemName, Username, appId), KeyServices.DeriveIV(instance.Value, systemName, Username, appId));

         UserAuthenticationDataSource ds = new UserAuthenticationDataSource();
         UserAuthentication authentication = ds.Get((int)instance.Value, systemName, Username, appId);

         // A first registration inserts a new record. A repeat Put overwrites created and secret
         // on the existing record instead of adding another.
         if (authentication == null)
         {
            authentication = UserAuthentication.CreateUserAuthentication((int)instance.Value, systemName, Username, appId, CloudadminDataSource.NowUtc, encryptedData);
            ds.Insert(authentication);
         }
         else
         {
            // To avoid concurrency issues
            ds.Attach(authentication);
            authentication.created = CloudadminDataSource.NowUtc;
            authentication.secret = encryptedData;
            try
            {
               ds.Insert(null);
            }
            finally
            {
               // Detach sits in finally, so the record is detached whether or not the save call
               // throws.
               ds.Detach(authentication);
            }
         }

         return new ResourceList(this);
      }

      /// <summary>
      /// Delete user registration for TFA
      /// </summary>
      /// <returns>Return an empty resource registry.</returns>
      public override ResourceList Delete()
      {
         UserAuthenticationDataSource ds = new UserAuthenticationDataSource();

         int? instance = this.ServiceInstanceId;
         string systemName = this.ClientInfo.AppName;
         string appId = this.ClientInfo.ApplicationId;

         // Deleting a registration that does not exist is not an error, and an empty list is
         // returned either way.
         UserAuthentication authentication = ds.Get((int)instance.Value, systemName, Username, appId);
         if (authentication != null)
         {
            ds.Delete(authentication);
         }

         return new ResourceList();
      }

      #endregion

   }

}
