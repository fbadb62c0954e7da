/*
 * Tokenizer over a script held in one string: GetNextToken skips whitespace and returns one token
 * code per call, and Value gives that token's text. Names are matched case-sensitively against the
 * LEX_ keyword constants. A few keywords (Select, Call, AuthToken, RequestBody, ResponseBody) also
 * consume the rest of their line, or a body up to a data-row terminator, and the customer uplink
 * version decides which terminator is used. mPos is the only cursor, so calls must be sequential,
 * SetNewScript restarts scanning, and the end of input is reported as 0. TokenToLexeme uses
 * reflection to map a LexToken code back to its keyword text.
 */
using System;
using System.Reflection;
using System.Linq;


namespace Weltador.Cloud.Scripting
{
   internal partial class Lex : ILex
   {
      /// <summary>
      /// Whole script text. It stays null until a script constructor or SetNewScript sets it, and
      /// GetNextToken needs it to be set.
      /// </summary>
      string mScript;
      /// <summary>
      /// Index of the next unread character in mScript. After a line-valued or body-valued token it
      /// is left on the delimiter, not past it.
      /// </summary>
      int mPos;
      /// <summary>
      /// Text of the most recent token, reset to empty at the start of every GetNextToken call.
      /// </summary>
      string mValue;
      /// <summary>
      /// Version parts parsed from CustomerUplinkVersion. Without a version they read 1.0.0, which
      /// keeps UseDataRowTerminator false.
      /// </summary>
      int mCustomerUplinkVersionMajor = 1;
      int mCustomerUplinkVersionMinor;
      int mCustomerUplinkVersionBuild;

      /// <summary>
      /// Keyword spellings, matched exactly and case-sensitively in GetNextToken. TokenToLexeme
      /// finds them by turning a LexToken field name TOK_X into LEX_X, so names on both sides must
      /// stay paired.
      /// </summary>
      public const string LEX_TRANSACTION = "ServerTransaction";
      public const string LEX_SERVER_SELECT = "ServerSelect";
      public const string LEX_SELECT = "Select";
      /// <summary>
      /// Lowercase spelling also accepted for Select; no other keyword has an alternative case.
      /// </summary>
      public const string LEX_SELECT2 = "select";
      public const string LEX_RESULTS = "Results";
      public const string LEX_PAGE_SIZE = "Pagesize";
      public const string LEX_PAGE = "Page";
      public const string LEX_CALL = "Call";
      public const string LEX_PLSQL_NUMBER = "NUMBER";
      public const string LEX_PLSQL_VARCHAR2 = "VARCHAR2";
      public const string LEX_PLSQL_DATE = "DATE";
      public const string LEX_SERVER_METHOD = "ServerMethod";
      public const string LEX_AUTH_TOKEN = "AuthToken";
      public const string LEX_PLSQL_BLOB = "BLOB";
      public const string LEX_AUTH_USER = "AuthUser";
      public const string LEX_AUTH_STATUS = "AuthStatus";
      public const string LEX_SERVER_AUTH = "ServerAuthentication";
      public const string LEX_STATUS_OK = "StatusOk";
      public const string LEX_STATUS_FAILED = "StatusFailed";
      public const string LEX_RUN_AS = "RunAs";
      public const string LEX_STATUS_PENDING = "StatusPending";
      public const string LEX_SERVER_ACT_PAR = "ServerActivityParameterSet";
      public const string LEX_FND_TEXT_ATTR = "FndTextAttribute";
      public const string LEX_FND_DATE_ATTR = "FndDateAttribute";
      public const string LEX_FND_ENUM_ATTR = "FndEnumAttribute";
      public const string LEX_SERVER_ACT = "ServerActivity";
      public const string LEX_ACT_INTERFACE = "ActivityInterface";
      public const string LEX_ACT_OPERATION = "ActivityOperation";
      public const string LEX_FND_TS_ATTR = "FndTimestampAttribute";
      public const string LEX_LINK_TO_PARENT = "LinkToParent";
      public const string LEX_SERVER_EXCEP = "ServerException";
      public const string LEX_AUTH_MESSAGE = "AuthMessage";
      public const string LEX_CLIENT_LOCALE = "ClientLocale";
      public const string LEX_REQUEST_BODY = "RequestBody";
      public const string LEX_RESPONSE_BODY = "ResponseBody";
      public const string LEX_TYPE_SEPARATOR = ":";
      public const string LEX_SERVER_BLOCK = "ServerBlock";
      public const string LEX_BLOCK_SOURCE = "BlockSource";
      public const string LEX_BIND_VARIABLES = "BindVariables";
      /// <summary>
      /// Single character that ends RequestBody and ResponseBody text when UseDataRowTerminator is
      /// true; a tab is used otherwise.
      /// </summary>
      public const string LEX_DATAROW_TERMINATOR = "ÿ";

