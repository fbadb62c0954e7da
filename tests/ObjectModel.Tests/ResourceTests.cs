/*
 * A resource type binds its [Field] properties to the columns of the view named by [View]. The
 * test fills one from JSON and serializes it through ResourceList. It checks three rules: JSON
 * members with no matching field land in DynamicFields and are written out again, fields marked
 * IgnoreInResult are left out of the output, and declared fields that got no value are written as
 * JSON null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Weltador.Cloud.ObjectModel.Tests
{
   /// <summary>
   /// A resource as an app declares it: [Field] properties bound to the columns of its view.
   /// </summary>
   [View("FND_USER")]
   public class UserTestResource : Resource
   {
      [Field("IDENTITY", Key = true)]
      public string Identity { get; set; }

      [Field("DESCRIPTION")]
      public string Description { get; set; }

      /// <summary>
      /// IgnoreInServerCalls alone does not keep the field out of the serialized JSON; the test
      /// reads Logins back as 3.
      /// </summary>
      [Field("LOGINS", IgnoreInServerCalls = true)]
      public int Logins { get; set; }

      /// <summary>
      /// IgnoreInResult removes this property from the serialized output entirely, even though Fill
      /// set it to "s".
      /// </summary>
      [Field("SECRET", IgnoreInResult = true, IgnoreInServerCalls = true)]
      public string Secret { get; set; }
   }

   public class ResourceTests
   {
      [Fact]
      public void FilledFromJsonAndSerializedWithItsFieldsAndTheUnknownOnes()
      {
         UserTestResource resource = new UserTestResource();
         // "Nickname" matches no declared field, so Fill keeps it in DynamicFields.
         string json = "{\"Identity\":\"ALAIN\",\"Logins\":3,\"Secret\":\"s\",\"Nickname\":\"Al\"}";
         resource.Fill(new MemoryStream(Encoding.UTF8.GetBytes(json)));

         Assert.Equal("ALAIN", resource.Identity);
         Assert.Equal("Al", resource.DynamicFields["Nickname"]);

         JObject sent = (JObject)JArray.Parse(new ResourceList(resource).Serialize())[0];
         Assert.Equal("ALAIN", (string)sent["Identity"]);
         Assert.Equal(3, (int)sent["Logins"]);
         Assert.Equal("Al", (string)sent["Nickname"]);
         // Description was missing from the input, yet it is still written, as an explicit null
         // rather than being omitted.
         Assert.Equal(JTokenType.Null, sent["Description"].Type);
         Assert.Null(sent["Secret"]);
      }
   }
}
