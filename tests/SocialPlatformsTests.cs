/*
 * Pins the default members of two enums and the numbering of the stat types, so an unset field or
 * a numeric stat type maps to the expected member.
 */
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
            // Compares the members in order, so Integer must be 0, Float 1 and AverageRate 2.
            Assert.Equal(new[] { 0, 1, 2 }, new[] { (int)StatDataType.Integer, (int)StatDataType.Float, (int)StatDataType.AverageRate });
        }
    }
}
