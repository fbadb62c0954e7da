// Stand-in for Microsoft.Azure.NotificationHubs.NotificationOutcome (Azure Notification Hubs client): how many
// registrations a send reached (Success) and how many it failed for (Failure).
namespace Microsoft.Azure.NotificationHubs
{
    public class NotificationOutcome
    {
        public long Success { get; set; }

        public long Failure { get; set; }
    }
}
