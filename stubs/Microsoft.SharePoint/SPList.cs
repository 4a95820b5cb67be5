// Stand-in for SharePoint's lists, folders, queries and item collections (Microsoft.SharePoint),
// held in memory.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// Holds items in memory: each item collection is a copy of the items it selects, and
    /// DeleteItemById removes from both that copy and the list.
    /// </summary>
    public class SPList
    {
        internal readonly List<SPListItem> AllItems = new List<SPListItem>();
        int lastId;

        internal SPList(string url)
        {
            RootFolder = new SPFolder(this, url);
        }

        public SPFolder RootFolder { get; }

        // Content approval
        public bool EnableModeration { get; set; }

        public SPListItemCollection Items
        {
            get { return new SPListItemCollection(AllItems, AllItems); }
        }

        // Selects by the <Eq> on FileLeafRef, the file's name, in the query's CAML
        public SPListItemCollection GetItems(SPQuery query)
        {
            XElement eq = XElement.Parse(query.Query).Descendants("Eq")
                .Single(e => (string)e.Element("FieldRef").Attribute("Name") == "FileLeafRef");
            return new SPListItemCollection(AllItems, AllItems.Where(item => item.File.Name == (string)eq.Element("Value")));
        }

        // A new file starts checked out, and as a draft where the list has content approval
        internal SPFile AddFile(SPFolder folder, string name)
        {
            SPListItem item = new SPListItem(++lastId, EnableModeration ? new SPModerationInformation { Status = SPModerationStatusType.Draft } : null);
            item.File = new SPFile(item, name, folder.Url + "/" + name);
            AllItems.Add(item);
            return item.File;
        }
    }

    public class SPDocumentLibrary : SPList
    {
        internal SPDocumentLibrary(string url) : base(url)
        {
        }
    }

    public class SPFolder
    {
        internal SPFolder(SPList list, string url)
        {
            Url = url;
            Files = new SPFileCollection(list, this);
        }

        public string Url { get; }

        public SPFileCollection Files { get; }
    }

    public class SPFileCollection
    {
        readonly SPList list;
        readonly SPFolder folder;

        internal SPFileCollection(SPList list, SPFolder folder)
        {
            this.list = list;
            this.folder = folder;
        }

        public SPFile Add(string urlOfFile, byte[] file)
        {
            // The content bytes are ignored here, unlike SharePoint, which stores them as the
            // file's content.
            return list.AddFile(folder, urlOfFile);
        }
    }

    public class SPQuery
    {
        // CAML
        public string Query { get; set; }
    }

    public class SPListItemCollection
    {
        readonly List<SPListItem> listItems;
        readonly List<SPListItem> items;

        internal SPListItemCollection(List<SPListItem> listItems, IEnumerable<SPListItem> items)
        {
            this.listItems = listItems;
            this.items = items.ToList();
        }

        public int Count
        {
            get { return items.Count; }
        }

        public SPListItem this[int index]
        {
            get { return items[index]; }
        }

        // Deletes the item from the list
        public void DeleteItemById(int id)
        {
            listItems.RemoveAll(item => item.ID == id);
            items.RemoveAll(item => item.ID == id);
        }
    }
}
