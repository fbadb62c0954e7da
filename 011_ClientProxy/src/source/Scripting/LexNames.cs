/*
 * Gives the server calls their own names for LexToken values, with no logic of its own: each name
 * is a compile-time alias, so callers compare the int returned by GetNextToken against these
 * names. Both groups resolve to the same numbers, so a flat name and a TOKENS name for one
 * LexToken are interchangeable.
 */
namespace Weltador.Cloud.Scripting
{
   /// <summary>
   /// The token names the server calls use. The ClientProxy server calls use the flat
   /// names (SYM_NAME, LIT_*, NAME_*, REFERENCE, TYPE_*), the modules server calls use
   /// Lex.TOKENS; each name is one of the LexToken tokens.
   /// </summary>
   internal partial class Lex
   {
      #region ClientProxy token names

      /// <summary>
      /// SYM_NAME and TOKENS.NAME are both TOK_NAME, so a test against either matches the same
      /// lexeme.
      /// </summary>
      public const int SYM_NAME                   = LexToken.TOK_NAME;
      public const int LIT_STRING                 = LexToken.TOK_QUOTED_LITERAL;
      /// <summary>
      /// Only the TOK_INT_LITERAL token is named here; TOK_REAL_LITERAL has no flat name in this
      /// group.
      /// </summary>
      public const int LIT_NUMBER                 = LexToken.TOK_INT_LITERAL;
      /// <summary>
      /// The statement literal is the TOK_SELECT token, not TOK_SERVER_SELECT, which is
      /// NAME_SERVERSELECT below.
      /// </summary>
      public const int LIT_STATEMENT              = LexToken.TOK_SELECT;
      public const int REFERENCE                  = LexToken.TOK_BACK_REFERENCE;

      public const int NAME_RUNAS                 = LexToken.TOK_RUN_AS;
      public const int NAME_CLIENTLOCALE          = LexToken.TOK_CLIENT_LOCALE;
      public const int NAME_EXCEPTION             = LexToken.TOK_SERVER_EXCEP;
      public const int NAME_SERVERBLOCK           = LexToken.TOK_SERVER_BLOCK;
      public const int NAME_SERVERACTIVITY        = LexToken.TOK_SERVER_ACT;
      public const int NAME_SERVERAUTHENTICATION  = LexToken.TOK_SERVER_AUTH;
      public const int NAME_SERVERMETHOD          = LexToken.TOK_SERVER_METHOD;
      public const int NAME_SERVERSELECT          = LexToken.TOK_SERVER_SELECT;
      public const int NAME_PAGESIZE              = LexToken.TOK_PAGE_SIZE;
      public const int NAME_PAGE                  = LexToken.TOK_PAGE;
      public const int NAME_LINKTOPARENT          = LexToken.TOK_LINK_TO_PARENT;
      /// <summary>
      /// NAME_RESULTS and TOKENS.RESULT_SET are the same value, so one switch cannot list both as
      /// case labels.
      /// </summary>
      public const int NAME_RESULTS               = LexToken.TOK_RESULTS;

      /// <summary>
      /// The TYPE_* names map the four PL/SQL type tokens; the TOK_FND_* attribute tokens are not
      /// among them.
      /// </summary>
      public const int TYPE_BLOB                  = LexToken.TOK_PLSQL_BLOB;
      public const int TYPE_DATE                  = LexToken.TOK_PLSQL_DATE;
      public const int TYPE_NUMBER                = LexToken.TOK_PLSQL_NUMBER;
      public const int TYPE_STRING                = LexToken.TOK_PLSQL_VARCHAR2;

      #endregion ClientProxy token names

      #region modules token names

      /// <summary>
      /// Being const, these values are copied into calling code when it is compiled, so a changed
      /// LexToken value only reaches callers once they are rebuilt.
      /// </summary>
      public static class TOKENS
      {
         public const int NAME                 = LexToken.TOK_NAME;
         public const int QUOTED_LIT           = LexToken.TOK_QUOTED_LITERAL;
         /// <summary>
         /// COLON names the type separator token, not the ':' character code.
         /// </summary>
         public const int COLON                = LexToken.TOK_TYPE_SEPARATOR;
         public const int CALL                 = LexToken.TOK_CALL;
         public const int RESULT_SET           = LexToken.TOK_RESULTS;
         public const int AUTH_USER            = LexToken.TOK_AUTH_USER;
         public const int AUTH_TOKEN           = LexToken.TOK_AUTH_TOKEN;
         public const int AUTH_MESSAGE         = LexToken.TOK_AUTH_MESSAGE;
         public const int AUTH_STATUS          = LexToken.TOK_AUTH_STATUS;
         /// <summary>
         /// The three AUTH status names alias the TOK_STATUS_* tokens, not any TOK_AUTH_* token.
         /// </summary>
         public const int AUTH_PENDING         = LexToken.TOK_STATUS_PENDING;
         public const int AUTH_OK              = LexToken.TOK_STATUS_OK;
         public const int AUTH_FAILED          = LexToken.TOK_STATUS_FAILED;
         public const int FNDTEXTATTRIBUTE     = LexToken.TOK_FND_TEXT_ATTR;
         public const int BLOCK_SOURCE         = LexToken.TOK_BLOCK_SOURCE;
         public const int BIND_VARIABLES       = LexToken.TOK_BIND_VARIABLES;
         public const int ACTIVITY_INTERFACE   = LexToken.TOK_ACT_INTERFACE;
         public const int ACTIVITY_OPERATION   = LexToken.TOK_ACT_OPERATION;
         public const int REQUEST_BODY         = LexToken.TOK_REQUEST_BODY;
         public const int RESPONSE_BODY        = LexToken.TOK_RESPONSE_BODY;
         public const int DATAROW_TERMINATOR   = LexToken.TOK_DATAROW_TERMINATOR;
      }

      #endregion modules token names
   }
}
