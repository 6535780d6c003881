// Stand-in for the outside CSV library that the plug-in reads reports with; it has only the
// members that the plug-in calls and hands the CSV parsing on to the CsvHelper package.
using System;
using System.Globalization;
using System.IO;
using CsvHelper;

namespace Nonlinear.Atlanta.CsvParse
{
    /// <summary>
    /// What a record with fewer fields than the header is taken for.
    /// </summary>
    public enum MissingFieldAction
    {
        ParseError
    }

    /// <summary>
    /// What is done with a parse error.
    /// </summary>
    public enum ParseErrorAction
    {
        ThrowException,
        RaiseEvent
    }

    /// <summary>
    /// Carries the parse error to the handlers of <see cref="CsvReader.ParseError"/>.
    /// </summary>
    public class ParseErrorEventArgs : EventArgs
    {
        public ParseErrorEventArgs(Exception error)
        {
            Error = error;
        }

        public Exception Error { get; }
    }

    /// <summary>
    /// Reads CSV records one after another; with headers, the first record is read as the header
    /// when a column or a record is first asked for.
    /// </summary>
    public sealed class CsvReader : IDisposable
    {
        readonly CsvParser parser;
        readonly bool hasHeaders;
        string[] headers;
        string[] fields;

        public CsvReader(TextReader reader, bool hasHeaders)
        {
            parser = new CsvParser(reader, CultureInfo.InvariantCulture);
            this.hasHeaders = hasHeaders;
        }

        public MissingFieldAction MissingFieldAction { get; set; }

        public ParseErrorAction DefaultParseErrorAction { get; set; }

        public event EventHandler<ParseErrorEventArgs> ParseError;

        public string this[int field] => fields[field];

        /// <summary>
        /// Returns -1 when the header has no such column.
        /// </summary>
        public int GetFieldIndex(string header)
        {
            return Array.IndexOf(Headers, header);
        }

        /// <summary>
        /// Moves to the next record that parses; returns false at the end of the text.
        /// </summary>
        public bool ReadNextRecord()
        {
            var headerCount = Headers.Length;
            string[] record;
            while ((record = ReadRecord()) != null)
            {
                if (record.Length >= headerCount)
                {
                    fields = record;
                    return true;
                }
                OnParseError(new InvalidDataException(string.Format(CultureInfo.InvariantCulture,
                    "Record {0} has {1} fields where the header has {2}.", parser.Row, record.Length, headerCount)));
            }
            return false;
        }

        string[] Headers
        {
            get
            {
                if (headers == null)
                {
                    headers = (hasHeaders ? ReadRecord() : null) ?? new string[0];
                }
                return headers;
            }
        }

        /// <summary>
        /// Returns null at the end of the text; bad data that CsvHelper reports is a parse error.
        /// </summary>
        string[] ReadRecord()
        {
            while (true)
            {
                try
                {
                    return parser.Read() ? parser.Record : null;
                }
                catch (CsvHelperException exception)
                {
                    OnParseError(exception);
                }
            }
        }

        void OnParseError(Exception error)
        {
            var handler = ParseError;
            if (DefaultParseErrorAction != ParseErrorAction.RaiseEvent || handler == null)
            {
                throw error;
            }
            handler(this, new ParseErrorEventArgs(error));
        }

        public void Dispose()
        {
            parser.Dispose();
        }
    }
}
