// Stand-in for the client data views' query language: the app sends "$start_index=..&$count=..&$orderby=..
// &$filter=..&$format=JSON", encrypted. This reads it and runs it over the seeded rows: "Field" in (..),
// =, !=, >=, <=, like with % wildcards, AND, OR and brackets.
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace AgentServices
{
    /// <summary>
    /// One query of the client data views.
    /// </summary>
    public class ClientQuery
    {
        private readonly List<string> tokens = new();
        private int position;

        public ClientQuery(string query)
        {
            Dictionary<string, string> parts = query.Split('&').Select(part => part.Split('=', 2))
                .ToDictionary(pair => pair[0], pair => pair.Length > 1 ? pair[1] : string.Empty);
            StartIndex = int.Parse(parts.GetValueOrDefault("$start_index", "0"), CultureInfo.InvariantCulture);
            Count = int.Parse(parts.GetValueOrDefault("$count", "20"), CultureInfo.InvariantCulture);
            string[] order = parts.GetValueOrDefault("$orderby", string.Empty).Split('+');
            OrderBy = order[0];
            Descending = order.Length > 1 && order[1] == "DESC";
            Tokenize(parts.GetValueOrDefault("$filter", string.Empty));
        }

        public int StartIndex { get; set; }

        public int Count { get; }

        public string OrderBy { get; }

        public bool Descending { get; }

        /// <summary>
        /// The rows that match the filter, ordered, from the start index, at most Count of them.
        /// </summary>
        public List<JsonObject> Run(IEnumerable<JsonObject> rows)
        {
            IEnumerable<JsonObject> matching = rows.Where(row => tokens.Count == 0 || Evaluate(row));
            if (!string.IsNullOrEmpty(OrderBy))
            {
                matching = Descending ? matching.OrderByDescending(row => row.Text(OrderBy)) : matching.OrderBy(row => row.Text(OrderBy));
            }

            return matching.Skip(StartIndex).Take(Count).ToList();
        }

        private bool Evaluate(JsonObject row)
        {
            position = 0;
            return Or(row);
        }

        private bool Or(JsonObject row)
        {
            bool result = And(row);
            while (Peek() == "OR")
            {
                position++;
                result |= And(row);
            }

            return result;
        }

        private bool And(JsonObject row)
        {
            bool result = Condition(row);
            while (Peek() == "AND")
            {
                position++;
                result &= Condition(row);
            }

            return result;
        }

        private bool Condition(JsonObject row)
        {
            if (Peek() == "(")
            {
                position++;
                bool inner = Or(row);
                position++;
                return inner;
            }

            string value = row.Text(Next().Trim('"')) ?? string.Empty;
            string op = Next();
            if (op == "in")
            {
                var values = new List<string>();
                position++;
                while (Peek() != ")")
                {
                    string token = Next();
                    if (token != ",")
                    {
                        values.Add(token);
                    }
                }

                position++;
                return values.Contains(value, StringComparer.OrdinalIgnoreCase);
            }

            string other = Next();
            return op switch
            {
                "=" => string.Equals(value, other, StringComparison.OrdinalIgnoreCase),
                "!=" => !string.Equals(value, other, StringComparison.OrdinalIgnoreCase),
                ">=" => Compare(value, other) >= 0,
                "<=" => Compare(value, other) <= 0,
                "like" => Regex.IsMatch(value, "^" + Regex.Escape(other).Replace("%", ".*") + "$", RegexOptions.IgnoreCase),
                _ => throw new FormatException($"Unknown operator {op}")
            };
        }

        /// <summary>
        /// Compares a value with a date the app sends as 'MM-dd-yyyy' as dates, else as texts.
        /// </summary>
        private static int Compare(string value, string other) =>
            DateTime.TryParseExact(other, "MM-dd-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date)
            && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime valueDate)
                ? valueDate.CompareTo(date)
                : string.CompareOrdinal(value, other);

        private string Peek() => position < tokens.Count ? tokens[position] : null;

        private string Next() => tokens[position++];

        /// <summary>
        /// Splits the filter into fields ("Name"), values (their quotes taken off, '' read as '), words,
        /// brackets and commas; a + outside a value is a space.
        /// </summary>
        private void Tokenize(string filter)
        {
            filter = filter.Replace("%3D", "=");
            for (int i = 0; i < filter.Length;)
            {
                char c = filter[i];
                if (c == '+' || c == ' ')
                {
                    i++;
                }
                else if (c is '(' or ')' or ',')
                {
                    tokens.Add(c.ToString());
                    i++;
                }
                else if (c == '\'')
                {
                    var value = new StringBuilder();
                    for (i++; i < filter.Length; i++)
                    {
                        if (filter[i] == '\'' && i + 1 < filter.Length && filter[i + 1] == '\'')
                        {
                            value.Append('\'');
                            i++;
                        }
                        else if (filter[i] == '\'')
                        {
                            break;
                        }
                        else
                        {
                            value.Append(filter[i]);
                        }
                    }

                    i++;
                    tokens.Add(Uri.UnescapeDataString(value.ToString().Replace('+', ' ')));
                }
                else
                {
                    int start = i;
                    while (i < filter.Length && filter[i] is not ('+' or ' ' or '(' or ')' or ',' or '\''))
                    {
                        i++;
                    }

                    string word = filter[start..i];
                    if (word.StartsWith("\"") && word.Contains("\"", StringComparison.Ordinal) && word.LastIndexOf('"') < word.Length - 1)
                    {
                        int end = word.LastIndexOf('"') + 1;
                        tokens.Add(word[..end]);
                        tokens.Add(word[end..]);
                    }
                    else
                    {
                        tokens.Add(word);
                    }
                }
            }
        }
    }
}
