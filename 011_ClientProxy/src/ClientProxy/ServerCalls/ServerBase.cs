using System;
using System.Globalization;
using System.Security.Principal;

namespace Weltador.Cloud.Scripting
{
   /// <summary>
   /// Base of every script node. Each node renders itself through ToScript, and the subclasses
   /// parse through their own static FromScript.
   /// </summary>
   public class ServerBase : ICloudScript
   {
      protected string mName;
      protected int mCustomerUplinkVersionMajor;
      protected int mCustomerUplinkVersionMinor;
      /// <summary>
      /// The current principal in execution, when this object was created.
      /// This objects remains as long as a ServerScript object is in execution (singleton)
      /// and as long as a service for the Web Context is requested.
      /// </summary>
      public static IPrincipal CurrentPrincipal = null;

      public string Name
      {
         get { return mName; }
         internal set { mName = value; }
      }

      /// <summary>
      /// The getter reads "-1.-1" until a version is set. The setter needs "major.minor": "4.4"
      /// sets 4 and 4, extra parts are ignored, and a value without a dot throws.
      /// </summary>
      public string CustomerUplinkVersion
      {
         get { return mCustomerUplinkVersionMajor + "." + mCustomerUplinkVersionMinor; }
         set
         {
            string[] uplinkVersion = value.Split('.');
            this.mCustomerUplinkVersionMajor = int.Parse(uplinkVersion[0], CultureInfo.InvariantCulture);
            this.mCustomerUplinkVersionMinor = int.Parse(uplinkVersion[1], CultureInfo.InvariantCulture);
         }
      }

      /// <summary>
      /// A version of -1 means unknown, and ServerCommandCollection.ToScript then writes RunAs
      /// without quotes.
      /// </summary>
      protected ServerBase(string name)
      {
          this.mName = name;
          mCustomerUplinkVersionMajor = -1;
          mCustomerUplinkVersionMinor = -1;
      }

      /// <summary>
      /// For descendants only
      /// </summary>
      protected ServerBase() : this("") { }

      public virtual string ToScript(bool debugOutput)
      {
         return "";
      }

      /// <summary>
      /// Reads exactly one token. On success Lex.Value holds that token's text for the caller. On a
      /// mismatch it throws with 30 characters of context.
      /// </summary>
      protected void ExpectToken(ILex lex, int expected)
      {
         int token = lex.GetNextToken();
         if (token != expected)
            throw new ScriptParseException(string.Format("Expected token: '{0}' Actual token: '{1}' near: ", Lex.TokenToLexeme(expected), Lex.TokenToLexeme(token)) + lex.GetSnippet(30));
      }
   }
}
