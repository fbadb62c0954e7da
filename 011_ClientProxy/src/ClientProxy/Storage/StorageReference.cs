/*
 * Holds the Target and Name shared by parameter and result-set references, each of which overrides
 * ToScript with its own format.
 */
namespace Weltador.Cloud.Scripting
{
   //For server to server communication
   public class StorageReference : StorageBase
   {
      protected string mTarget;
      protected string mName;

      public string Target { get { return mTarget; } }

      public string Name { get { return mName; } }

      public StorageReference(string name, string target)
      {
         mName = name;
         mTarget = target;
      }

      public override string ToScript(bool debugOutput)
      {
         return "@" + mName + ":" + mTarget;
      }
   }
}
