// Stand-in for I2.Loc.LanguageSourceData: the English terms, read from a "Term,Text" CSV (quoted fields allowed).
using System.Collections.Generic;
using System.Text;

namespace I2.Loc
{
    public class LanguageSourceData
    {
        private readonly Dictionary<string, string> _terms = new Dictionary<string, string>();

        /// <summary>
        /// Answers the one stored text whatever language is set; I2's real source keeps one text
        /// per language and picks the current one.
        /// </summary>
        public string GetTranslation(string term) => term != null && _terms.TryGetValue(term, out var text) ? text : null;

        public static LanguageSourceData FromCsv(string csv)
        {
            var source = new LanguageSourceData();
            foreach (var row in ReadRows(csv))
            {
                if (row.Count >= 2 && row[0].Length > 0)
                    source._terms[row[0]] = row[1];
            }
            return source;
        }

        private static IEnumerable<List<string>> ReadRows(string csv)
        {
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < csv.Length; i++)
            {
                char c = csv[i];
                if (quoted)
                {
                    if (c != '"') field.Append(c);
                    else if (i + 1 < csv.Length && csv[i + 1] == '"') { field.Append('"'); i++; }
                    else quoted = false;
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(field.ToString()); field.Clear(); }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < csv.Length && csv[i + 1] == '\n') i++;
                    row.Add(field.ToString());
                    field.Clear();
                    yield return row;
                    row = new List<string>();
                }
                else field.Append(c);
            }
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                yield return row;
            }
        }
    }
}
