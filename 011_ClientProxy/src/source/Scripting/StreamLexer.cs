/*
 * Streaming counterpart of Lex that reads the script from a Stream in chunks of up to 16384
 * characters and yields the same kinds of tokens through GetNextToken and Value. Only the current
 * chunk is kept in mScriptChunk, with mPos indexing into it. MoveForward and CanRead load the next
 * chunk when the cursor reaches the end, and FindAndAppend collects text up to a delimiter across
 * chunk borders. Names are built in mToken and line, body, literal or number text in mValue, and
 * Value returns whichever holds the token's text. The first chunk is read by the first
 * GetNextToken call, so other methods that touch the chunk must come after it.
 */
using System;
using System.IO;
using System.Text;

namespace Weltador.Cloud.Scripting
{

   internal class StreamLexer : ILex
   {
      /// <summary>
      /// Decodes the stream with StreamReader defaults, which means UTF-8 with byte order mark
      /// detection.
      /// </summary>
      StreamReader mReader;
      /// <summary>
      /// Holds only the current chunk: earlier text is dropped when the next chunk is read, so no
      /// step can look back past the chunk start. It is null until the first CanRead call.
      /// </summary>
      string mScriptChunk;
      /// <summary>
      /// Index into mScriptChunk, reset to 0 by every chunk load.
      /// </summary>
      int mPos;
      /// <summary>
      /// Text of the current token for line, body, literal and number tokens; Select also copies
      /// its keyword in.
      /// </summary>
      StringBuilder mValue;
      /// <summary>
      /// Characters of the current name, used for keyword matching and as Value's fallback.
      /// </summary>
      StringBuilder mToken;
      int mCustomerUplinkVersionMajor = 1;
      int mCustomerUplinkVersionMinor;
      int mCustomerUplinkVersionBuild;

