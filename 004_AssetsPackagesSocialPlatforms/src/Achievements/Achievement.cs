namespace Assets.Packages.SocialPlatforms.Achievements
{
    /// <summary>
    /// The state of an achievement, handed to ShouldShowProgress.
    /// </summary>
    public class Achievement
    {
    }
}
