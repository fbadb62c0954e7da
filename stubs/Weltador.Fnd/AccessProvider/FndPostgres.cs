// Stand-in for the Weltador.Fnd ERP access provider: how its calls are handed to PostgreSQL (SQL
// translation, value conversion, error mapping).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;
using Weltador.Fnd.AccessProvider.PLSQL;
using Weltador.Fnd.Data;

namespace Weltador.Fnd.AccessProvider
{
    /// <summary>
    /// Translates the ERP's SQL onto PostgreSQL: drops the app-owner prefix &amp;AO. and turns :name bind
    /// variables into Npgsql parameters.
    /// </summary>
    internal static class FndSql
    {
        private static readonly Regex gAppOwner = new Regex(@"&AO\.", RegexOptions.IgnoreCase);

        public static string DropAppOwner(string sql)
        {
            return gAppOwner.Replace(sql ?? String.Empty, String.Empty);
        }

        private static readonly Regex gFromWhere = new Regex(@"^(?<head>.*?\bFROM\s+)(?<from>.*?)(?<where>\s+WHERE\s+)(?<cond>.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex gOuterRight = new Regex(@"(?<other>'(?:[^']|'')*'|[\w$#.]+)\s*=\s*(?<outer>[\w$#]+)\.(?<column>[\w$#]+)\s*\(\+\)");
        private static readonly Regex gOuterLeft = new Regex(@"(?<outer>[\w$#]+)\.(?<column>[\w$#]+)\s*\(\+\)\s*=\s*(?<other>'(?:[^']|'')*'|[\w$#.]+)");

        /// <summary>
        /// Turns the ERP's outer join conditions "a.x = b.y(+)" of a single select into
        /// "... CROSS JOIN ... LEFT JOIN b ON a.x = b.y".
        /// </summary>
        public static string OuterJoins(string sql)
        {
            if (sql.IndexOf("(+)", StringComparison.Ordinal) < 0) return sql;
            Match query = gFromWhere.Match(sql);
            if (!query.Success) return sql;

            Dictionary<string, List<string>> conditions = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            MatchEvaluator collect = m =>
            {
                string outer = m.Groups["outer"].Value;
                List<string> list;
                if (!conditions.TryGetValue(outer, out list)) conditions[outer] = list = new List<string>();
                list.Add(m.Groups["other"].Value + " = " + outer + "." + m.Groups["column"].Value);
                return "1 = 1";
            };
            string condition = gOuterLeft.Replace(gOuterRight.Replace(query.Groups["cond"].Value, collect), collect);

            List<string> inner = new List<string>();
            List<string> joins = new List<string>();
            foreach (string part in SplitTopLevel(query.Groups["from"].Value, ','))
            {
                string item = part.Trim();
                string[] words = item.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                string alias = words[words.Length - 1];
                int dot = alias.LastIndexOf('.');
                if (words.Length == 1 && dot >= 0) alias = alias.Substring(dot + 1);
                List<string> on;
                if (conditions.TryGetValue(alias, out on))
                    joins.Add(" LEFT JOIN " + item + " ON " + String.Join(" AND ", on));
                else
                    inner.Add(item);
            }
            return query.Groups["head"].Value + String.Join(" CROSS JOIN ", inner) + String.Concat(joins) + query.Groups["where"].Value + condition;
        }

        /// <summary>
        /// Replaces each :name outside literals, quoted names and comments with an Npgsql parameter bound to
        /// the bind variable of that name (matched without regard to case).
        /// </summary>
        /// <param name="sql">The SQL text.</param>
        /// <param name="binds">The command's bind variables.</param>
        /// <param name="command">The command receiving the parameters.</param>
        /// <param name="forCall">True for arguments of a function call: scalars are sent untyped, so
        /// PostgreSQL takes the parameter types of the function.</param>
        public static string BindParameters(string sql, FndBindVariableCollection binds, NpgsqlCommand command, bool forCall)
        {
            return ReplaceBinds(sql, name => "@" + Parameter(name, binds, command, forCall));
        }

