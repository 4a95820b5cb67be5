// Stand-in for SharePoint's list items and files (Microsoft.SharePoint), held in memory. A major
// check-in or Publish publishes a file, pending approval where the list has content approval;
// Approve approves it.
namespace Microsoft.SharePoint
{
    public enum SPFileLevel
    {
        Published,
        Draft,
        Checkout
    }

    public enum SPModerationStatusType
    {
        Approved,
        Pending,
        Draft
    }

    public enum SPCheckinType
    {
        MajorCheckIn
    }

    public class SPListItem
    {
        internal SPListItem(int id, SPModerationInformation moderationInformation)
        {
            ID = id;
            Level = SPFileLevel.Checkout;
            ModerationInformation = moderationInformation;
        }

        public int ID { get; }

        public SPFileLevel Level { get; internal set; }

        public SPFile File { get; internal set; }

        // Null where the list has no content approval
        public SPModerationInformation ModerationInformation { get; }
    }

    public class SPModerationInformation
    {
        public SPModerationStatusType Status { get; set; }
    }

    public class SPFile
    {
        internal SPFile(SPListItem item, string name, string url)
        {
            Item = item;
            Name = name;
            Url = url;
        }

        public SPListItem Item { get; }

        public string Name { get; }

        // Site-relative
        public string Url { get; }

        public void CheckIn(string comment, SPCheckinType checkinType)
        {
            Publish(comment);
        }

        public void Publish(string comment)
        {
            Item.Level = SPFileLevel.Published;
            if (Item.ModerationInformation != null)
            {
                Item.ModerationInformation.Status = SPModerationStatusType.Pending;
            }
        }

        public void Approve(string comment)
        {
            Item.ModerationInformation.Status = SPModerationStatusType.Approved;
        }
    }
}
