/*
 * Reads and writes comma-separated rows, one line at a time. CsvRow is a list of strings that also
 * keeps, in LineText, the raw text of the last line written or read. The writer quotes any field
 * that contains a comma or a double quote and doubles the quotes inside it. The reader undoes that
 * quoting and refills the caller's row in place.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;

namespace ReadWriteCsv
{
    /// <summary>
    /// CsvRow.
    /// </summary>
    public class CsvRow : List<string>
    {
        public string LineText { get; set; }
    }

    public class CsvFileWriter : StreamWriter
    {
        public CsvFileWriter(Stream stream) 
            : base(stream)
        {
        }

        public CsvFileWriter(string filename, bool append = false) 
            : base(filename, append)
        {
        }
        
        /// <summary>
        /// Writes a single row to a CSV file.
        /// </summary>
        /// <param name="row">The row to be written</param>
        public void WriteRow(CsvRow row)
        {
            StringBuilder builder = new StringBuilder ();
            bool firstColumn = true;
            foreach (string value in row)
            {
                // Add separator if this isn't the first value
                if (!firstColumn) {
					builder.Append (',');
				}
                // Implement special handling for values that contain comma or quote
                // Enclose in quotes and double up any double quotes
                if (value.IndexOfAny (new char[] { '"', ',' }) != -1) {
					// Example: the fields a, b,c and say "hi" are written as a,"b,c","say ""hi""".
					builder.AppendFormat ("\"{0}\"", value.Replace ("\"", "\"\""));
				} else {					
					builder.Append (value);
				}
				firstColumn = false;
            }
            row.LineText = builder.ToString ();

            WriteLine (row.LineText);
        }
    }

    public class CsvFileReader : StreamReader
    {
        public CsvFileReader(Stream stream) 
            : base(stream)
        {
        }

        public CsvFileReader(string filename) 
            : base(filename)
        {
        }

        /// <summary>
        /// Reads a row of data from a CSV file.
        /// </summary>
        /// <param name="row">The row to be read</param>
        public bool ReadRow (CsvRow row)
		{
			row.LineText = ReadLine ();

            // A blank line returns false, just like the end of the stream, and the row keeps its
            // old fields.
            if (string.IsNullOrEmpty(row.LineText)) {
				return false;
			}

			int pos = 0;
			// Counts the fields parsed so far; it is also the index of the next slot in row to
			// overwrite.
			int rows = 0;

			while (pos < row.LineText.Length) {
				string value;

				// Special handling for quoted field
				if (row.LineText [pos] == '"') {
					// Skip initial quote
					pos++;

					// Parse quoted value
					int start = pos;
					while (pos < row.LineText.Length) {
						// Test for quote character
						if (row.LineText [pos] == '"') {
							// Found one
							pos++;

							// If two quotes together, keep one
							// Otherwise, indicates end of value
							if (pos >= row.LineText.Length || row.LineText [pos] != '"') {
								// Steps back so pos rests on the closing quote, which keeps it out
								// of the substring below.
								pos--;
								break;
							}
						}
						pos++;
					}
					value = row.LineText.Substring (start, pos - start);
					// Collapses doubled quotes, so "say ""hi""" reads as say "hi".
					value = value.Replace ("\"\"", "\"");
				} else {
					// Parse unquoted value
					int start = pos;
					while (pos < row.LineText.Length && row.LineText [pos] != ',') {
						pos++;
					}
					value = row.LineText.Substring (start, pos - start);
				}

				// Add field to list
				if (rows < row.Count) {
					row [rows] = value;
				} else {
					row.Add (value);
				}
				rows++;

				// Eat up to and including next comma
				while (pos < row.LineText.Length && row.LineText [pos] != ',') {
					pos++;
				}
				// For a line that ends in a comma, pos ends up at the end here, so the empty last
				// field is added here.
				if (pos < row.LineText.Length) {
					pos++;
					if (pos == row.LineText.Length) {
						if (rows < row.Count) {
							row [rows] = string.Empty;
						} else {
							row.Add (string.Empty);
						}
						rows++;
					}
				}
			}

			// Delete any unused items
			while (row.Count > rows) {
				row.RemoveAt (rows);
			}

			// Return true if any columns read
			return (row.Count > 0);
        }
    }
}
