/*
 * Holds one search hit's path and category and renders it as an XML file element, with the path
 * HTML-encoded.
 */
using System.Net;

namespace CalsaRix
{
    internal class FileResult
    {
        private const string endLine = "\r\n";
        private string m_category;
        private string m_path;

        public FileResult()
        {
            m_category = "";
            m_path = "";
        }

        /// <summary>
        /// Overwrites both values; the constructor starts them as empty strings.
        /// </summary>
        public void Add(string path, string category)
        {
            m_path = path;
            m_category = category;
        }

        public string output()
        {
            // Only the path is HTML-encoded; the category goes into the attribute as given.
            string output = "<file category=\"" + m_category + "\">" + endLine;
            output += "<fileName>" + WebUtility.HtmlEncode(m_path) + "</fileName>" + endLine;
            output += "</file>" + endLine;
            return output;
        }
    }
}
