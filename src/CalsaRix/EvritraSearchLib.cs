/*
 * Searches the Windows Search index (the SystemIndex catalog) for files in a fixed set of user
 * folders whose display or parsing name starts with a query, and returns the hits as paged XML
 * text. The constructor opens the catalog and adds both Start Menu folders to the crawl scope.
 * Search runs doFileSearch once per folder; each run appends to the shared files list, and Search
 * then writes the first page. Next writes later pages from the same list, using currentCount as
 * its cursor. LaunchMoreResults opens the shell's own search window for the last query.
 */
using System;
using System.Collections;
using Microsoft.Search.Interop;
using System.Diagnostics;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Text;
using EvritraLogLibrary;

namespace CalsaRix
{
    public class EvritraSearchLib
    {
        private const string endLine = "\r\n";
        private const string mainHeader = "<searchResults>";
        private const string mainFooter = "</searchResults>";
        private const string itemHeader = "<items>";
        private const string itemFooter = "</items>";
        private const string fileHeader = "<file>";
        private const string fileFooter = "</file>";
        private const string fileNameHeader = "<fileName>";
        private const string fileNameFooter = "</fileName>";
        private const string pathHeader = "<path>";
        private const string pathFooter = "</path>";
        private const string nameHeader = "<name>";
        private const string nameFooter = "</name>";

