namespace Weltador.Cloud.AppBase
{
   public enum ValidationType
   {
      ERROR, WARNING, INFO
   }

   public enum RequestType
   {
      Init, OnDemand, Batch, BatchAndOnDemand, Named
   }
}
