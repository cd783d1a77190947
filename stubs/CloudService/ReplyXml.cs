// Stands in for the cloud web service: writes the statements' replies, <results><row><COLUMN>value</COLUMN>...</row>...</results>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace CloudService
{
    public class ReplyXml
    {
        readonly List<KeyValuePair<string, string>[]> rows = new List<KeyValuePair<string, string>[]>();

        /// <summary>
        /// Adds a row; columns are name, value pairs.
        /// </summary>
        public ReplyXml Row(params string[] columns)
        {
            KeyValuePair<string, string>[] row = new KeyValuePair<string, string>[columns.Length / 2];
            for (int i = 0; i < row.Length; i++)
                row[i] = new KeyValuePair<string, string>(columns[2 * i], columns[2 * i + 1] ?? "");
            rows.Add(row);
            return this;
        }

        public static string Result(int code, params string[] more)
        {
            string[] columns = new string[2 + more.Length];
            columns[0] = "Result";
            columns[1] = code.ToString();
            Array.Copy(more, 0, columns, 2, more.Length);
            return new ReplyXml().Row(columns).ToString();
        }

        public static string Date(DateTime? date)
        {
            return date == null ? "" : date.Value.ToString("o");
        }

        public static string Bool(bool value)
        {
            return value ? "true" : "false";
        }

        /// <summary>
        /// Carriage returns are written as character references so that values (a configuration
        /// text) come back exactly as stored.
        /// </summary>
        public override string ToString()
        {
            XmlWriterSettings settings = new XmlWriterSettings
            {
                OmitXmlDeclaration = true,
                NewLineHandling = NewLineHandling.Entitize,
                Indent = false
            };
            using (StringWriter text = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(text, settings))
                {
                    writer.WriteStartElement("results");
                    foreach (KeyValuePair<string, string>[] row in rows)
                    {
                        writer.WriteStartElement("row");
                        foreach (KeyValuePair<string, string> column in row)
                            writer.WriteElementString(column.Key, column.Value);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                return text.ToString();
            }
        }
    }
}
