/*
 * Copies a CSV row by row. A field containing a comma is written in its dot form when that form
 * parses as an invariant-culture number; any other field passes through unchanged.
 */
using System.Globalization;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// 結果CSVの出力用：小数点がコンマで書かれた数値を、ドット区切りに書き換えてコピーする。
    /// </summary>
    public static class CsvFileTool
    {
        public static void CSV_ChangeCommaToDot(string sourcePath, string destinationPath)
        {
            using (var reader = new CsvFileReader(sourcePath))
            using (var writer = new CsvFileWriter(destinationPath))
            {
                var row = new CsvRow();
                while (reader.ReadRow(row))
                {
                    var converted = new CsvRow();
                    foreach (string field in row)
                    {
                        string dot = field.Replace(',', '.');
                        double value;
                        // The comma test leaves plain numbers untouched. "1,5" becomes "1.5",
                        // while "1,234,5" fails to parse as "1.234.5" and stays as it is.
                        converted.Add(field.IndexOf(',') >= 0 && double.TryParse(dot, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? dot : field);
                    }
                    writer.WriteRow(converted);
                    row = new CsvRow();
                }
            }
        }
    }
}
