namespace Assets.Packages.SocialPlatforms.Achievements
{
    /// <summary>
    /// The description of an achievement, handed to ShouldShowProgress.
    /// </summary>
    public class AchievementInfo
    {
    }
}