      /// <summary>
      /// Same keyword spellings as Lex, matched case-sensitively.
      /// </summary>
      public const string LEX_TRANSACTION           = "ServerTransaction";
      /// <summary>
      /// Token codes returned to callers, all negative (-2 to -47), so they cannot clash with
      /// punctuation character codes or with 0 for end of input. Parser compares the first token
      /// from either lexer with LexToken.TOK_TRANSACTION, so this TOK_TRANSACTION has to equal that
      /// value for stream scripts to parse.
      /// </summary>
      public const int TOK_TRANSACTION = -2;
      public const string LEX_SERVER_SELECT         = "ServerSelect";
      public const int TOK_SERVER_SELECT = -3;
      public const string LEX_SELECT                = "Select";
      public const string LEX_SELECT2               = "select";
      public const int TOK_SELECT = -4;
      public const int TOK_NAME = -5;
      public const int TOK_QUOTED_LITERAL = -6;
      public const string LEX_RESULTS               = "Results";
      public const int TOK_RESULTS = -7;
      public const int TOK_INT_LITERAL = -8;
      public const int TOK_REAL_LITERAL = -9;
      public const string LEX_PAGE_SIZE             = "Pagesize";
      public const int TOK_PAGE_SIZE = -10;
      public const string LEX_PAGE                  = "Page";
      public const int TOK_PAGE = -11;
      public const string LEX_CALL                  = "Call";
      public const int TOK_CALL = -12;
      public const string LEX_PLSQL_NUMBER          = "NUMBER";
      public const int TOK_PLSQL_NUMBER = -13;
      public const string LEX_PLSQL_VARCHAR2        = "VARCHAR2";
      public const int TOK_PLSQL_VARCHAR2 = -14;
      public const string LEX_PLSQL_DATE            = "DATE";
      public const int TOK_PLSQL_DATE = -15;
      public const string LEX_SERVER_METHOD         = "ServerMethod";
      public const int TOK_SERVER_METHOD = -16;
      public const int TOK_BACK_REFERENCE = -17;
      public const string LEX_AUTH_TOKEN            = "AuthToken";
      public const int TOK_AUTH_TOKEN = -18;
      public const string LEX_PLSQL_BLOB            = "BLOB";
      public const int TOK_PLSQL_BLOB = -21;
      public const string LEX_AUTH_USER             = "AuthUser";
      public const int TOK_AUTH_USER = -22;
      public const string LEX_AUTH_STATUS           = "AuthStatus";
      public const int TOK_AUTH_STATUS = -23;
      public const string LEX_SERVER_AUTH           = "ServerAuthentication";
      public const int TOK_SERVER_AUTH = -24;
      public const string LEX_STATUS_OK             = "StatusOk";
      public const int TOK_STATUS_OK = -25;
      public const string LEX_STATUS_FAILED         = "StatusFailed";
      public const int TOK_STATUS_FAILED = -26;
      public const string LEX_RUN_AS                = "RunAs";
      public const int TOK_RUN_AS = -27;
      public const string LEX_STATUS_PENDING        = "StatusPending";
      public const int TOK_STATUS_PENDING = -28;
      public const string LEX_SERVER_ACT_PAR        = "ServerActivityParameterSet";
      public const int TOK_SERVER_ACT_PAR = -29;
      public const string LEX_FND_TEXT_ATTR         = "FndTextAttribute";
      public const int TOK_FND_TEXT_ATTR = -30;
      public const string LEX_FND_DATE_ATTR         = "FndDateAttribute";
      public const int TOK_FND_DATE_ATTR = -31;
      public const string LEX_FND_ENUM_ATTR         = "FndEnumAttribute";
      public const int TOK_FND_ENUM_ATTR = -32;
      public const string LEX_SERVER_ACT            = "ServerActivity";
      public const int TOK_SERVER_ACT = -33;
      public const string LEX_ACT_INTERFACE         = "ActivityInterface";
      public const int TOK_ACT_INTERFACE = -34;
      public const string LEX_ACT_OPERATION         = "ActivityOperation";
      public const int TOK_ACT_OPERATION = -35;
      public const string LEX_FND_TS_ATTR           = "FndTimestampAttribute";
      public const int TOK_FND_TS_ATTR = -36;
      public const string LEX_LINK_TO_PARENT        = "LinkToParent";
      public const int TOK_LINK_TO_PARENT = -37;
      public const string LEX_SERVER_EXCEP          = "ServerException";
      public const int TOK_SERVER_EXCEP = -38;
      public const string LEX_AUTH_MESSAGE          = "AuthMessage";
      public const int TOK_AUTH_MESSAGE = -39;
      public const string LEX_CLIENT_LOCALE         = "ClientLocale";
      public const int TOK_CLIENT_LOCALE = -40;
      public const string LEX_REQUEST_BODY          = "RequestBody";
      public const int TOK_REQUEST_BODY = -41;
      public const string LEX_RESPONSE_BODY         = "ResponseBody";
      public const int TOK_RESPONSE_BODY = -42;
      public const string LEX_TYPE_SEPARATOR        = ":";
      public const int TOK_TYPE_SEPARATOR = -43;
      public const string LEX_SERVER_BLOCK          = "ServerBlock";
      public const int TOK_SERVER_BLOCK = -44;
      public const string LEX_BLOCK_SOURCE          = "BlockSource";
      public const int TOK_BLOCK_SOURCE = -45;
      public const string LEX_BIND_VARIABLES        = "BindVariables";
      public const int TOK_BIND_VARIABLES = -46;
      /// <summary>
      /// Single-character body terminator used when UseDataRowTerminator is true; a tab is used
      /// otherwise.
      /// </summary>
      public const string LEX_DATAROW_TERMINATOR    = "ÿ";
      public const int TOK_DATAROW_TERMINATOR = -47;

