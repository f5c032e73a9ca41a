// Stand-in for the framework's CSV table and text lookup (Mirage.Data, Mirage.Unity.I18n).
using System;
using System.Collections.Generic;
using System.Text;
using Mirage.Unity.Res;

namespace Mirage.Data
{
    public class CSVData
    {
        private readonly Dictionary<string, int> columns = new Dictionary<string, int>();

        public List<string[]> Data { get; } = new List<string[]>();
        public int StartLine { get; set; }

        // startLine and nameLine are used only when not negative.
        public CSVData(string text, int startLine, int nameLine)
        {
            Parse(text ?? "");
            StartLine = Math.Max(startLine, 0);
            if (nameLine >= 0)
            {
                ParseColumnName(nameLine);
            }
        }

        public void ParseColumnName(int row = 0)
        {
            columns.Clear();
            if (row < 0 || row >= Data.Count)
            {
                return;
            }
            for (int i = 0; i < Data[row].Length; i++)
            {
                columns.TryAdd(Data[row][i].Trim(), i);
            }
        }

        public int GetColumnIndex(string name)
        {
            return name != null && columns.TryGetValue(name, out int i) ? i : -1;
        }

        private void Parse(string text)
        {
            List<string> row = new List<string>();
            StringBuilder cell = new StringBuilder();
            bool quoted = false;
            int i = text.Length > 0 && text[0] == '\uFEFF' ? 1 : 0;
            for (; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"')
                    {
                        cell.Append(c);
                    }
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        cell.Append('"');
                        i++;
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    row.Add(cell.ToString());
                    cell.Clear();
                }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                    }
                    row.Add(cell.ToString());
                    cell.Clear();
                    Data.Add(row.ToArray());
                    row.Clear();
                }
                else
                {
                    cell.Append(c);
                }
            }
            if (cell.Length > 0 || row.Count > 0)
            {
                row.Add(cell.ToString());
                Data.Add(row.ToArray());
            }
        }
    }
}

namespace Mirage.Unity.I18n
{
    using Mirage.Data;

    public class I18nManager
    {
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public I18nManager(string lang, CSVData data, ResManager res)
        {
            if (data == null)
            {
                return;
            }
            int col = data.GetColumnIndex(lang);
            if (col < 0)
            {
                col = Math.Max(data.GetColumnIndex("en"), 1);
            }
            for (int r = data.StartLine; r < data.Data.Count; r++)
            {
                string[] row = data.Data[r];
                if (row.Length > 0 && row[0] != "" && !texts.ContainsKey(row[0]))
                {
                    texts[row[0]] = col < row.Length ? row[col] : "";
                }
            }
        }

        // A missing key gives the key itself.
        public string GetString(string key, params object[] args)
        {
            if (key == null || !texts.TryGetValue(key, out string text))
            {
                return key;
            }
            if (args == null || args.Length == 0)
            {
                return text;
            }
            try
            {
                return string.Format(text, args);
            }
            catch (FormatException)
            {
                return text;
            }
        }
    }
}
