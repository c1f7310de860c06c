using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ZENBENOR.Shared.Functions
{
    /// <summary>
    /// A CSV builder to help with the output of CSV data from an aggregate source
    /// e.g. Entity framework or similar
    /// </summary>
    public class CSVBuilder
    {
        /// <summary>
        /// Rows build up in order; headers are inserted ahead of them later.
        /// </summary>
        private StringBuilder output { get; set; } = new StringBuilder();

        /// <summary>
        /// Clear the current content
        /// </summary>
        /// <returns></returns>
        public CSVBuilder Clear()
        {
            output = new StringBuilder();
            return this;
        }

        /// <summary>
        /// Add one row of data
        /// </summary>
        /// <param name="data">Item(s) to add to the row</param>
        /// <returns>This</returns>
        public CSVBuilder AddRow(params string[] data)
        {
            output.AppendLine(String.Join(',', data.Select(Quote)));
            return this; 
        }

        /// <summary>
        /// A value holding a comma, quote or line break is put in quotes, its quotes doubled.
        /// </summary>
        public static string Quote(string value) => value != null && value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0 ? $"\"{value.Replace("\"", "\"\"")}\"" : value;

        /// <summary>
        /// Overload to add multiple rows from a list
        /// </summary>
        /// <param name="items">Item(s) to add</param>
        /// <returns>This</returns>
        public CSVBuilder AddRows(IEnumerable<string> items)
        {
            foreach (string item in items)
            {
                output.Append(item);
                // Uses a bare "\n", while AddRow uses the platform line ending.
                output.Append("\n");
            }
            return this;
        }

        /// <summary>
        /// Add a set of headers at the top of the file
        /// </summary>
        /// <param name="headers">Set of 'headers' for the sheet</param>
        /// <returns>This</returns>
        public CSVBuilder AddHeaders(params string[] headers)
        {
            // Inserts at the start, so it can be called after the rows; calling it twice puts the
            // later headers above the earlier ones.
            output.Insert(0, String.Join(',', headers) + "\n");
            return this;
        }

        /// <summary>
        /// Build the CSV into a byte array ready for output
        /// </summary>
        /// <returns>Byte array</returns>
        public byte[] Build()
        {
            byte[] memArray = null;
            using (var stream = new MemoryStream())
            using (TextWriter textWriter = new StreamWriter(stream))
            {
                // StreamWriter's default encoding is UTF-8 with no byte order mark.
                textWriter.Write(output.ToString());
                textWriter.Flush();
                stream.Position = 0;
                // ToArray returns the whole buffer, so the position reset does not change the
                // result.
                memArray = stream.ToArray();
            }

            return memArray;
        }
    }
}
