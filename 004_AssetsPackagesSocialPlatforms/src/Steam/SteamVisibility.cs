/*
 * Visibility levels for Steam content: public, friends only, or private.
 */
namespace Assets.Packages.SocialPlatforms.Steam
{
    public enum SteamVisibility
    {
        Public,
        FriendsOnly,
        Private,
    }
}
