using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DRABEVEL
{
    /// <summary>One CSV line: its fields, and the text it was read from or written as.</summary>
    public class CsvRow : List<string>
    {
        public string LineText { get; set; }
    }

    /// <summary>Writes CsvRows, quoting a field that holds a comma, a quote or a line break.</summary>
    public class CsvFileWriter : StreamWriter
    {
        public CsvFileWriter(string filename) : base(filename) { }
        public CsvFileWriter(string filename, bool append) : base(filename, append) { }
        public CsvFileWriter(string filename, Encoding encoding) : base(filename, false, encoding) { }

        public void WriteRow(CsvRow row)
        {
            StringBuilder builder = new StringBuilder();
            bool firstColumn = true;
            foreach (string value in row)
            {
                if (!firstColumn)
                {
                    builder.Append(',');
                }
                string text = value ?? "";
                if (text.IndexOfAny(new char[] { '"', ',', '\r', '\n' }) != -1)
                {
                    builder.AppendFormat("\"{0}\"", text.Replace("\"", "\"\""));
                }
                else
                {
                    builder.Append(text);
                }
                firstColumn = false;
            }
            row.LineText = builder.ToString();
            WriteLine(row.LineText);
        }

        /// <summary>Writes a row whose fields may hold line breaks (a comment); WriteRow quotes them.</summary>
        public void WriteRow_MultiLinesSupport(CsvRow row)
        {
            WriteRow(row);
        }
    }

    /// <summary>Reads CsvRows written by CsvFileWriter (quoted fields may hold commas, quotes and line breaks).</summary>
    public class CsvFileReader : StreamReader
    {
        public CsvFileReader(string filename) : base(filename) { }
        public CsvFileReader(string filename, Encoding encoding) : base(filename, encoding) { }

        /// <summary>Reads a row written by WriteRow_MultiLinesSupport; ReadRow already joins quoted line breaks.</summary>
        public bool ReadRow2(CsvRow row)
        {
            return ReadRow(row);
        }

        /// <summary>Fills row with the next line's fields; false at the end of the file.</summary>
        public bool ReadRow(CsvRow row)
        {
            row.LineText = ReadLine();
            if (row.LineText == null)
            {
                return false;
            }
            row.Clear();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            string line = row.LineText;
            for (int pos = 0; ; pos++)
            {
                if (pos == line.Length)
                {
                    if (quoted)
                    {
                        // A quoted field goes on over the line break.
                        string next = ReadLine();
                        if (next == null)
                        {
                            break;
                        }
                        field.Append('\n');
                        row.LineText += "\n" + next;
                        line = next;
                        pos = -1;
                        continue;
                    }
                    break;
                }
                char c = line[pos];
                if (quoted)
                {
                    if (c == '"')
                    {
                        if (pos + 1 < line.Length && line[pos + 1] == '"')
                        {
                            field.Append('"');
                            pos++;
                        }
                        else
                        {
                            quoted = false;
                        }
                    }
                    else
                    {
                        field.Append(c);
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    row.Add(field.ToString());
                    field.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }
            row.Add(field.ToString());
            return true;
        }
    }
}