      public string CustomerUplinkVersion
      {
          // Always reports four parts with the last fixed at 0, so an input of "4.7.4583.9" reads
          // back as "4.7.4583.0".
          get { return String.Format("{0}.{1}.{2}.{3}", mCustomerUplinkVersionMajor, mCustomerUplinkVersionMinor, mCustomerUplinkVersionBuild, 0); }
          set
          {
              // A null value leaves all parts unchanged, and only the first three dot-separated
              // parts are read. A part that fails Int32.TryParse resets its field to 0, and
              // missing parts keep their previous values. For example, "4.x" gives major 4 and
              // minor 0, with the build kept from before.
              if (value != null)
              {
                  String[] parts = value.Split('.');
                  if (parts != null && parts.Length >= 1)
                     Int32.TryParse(parts[0], out mCustomerUplinkVersionMajor);
                  if (parts != null && parts.Length >= 2)
                     Int32.TryParse(parts[1], out mCustomerUplinkVersionMinor);
                  if (parts != null && parts.Length >= 3)
                     Int32.TryParse(parts[2], out mCustomerUplinkVersionBuild);
              }
          }
      }

      public bool UseDataRowTerminator
      {
          get {
              // True from version 4.7.4583 upward: 4.7.4582 and 4.6.9999 give false, while
              // 4.7.4583, 4.8.0 and 5.0.0 give true.
              return (mCustomerUplinkVersionMajor > 4 || (mCustomerUplinkVersionMajor == 4 && (mCustomerUplinkVersionMinor > 7 ||
                      (mCustomerUplinkVersionMinor == 7 && mCustomerUplinkVersionBuild >= 4583))));
          }
      }

      public string Value
      {
         get { return mValue; }
      }

      /// <summary>
      /// Leaves mScript null, so SetNewScript has to be called before GetNextToken or GetSnippet.
      /// </summary>
      public Lex()
      {
      }

      public Lex(string script)
      {
         mScript = script;
      }

      public Lex(string script, string customerUplinkVersion)
      {
         mScript = script;
          // Goes through the property setter, so a null version keeps the 1.0.0 default and the
          // tab terminator.
          CustomerUplinkVersion = customerUplinkVersion;
      }

      /// <summary>
      /// Replaces the script and rewinds the cursor to its start. The version, and with it the
      /// terminator choice, is kept.
      /// </summary>
      public void SetNewScript(string script)
      {
         mScript = script;
         mPos = 0;
      }

