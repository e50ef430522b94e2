#region Using directives

using System;
using System.Resources;

#endregion

namespace DataDynamics.ActiveReports.Converter
{
    /// <summary>
    /// The package's string table.
    /// </summary>
    internal class Globals
    {
        private static ResourceManager strings = new ResourceManager("DataDynamics.ActiveReports.Converter.Strings", typeof(Globals).Assembly);

        /// <summary>
        /// The text of name in the string table, or defaultText when the table has none.
        /// </summary>
        public static string GetString(string name, string defaultText)
        {
            string text = strings.GetString(name);
            if (text == null)
                return defaultText;
            return text;
        }
    }
}