      public string CustomerUplinkVersion
      {
          get { return String.Format("{0}.{1}.{2}.{3}", mCustomerUplinkVersionMajor, mCustomerUplinkVersionMinor, mCustomerUplinkVersionBuild, 0); }
          set
          {
              // Same parsing as in Lex. Null leaves the parts alone, only the first three
              // dot-separated parts are read, and an unparsable part becomes 0.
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
          get
          {
              // True from 4.7.4583 on, so 4.7.4582 uses the tab terminator and 4.8.0 uses the
              // single-character one.
              return (mCustomerUplinkVersionMajor > 4 || (mCustomerUplinkVersionMajor == 4 && (mCustomerUplinkVersionMinor > 7 ||
                      (mCustomerUplinkVersionMinor == 7 && mCustomerUplinkVersionBuild >= 4583))));
          }
      }

      /// <summary>
      /// Nothing is read here; the first chunk loads on the first CanRead call. A null version
      /// keeps 1.0.0.
      /// </summary>
      public StreamLexer(Stream stream, string customerUplinkVersion)
      {
          mReader = new StreamReader(stream);
          CustomerUplinkVersion = customerUplinkVersion;
      }

      /// <summary>
      /// Reads up to 16384 characters, replaces the current chunk with them and resets mPos to 0.
      /// At the end of the stream the chunk becomes empty and false is returned, so later CanRead
      /// calls keep reporting that no data is left.
      /// </summary>
      bool GetNextChunk()
      {
         char[] buffer = new char[16384];

         int charsRead = mReader.Read(buffer, 0, 16384);

         mPos = 0;

         if (charsRead < 1)
            mScriptChunk = "";
         else
            mScriptChunk = new string(buffer, 0, charsRead);

         return (charsRead > 0);
      }

      /// <summary>
      /// Advances one character and loads the next chunk when the end of the current one is
      /// reached. It returns false only when that load finds the stream exhausted. The equality
      /// test relies on mPos being inside the chunk beforehand.
      /// </summary>
      bool MoveForward()
      {
         mPos++;

         if (mPos == mScriptChunk.Length)
            if (!GetNextChunk())
               return false;

         return true;
      }

      /// <summary>
      /// Advances by steps, carrying any overshoot into following chunks. For example, in a
      /// 10-character chunk at mPos 8, four steps give mPos 12, an overshoot of 2. The next chunk
      /// is then loaded and mPos ends at 2, past characters 8, 9 and the first two of the new
      /// chunk. Returns false if the stream ends first.
      /// </summary>
      bool MoveForward(int steps)
      {
         mPos += steps;

         if (mPos >= mScriptChunk.Length)
         {
            steps = mPos - mScriptChunk.Length;
            if (!GetNextChunk())
               return false;
            else
               return MoveForward(steps);
         }
         return true;
      }

      /// <summary>
      /// Loads a chunk when none exists yet or the cursor is at or past the end of the current one,
      /// then reports whether a character is available at mPos. This is where the first chunk gets
      /// read.
      /// </summary>
      bool CanRead()
      {
         if ((mScriptChunk == null) || (mPos >= mScriptChunk.Length))
            GetNextChunk();

         return mPos < mScriptChunk.Length;
      }

      /// <summary>
      /// Appends the text from mPos up to, but not including, the delimiter to mValue and leaves
      /// mPos on the delimiter. If the chunk has no delimiter, the rest of it is appended, the next
      /// chunk is loaded and the search repeats there, one recursion per chunk. Reaching the end of
      /// the stream throws ScriptParseException. It needs a loaded chunk, so it only works once
      /// GetNextToken has started reading.
      /// </summary>
      public bool FindAndAppend(char delimiter)
      {
         int end = mScriptChunk.IndexOf(delimiter, mPos);
         if (end < mPos)
         {
            mValue.Append(mScriptChunk, mPos, mScriptChunk.Length - mPos);
            if (GetNextChunk())
               return FindAndAppend(delimiter);
            else
               throw new ScriptParseException("End delimiter not found");
         }
         mValue.Append(mScriptChunk.Substring(mPos, end - mPos));
         mPos = end;
         return true;
      }

      public int GetNextToken()
      {
         // Fresh builders per call, so Value never shows text from an earlier token.
         mValue = new StringBuilder();
         mToken = new StringBuilder();

         // Chosen once per call from the version.
         char dataRowTerminator = UseDataRowTerminator ? LEX_DATAROW_TERMINATOR[0] : '\t';

         try
         {
            // Same single-pass shape as Lex: every path in the body returns or breaks.
            while (CanRead())
            {
               // Skips whitespace across chunk borders. When MoveForward reports the end of the
               // stream, the loop stops and the CanRead check below ends the call with 0.
               while ((mPos < mScriptChunk.Length) && Char.IsWhiteSpace(mScriptChunk[mPos]) && MoveForward())
               {
               }

               if (!CanRead())
                  break;

               // A name is a letter followed by letters, digits and underscores, collected in
               // mToken. MoveForward loads the next chunk as needed, so a name split across chunks
               // is read whole.
               if (Char.IsLetter(mScriptChunk[mPos]))
               {
                  mToken.Append(mScriptChunk[mPos]);
                  MoveForward();
                  while (CanRead() && (Char.IsLetterOrDigit(mScriptChunk[mPos]) || (mScriptChunk[mPos] == '_')))
                  {
                     mToken.Append(mScriptChunk[mPos]);
                     MoveForward();
                  }
                  switch (mToken.ToString())
                  {
                     case StreamLexer.LEX_TRANSACTION:
                        return StreamLexer.TOK_TRANSACTION;
                     case StreamLexer.LEX_SERVER_SELECT:
                        return StreamLexer.TOK_SERVER_SELECT;
                     case StreamLexer.LEX_SERVER_METHOD:
                        return StreamLexer.TOK_SERVER_METHOD;
                     case StreamLexer.LEX_SERVER_BLOCK:
                        return StreamLexer.TOK_SERVER_BLOCK;
                     case StreamLexer.LEX_BLOCK_SOURCE:
                        return StreamLexer.TOK_BLOCK_SOURCE;
                     case StreamLexer.LEX_BIND_VARIABLES:
                        return StreamLexer.TOK_BIND_VARIABLES;
                     // The keyword is copied into mValue, followed by the rest of the line. For
                     // "Select a FROM t\n", Value is "Select a FROM t" and mPos stays on the
                     // newline.
                     case StreamLexer.LEX_SELECT:
                     case StreamLexer.LEX_SELECT2:
                        mValue.Append(mToken);
                        if (!FindAndAppend('\n'))
                           throw new ScriptParseException("New Line character not found when parsing SELECT2 value");
                        return StreamLexer.TOK_SELECT;
                     // Skips one character after the keyword, then Value is the rest of the line
                     // without the keyword; mPos stays on the newline.
                     case StreamLexer.LEX_CALL:
                        MoveForward();
                        if (!FindAndAppend('\n'))
                           throw new ScriptParseException("New Line character not found when parsing SELECT2 value");
                        return StreamLexer.TOK_CALL;
                     case StreamLexer.LEX_SERVER_AUTH:
                        return StreamLexer.TOK_SERVER_AUTH;
                     case StreamLexer.LEX_SERVER_ACT:
                        return StreamLexer.TOK_SERVER_ACT;
                     case StreamLexer.LEX_SERVER_ACT_PAR:
                        return StreamLexer.TOK_SERVER_ACT_PAR;
                     case StreamLexer.LEX_RUN_AS:
                        return StreamLexer.TOK_RUN_AS;
                     case StreamLexer.LEX_RESULTS:
                        return StreamLexer.TOK_RESULTS;
                     case StreamLexer.LEX_PAGE_SIZE:
                        return StreamLexer.TOK_PAGE_SIZE;
                     case StreamLexer.LEX_PAGE:
                        return StreamLexer.TOK_PAGE;
                     case StreamLexer.LEX_PLSQL_NUMBER:
                        return StreamLexer.TOK_PLSQL_NUMBER;
                     case StreamLexer.LEX_PLSQL_VARCHAR2:
                        return StreamLexer.TOK_PLSQL_VARCHAR2;
                     case StreamLexer.LEX_PLSQL_DATE:
                        return StreamLexer.TOK_PLSQL_DATE;
                     case StreamLexer.LEX_PLSQL_BLOB:
                        return StreamLexer.TOK_PLSQL_BLOB;
                     case StreamLexer.LEX_ACT_INTERFACE:
                        return StreamLexer.TOK_ACT_INTERFACE;
                     case StreamLexer.LEX_ACT_OPERATION:
                        return StreamLexer.TOK_ACT_OPERATION;
                     case StreamLexer.LEX_FND_TEXT_ATTR:
                        return StreamLexer.TOK_FND_TEXT_ATTR;
                     case StreamLexer.LEX_FND_DATE_ATTR:
                        return StreamLexer.TOK_FND_DATE_ATTR;
                     case StreamLexer.LEX_FND_ENUM_ATTR:
                        return StreamLexer.TOK_FND_ENUM_ATTR;
                     case StreamLexer.LEX_FND_TS_ATTR:
                        return StreamLexer.TOK_FND_TS_ATTR;
                     case StreamLexer.LEX_AUTH_USER:
                        return StreamLexer.TOK_AUTH_USER;
                     case StreamLexer.LEX_AUTH_STATUS:
                        return StreamLexer.TOK_AUTH_STATUS;
                     case StreamLexer.LEX_STATUS_OK:
                        return StreamLexer.TOK_STATUS_OK;
                     case StreamLexer.LEX_STATUS_FAILED:
                        return StreamLexer.TOK_STATUS_FAILED;
                     case StreamLexer.LEX_LINK_TO_PARENT:
                        return StreamLexer.TOK_LINK_TO_PARENT;
                     // Same as Call: skip one character and take the rest of the line.
                     case StreamLexer.LEX_AUTH_TOKEN:
                        MoveForward();
                        if (!FindAndAppend('\n'))
                           throw new ScriptParseException("New Line character not found when parsing AUTH_TOKEN value");
                        return StreamLexer.TOK_AUTH_TOKEN;
                     case StreamLexer.LEX_SERVER_EXCEP:
                        return StreamLexer.TOK_SERVER_EXCEP;
                     // Skips four characters after the keyword, possibly into the next chunk, and
                     // takes the text up to the data-row terminator. That text may span lines and
                     // chunks, and mPos stays on the terminator.
                     case StreamLexer.LEX_REQUEST_BODY:
                        MoveForward(4);
                        if (!FindAndAppend(dataRowTerminator))
                           throw new ScriptParseException("Data row terminator not found when parsing Request Body");
                        return StreamLexer.TOK_REQUEST_BODY;
                     // Same handling as RequestBody.
                     case StreamLexer.LEX_RESPONSE_BODY:
                        MoveForward(4);
                        if (!FindAndAppend(dataRowTerminator))
                           throw new ScriptParseException("Data row terminator not found when parsing Response Body");
                        return StreamLexer.TOK_RESPONSE_BODY;
                     case StreamLexer.LEX_AUTH_MESSAGE:
                        return StreamLexer.TOK_AUTH_MESSAGE;
                     case StreamLexer.LEX_CLIENT_LOCALE:
                        return StreamLexer.TOK_CLIENT_LOCALE;
                     case StreamLexer.LEX_DATAROW_TERMINATOR:
                        return StreamLexer.TOK_DATAROW_TERMINATOR;
                     // Any other name; Value returns it from mToken because mValue stays empty.
                     default:
                        return StreamLexer.TOK_NAME;
                  }
               }

               // A colon becomes TOK_TYPE_SEPARATOR with Value ":".
               if (mScriptChunk[mPos] == ':')
               {
                  mValue.Append(LEX_TYPE_SEPARATOR);
                  MoveForward();
                  return StreamLexer.TOK_TYPE_SEPARATOR;
               }

               // Builds the literal with both quotes, so input "ab" gives Value "ab" with its
               // quotes, and leaves mPos past the closing quote. The literal may cross chunk
               // borders, and a missing closing quote throws ScriptParseException from
               // FindAndAppend.
               if (mScriptChunk[mPos] == '"')
               {
                  mValue.Append("\"");
                  MoveForward();
                  FindAndAppend('\"');
                  mValue.Append("\"");
                  MoveForward();
                  return StreamLexer.TOK_QUOTED_LITERAL;
               }

               // Consumes only the marker; Value is empty.
               if (mScriptChunk[mPos] == '@')
               {
                  MoveForward();
                  return StreamLexer.TOK_BACK_REFERENCE;
               }

               // Same number rules as Lex: a dot after the digits makes a real literal even
               // without fraction digits, so "12." gives TOK_REAL_LITERAL. The CanRead checks let
               // the digits continue into the next chunk.
               if (Char.IsNumber(mScriptChunk[mPos]))
               {
                  mValue.Append(mScriptChunk[mPos]);
                  MoveForward();
                  while (CanRead() && Char.IsNumber(mScriptChunk[mPos]))
                  {
                     mValue.Append(mScriptChunk[mPos]);
                     MoveForward();
                  }
                  if (CanRead() && mScriptChunk[mPos] == '.')
                  {
                     mValue.Append(mScriptChunk[mPos]);
                     MoveForward();
                     if (CanRead() && Char.IsNumber(mScriptChunk[mPos]))
                     {
                        while (CanRead() && Char.IsNumber(mScriptChunk[mPos]))
                        {
                           mValue.Append(mScriptChunk[mPos]);
                           MoveForward();
                        }
                     }
                     return StreamLexer.TOK_REAL_LITERAL;
                  }
                  else
                     return StreamLexer.TOK_INT_LITERAL;
               }
               // Other characters come back as their own character code, so a NUL character also
               // reads as end of input.
               char res = mScriptChunk[mPos];
               MoveForward();
               return res;
            }
         } 
         catch (IndexOutOfRangeException)
         {
               // An index past the chunk end is reported as end of input, like the 0 below.
               return 0;
         }
         return 0;
      }

      /// <summary>
      /// Returns up to snippetSize characters around the cursor, reaching back no further than the
      /// current chunk start. When the window runs past the chunk end, the next chunk is read and
      /// appended, mPos is restored because GetNextChunk zeroes it, and the call repeats. For
      /// example, at mPos 16380 with size 20 in a full chunk, the joined text yields characters
      /// 16360 to 16400. The joined text stays as the current chunk, so reading continues from the
      /// same place.
      /// </summary>
      public string GetSnippet(int snippetSize)
      {
         int startSnippet = mPos - snippetSize;
         int endSnippet = mPos + snippetSize;

         if (startSnippet < 0)
            startSnippet = 0;

         if (endSnippet > mScriptChunk.Length)
         {
            String res = mScriptChunk.Substring(startSnippet, mScriptChunk.Length - startSnippet);
            String currentChunk = mScriptChunk;
            int currentPos = mPos;
            bool more = GetNextChunk();
            mScriptChunk = currentChunk + mScriptChunk;
            mPos = currentPos;
            if (more)
               return GetSnippet(snippetSize);
            return res;
         }

         return mScriptChunk.Substring(startSnippet, endSnippet - startSnippet);
      }

      /// <summary>
      /// Returns mValue when it has text, else the name in mToken. Keyword tokens therefore read
      /// back as their keyword, and so does a Call or AuthToken whose text is empty.
      /// </summary>
      public string Value
      {
         get { return (mValue.Length > 0 ? mValue.ToString() : mToken.ToString()); }
      }

   }

}