        /// <summary>
        /// Replaces each :name outside literals, quoted names and comments with what the function returns
        /// for the name.
        /// </summary>
        public static string ReplaceBinds(string sql, Func<string, string> replace)
        {
            StringBuilder sb = new StringBuilder(sql.Length + 16);
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                if (c == '\'' || c == '"')
                {
                    int end = sql.IndexOf(c, i + 1);
                    while (end >= 0 && end + 1 < sql.Length && sql[end + 1] == c) end = sql.IndexOf(c, end + 2);
                    if (end < 0) end = sql.Length - 1;
                    sb.Append(sql, i, end - i + 1);
                    i = end + 1;
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    int end = sql.IndexOf('\n', i);
                    if (end < 0) end = sql.Length - 1;
                    sb.Append(sql, i, end - i + 1);
                    i = end + 1;
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    end = end < 0 ? sql.Length - 1 : end + 1;
                    sb.Append(sql, i, end - i + 1);
                    i = end + 1;
                }
                else if (c == ':' && i + 1 < sql.Length && (sql[i + 1] == ':' || sql[i + 1] == '='))
                {
                    sb.Append(sql, i, 2);
                    i += 2;
                }
                else if (c == ':' && i + 1 < sql.Length && IsNameChar(sql[i + 1]))
                {
                    int start = i + 1;
                    int end = start;
                    while (end < sql.Length && IsNameChar(sql[end])) end++;
                    string name = sql.Substring(start, end - start);
                    sb.Append(replace(name));
                    i = end;
                }
                else
                {
                    sb.Append(c);
                    i++;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The Npgsql parameter name of a bind variable, adding the parameter on first use.
        /// </summary>
        public static string Parameter(string bindName, FndBindVariableCollection binds, NpgsqlCommand command, bool forCall)
        {
            int index = binds.IndexOf(bindName);
            if (index < 0) throw new FndSystemException("Bind variable :" + bindName + " is not defined.");
            string parameter = "fnd" + index.ToString(CultureInfo.InvariantCulture);
            if (!command.Parameters.Contains(parameter))
                command.Parameters.Add(FndValues.ToParameter(parameter, binds[index].Value, forCall));
            return parameter;
        }

        private static bool IsNameChar(char c)
        {
            return Char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '#';
        }

        /// <summary>
        /// Splits text at a separator outside parentheses, literals and quoted names.
        /// </summary>
        public static List<string> SplitTopLevel(string text, char separator)
        {
            List<string> parts = new List<string>();
            int depth = 0;
            int start = 0;
            char quote = '\0';
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0';
                }
                else if (c == '\'' || c == '"') quote = c;
                else if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (c == separator && depth == 0)
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(text.Substring(start));
            return parts;
        }

        public static string QuoteIdentifier(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// A custom setting name part made of the characters PostgreSQL accepts.
        /// </summary>
        public static string SettingName(string key)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in key.ToLowerInvariant())
                sb.Append((c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '_' ? c : '_');
            return sb.Length == 0 || Char.IsDigit(sb[0]) ? "_" + sb : sb.ToString();
        }
    }

