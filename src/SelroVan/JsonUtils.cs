using System;

namespace SelroVan
{
    /// <summary>
    /// Provides JSON utilities
    /// </summary>
    public static class JsonUtils
    {
        /// <summary>
        /// Escapes passed JSON string.
        /// Must be used to encode all strings to valid JSON
        /// </summary>
        public static String JsonEscape(String str) {
            // The backslash is escaped first so the backslashes added by later replacements are
            // not doubled. Other control characters below 0x20 are not escaped, and a null str
            // throws.
            return str.Replace("\\", "\\\\").
                Replace("\b", "\\b").
                Replace("\f", "\\f").
                Replace("\n", "\\n").
                Replace("\r", "\\r").
                Replace("\t", "\\t").
                Replace("\"", "\\\"").
                Replace("\t", "\\t");
        }

        /// <summary>
        /// Escapes passed string nad makes it valid JSON string by quoting it with "
        /// </summary>
        public static String JsonEscapeAndQuote(String str)
        {
            return "\"" + JsonEscape(str) + "\"";
        }
        /// <summary>
        /// Escapes string representation of passed object nad makes it valid JSON string by quoting it with "
        /// </summary>
        public static String JsonEscapeAndQuote(Object obj)
        {
            // A null obj throws when ToString is called.
            return "\"" + JsonEscape(obj.ToString()) + "\"";
        }
    }


}
