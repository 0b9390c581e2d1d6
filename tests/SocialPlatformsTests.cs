using Assets.Packages.SocialPlatforms;
using Assets.Packages.SocialPlatforms.Achievements;
using Assets.Packages.SocialPlatforms.Steam;
using Xunit;

namespace Tests
{
    public class SocialPlatformsTests
    {
        [Fact]
        public void UnsetValuesReadAsDocumentedAndStatTypesNumberFromZero()
        {
            Assert.Equal(PublishWorkshopItemOperationStatus.Unknown, default(PublishWorkshopItemOperationStatus));
            Assert.Equal(SteamVisibility.Public, default(SteamVisibility));
            Assert.Equal(new[] { 0, 1, 2 }, new[] { (int)StatDataType.Integer, (int)StatDataType.Float, (int)StatDataType.AverageRate });
        }

        [Fact]
        public void ShouldShowProgressReceivesAchievementAndValues()
        {
            ShouldShowProgress rising = (info, achievement, previous, current) => info != null && achievement != null && current > previous;
            Assert.True(rising(new AchievementInfo(), new Achievement(), 1, 2.5));
            Assert.False(rising(new AchievementInfo(), new Achievement(), 2, 2));
        }
    }
}