        private string myDocumentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        private string commonDocuments = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments);
        private string myVideos = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyVideos);
        private string commonVideos = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        private string myPictures = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
        private string commonPictures = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments);
        private string myMusic = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyMusic);
        private string myStartMenu = System.Environment.GetFolderPath(System.Environment.SpecialFolder.StartMenu);
        private string commonStartMenu = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonStartMenu);
        private string desktop = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);

        private int m_maxResults = 8;  //set the max results a bit small for testing senario, we could adjust to a 
                                       //bigger number;
        private const int maxRows = 300;
        private string m_query = "";
        /// <summary>
        /// Index of the next entry in files to output. Search resets it and advances it across the
        /// first page, and Next carries on from it.
        /// </summary>
        private int currentCount;
        
        /// <summary>
        /// Filled by doFileSearch in the order Search calls it, so Start Menu hits come before
        /// documents, videos, pictures and music on the pages.
        /// </summary>
        private ArrayList files;
        private CSearchQueryHelper queryHelper;
        private CSearchCatalogManager catalogManager;
        private CSearchCrawlScopeManager scoManager;

        /// <summary>
        /// Opens the SystemIndex catalog and its query helper, then registers both Start Menu
        /// folders as crawl roots and saves the scope change.
        /// </summary>
        public EvritraSearchLib()
        {
            LogUtils.StartLog();
            CSearchManager manager = new CSearchManagerClass();
            catalogManager = manager.GetCatalog("SystemIndex");

            queryHelper = catalogManager.GetQueryHelper();
            queryHelper.QueryMaxResults = maxRows;
            scoManager = catalogManager.GetCrawlScopeManager();

            addRoot(myStartMenu);
            addRoot(commonStartMenu);
            scoManager.SaveAll();
        }

        /// <summary>
        /// Converts the folder path to a file URI and adds it both as a crawl root and as a user
        /// scope rule; the constructor persists these with SaveAll.
        /// </summary>
        private void addRoot(String root)
        {
            // add folders to be indexed
            String url = new Uri(root).ToString();
            CSearchRoot newRoot = new CSearchRootClass();
            newRoot.RootURL = url;
            scoManager.AddRoot(newRoot);
            scoManager.AddUserScopeRule(url, 1, 1, 2);
        }

        /// <summary>
        /// Clears the previous results, refills them from every folder, and returns the first page
        /// of at most maxResults file elements.
        /// </summary>
        public string Search(string query, int maxResults)
        {
            m_query = query;
            string ret = mainHeader + endLine;
            m_maxResults = maxResults;
            currentCount = 0;
            files = new ArrayList();
            
            doFileSearch(myStartMenu, "App");
            doFileSearch(commonStartMenu, "App");
            doFileSearch(myDocumentsPath, "Doc");
            doFileSearch(desktop, "Doc");
            doFileSearch(myVideos, "Vid");
            doFileSearch(myPictures, "Pic");
            doFileSearch(myMusic, "Music");

            // With 12 hits and maxResults 5, the header reads count 5 with overflow true; with 3
            // hits it reads count 3 with overflow false.
            if (files.Count > m_maxResults)
            {
                ret += "<items count=\"" + m_maxResults + "\" overflow=\"true\">";
            }
            if (files.Count == m_maxResults)
            {
                ret += "<items count=\"" + m_maxResults + "\" overflow=\"false\">";
            }
            if (files.Count < m_maxResults)
            {
                ret += "<items count=\"" + files.Count + "\" overflow=\"false\">";
            }
            ret += endLine;
            // Outputs entries 0 to maxResults-1 that exist, leaving currentCount at the number
            // written, which is where Next resumes.
            for (int i = 0; i < maxResults; i++)
            {
                if (files.Count > i)
                {
                    ret += ((FileResult)files[i]).output();
                    currentCount ++;
                }
            }
            ret += itemFooter + endLine;
            ret += mainFooter + endLine;
            return ret;
        }
        
        /// <summary>
        /// Must follow Search, which creates files; each call writes the next page of the same
        /// results.
        /// </summary>
        public string Next()
        {
            string ret = mainHeader + endLine;
            // Compares the hits still unsent with the page size: 12 hits, page 5, currentCount 5
            // leaves 7, so the header is count 5 with overflow true; the next call leaves 2,
            // giving count 2 with overflow false.
            if ((files.Count - currentCount) > m_maxResults)
            {
                ret += "<items count=\"" + m_maxResults + "\" overflow=\"true\">";
            }
            if ((files.Count - currentCount) == m_maxResults)
            {
                ret += "<items count=\"" + m_maxResults + "\" overflow=\"false\">";
            }
            if ((files.Count - currentCount) < m_maxResults)
            {
                ret += "<items count=\"" + (files.Count - currentCount) + "\" overflow=\"false\">";
            }
            ret += endLine;
            // Stops writing once the list is exhausted, so later calls return an empty items
            // element with count 0.
            for (int i = 0; i < m_maxResults; i++)
            {
                if (files.Count > currentCount)
                {
                    ret += ((FileResult)files[currentCount]).output();
                    currentCount++;
                }
            }
            ret += itemFooter + endLine;
            ret += mainFooter + endLine;
            return ret;
        }

        /// <summary>
        /// Doubles single and double quotes so the value can sit inside the quoted literals of the
        /// query text; null is returned unchanged.
        /// </summary>
        private static string escapeSqlValue(string value)
        {
            if (value == null)
            {
                return value;
            }
            return value.Replace("'", "''").Replace("\"", "\"\"");
        }

        private void doFileSearch(string searchPath, string category)
        {
            LogUtils.WriteInfo("starting doFileSearch on path {0} and category {1}", searchPath, category);
            CultureInfo culture = System.Globalization.CultureInfo.CurrentUICulture;
            string safeQuery = escapeSqlValue(m_query);
            string safePath = escapeSqlValue(searchPath);
            // Matches a prefix term ("query*") against the display name or parsing name, using the
            // UI culture's LCID for word breaking, and limits hits to items under searchPath.
            string sqlString = "SELECT TOP 300 \"Path\", \"System.ItemNameDisplay\", \"System.ParsingName\" FROM \"SystemIndex\" WHERE " +
            "(CONTAINS(System.ItemNameDisplay,'\"" + safeQuery + "*\"'," + culture.LCID + ") or CONTAINS(System.ParsingName,'\"" + safeQuery + "*\"'," + culture.LCID + "))" +
            " AND scope='file:' AND SCOPE = '" + safePath + "'";
            // Start Menu searches keep only items whose type contains lnk or exe.
            if (category == "App")
            {
                sqlString = sqlString + " AND (Contains(System.ItemType,'lnk') OR Contains(System.ItemType,'exe'))";
            }
            OleDbConnection objConnection = new OleDbConnection(queryHelper.ConnectionString);
            objConnection.Open();
            OleDbCommand objCommand = new OleDbCommand(sqlString, objConnection);
            OleDbDataReader objDataReader = objCommand.ExecuteReader();
            while (objDataReader.Read())
            {
                FileResult newResult = new FileResult();
                String path = objDataReader.GetString(0);
                // Paths come back as URLs; dropping the leading "file:" leaves a file-system path
                // for File.GetAttributes.
                int pos = path.IndexOf("file:");
                if (pos == 0)
                {
                    path = path.Substring(5);
                }
                FileAttributes attrs = File.GetAttributes(path);
                // Hidden files are left out of the results.
                if ((attrs & FileAttributes.Hidden) != FileAttributes.Hidden)
                {
                    newResult.Add(path, category);
                    files.Add(newResult);
                }
            }
            objConnection.Close();
        }

        /// <summary>
        /// Returns without doing anything when no query has been run yet or the last query was
        /// empty.
        /// </summary>
        public void LaunchMoreResults(string title)
        {
            if(m_query == null || m_query == "")
            {
                return;
            }
            string startupPath = System.Environment.CurrentDirectory;
            // The display name is URL-escaped and the query slot holds a placeholder; the location
            // crumbs add the user folders to the search scope.
            string url = "search-ms:displayname=" + Uri.EscapeDataString(title ?? "") + "&crumb=System.Generic.String%3A__searchString__&crumb=location:csc%3A%2F%2F{S-1-5-21-499785213-1467843324-318926837-1002}%2F";
            url += "&crumb=location:" + System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            url += "&crumb=location:" + myMusic;
            url += "&crumb=location:" + myVideos;
            url += "&crumb=location:" + myDocumentsPath;
            url += "&crumb=location:" + myStartMenu;
            url += "&crumb=location:" + commonStartMenu;
            url += "&crumb=location:" + desktop;
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            // Shell execution is needed so the search-ms URL is handed to its registered protocol
            // handler rather than run as a program.
            p.StartInfo.UseShellExecute = true;
            // The placeholder is replaced only after the whole URL is built, with the query
            // URL-escaped.
            string full_url = url.Replace("__searchString__", Uri.EscapeDataString(m_query));
            p.StartInfo.FileName = full_url;
            p.Start();
        }
    }
}