    /// <summary>
    /// Converts between attributes and PostgreSQL values.
    /// </summary>
    internal static class FndValues
    {
        /// <summary>
        /// An Npgsql parameter for an attribute. Records and tables go as jsonb, text lists as text[].
        /// </summary>
        public static NpgsqlParameter ToParameter(string name, FndAttribute attribute, bool untypedScalars)
        {
            NpgsqlParameter parameter = new NpgsqlParameter();
            parameter.ParameterName = name;
            object value = attribute == null ? null : attribute.ObjectValue;

            if (attribute is FndAggregateAttribute || attribute is FndArrayAttribute)
            {
                parameter.NpgsqlDbType = NpgsqlDbType.Jsonb;
                parameter.Value = value == null ? (object)DBNull.Value : ToJson(value);
                return parameter;
            }
            if (attribute is FndSimpleArrayAttribute)
            {
                parameter.NpgsqlDbType = NpgsqlDbType.Array | NpgsqlDbType.Text;
                parameter.Value = value ?? DBNull.Value;
                return parameter;
            }
            if (attribute is FndBinaryAttribute)
            {
                parameter.NpgsqlDbType = NpgsqlDbType.Bytea;
                parameter.Value = value ?? DBNull.Value;
                return parameter;
            }
            if (untypedScalars || attribute is FndBoolAttribute || attribute == null)
            {
                parameter.NpgsqlDbType = NpgsqlDbType.Unknown;
                parameter.Value = value == null ? (object)DBNull.Value : ScalarText(attribute, value);
                return parameter;
            }
            if (attribute is FndNumberAttribute)
            {
                double number = (double)(value ?? 0d);
                if (value != null && Math.Abs(number) < 7.9e28)
                {
                    parameter.NpgsqlDbType = NpgsqlDbType.Numeric;
                    parameter.Value = (decimal)number;
                }
                else
                {
                    parameter.NpgsqlDbType = NpgsqlDbType.Double;
                    parameter.Value = value ?? DBNull.Value;
                }
                return parameter;
            }
            if (attribute is FndIntegerAttribute) parameter.NpgsqlDbType = NpgsqlDbType.Bigint;
            else if (attribute is FndDecimalAttribute) parameter.NpgsqlDbType = NpgsqlDbType.Numeric;
            else if (attribute is FndDateAttribute) parameter.NpgsqlDbType = NpgsqlDbType.Date;
            else if (attribute is FndTimeStampAttribute) parameter.NpgsqlDbType = NpgsqlDbType.Timestamp;
            else parameter.NpgsqlDbType = NpgsqlDbType.Text;
            parameter.Value = value ?? DBNull.Value;
            return parameter;
        }

        /// <summary>
        /// The PostgreSQL type of an attribute's values.
        /// </summary>
        public static string SqlType(FndAttribute attribute)
        {
            if (attribute is FndNumberAttribute || attribute is FndDecimalAttribute) return "numeric";
            if (attribute is FndIntegerAttribute) return "bigint";
            if (attribute is FndBoolAttribute) return "boolean";
            if (attribute is FndDateAttribute) return "date";
            if (attribute is FndTimeStampAttribute) return "timestamp";
            if (attribute is FndBinaryAttribute) return "bytea";
            if (attribute is FndSimpleArrayAttribute) return "text[]";
            if (attribute is FndAggregateAttribute || attribute is FndArrayAttribute) return "jsonb";
            return "text";
        }

        private static string ScalarText(FndAttribute attribute, object value)
        {
            if (attribute is FndDateAttribute) return ((DateTime)value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture);
            if (value is double) return ((double)value).ToString("R", CultureInfo.InvariantCulture);
            if (value is bool) return (bool)value ? "TRUE" : "FALSE";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A record as a JSON object of its attributes, a table as a JSON array of such objects.
        /// </summary>
        public static string ToJson(object value)
        {
            StringBuilder sb = new StringBuilder();
            WriteJson(sb, value);
            return sb.ToString();
        }

        private static void WriteJson(StringBuilder sb, object value)
        {
            if (value == null) sb.Append("null");
            else if (value is bool) sb.Append((bool)value ? "true" : "false");
            else if (value is double || value is long || value is decimal) sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            else if (value is FndDataRow)
            {
                sb.Append('{');
                bool first = true;
                foreach (KeyValuePair<string, FndAttribute> pair in ((FndDataRow)value).Attributes)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    FndRowSerializer.WriteString(sb, pair.Key);
                    sb.Append(':');
                    WriteJson(sb, pair.Value.ObjectValue);
                }
                sb.Append('}');
            }
            else if (value is FndDataTable || value is string[])
            {
                sb.Append('[');
                bool first = true;
                foreach (object item in (System.Collections.IEnumerable)value)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    WriteJson(sb, item);
                }
                sb.Append(']');
            }
            else FndRowSerializer.WriteString(sb, FndRowSerializer.ToText(value));
        }

