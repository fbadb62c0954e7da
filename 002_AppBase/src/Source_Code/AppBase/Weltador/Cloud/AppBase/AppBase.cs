/*
 * Exception that carries a list of validation results, so a catch block can read each message and
 * its type.
 */
using System;
using System.Collections.Generic;

namespace Weltador.Cloud.AppBase
{
   public class MetaException : Exception
   {
      public List<MetaValidationResult> Result { get; private set; }
      public MetaException(List<MetaValidationResult> result)
      {
         Result = result;
      }
   }
}
