namespace Weltador.Cloud.Scripting
{
   /// <summary>
   /// The tokens that Lex returns for the lexemes of a remote script.
   /// The values are those of the StreamLexer TOK_* constants, so both lexers
   /// return the same token for the same lexeme. A character lexeme (e.g. '{', ';')
   /// is returned as its character code and 0 is returned at the end of the script.
   /// Lex.TokenToLexeme finds the lexeme of a token through the TOK_* names below.
   /// </summary>
   /// <remarks>Constants rather than a C# enum: GetNextToken returns int and mixes
   /// the tokens with character codes.</remarks>
   internal static class LexToken
   {
      public const int TOK_TRANSACTION        = StreamLexer.TOK_TRANSACTION;
      public const int TOK_SERVER_SELECT      = StreamLexer.TOK_SERVER_SELECT;
      public const int TOK_SELECT             = StreamLexer.TOK_SELECT;
      public const int TOK_NAME               = StreamLexer.TOK_NAME;
      public const int TOK_QUOTED_LITERAL     = StreamLexer.TOK_QUOTED_LITERAL;
      public const int TOK_RESULTS            = StreamLexer.TOK_RESULTS;
      public const int TOK_INT_LITERAL        = StreamLexer.TOK_INT_LITERAL;
      public const int TOK_REAL_LITERAL       = StreamLexer.TOK_REAL_LITERAL;
      public const int TOK_PAGE_SIZE          = StreamLexer.TOK_PAGE_SIZE;
      public const int TOK_PAGE               = StreamLexer.TOK_PAGE;
      public const int TOK_CALL               = StreamLexer.TOK_CALL;
      public const int TOK_PLSQL_NUMBER       = StreamLexer.TOK_PLSQL_NUMBER;
      public const int TOK_PLSQL_VARCHAR2     = StreamLexer.TOK_PLSQL_VARCHAR2;
      public const int TOK_PLSQL_DATE         = StreamLexer.TOK_PLSQL_DATE;
      public const int TOK_SERVER_METHOD      = StreamLexer.TOK_SERVER_METHOD;
      public const int TOK_BACK_REFERENCE     = StreamLexer.TOK_BACK_REFERENCE;
      public const int TOK_AUTH_TOKEN         = StreamLexer.TOK_AUTH_TOKEN;
      public const int TOK_PLSQL_BLOB         = StreamLexer.TOK_PLSQL_BLOB;
      public const int TOK_AUTH_USER          = StreamLexer.TOK_AUTH_USER;
      public const int TOK_AUTH_STATUS        = StreamLexer.TOK_AUTH_STATUS;
      public const int TOK_SERVER_AUTH        = StreamLexer.TOK_SERVER_AUTH;
      public const int TOK_STATUS_OK          = StreamLexer.TOK_STATUS_OK;
      public const int TOK_STATUS_FAILED      = StreamLexer.TOK_STATUS_FAILED;
      public const int TOK_RUN_AS             = StreamLexer.TOK_RUN_AS;
      public const int TOK_STATUS_PENDING     = StreamLexer.TOK_STATUS_PENDING;
      public const int TOK_SERVER_ACT_PAR     = StreamLexer.TOK_SERVER_ACT_PAR;
      public const int TOK_FND_TEXT_ATTR      = StreamLexer.TOK_FND_TEXT_ATTR;
      public const int TOK_FND_DATE_ATTR      = StreamLexer.TOK_FND_DATE_ATTR;
      public const int TOK_FND_ENUM_ATTR      = StreamLexer.TOK_FND_ENUM_ATTR;
      public const int TOK_SERVER_ACT         = StreamLexer.TOK_SERVER_ACT;
      public const int TOK_ACT_INTERFACE      = StreamLexer.TOK_ACT_INTERFACE;
      public const int TOK_ACT_OPERATION      = StreamLexer.TOK_ACT_OPERATION;
      public const int TOK_FND_TS_ATTR        = StreamLexer.TOK_FND_TS_ATTR;
      public const int TOK_LINK_TO_PARENT     = StreamLexer.TOK_LINK_TO_PARENT;
      public const int TOK_SERVER_EXCEP       = StreamLexer.TOK_SERVER_EXCEP;
      public const int TOK_AUTH_MESSAGE       = StreamLexer.TOK_AUTH_MESSAGE;
      public const int TOK_CLIENT_LOCALE      = StreamLexer.TOK_CLIENT_LOCALE;
      public const int TOK_REQUEST_BODY       = StreamLexer.TOK_REQUEST_BODY;
      public const int TOK_RESPONSE_BODY      = StreamLexer.TOK_RESPONSE_BODY;
      public const int TOK_TYPE_SEPARATOR     = StreamLexer.TOK_TYPE_SEPARATOR;
      public const int TOK_SERVER_BLOCK       = StreamLexer.TOK_SERVER_BLOCK;
      public const int TOK_BLOCK_SOURCE       = StreamLexer.TOK_BLOCK_SOURCE;
      public const int TOK_BIND_VARIABLES     = StreamLexer.TOK_BIND_VARIABLES;
      public const int TOK_DATAROW_TERMINATOR = StreamLexer.TOK_DATAROW_TERMINATOR;
   }
}