      public int GetNextToken()
      {
         // Cleared first, so tokens that carry no text, such as a back reference or a single
         // punctuation character, leave Value empty.
         mValue = "";
         int pos;

         // Chosen once per call from the version; see UseDataRowTerminator.
         char dataRowTerminator = UseDataRowTerminator ? LEX_DATAROW_TERMINATOR[0] : '\t';

         try 
         {
            // The body returns or breaks on its first pass. The loop only serves to skip
            // whitespace and then stop at the end of the script.
            while (mPos < mScript.Length) 
            {
               while ((mPos < mScript.Length) && Char.IsWhiteSpace(mScript[mPos]))
                  mPos++;

               if (mPos >= mScript.Length)
                  break;

               // A name starts with a letter and continues over letters, digits and underscores.
               // The whole name is compared, so "Selected" is a plain TOK_NAME and not Select.
               if (Char.IsLetter(mScript[mPos]))
               {
                  // name
                  mValue = mScript[mPos].ToString();
                  mPos++;
                  while (mPos < mScript.Length && (Char.IsLetterOrDigit(mScript[mPos]) || (mScript[mPos] == '_')))
                  {
                     mValue += mScript[mPos].ToString();
                     mPos++;
                  }
                  switch (mValue) 
                  {
                     case LEX_TRANSACTION          : return LexToken.TOK_TRANSACTION;
                     case LEX_SERVER_SELECT        : return LexToken.TOK_SERVER_SELECT;
                     case LEX_SERVER_METHOD        : return LexToken.TOK_SERVER_METHOD;
                     case LEX_SERVER_BLOCK         : return LexToken.TOK_SERVER_BLOCK;
                     case LEX_BLOCK_SOURCE         : return LexToken.TOK_BLOCK_SOURCE;
                     case LEX_BIND_VARIABLES       : return LexToken.TOK_BIND_VARIABLES;
                     // Value becomes the keyword plus the rest of the line without the newline,
                     // and mPos stops on the newline so the next call skips it as whitespace. For
                     // example, "Select a FROM t\n" gives Value "Select a FROM t". If no newline
                     // follows, ScriptParseException is raised.
                     case LEX_SELECT:
                     case LEX_SELECT2:
                        pos = mScript.IndexOf('\n', mPos);
                        if (pos < mPos)
                           throw new ScriptParseException("New Line character not found when parsing SELECT2 value");
                        mValue += mScript.Substring(mPos, pos-mPos );
                        mPos = pos;
                        return LexToken.TOK_SELECT;
                     // Skips the one character after the keyword and returns the rest of the line
                     // without the keyword. For example, "Call pkg.run(1)\n" gives Value
                     // "pkg.run(1)". A missing newline raises ScriptParseException.
                     case LEX_CALL:
                        mPos++;
                        pos = mScript.IndexOf('\n', mPos);
                        if (pos < mPos)
                           throw new ScriptParseException("New Line character not found when parsing CALL value");
                        mValue = mScript.Substring(mPos, pos-mPos );
                        mPos = pos;
                        return LexToken.TOK_CALL;
                     case LEX_SERVER_AUTH          : return LexToken.TOK_SERVER_AUTH;
                     case LEX_SERVER_ACT           : return LexToken.TOK_SERVER_ACT;
                     case LEX_SERVER_ACT_PAR       : return LexToken.TOK_SERVER_ACT_PAR;
                     case LEX_RUN_AS               : return LexToken.TOK_RUN_AS;
                     case LEX_RESULTS              : return LexToken.TOK_RESULTS;
                     case LEX_PAGE_SIZE            : return LexToken.TOK_PAGE_SIZE;
                     case LEX_PAGE                 : return LexToken.TOK_PAGE;
                     case LEX_PLSQL_NUMBER         : return LexToken.TOK_PLSQL_NUMBER;
                     case LEX_PLSQL_VARCHAR2       : return LexToken.TOK_PLSQL_VARCHAR2;
                     case LEX_PLSQL_DATE           : return LexToken.TOK_PLSQL_DATE;
                     case LEX_PLSQL_BLOB           : return LexToken.TOK_PLSQL_BLOB;
                     case LEX_ACT_INTERFACE        : return LexToken.TOK_ACT_INTERFACE;
                     case LEX_ACT_OPERATION        : return LexToken.TOK_ACT_OPERATION;
                     case LEX_FND_TEXT_ATTR        : return LexToken.TOK_FND_TEXT_ATTR;
                     case LEX_FND_DATE_ATTR        : return LexToken.TOK_FND_DATE_ATTR;
                     case LEX_FND_ENUM_ATTR        : return LexToken.TOK_FND_ENUM_ATTR;
                     case LEX_FND_TS_ATTR          : return LexToken.TOK_FND_TS_ATTR;
                     case LEX_AUTH_USER            : return LexToken.TOK_AUTH_USER;
                     case LEX_AUTH_STATUS          : return LexToken.TOK_AUTH_STATUS;
                     case LEX_STATUS_OK            : return LexToken.TOK_STATUS_OK;
                     case LEX_STATUS_FAILED        : return LexToken.TOK_STATUS_FAILED;
                     case LEX_STATUS_PENDING       : return LexToken.TOK_STATUS_PENDING;
                     case LEX_LINK_TO_PARENT       : return LexToken.TOK_LINK_TO_PARENT;
                     // Same shape as Call: one character after the keyword is skipped, Value is
                     // the rest of the line, and mPos is left on the newline.
                     case LEX_AUTH_TOKEN:
                        mValue = "";
                        mPos++;
                        Int32 len = mScript.IndexOf("\n", mPos, mScript.Length - mPos);
                        mValue = mScript.Substring(mPos, len-mPos);
                        mPos = len;
                        return LexToken.TOK_AUTH_TOKEN;
                     case LEX_SERVER_EXCEP         : return LexToken.TOK_SERVER_EXCEP;
                     // Skips the four characters after the keyword, then takes everything up to
                     // the data-row terminator (LEX_DATAROW_TERMINATOR or tab, per version) as
                     // Value. This text may span several lines. mPos stays on the terminator, and
                     // a missing terminator raises ScriptParseException.
                     case LEX_REQUEST_BODY:
                        mPos += 4;
                        pos = mScript.IndexOf(dataRowTerminator, mPos);
                        if (pos < mPos)
                           throw new ScriptParseException("Data row terminator not found when parsing Request Body");
                        mValue = mScript.Substring(mPos, pos-mPos );
                        mPos = pos;
                        return LexToken.TOK_REQUEST_BODY;
                     // Same handling as RequestBody, with its own error message.
                     case LEX_RESPONSE_BODY:
                        mPos += 4;
                        pos = mScript.IndexOf(dataRowTerminator, mPos);
                        if (pos < mPos)
                           throw new ScriptParseException("Data row terminator not found when parsing Response Body");
                        mValue = mScript.Substring(mPos, pos-mPos );
                        mPos = pos;
                        return LexToken.TOK_RESPONSE_BODY;
                     case LEX_AUTH_MESSAGE         : return LexToken.TOK_AUTH_MESSAGE;
                     case LEX_CLIENT_LOCALE        : return LexToken.TOK_CLIENT_LOCALE;
                     // Reached only when the scanned name is exactly the terminator character.
                     case LEX_DATAROW_TERMINATOR   : return LexToken.TOK_DATAROW_TERMINATOR;
                     // Any other name; Value holds it.
                     default                       : return LexToken.TOK_NAME;
                  }
               }

               if (mScript[mPos] == ':')
               {
                  mValue = LEX_TYPE_SEPARATOR;
                  mPos++;
                  return LexToken.TOK_TYPE_SEPARATOR;
               }

               // Value keeps both quotes. For "ab", mPos moves to index 1, the closing quote is
               // found at 3, Substring(1, 3) yields ab", and Value ends as "ab" with mPos just
               // past it. There is no escaping: the first following quote closes the literal.
               if (mScript[mPos] == '"') 
               {
                  // quoted string
                  mValue = "\"";
                  mPos++;
                  Int32 len = mScript.IndexOf("\"", mPos, mScript.Length - mPos);
                  mValue += mScript.Substring(mPos, len-(mPos-1));
                  mPos = len+1;
                  return LexToken.TOK_QUOTED_LITERAL;
               }

               // Only the marker is consumed; whatever follows is read by the next call.
               if (mScript[mPos] == '@') 
               {
                  // back reference
                  mPos++;
                  return LexToken.TOK_BACK_REFERENCE;
               }

               // Digits are tested with Char.IsNumber. A '.' right after the integer part makes a
               // real literal even with no digits after it, so "12." gives TOK_REAL_LITERAL with
               // Value "12." and "12" gives TOK_INT_LITERAL. A leading sign is not part of the
               // number.
               if (Char.IsNumber(mScript[mPos])) 
               {
                  mValue = mScript[mPos].ToString();
                  mPos++;
                  while (mPos < mScript.Length && Char.IsNumber( mScript[mPos] ))
                  {
                     mValue += mScript[mPos].ToString();
                     mPos++;
                  }
                  if (mPos < mScript.Length && mScript[mPos] == '.')
                  {
                     // its a real number
                     mValue += mScript[mPos].ToString();
                     mPos++;
                     if (mPos < mScript.Length && Char.IsNumber( mScript[mPos] ))
                     {
                        while (mPos < mScript.Length && Char.IsNumber( mScript[mPos] ))
                        {
                           mValue += mScript[mPos].ToString();
                           mPos++;
                        }
                     }
                     return LexToken.TOK_REAL_LITERAL;
                  }
                  else
                     return LexToken.TOK_INT_LITERAL;
               }
               // Any other character is returned as its own character code, so '(' returns 40. A
               // NUL character therefore reads the same as end of input.
               char res = mScript[mPos];
               mPos++;
               return res;
            }
         } 
         catch(IndexOutOfRangeException)
{
            // An index past the end during scanning is reported as end of input, the same 0 that
            // is returned when the script runs out.
            return 0;
         }
         return 0;
      }

