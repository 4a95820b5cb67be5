// Stand-in for SharePoint's feature receiver types (Microsoft.SharePoint): SharePoint creates the
// receiver and calls it when a feature is activated or deactivated.
namespace Microsoft.SharePoint
{
    public abstract class SPFeatureReceiver
    {
        public virtual void FeatureActivated(SPFeatureReceiverProperties properties)
        {
        }

        public virtual void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
        }
    }

    public class SPFeatureReceiverProperties
    {
        public SPFeature Feature { get; set; }
    }

    public class SPFeature
    {
        // The site collection for a feature scoped to one
        public object Parent { get; set; }
    }
}
