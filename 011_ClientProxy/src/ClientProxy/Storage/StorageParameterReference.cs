/*
 * A reference to a named literal, written as @Target.TargetLiteralName Name, the form
 * ServerStorage.FromScript parses back.
 */
namespace Weltador.Cloud.Scripting
{
   //For server to server communication
   public class StorageParameterReference : StorageReference
   {
      protected string mTargetLiteralName;

      public string TargetLiteralName { get { return mTargetLiteralName; } }

      public StorageParameterReference(string name, string target, string targetLiteralName)
         : base(name, target)
      {
         mTargetLiteralName = targetLiteralName;
      }

      public override string ToScript(bool debugOutput)
      {
         return "@" + mTarget + "." + mTargetLiteralName + " " + mName;
      }
   }
}
