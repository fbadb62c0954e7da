using Weltador.Cloud.Scripting;

namespace Weltador.Cloud.AppBase
{
   /// <summary>
   /// Handles incoming messages to a mobile application/device.
   /// </summary>
   public interface IInMessageHelper
   {
      /// <summary>
      /// All incoming messages shall provide a unique Id, that can be used to inform
      /// the server application when the messages have been processed and can be removed from the
      /// device queue. 
      /// </summary>
      long GetMessageId();
      /// <summary>
      /// Identifies the device whose queue the message Ids refer to.
      /// </summary>
      void SetDeviceId(string deviceId);
      ServerBase CreateServerCall();
   }
}
