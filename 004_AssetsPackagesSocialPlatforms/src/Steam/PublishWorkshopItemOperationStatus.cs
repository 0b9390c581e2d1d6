/*
 * Possible states of a workshop item publish operation, including failure.
 */
namespace Assets.Packages.SocialPlatforms.Steam
{
    public enum PublishWorkshopItemOperationStatus
    {
        Unknown,
        NotStarted,
        Started,
        Failed,
        Updating,
        Completed,
    }
}
