/*
 * Fetches queued messages for one device from the server's outbound queue and turns each returned
 * row into a Message. Get builds a request holding a mobile context (device id, app name, app
 * version), the IDs of messages already received, and a row limit. It sends the request through
 * the inherited ExecuteServerCall and then reads the __RESULT array, converting the numeric IDs
 * and gunzipping each message body. Get reads __device_id and ReceivedMessageIds from the
 * instance, so set them before calling it.
 */
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Scripting;
using Weltador.Fnd.Data;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Text;

namespace Weltador.Cloud.AppBase
{
   public class Message : ObjectModel.Resource
   {
      public string __device_id { get; set; }

      public List<int> ReceivedMessageIds { get; set; }

      [Field("message_id")]
      public long MessageId { get; set; }

      [Field("related_message_id")]
      public long? RelatedMessageId { get; set; }

      [Field("transaction_type")]
      public string TransactionType { get; set; }

      [Field("message")]
      public string MessageText { get; set; }

      /// <summary>
      /// Newtonsoft calls this on a deserialization error, and marking it handled lets
      /// deserialization go on, leaving the failing member at its default instead of throwing.
      /// </summary>
      [OnError]
      public void OnError(StreamingContext context, ErrorContext errorContext)
      {
         errorContext.Handled = true;
      }

      /// <summary>
      /// The page argument is ignored, and only pageSize is used, as the row limit.
      /// </summary>
      public override ResourceList Get(int pageSize, int page)
      {
         ResourceList resourceList = new ResourceList();
         string request = MobileMessageBase.AttachOperationalParams(this, __device_id, null, "SignAndFetch", null);

         ServerActivity serverCall = new ServerActivity("SignAndFetchMessages");
         serverCall.Interface = "ManageMobileOutQueue";
         serverCall.Operation = request;

         FndDataRow mobileContext = new FndDataRow("MOBILE_CONTEXT");
         mobileContext.Add("DEVICE_ID", new FndTextAttribute(__device_id));
         mobileContext.Add("APP_NAME", new FndTextAttribute(MobileMessageBase.GetAppName(this)));
         mobileContext.Add("APP_VERSION", new FndTextAttribute(MobileMessageBase.GetAppVersion(this)));
         var mobileContextParam = new FndAggregateAttribute(mobileContext);

         var bRow = new FndDataRow();
         bRow.Add("MOBILE_CONTEXT", mobileContextParam);
         bRow.Add("RECEIVED_MESSAGE_IDS", new FndAlphaAttribute(FormatMessageList()));
         // A non-positive pageSize falls back to 3, e.g. Get(0, 1) asks for at most 3 rows.
         bRow.Add("MAX_ROWS", new FndIntegerAttribute(pageSize > 0 ? pageSize : 3));
         serverCall.RequestBody = bRow;

         serverCall = (ServerActivity)ExecuteServerCall(serverCall);

         // If the response has no __RESULT column, an empty list is returned.
         if (serverCall.ResponseBody.Columns.AttributeExist("__RESULT"))
         {
            foreach (FndDataRow messageRow in ((FndArrayAttribute)serverCall.ResponseBody["__RESULT"]).GetValue().Rows)
            {
               Message message = new Message();
               // The ID arrives as a double, which Convert.ToInt64 rounds to a long.
               message.MessageId = Convert.ToInt64((double)messageRow.GetValue("MESSAGE_ID"));
               // A null or DBNull value leaves RelatedMessageId null.
               if (messageRow.GetValue("RELATED_MESSAGE_ID") != null && messageRow.GetValue("RELATED_MESSAGE_ID").GetType() != typeof(DBNull))
               {
                  message.RelatedMessageId = Convert.ToInt64((double)messageRow.GetValue("RELATED_MESSAGE_ID"));
               }
               message.TransactionType = (string)messageRow.GetValue("TRANSACTION_TYPE");
               if (messageRow.GetValue("MESSAGE") != null && messageRow.GetValue("MESSAGE").GetType() != typeof(DBNull))
               {
                  message.MessageText = unpack((byte[])messageRow.GetValue("MESSAGE"));
               }
               resourceList.Add(message);
            }
         }
         return resourceList;
      }

      /// <summary>
      /// Decompresses a GZip payload and decodes it as UTF-16 little-endian text, so the sender
      /// must compress text in that encoding.
      /// </summary>
      private string unpack(byte[] msgBytes)
      {
         using (MemoryStream ms = new MemoryStream(msgBytes))
         {
            using (GZipStream gz = new GZipStream(ms, CompressionMode.Decompress))
            {
               using (StreamReader sr = new StreamReader(gz, Encoding.Unicode))
               {
                  return sr.ReadToEnd();
               }
            }
         }
      }

      /// <summary>
      /// Joins the IDs with commas and no spaces, e.g. [4, 7, 9] gives "4,7,9", and a null or empty
      /// list gives null.
      /// </summary>
      private string FormatMessageList()
      {
         if (ReceivedMessageIds != null && ReceivedMessageIds.Count > 0)
         {
            StringBuilder msgIdList = new StringBuilder();
            for (int i = 0; i < ReceivedMessageIds.Count; i++)
            {
               if (i > 0)
               {
                  msgIdList.Append(",");
               }
               msgIdList.Append(ReceivedMessageIds[i].ToString());
            }
            return msgIdList.ToString();
         }
         else
         {
            return null;
         }
      }
   }
}
