/*
 * Pairs one validation message with its type; both are set only in the constructor.
 */
namespace Weltador.Cloud.AppBase
{
   public class MetaValidationResult
   {
      public ValidationType Type { get; private set; }
      public string Message { get; private set; }
      public MetaValidationResult(string message,ValidationType type)
      {
         this.Message = message;
         Type = type;
      }
      public override string ToString()
      {
         // Renders as "Type: Message"; a null Message leaves nothing after the colon and space.
         return string.Format("{0}: {1}", this.Type.ToString(), this.Message);
      }

   }
}
