/*
 * Enumerations for validation outcomes and for kinds of synchronization request.
 */
namespace Weltador.Cloud.AppBase
{
   public enum ValidationType
   {
      ERROR, WARNING, INFO, Success, INVALID_APP
   }

   public enum RequestType
   {
      Init, OnDemand, Batch, BatchAndOnDemand, Named
   }
}
