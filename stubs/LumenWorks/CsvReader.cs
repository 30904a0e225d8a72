// Stand-in for LumenWorks.Framework.IO.Csv's CsvReader (LumenWorks CSV): reads records through the CsvHelper package.
using System;
using System.Globalization;
using System.IO;
using CsvHelper;
using CsvHelper.Configuration;

namespace LumenWorks.Framework.IO.Csv
{
    [Flags]
    public enum ValueTrimmingOptions
    {
        None = 0,
        UnquotedOnly = 1,
        QuotedOnly = 2,
        All = UnquotedOnly | QuotedOnly
    }

    public class CsvReader : IDisposable
    {
        private readonly CsvParser parser;
        private readonly bool hasHeaders;
        private string[] headers;
        private string[] record;
        private int fieldCount = -1;
        private string[] pending;
        private bool initialized;

        public CsvReader(TextReader reader, bool hasHeaders)
            : this(reader, hasHeaders, ',', '"', '"', '#', ValueTrimmingOptions.UnquotedOnly)
        {
        }

        public CsvReader(TextReader reader, bool hasHeaders, char delimiter)
            : this(reader, hasHeaders, delimiter, '"', '"', '#', ValueTrimmingOptions.UnquotedOnly)
        {
        }

        public CsvReader(TextReader reader, bool hasHeaders, char delimiter, char quote, char escape, char comment, ValueTrimmingOptions trimmingOptions)
        {
            TrimOptions trim = TrimOptions.None;
            if ((trimmingOptions & ValueTrimmingOptions.UnquotedOnly) != 0)
            {
                trim |= TrimOptions.Trim;
            }
            if ((trimmingOptions & ValueTrimmingOptions.QuotedOnly) != 0)
            {
                trim |= TrimOptions.InsideQuotes;
            }
            CsvConfiguration config = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                Delimiter = delimiter.ToString(),
                Quote = quote,
                Escape = escape,
                AllowComments = comment != '\0',
                Comment = comment == '\0' ? '#' : comment,
                TrimOptions = trim,
                BadDataFound = null,
                MissingFieldFound = null,
                IgnoreBlankLines = true
            };
            parser = new CsvParser(reader, config);
            this.hasHeaders = hasHeaders;
        }

        public int FieldCount
        {
            get
            {
                EnsureInitialized();
                return fieldCount;
            }
        }

        public string this[int field]
        {
            get
            {
                if (record == null)
                {
                    throw new InvalidOperationException("No current record.");
                }
                if (field < 0 || field >= fieldCount)
                {
                    throw new ArgumentOutOfRangeException(nameof(field));
                }
                return field < record.Length ? record[field] : string.Empty;
            }
        }

        public string this[string field]
        {
            get
            {
                int index = GetFieldIndex(field);
                if (index < 0)
                {
                    throw new ArgumentException("Unknown field header: " + field);
                }
                return this[index];
            }
        }

        public string[] GetFieldHeaders()
        {
            EnsureInitialized();
            return headers == null ? new string[0] : (string[])headers.Clone();
        }

        private int GetFieldIndex(string header)
        {
            EnsureInitialized();
            return headers == null ? -1 : Array.IndexOf(headers, header);
        }

        public bool ReadNextRecord()
        {
            EnsureInitialized();
            if (pending != null)
            {
                record = pending;
                pending = null;
                return true;
            }
            if (!parser.Read())
            {
                record = null;
                return false;
            }
            record = parser.Record;
            return true;
        }

        private void EnsureInitialized()
        {
            if (initialized)
            {
                return;
            }
            initialized = true;
            if (!parser.Read())
            {
                fieldCount = 0;
                return;
            }
            string[] first = parser.Record;
            fieldCount = first.Length;
            if (hasHeaders)
            {
                headers = first;
            }
            else
            {
                pending = first;
            }
        }

        public void Dispose()
        {
            parser.Dispose();
        }
    }
}
