// Stand-in for the Weltador.Fnd ERP access provider: the text form of a data row (SaveBytes/LoadBytes)
// and the JSON that nested records and tables are handed to PostgreSQL in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Weltador.Fnd.Data
{
    /// <summary>
    /// Writes and reads rows as JSON text. Every character outside printable ASCII is escaped, so the text
    /// holds no tab and no 0xFF (the script lexer ends a row body at either).
    /// </summary>
    internal static class FndRowSerializer
    {
        #region Saving

        public static string Save(FndDataRow row)
        {
            StringBuilder sb = new StringBuilder();
            WriteRow(sb, row);
            return sb.ToString();
        }

        private static void WriteRow(StringBuilder sb, FndDataRow row)
        {
            sb.Append("{\"name\":");
            WriteString(sb, row.Name);
            sb.Append(",\"state\":");
            WriteString(sb, row.RowState.ToString());
            sb.Append(",\"attributes\":[");
            bool first = true;
            foreach (KeyValuePair<string, FndAttribute> pair in row.Attributes)
            {
                if (!first) sb.Append(',');
                first = false;
                FndAttribute attribute = pair.Value;
                sb.Append("{\"name\":");
                WriteString(sb, pair.Key);
                sb.Append(",\"kind\":");
                WriteString(sb, attribute.Kind);
                sb.Append(",\"existent\":").Append(attribute.Existent ? "true" : "false");
                sb.Append(",\"dirty\":").Append(attribute.Dirty ? "true" : "false");
                sb.Append(",\"value\":");
                WriteValue(sb, attribute.ObjectValue);
                sb.Append('}');
            }
            sb.Append("]}");
        }

        private static void WriteTable(StringBuilder sb, FndDataTable table)
        {
            sb.Append("{\"name\":");
            WriteString(sb, table.Name);
            sb.Append(",\"rows\":[");
            for (int i = 0; i < table.Rows.Count; i++)
            {
                if (i > 0) sb.Append(',');
                WriteRow(sb, table.Rows[i]);
            }
            sb.Append("]}");
        }

        private static void WriteValue(StringBuilder sb, object value)
        {
            if (value == null) sb.Append("null");
            else if (value is bool) sb.Append((bool)value ? "true" : "false");
            else if (value is FndDataRow) WriteRow(sb, (FndDataRow)value);
            else if (value is FndDataTable) WriteTable(sb, (FndDataTable)value);
            else if (value is string[])
            {
                sb.Append('[');
                string[] items = (string[])value;
                for (int i = 0; i < items.Length; i++)
                {
                    if (i > 0) sb.Append(',');
                    WriteString(sb, items[i]);
                }
                sb.Append(']');
            }
            else WriteString(sb, ToText(value));
        }

        /// <summary>
        /// The invariant text of a scalar value (numbers round-trip, times to the tick).
        /// </summary>
        internal static string ToText(object value)
        {
            if (value is double) return ((double)value).ToString("R", CultureInfo.InvariantCulture);
            if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss.fffffff", CultureInfo.InvariantCulture);
            if (value is byte[]) return Convert.ToBase64String((byte[])value);
            if (value is bool) return (bool)value ? "TRUE" : "FALSE";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        internal static void WriteString(StringBuilder sb, string value)
        {
            if (value == null)
            {
                sb.Append("null");
                return;
            }
            sb.Append('"');
            foreach (char c in value)
            {
                if (c == '"') sb.Append("\\\"");
                else if (c == '\\') sb.Append("\\\\");
                else if (c < 0x20 || c > 0x7E) sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                else sb.Append(c);
            }
            sb.Append('"');
        }

        #endregion

        #region Loading

        public static void Load(FndDataRow row, string text)
        {
            row.Clear();
            row.Name = null;
            row.RowState = FndDataRowState.Unchanged;
            text = text.Trim();
            if (text.Length == 0) return;
            int pos = 0;
            Dictionary<string, object> node = Parse(text, ref pos) as Dictionary<string, object>;
            if (node == null) throw new FndSystemException("A data row must be a JSON object.");
            ReadRow(row, node);
        }

        private static void ReadRow(FndDataRow row, Dictionary<string, object> node)
        {
            row.Name = Member(node, "name") as string;
            string state = Member(node, "state") as string;
            if (state != null) row.RowState = (FndDataRowState)Enum.Parse(typeof(FndDataRowState), state);
            List<object> attributes = Member(node, "attributes") as List<object>;
            if (attributes == null) return;
            foreach (Dictionary<string, object> item in attributes)
            {
                FndAttribute attribute = FndAttribute.Create((string)Member(item, "kind"));
                object value = Member(item, "value");
                if (value != null) attribute.ObjectValue = FromNode(attribute.Kind, value);
                attribute.Existent = !false.Equals(Member(item, "existent"));
                if (true.Equals(Member(item, "dirty"))) attribute.SetDirty();
                row.Add((string)Member(item, "name"), attribute);
            }
        }

        private static object FromNode(string kind, object value)
        {
            switch (kind)
            {
                case "Bool": return (bool)value;
                case "Number": return Double.Parse((string)value, CultureInfo.InvariantCulture);
                case "Decimal": return Decimal.Parse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture);
                case "Integer": return Int64.Parse((string)value, CultureInfo.InvariantCulture);
                case "Date":
                case "TimeStamp": return DateTime.ParseExact((string)value, "yyyy-MM-ddTHH:mm:ss.fffffff", CultureInfo.InvariantCulture);
                case "Binary": return Convert.FromBase64String((string)value);
                case "SimpleArray": return ((List<object>)value).ConvertAll(o => (string)o).ToArray();
                case "Aggregate":
                    FndDataRow row = new FndDataRow();
                    ReadRow(row, (Dictionary<string, object>)value);
                    return row;
                case "Array":
                    Dictionary<string, object> node = (Dictionary<string, object>)value;
                    FndDataTable table = new FndDataTable();
                    table.Name = Member(node, "name") as string;
                    foreach (Dictionary<string, object> rowNode in (List<object>)Member(node, "rows"))
                    {
                        FndDataRow tableRow = new FndDataRow();
                        ReadRow(tableRow, rowNode);
                        table.Rows.Add(tableRow);
                    }
                    return table;
                default: return (string)value;
            }
        }

        private static object Member(Dictionary<string, object> node, string name)
        {
            object value;
            node.TryGetValue(name, out value);
            return value;
        }

        /// <summary>
        /// Parses JSON into Dictionary (object), List (array), string, bool, double (number) or null.
        /// </summary>
        internal static object Parse(string text, ref int pos)
        {
            SkipSpace(text, ref pos);
            if (pos >= text.Length) throw Malformed(pos);
            char c = text[pos];
            if (c == '{')
            {
                Dictionary<string, object> node = new Dictionary<string, object>(StringComparer.Ordinal);
                pos++;
                SkipSpace(text, ref pos);
                if (pos < text.Length && text[pos] == '}') { pos++; return node; }
                while (true)
                {
                    SkipSpace(text, ref pos);
                    string name = ParseString(text, ref pos);
                    SkipSpace(text, ref pos);
                    Expect(text, ref pos, ':');
                    node[name] = Parse(text, ref pos);
                    SkipSpace(text, ref pos);
                    if (pos < text.Length && text[pos] == ',') { pos++; continue; }
                    Expect(text, ref pos, '}');
                    return node;
                }
            }
            if (c == '[')
            {
                List<object> list = new List<object>();
                pos++;
                SkipSpace(text, ref pos);
                if (pos < text.Length && text[pos] == ']') { pos++; return list; }
                while (true)
                {
                    list.Add(Parse(text, ref pos));
                    SkipSpace(text, ref pos);
                    if (pos < text.Length && text[pos] == ',') { pos++; continue; }
                    Expect(text, ref pos, ']');
                    return list;
                }
            }
            if (c == '"') return ParseString(text, ref pos);
            if (String.CompareOrdinal(text, pos, "true", 0, 4) == 0) { pos += 4; return true; }
            if (String.CompareOrdinal(text, pos, "false", 0, 5) == 0) { pos += 5; return false; }
            if (String.CompareOrdinal(text, pos, "null", 0, 4) == 0) { pos += 4; return null; }
            int start = pos;
            while (pos < text.Length && "+-0123456789.eE".IndexOf(text[pos]) >= 0) pos++;
            if (pos == start) throw Malformed(pos);
            return Double.Parse(text.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static string ParseString(string text, ref int pos)
        {
            Expect(text, ref pos, '"');
            StringBuilder sb = new StringBuilder();
            while (pos < text.Length && text[pos] != '"')
            {
                char c = text[pos++];
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (pos >= text.Length) throw Malformed(pos);
                char e = text[pos++];
                switch (e)
                {
                    case 'u':
                        if (pos + 4 > text.Length) throw Malformed(pos);
                        sb.Append((char)Int32.Parse(text.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        pos += 4;
                        break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    default: sb.Append(e); break;
                }
            }
            Expect(text, ref pos, '"');
            return sb.ToString();
        }

        private static void SkipSpace(string text, ref int pos)
        {
            while (pos < text.Length && Char.IsWhiteSpace(text[pos])) pos++;
        }

        private static void Expect(string text, ref int pos, char c)
        {
            if (pos >= text.Length || text[pos] != c) throw Malformed(pos);
            pos++;
        }

        private static FndSystemException Malformed(int pos)
        {
            return new FndSystemException("Malformed data row text at position " + pos.ToString(CultureInfo.InvariantCulture) + ".");
        }

        #endregion
    }
}
