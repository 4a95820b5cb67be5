/*
 * Runs the feature receiver against in-memory galleries and checks what activation does to the
 * master page. It also checks which files deactivation deletes, and that the receiver leaves the
 * site and root web usable afterwards.
 */
using Microsoft.SharePoint;
using OnePlaceMail_Content_Type_and_Columns.Features.Feature1;
using Xunit;

public class Feature1EventReceiverTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test starts with empty galleries.
    /// </summary>
    readonly SPSite site = new SPSite();
    readonly SPFeatureReceiverProperties properties;
    readonly SPList masterPages;
    readonly SPList templates;

    public Feature1EventReceiverTests()
    {
        // The receiver finds the site collection through the feature's Parent, so it must be this
        // site.
        properties = new SPFeatureReceiverProperties { Feature = new SPFeature { Parent = site } };
        masterPages = site.GetCatalog(SPListTemplateType.MasterPageCatalog);
        templates = site.GetCatalog(SPListTemplateType.ListTemplateCatalog);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ActivationChecksInPublishesAndApprovesMasterPage(bool contentApproval)
    {
        // Approval must be set before adding the file, because AddFile decides moderation
        // information at creation.
        masterPages.EnableModeration = contentApproval;
        SPListItem master = masterPages.RootFolder.Files.Add("OnePlaceMail.master", new byte[0]).Item;

        new Feature1EventReceiver().FeatureActivated(properties);

        Assert.Equal(SPFileLevel.Published, master.Level);
        // Without approval, ModerationInformation is null, so ?. gives null. The comparison is
        // then false, which matches contentApproval being false.
        Assert.Equal(contentApproval, master.ModerationInformation?.Status == SPModerationStatusType.Approved);
    }

    [Fact]
    public void ActivationWithoutMasterPageCompletes()
    {
        SPListItem other = masterPages.RootFolder.Files.Add("seattle.master", new byte[0]).Item;

        new Feature1EventReceiver().FeatureActivated(properties);

        // A master page of another name stays checked out, so activation touches only the
        // feature's own file and does not fail when that file is missing.
        Assert.Equal(SPFileLevel.Checkout, other.Level);
    }

    [Fact]
    public void SiteAndRootWebStayOpenForSharePoint()
    {
        masterPages.RootFolder.Files.Add("OnePlaceMail.master", new byte[0]);
        Feature1EventReceiver receiver = new Feature1EventReceiver();

        // The stub's site and web throw ObjectDisposedException once disposed. These calls
        // therefore fail if the receiver disposed them.
        receiver.FeatureActivated(properties);
        Assert.NotNull(site.RootWeb.GetFile("_catalogs/masterpage/OnePlaceMail.master"));
        receiver.FeatureDeactivating(properties);
        // A count of 0 shows deactivation deleted the feature's master page from the gallery.
        Assert.Equal(0, site.GetCatalog(SPListTemplateType.MasterPageCatalog).Items.Count);
    }

    [Fact]
    public void DeactivationDeletesOnlyTheFeaturesFiles()
    {
        masterPages.RootFolder.Files.Add("OnePlaceMail.master", new byte[0]);
        masterPages.RootFolder.Files.Add("seattle.master", new byte[0]);
        templates.RootFolder.Files.Add("FenleriaOnePlaceMailEmailLibrary.stp", new byte[0]);
        templates.RootFolder.Files.Add("Projects.stp", new byte[0]);

        new Feature1EventReceiver().FeatureDeactivating(properties);

        // One item is left in each gallery, and it is the file of another name.
        Assert.Equal(1, masterPages.Items.Count);
        Assert.Equal("seattle.master", masterPages.Items[0].File.Name);
        Assert.Equal(1, templates.Items.Count);
        Assert.Equal("Projects.stp", templates.Items[0].File.Name);
    }
}
