// Stand-in for the tag expressions of Azure Notification Hubs: a send names its target registrations by a tag or a
// boolean expression of tags with || (or), && (and), ! (not) and parentheses, e.g. "(follows_A || follows_B) && !muted".
using System;
using System.Collections.Generic;
using System.Text;

namespace Microsoft.Azure.NotificationHubs
{
    internal class TagExpression
    {
        private readonly string mText;
        private int mPosition;

        private TagExpression(string text)
        {
            mText = text;
        }

        /// <summary>
        /// The test whether a registration's tags satisfy the expression; a malformed expression is refused.
        /// </summary>
        public static Func<ISet<string>, bool> Parse(string expression)
        {
            var parser = new TagExpression(expression);
            // Any number of tags is accepted in this stub, unlike Azure Notification Hubs, which
            // limits how many tags one expression may hold.
            var test = parser.ParseOr();
            parser.SkipSpace();
            if (parser.mPosition < parser.mText.Length)
                throw parser.Error();
            return test;
        }

        private Func<ISet<string>, bool> ParseOr()
        {
            var left = ParseAnd();
            while (Take("||"))
            {
                var l = left;
                var r = ParseAnd();
                left = tags => l(tags) || r(tags);
            }
            return left;
        }

        private Func<ISet<string>, bool> ParseAnd()
        {
            var left = ParseUnary();
            while (Take("&&"))
            {
                var l = left;
                var r = ParseUnary();
                left = tags => l(tags) && r(tags);
            }
            return left;
        }

        private Func<ISet<string>, bool> ParseUnary()
        {
            if (Take("!"))
            {
                var operand = ParseUnary();
                return tags => !operand(tags);
            }
            if (Take("("))
            {
                var inner = ParseOr();
                if (!Take(")"))
                    throw Error();
                return inner;
            }

            SkipSpace();
            var tag = new StringBuilder();
            while (mPosition < mText.Length && IsTagChar(mText[mPosition]))
                tag.Append(mText[mPosition++]);
            if (tag.Length == 0)
                throw Error();

            string name = tag.ToString();
            return tags => tags.Contains(name);
        }

        private static bool IsTagChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#' || c == '.' || c == ':' || c == '-';
        }

        private bool Take(string token)
        {
            SkipSpace();
            if (string.CompareOrdinal(mText, mPosition, token, 0, token.Length) == 0)
            {
                mPosition += token.Length;
                return true;
            }
            return false;
        }

        private void SkipSpace()
        {
            while (mPosition < mText.Length && char.IsWhiteSpace(mText[mPosition]))
                mPosition++;
        }

        private ArgumentException Error()
        {
            return new ArgumentException(string.Format("Invalid tag expression '{0}' at position {1}.", mText, mPosition), "tagExpression");
        }
    }
}
