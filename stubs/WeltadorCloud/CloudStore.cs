// Stand-in for the WELTADOR Cloud's own database: the customers it knows, the systems registered with it (their
// certificate, status and authenticator tokens) and the usage logs they uploaded, kept in one JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WeltadorCloud
{
   /// <summary>
   /// A system registered with the cloud.
   /// </summary>
   public class CloudSystem
   {
      public string SystemID { get; set; }
      public string CustomerID { get; set; }
      public string InstallationID { get; set; }
      public byte[] Certificate { get; set; }
      /// <summary>RegPending until the maker approves the registration, then Connected.</summary>
      public string Status { get; set; }
      /// <summary>The authenticator tokens handed out to the system (Base64 of the plain token), newest last.</summary>
      public List<string> Tokens { get; set; } = new List<string>();
   }

   /// <summary>
   /// The cloud's data, read from and written to one JSON file.
   /// </summary>
   public class CloudStore
   {
      private const int MAX_TOKENS = 10;
      private readonly string path;

      public List<string> Customers { get; set; } = new List<string>();
      public List<CloudSystem> Systems { get; set; } = new List<CloudSystem>();
      /// <summary>The uploaded usage-log entries, each with the SystemID of the uploading system.</summary>
      public List<JObject> Usage { get; set; } = new List<JObject>();

      public CloudStore()
      {
      }

      private CloudStore(string path)
      {
         this.path = path;
      }

      public static CloudStore Open(string path)
      {
         CloudStore store = new CloudStore(path);
         if (File.Exists(path))
         {
            JsonConvert.PopulateObject(File.ReadAllText(path), store);
         }
         return store;
      }

      public void Save()
      {
         string folder = Path.GetDirectoryName(Path.GetFullPath(path));
         Directory.CreateDirectory(folder);
         string temp = path + ".tmp";
         File.WriteAllText(temp, JsonConvert.SerializeObject(this, Formatting.Indented));
         if (File.Exists(path))
         {
            File.Delete(path);
         }
         File.Move(temp, path);
      }

      public CloudSystem FindSystem(string systemID)
      {
         return Systems.FirstOrDefault(s => string.Equals(s.SystemID, systemID, StringComparison.Ordinal));
      }

      public void AddToken(CloudSystem system, string token)
      {
         system.Tokens.Add(token);
         while (system.Tokens.Count > MAX_TOKENS)
         {
            system.Tokens.RemoveAt(0);
         }
      }
   }
}