        /// <summary>
        /// Reads all rows of a result into a table; the column names are upper case (as the ERP's
        /// database returns unquoted names).
        /// </summary>
        /// <param name="reader">The result.</param>
        /// <param name="selectTypes">True for a select's result: only text, number, date, timestamp and
        /// binary columns (booleans become 'TRUE'/'FALSE', other types text).</param>
        public static FndDataTable ReadTable(NpgsqlDataReader reader, bool selectTypes)
        {
            FndDataTable table = new FndDataTable();
            List<FndDataColumn> columns = new List<FndDataColumn>();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string name = reader.GetName(i).ToUpperInvariant();
                columns.Add(table.Columns.Append(name, ColumnType(reader, i, selectTypes)));
            }
            while (reader.Read())
            {
                FndDataRow row = new FndDataRow(table.Columns);
                for (int i = 0; i < columns.Count; i++)
                    row.Set(columns[i].Name, ReadAttribute(reader, i, selectTypes));
                table.Rows.Add(row);
            }
            return table;
        }

        private static FndAttributeType ColumnType(NpgsqlDataReader reader, int i, bool selectTypes)
        {
            string type = reader.GetDataTypeName(i);
            Type clr = reader.GetFieldType(i);
            if (type == "date") return FndAttributeType.ObjectDateColumnType;
            if (clr == typeof(DateTime)) return FndAttributeType.TimeStampColumnType;
            if (clr == typeof(byte[])) return FndAttributeType.BinaryColumnType;
            if (IsNumber(clr)) return FndAttributeType.NumberColumnType;
            if (clr == typeof(bool) && !selectTypes) return FndAttributeType.Bool;
            if (!selectTypes && (type == "json" || type == "jsonb")) return FndAttributeType.Aggregate;
            return FndAttributeType.AlphaColumnType;
        }

        private static bool IsNumber(Type clr)
        {
            return clr == typeof(decimal) || clr == typeof(double) || clr == typeof(float) || clr == typeof(int)
                || clr == typeof(long) || clr == typeof(short) || clr == typeof(uint) || clr == typeof(byte);
        }

