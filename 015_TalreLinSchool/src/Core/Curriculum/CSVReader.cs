/*
 * Parses semicolon-separated text into a fixed rectangular grid of strings addressed by line and
 * column, and checks chosen cells of a line for emptiness. Any failure while parsing is raised as
 * a ParsingException that names the file.
 */
namespace TalreLin.School.Core.Curriculum
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using JetBrains.Annotations;

    using UnityEngine.Assertions;

    public class CSVReader
    {
        public readonly string fileName;

        private string[,] parsed;

        public int Lines => parsed.GetLength(0);
        public int Columns => parsed.GetLength(1);

        public CSVReader(string fileContent, string fileName)
        {
            this.fileName = fileName;
            try
            {
                Parse(fileContent);
            }
            catch (Exception e)
            {
                // Keeps the parser's exception as the inner one and adds the file name and the
                // full content to the message.
                throw new ParsingException("'" + fileName + "' with: " + fileContent, e);
            }
        }

        public string this[int line, int column] => parsed[line, column];

        public bool CheckEmptyCellInLine(int line, IEnumerable<int> _columns)
        {
            if (line >= parsed.GetLength(0))
            {
                throw new ParsingException(string.Format("Line {0} does not exist in CSVReader created from \"{1}\"", line, fileName));
            }

            foreach (var column in _columns)
            {
                if (parsed[line, column] == null)
                {
                    // A null cell means the line had fewer separators than the first row, so this
                    // column was never filled.
                    throw new ParsingException(fileName + " (Check invisible \n in LDSessions.ods:activity_list");
                }

                if (parsed[line, column].Length == 0)
                {
                    // Returns on the first empty cell; cells after it are not checked for null.
                    return true;
                }
            }

            return false;
        }

        private void Parse(string _fileContent)
        {
            var columnSeparator = ';';
            // RemoveEmptyEntries drops blank lines and treats a CRLF pair as one break, so line
            // indices count only non-empty rows.
            var fileRows = _fileContent.Split(new char[]{'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);
            if (fileRows.Length == 0)
            {
                parsed = new string[0, 0];
                return;
            }

            // The width comes from the first row only: "a;b;c" gives 3 columns, and a later row
            // "x;y" leaves its third cell null. No quoting is handled, so a semicolon inside a
            // value always splits it.
            parsed = new string[fileRows.Length, fileRows[0].Count(c => c == columnSeparator) + 1];
            for (var i = 0; i < fileRows.Length; i++)
            {
                var values = fileRows[i].Split(new[]{columnSeparator});
                for (var j = 0; j < values.Length; j++)
                {
                    parsed[i, j] = values[j];
                }
            }
        }
    }

    public class ParsingException : Exception
    {
        public ParsingException([NotNull] string message) :
        base("Parsing Exception: " + message)
        {
        }

        public ParsingException([NotNull] string message, Exception inner) :
        base("Parsing Exception: " + message, inner)
        {
        }
    }
}
