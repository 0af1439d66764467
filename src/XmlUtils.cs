using System;
using System.Text;

namespace Connect.Utils
{
    /// <summary>
    /// The class for xml utils.
    /// </summary>
    public static class XmlUtils
    {
        /// <summary>
        /// Remove BOM from the xml text.
        /// </summary>
        /// <param name="xmlText">The xml text to be removed BOM.</param>
        /// <returns>xml string without wasted BOM string.</returns>
        public static string RemoveXmlHidenChars(string xmlText)
        {
            // The UTF-8 preamble decodes to the single character U+FEFF. The ordinal compare keeps
            // culture rules from ignoring it, and only one leading BOM is removed.
            string BOMMarkUtf8 = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());
            if (!xmlText.StartsWith(BOMMarkUtf8, StringComparison.Ordinal))
            {
                return xmlText;
            }

            return xmlText.Remove(0, BOMMarkUtf8.Length);
        }
    }
}
