using System;
using System.Runtime.InteropServices;
using Microsoft.SharePoint;

namespace OnePlaceMail_Content_Type_and_Columns.Features.Feature1
{
	/// <summary>
	/// This class handles events raised during feature activation and deactivation.
	/// </summary>
	/// <remarks>
	/// The GUID attached to this class may be used during packaging and should not be modified.
	/// </remarks>

	[Guid("502bd76a-1397-470e-9010-94b9af802be7")]
	public class Feature1EventReceiver : SPFeatureReceiver
	{
		/// <summary>
		/// The feature is scoped to a site collection, so Parent is an SPSite. Any failure while
		/// preparing the master page is swallowed so activation still completes. SharePoint owns the
		/// site and its root web and goes on using them, so they are not disposed here.
		/// </summary>
		public override void FeatureActivated(SPFeatureReceiverProperties properties)
		{
            SPSite site = (SPSite)properties.Feature.Parent;
            SPWeb rootWeb = site.RootWeb;

            if (site != null)
            {
                try
                {
                    // Get the master page gallery of the top-level site in the site collection. 
                    SPList masterPageGallery = site.GetCatalog(SPListTemplateType.MasterPageCatalog);

                    // Get the master page folder.
                    string masterPagePath = masterPageGallery.RootFolder.Url + "/OnePlaceMail.master";

                    // Get the master page.
                    SPFile OnePlaceMailMaster = rootWeb.GetFile(masterPagePath);

                    // Checkin and approve the master page file if moderation is enabled in master page gallery
                    if (OnePlaceMailMaster != null)
                    {
                        // The master page is fetched by its fixed path in the root web's master
                        // page gallery.
                        CheckInAndApproveListItem(OnePlaceMailMaster.Item);
                    }
                }
                catch (Exception ex)
                {
                }
            }
		}

		/// <summary>
		/// Removes the saved email library template and the master page this feature relies on.
		/// Both galleries belong to the site collection, which SharePoint owns and disposes.
		/// </summary>
		public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
		{
            SPSite site = (SPSite)properties.Feature.Parent;

            if (site != null)
            {
                // Delete all FenleriaOnePlaceMailEmailLibrary.stp files from the list template gallery
                SPDocumentLibrary emailTemplatesGallery = (SPDocumentLibrary)site.GetCatalog(SPListTemplateType.ListTemplateCatalog);
                // Templates are matched by file name, so every copy with this name is removed.
                DeleteTemplates(emailTemplatesGallery, "FenleriaOnePlaceMailEmailLibrary.stp");

                // Delete all OnePlaceMail.master files from the master page gallery
                SPDocumentLibrary masterPageGallery = (SPDocumentLibrary)site.GetCatalog(SPListTemplateType.MasterPageCatalog);
                DeleteTemplates(masterPageGallery, "OnePlaceMail.master");
            }
		}

        /// <summary>
        /// Moves the item step by step from checked out to published to approved. Each check
        /// rereads Level, so one call can carry a checked-out file through all three steps.
        /// </summary>
        private void CheckInAndApproveListItem(SPListItem listItem)
        {
            // An already published file needs no check-in, publish or approval.
            if (listItem.Level == SPFileLevel.Published)
            {
                //list item is already published
                return;
            }

            try
            {
                // If the item is checked out, check it in.
                if (listItem.Level == SPFileLevel.Checkout)
                {
                    // A major check-in is used so the file gets a major version that Publish and
                    // Approve can act on.
                    listItem.File.CheckIn("Fenleria OnePlaceMail Template Feature Activation", SPCheckinType.MajorCheckIn);
                }

                // If the item is a draft, publish it.
                if (listItem.Level == SPFileLevel.Draft)
                {
                    listItem.File.Publish("Fenleria OnePlaceMail Template Feature Activation");
                }

                // If the parent list is configured for content approval, then approve the item.
                if (listItem.ModerationInformation.Status == SPModerationStatusType.Pending || listItem.ModerationInformation.Status == SPModerationStatusType.Draft)
                {
                    // The status is set before Approve so items in lists with content approval end
                    // up approved. Items already approved are left unchanged.
                    listItem.ModerationInformation.Status = SPModerationStatusType.Approved;
                    listItem.File.Approve("Fenleria OnePlaceMail Template Feature Activation");
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Deletes every item in the gallery whose file name equals templateFilename exactly. A
        /// null gallery does nothing, and no matches deletes nothing.
        /// </summary>
        private void DeleteTemplates(SPDocumentLibrary templateGallery, string templateFilename)
        {
            if (templateGallery != null)
            {
                // SPQuery to get the templates with the given file name from the gallery.
                SPQuery queryTemplateFile = new SPQuery();
                // FileLeafRef is the file's name with its extension, so only files named exactly
                // like this are matched.
                queryTemplateFile.Query = string.Format("<Where><Eq><FieldRef Name='FileLeafRef'/><Value Type='Text'>{0}</Value></Eq></Where>", templateFilename);

                // Execute query on templates folder
                SPListItemCollection templateItems = templateGallery.GetItems(queryTemplateFile);

                // Create list that stores IDs of templates.
                int[] templateItemIDs = new int[templateItems.Count];

                // Iterate over each item and store its ID in array.
                for (int itemIndex = 0; itemIndex < templateItems.Count; ++itemIndex)
                {
                    // IDs are copied out first because deleting while walking templateItems would
                    // shift the collection's indexes and skip items.
                    templateItemIDs[itemIndex] = templateItems[itemIndex].ID;
                }

                // Iterate over list of IDs and delete item with that ID.
                for (int itemIndex = 0; itemIndex < templateItemIDs.Length; ++itemIndex)
                {
                    int itemID = templateItemIDs[itemIndex];
                    try
                    {
                        // Each delete is tried on its own, so one failed item does not stop the
                        // rest from being removed.
                        templateGallery.Items.DeleteItemById(itemID);
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
        }
    }
}