      /// <summary>
      /// Returns up to snippetSize characters on each side of the cursor, clamped to the script,
      /// without moving the cursor. With mPos 5, size 10 and a 12-character script, the range is 0
      /// to 12, which is the whole script.
      /// </summary>
      public string GetSnippet(int snippetSize)
      {
         int startSnippet = mPos - snippetSize;
         int endSnippet = mPos + snippetSize;

         if (startSnippet < 0)
            startSnippet = 0;

         if (endSnippet > mScript.Length)
            endSnippet = mScript.Length;

         return mScript.Substring(startSnippet, endSnippet - startSnippet);
      }

      /// <summary>
      /// Finds the first public TOK_ field of LexToken whose constant equals token, renames it from
      /// TOK_X to LEX_X, and returns the string constant of that name on Lex. For example, the code
      /// of TOK_SERVER_SELECT gives "ServerSelect". An empty string comes back when no TOK_ field
      /// has the code or Lex has no field with the derived name. Matching fields are expected to be
      /// int and string constants respectively.
      /// </summary>
      public static string TokenToLexeme(int token)
      {
         Type lexClass = typeof(Lex);
         Type tkClass =  typeof(LexToken);
         
         string lexName = "";

         foreach (FieldInfo f in tkClass.GetFields().Where(f => f.Name.StartsWith("TOK_")))
         {
            if ((int) f.GetRawConstantValue() == token)
            {
               lexName = f.Name;
               lexName = lexName.Replace("TOK_", "LEX_");
               break;
            }
         }

         string lexValue = "";

         if (!String.IsNullOrEmpty(lexName))
         {
            foreach (FieldInfo f in lexClass.GetFields().Where(f => f.Name.Equals(lexName)))
            {
               lexValue = (string)f.GetRawConstantValue();
               break;
            }
         }
         
         return lexValue;
      }
   }

}
