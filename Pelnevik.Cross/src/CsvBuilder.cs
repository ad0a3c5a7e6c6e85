using System;
using System.Linq;
using System.Text;

namespace Pelnevik.Cross
{
    /// <summary>
    /// Builds comma separated text, one line per call, quoting the fields that hold a comma, a quote
    /// or a line break.
    /// </summary>
    public class CsvBuilder
    {
        private readonly StringBuilder builder = new StringBuilder();

        public void AppendLine(params object[] values)
        {
            builder.Append(string.Join(",", values.Select(Field))).Append("\r\n");
        }

        public string GetString()
        {
            return builder.ToString();
        }

        private static string Field(object value)
        {
            var text = Convert.ToString(value) ?? "";
            if (text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
            {
                return text;
            }
            return "\"" + text.Replace("\"", "\"\"") + "\"";
        }
    }
}
