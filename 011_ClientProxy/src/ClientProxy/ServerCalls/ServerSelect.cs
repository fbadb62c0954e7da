/*
 * Represents one select statement with its paging values, bind variables, parent links, result set
 * and nested child selects. It reads and writes all of these in the script format. FromScript
 * expects name, statement, Pagesize and Page in that order. After those it accepts bind variables,
 * LinkToParent, Results and nested selects in any order until the closing brace, recursing for
 * children.
 */
using System;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Collections.Generic;

namespace Weltador.Cloud.Scripting
{
   public class ServerSelect : ServerBase
   {
      private string mStatement;
      private int mPageSize;
      private int mPage;
      private ServerResultSet mResultSet;

      private List<ServerStorage> mBindVariables;
      private List<ServerSelect> mChildSelects;
      private List<string> mParentLinks;

      public string Statement
      {
         get { return mStatement; }
         set
         {
            // Removes whole lines whose first non-blank characters are "--", including their
            // newline. It then lowercases the select keyword, squeezes the blanks after it to one
            // space and turns newlines into spaces. For example, SELECT, a tab, name, a newline
            // and FROM t become "select name FROM t", which ToScript writes on one line.
            string sql = Regex.Replace(value, @"^[ \t]*--[^\n]*\n", string.Empty, RegexOptions.Multiline);
            mStatement = Regex.Replace(sql, @"\bselect\b[ \t]*", "select ", RegexOptions.IgnoreCase).Replace(Environment.NewLine, " ").Replace('\n', ' ');
         }
      }

      public int PageSize
      {
         get { return mPageSize; }
         set { mPageSize = value; }
      }

      public int Page
      {
         get { return mPage; }
         set { mPage = value; }
      }

      public ServerResultSet ResultSet
      {
         get { return mResultSet; }
         set { mResultSet = value; }
      }

      public List<ServerSelect> ChildSelects
      {
         get { return mChildSelects; }
      }

      public List<string> ParentLinks
      {
         get { return mParentLinks; }
      }

      public List<ServerStorage> BindVariables
      {
         get { return mBindVariables; }
         set { mBindVariables = value; }
      }

      public ServerSelect(string name) : base(name)
      {
         // The defaults are 10 rows per page, page 0, an empty result set and empty lists, so a
         // select built in code serializes without further setup.
         mPageSize = 10;
         mPage = 0;
         mResultSet = new ServerResultSet();
         mBindVariables = new List<ServerStorage>();
         mChildSelects = new List<ServerSelect>();
         mParentLinks = new List<string>();
      }

      public override string ToScript(bool debugOutput)
      {
         string tabs = "\t";
         string script = tabs + "ServerSelect " + mName + "\n";
         script += tabs + "{\n";
         script += tabs + '\t' + mStatement + "\n";
         script += tabs + '\t' + "Pagesize " + mPageSize + ";\n";
         script += tabs + '\t' + "Page " + mPage + ";\n";
         foreach (ServerStorage ss in mBindVariables)
         {
            script += tabs + '\t' + ss.ToScript(debugOutput) + ";\n";
         }
         // Two links A and B are written as "LinkToParent A, B;". Nothing is written when the list
         // is empty.
         if (mParentLinks.Count > 0)
         {
            script += tabs + '\t' + "LinkToParent";
            for (int i = 0; i < mParentLinks.Count; i++)
            {
               script += " " + mParentLinks[i];
               if (i != mParentLinks.Count - 1)
                  script += ',';
               else
                  script += ";\n";
            }
         }
         script += mResultSet.ToScript(debugOutput);
         // Child selects are written with the same single tab, so nesting is not shown in the
         // indentation.
         foreach (ServerSelect ss in mChildSelects)
            script += ss.ToScript(debugOutput);
         script += tabs + "}\n";
         return script;
      }

      public static ServerSelect FromScript(ILex lex)
      {
         ServerSelect ss = new ServerSelect("ParsingServerSelectCall");
         ss.ExpectToken(lex, Lex.SYM_NAME);
         ss.mName = lex.Value;
         ss.ExpectToken(lex, (int)'{');

         ss.ExpectToken(lex, Lex.LIT_STATEMENT);
         // Assigning through the property applies the comment and newline cleanup to parsed
         // statements too.
         ss.Statement = lex.Value;

         ss.ExpectToken(lex, Lex.NAME_PAGESIZE);
         ss.ExpectToken(lex, Lex.LIT_NUMBER);
         ss.mPageSize = int.Parse(lex.Value, CultureInfo.InvariantCulture);
         ss.ExpectToken(lex, ';');
         ss.ExpectToken(lex, Lex.NAME_PAGE);
         ss.ExpectToken(lex, Lex.LIT_NUMBER);
         ss.mPage = int.Parse(lex.Value, CultureInfo.InvariantCulture);
         ss.ExpectToken(lex, ';');

         int token = lex.GetNextToken();
         while (token != '}')
         {
            if (StorageBase.IsValidTypeToken(token))
            {
               // Consecutive storage declarations are read one by one, each followed by ';'.
               // References count here because IsValidTypeToken accepts REFERENCE. The loop leaves
               // token on the first token that is not a type.
               for (; StorageBase.IsValidTypeToken(token); token = lex.GetNextToken())
               {
                  ServerStorage ss2 = ServerStorage.FromScript(lex, token);
                  ss.mBindVariables.Add(ss2);
                  ss.ExpectToken(lex, ';');
               }
            }
            else if (token == Lex.NAME_LINKTOPARENT)
            {
               // Reads a name, then consumes one unchecked token, repeating until that token is
               // ';'. For "A, B;" this yields A and B and skips the comma.
               do
               {
                  ss.ExpectToken(lex, Lex.SYM_NAME);
                  ss.mParentLinks.Add(lex.Value);
                  token = lex.GetNextToken();
               }
               while (token != ';');
               token = lex.GetNextToken();
            }
            else if (token == Lex.NAME_RESULTS)
            {
               ss.mResultSet = ServerResultSet.FromScript(lex);
               token = lex.GetNextToken();
            }
            else if (token == Lex.NAME_SERVERSELECT)
            {
               // Recursion handles nested selects, and the child consumes its own closing brace.
               ServerSelect child = ServerSelect.FromScript(lex);
               ss.mChildSelects.Add(child);
               token = lex.GetNextToken();
            }
            else
               throw new ScriptParseException("Unexpected token when looking for token near: " + lex.GetSnippet(30));
         }
         //token contains '}'
         return ss;
      }

      /// <summary>
      /// Obsolete - use generic SetBindVariable instead.
      /// </summary>
      [Obsolete("Use SetBindVariable")]
      public void AddBindVariable(StorageBase storage)
      {
         InternalAddBindVariable(storage);
      }

      /// <summary>
      /// Wraps the storage in a ServerStorage, whose constructor leaves Storage null for types it
      /// does not recognise.
      /// </summary>
      internal void InternalAddBindVariable(StorageBase storage)
      {
         ServerStorage ss = new ServerStorage(storage);
         mBindVariables.Add(ss);
      }

      /// <summary> Add Bind Variable by name and value only.</summary>        
      public void SetBindVariable(string name, object value)
      {
         // The type token comes from the runtime type of value. An unsupported type throws
         // ArgumentException, and null becomes a string literal.
         mBindVariables.Add(new ServerStorage(new StorageNamedLiteral(name, value)));
      }
   }
}
