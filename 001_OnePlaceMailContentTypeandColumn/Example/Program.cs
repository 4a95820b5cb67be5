// Does SharePoint's part for the feature receiver: builds a site collection in the SharePoint
// stand-in, activates the feature on it, then deactivates it, and prints the galleries' state.
using System;
using Microsoft.SharePoint;
using OnePlaceMail_Content_Type_and_Columns.Features.Feature1;

/// <summary>
/// Sets up a master page gallery with content approval and a list template gallery. Each gallery
/// gets the feature's own file and one file of another name. It then prints the feature master
/// page's level and approval status before and after activation, and lists what the galleries still
/// hold after deactivation.
/// </summary>
static class Program
{
    static void Main()
    {
        SPSite site = new SPSite();
        SPList masterPages = site.GetCatalog(SPListTemplateType.MasterPageCatalog);
        SPList templates = site.GetCatalog(SPListTemplateType.ListTemplateCatalog);
        // With approval on, a new file gets moderation information; without it that is null and
        // the status reads below would throw.
        masterPages.EnableModeration = true;
        // The item is kept because its Level and status change in place; it starts as Checkout and
        // Draft.
        SPListItem master = masterPages.RootFolder.Files.Add("OnePlaceMail.master", new byte[0]).Item;
        masterPages.RootFolder.Files.Add("seattle.master", new byte[0]);
        templates.RootFolder.Files.Add("FenleriaOnePlaceMailEmailLibrary.stp", new byte[0]);
        templates.RootFolder.Files.Add("Projects.stp", new byte[0]);
        // The receiver reaches the site collection only through the feature's Parent.
        SPFeatureReceiverProperties properties = new SPFeatureReceiverProperties { Feature = new SPFeature { Parent = site } };
        Feature1EventReceiver receiver = new Feature1EventReceiver();

        Console.WriteLine("Before activation, {0}: {1}, {2}", master.File.Url, master.Level, master.ModerationInformation.Status);
        receiver.FeatureActivated(properties);
        Console.WriteLine("After activation, {0}: {1}, {2}", master.File.Url, master.Level, master.ModerationInformation.Status);
        receiver.FeatureDeactivating(properties);
        Console.WriteLine("After deactivation, the galleries hold:");
        foreach (SPList gallery in new[] { masterPages, templates })
        {
            // Items gives a fresh copy of the list's items on each read, so this reflects the
            // deletions.
            for (int index = 0; index < gallery.Items.Count; index++)
            {
                Console.WriteLine("  " + gallery.Items[index].File.Url);
            }
        }
    }
}
