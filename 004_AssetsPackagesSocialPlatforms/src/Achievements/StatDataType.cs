/*
 * Names the three kinds of value a stat can hold.
 */
namespace Assets.Packages.SocialPlatforms.Achievements
{
    public enum StatDataType
    {
        Integer,
        Float,
        AverageRate,
    }
}