        /// <summary>
        /// The attribute for one value of the current row.
        /// </summary>
        public static FndAttribute ReadAttribute(NpgsqlDataReader reader, int i, bool selectTypes)
        {
            string type = reader.GetDataTypeName(i);
            Type clr = reader.GetFieldType(i);
            bool isNull = reader.IsDBNull(i);
            if (type == "date")
                return isNull ? new FndDateAttribute() : new FndDateAttribute(reader.GetDateTime(i));
            if (clr == typeof(DateTime))
                return isNull ? new FndTimeStampAttribute() : new FndTimeStampAttribute(reader.GetDateTime(i));
            if (clr == typeof(byte[]))
                return isNull ? new FndBinaryAttribute() : new FndBinaryAttribute((byte[])reader.GetValue(i));
            if (IsNumber(clr))
                return isNull ? new FndNumberAttribute() : new FndNumberAttribute(Convert.ToDouble(reader.GetValue(i), CultureInfo.InvariantCulture));
            if (clr == typeof(bool))
            {
                if (selectTypes) return isNull ? new FndTextAttribute() : new FndTextAttribute(reader.GetBoolean(i) ? "TRUE" : "FALSE");
                return isNull ? new FndBoolAttribute() : new FndBoolAttribute(reader.GetBoolean(i));
            }
            if (!selectTypes && (type == "json" || type == "jsonb") && !isNull)
            {
                int pos = 0;
                object json = FndRowSerializer.Parse(reader.GetString(i), ref pos);
                FndAttribute nested = FromJson(json);
                if (nested != null) return nested;
                return new FndTextAttribute(reader.GetString(i));
            }
            if (isNull) return new FndTextAttribute();
            object value = reader.GetValue(i);
            return new FndTextAttribute(value as string ?? Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A JSON object as a record attribute, a JSON array of objects as a table attribute (null for
        /// other JSON).
        /// </summary>
        private static FndAttribute FromJson(object json)
        {
            Dictionary<string, object> obj = json as Dictionary<string, object>;
            if (obj != null) return new FndAggregateAttribute(RowFromJson(obj));
            List<object> list = json as List<object>;
            if (list != null && list.TrueForAll(o => o is Dictionary<string, object>))
            {
                FndDataTable table = new FndDataTable();
                foreach (Dictionary<string, object> item in list)
                    table.Rows.Add(RowFromJson(item));
                return new FndArrayAttribute(table);
            }
            return null;
        }

        private static FndDataRow RowFromJson(Dictionary<string, object> obj)
        {
            FndDataRow row = new FndDataRow();
            foreach (KeyValuePair<string, object> pair in obj)
            {
                string name = pair.Key.ToUpperInvariant();
                object value = pair.Value;
                if (value == null) row.Add(name, new FndTextAttribute());
                else if (value is bool) row.Add(name, new FndBoolAttribute((bool)value));
                else if (value is double) row.Add(name, new FndNumberAttribute((double)value));
                else if (value is string) row.Add(name, new FndTextAttribute((string)value));
                else
                {
                    FndAttribute nested = FromJson(value);
                    if (nested != null) row.Add(name, nested);
                    else row.Add(name, new FndSimpleArrayAttribute(((List<object>)value).ConvertAll(o => o == null ? null : Convert.ToString(o, CultureInfo.InvariantCulture)).ToArray()));
                }
            }
            return row;
        }

        /// <summary>
        /// Writes a value the server returned into a bind variable's attribute, converted to its type.
        /// </summary>
        public static void Assign(FndAttribute attribute, object value)
        {
            if (value == null || value is DBNull)
            {
                attribute.IsNull = true;
                return;
            }
            if (attribute is FndNumberAttribute) attribute.ObjectValue = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            else if (attribute is FndIntegerAttribute) attribute.ObjectValue = Convert.ToInt64(value, CultureInfo.InvariantCulture);
            else if (attribute is FndDecimalAttribute) attribute.ObjectValue = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            else if (attribute is FndDateAttribute || attribute is FndTimeStampAttribute) attribute.ObjectValue = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
            else if (attribute is FndBinaryAttribute) attribute.ObjectValue = value as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
            else if (attribute is FndBoolAttribute) attribute.ObjectValue = value is bool ? (bool)value : String.Equals(Convert.ToString(value, CultureInfo.InvariantCulture), "TRUE", StringComparison.OrdinalIgnoreCase);
            else if (value is bool) attribute.ObjectValue = (bool)value ? "TRUE" : "FALSE";
            else if (value is DateTime) attribute.ObjectValue = ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            else attribute.ObjectValue = Convert.ToString(value, CultureInfo.InvariantCulture);
            attribute.Existent = true;
        }
    }

    /// <summary>
    /// Maps PostgreSQL's errors onto the access provider's exceptions.
    /// </summary>
    internal static class FndErrors
    {
        public static Exception Map(Exception e, string server)
        {
            PostgresException pg = e as PostgresException;
            if (pg != null)
            {
                switch (pg.SqlState)
                {
                    case "28P01":
                    case "28000":
                        return new FndSecurityException("Access denied: invalid user name or password. " + pg.MessageText, e);
                    case "42501":
                        return new FndSecurityException("Access denied: " + pg.MessageText, e);
                    case "P0001":
                        return new FndApplicationException(pg.MessageText, e);
                    case "3D000":
                    case "57P01":
                    case "57P02":
                    case "57P03":
                    case "53300":
                        return new FndConnectionFailedException("Could not connect to the application server " + server + ": " + pg.MessageText, e);
                    default:
                        return new FndSystemException(pg.MessageText + " (" + pg.SqlState + ")", e);
                }
            }
            if (IsConnectionFailure(e))
                return new FndConnectionFailedException("Could not connect to the application server " + server + ": " + e.Message, e);
            return new FndSystemException(e.Message, e);
        }

        private static bool IsConnectionFailure(Exception e)
        {
            for (Exception x = e; x != null; x = x.InnerException)
            {
                if (x is SocketException || x is TimeoutException || x is IOException) return true;
            }
            return false;
        }
    }
}
