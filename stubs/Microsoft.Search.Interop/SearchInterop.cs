// Stand-in for Microsoft.Search.Interop, the Windows Search COM interop, which no package registry
// serves. It holds only what CalsaRix's EvritraSearchLib calls. It does not talk to Windows Search:
// the crawl scope manager keeps the roots and user scope rules it is given, and the query helper's
// ConnectionString names the Windows Search OLE DB provider, which does the searching on Windows.
using System.Collections.Generic;

namespace Microsoft.Search.Interop
{
    public interface CSearchManager
    {
        CSearchCatalogManager GetCatalog(string pszCatalog);
    }

    public class CSearchManagerClass : CSearchManager
    {
        public CSearchCatalogManager GetCatalog(string pszCatalog)
        {
            return new CSearchCatalogManager();
        }
    }

    public class CSearchCatalogManager
    {
        private readonly CSearchCrawlScopeManager mScopeManager = new CSearchCrawlScopeManager();

        public CSearchQueryHelper GetQueryHelper()
        {
            return new CSearchQueryHelper();
        }

        public CSearchCrawlScopeManager GetCrawlScopeManager()
        {
            return mScopeManager;
        }
    }

    public class CSearchQueryHelper
    {
        public int QueryMaxResults { get; set; }

        public string ConnectionString
        {
            get { return "Provider=Search.CollatorDSO;Extended Properties='Application=Windows';"; }
        }
    }

    public class CSearchCrawlScopeManager
    {
        public readonly List<CSearchRoot> Roots = new List<CSearchRoot>();
        public readonly List<string> UserScopeRules = new List<string>();

        public void AddRoot(CSearchRoot root)
        {
            Roots.Add(root);
        }

        public void AddUserScopeRule(string pszUrl, int fInclude, int fOverrideChildren, int fFollowFlags)
        {
            UserScopeRules.Add(pszUrl);
        }

        public void SaveAll()
        {
            // Nothing to persist: the roots and rules live only in this object.
        }
    }

    public interface CSearchRoot
    {
        string RootURL { get; set; }
    }

    public class CSearchRootClass : CSearchRoot
    {
        public string RootURL { get; set; }
    }
}
