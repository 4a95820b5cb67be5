// Stand-in for SharePoint's site collection and site (Microsoft.SharePoint), held in memory: a
// site collection with a master page gallery and a list template gallery. A disposed site or web
// throws when it is used.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint
{
    public enum SPListTemplateType
    {
        MasterPageCatalog,
        ListTemplateCatalog
    }

    public class SPSite : IDisposable
    {
        readonly Dictionary<SPListTemplateType, SPDocumentLibrary> catalogs = new Dictionary<SPListTemplateType, SPDocumentLibrary>
        {
            { SPListTemplateType.MasterPageCatalog, new SPDocumentLibrary("_catalogs/masterpage") },
            { SPListTemplateType.ListTemplateCatalog, new SPDocumentLibrary("_catalogs/lt") }
        };
        bool disposed;

        public SPSite()
        {
            RootWeb = new SPWeb(this);
        }

        public SPWeb RootWeb { get; }

        public SPList GetCatalog(SPListTemplateType typeCatalog)
        {
            if (disposed) throw new ObjectDisposedException("SPSite");
            return catalogs[typeCatalog];
        }

        internal IEnumerable<SPListItem> AllItems()
        {
            return catalogs.Values.SelectMany(list => list.AllItems);
        }

        public void Dispose()
        {
            disposed = true;
        }
    }

    public class SPWeb : IDisposable
    {
        readonly SPSite site;
        bool disposed;

        internal SPWeb(SPSite site)
        {
            this.site = site;
        }

        // The file at this site-relative URL, or null when there is none
        public SPFile GetFile(string strUrl)
        {
            if (disposed) throw new ObjectDisposedException("SPWeb");
            return site.AllItems().Select(item => item.File).FirstOrDefault(file => file.Url == strUrl);
        }

        public void Dispose()
        {
            disposed = true;
        }
    }
}
