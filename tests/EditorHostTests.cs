using Xunit;

namespace Tests
{
    /// <summary>
    /// The example editor host (issue 7): a menu item run in a project folder, and the failures it reports.
    /// </summary>
    public class EditorHostTests
    {
        [Fact]
        public void MenuStep_RunsPartManagerMenuItemAndCreatesItsAssetNumberedWhenTaken()
        {
            using var project = new EditorProject();
            var menu = EditorProject.MenuPath("CreatePartManagerObject");

            project.Run("menu", menu, "menu", menu);

            Assert.Equal(0, project.ExitCode);
            Assert.True(project.Exists("Assets/Content/Craft/Parts/PartManager.asset"));
            var output = project.Run("show", "Assets/Content/Craft/Parts/PartManager1.asset");
            Assert.Equal(0, project.ExitCode);
            Assert.Contains("PartManager PartManager1 (Assets/Content/Craft/Parts/PartManager1.asset)", output);
        }

        [Fact]
        public void UnknownMenuPath_FailsWithExitCode1()
        {
            using var project = new EditorProject();

            var output = project.Run("menu", "Nowhere/Nothing");

            Assert.Equal(1, project.ExitCode);
            Assert.Contains("error: menu: unknown menu path \"Nowhere/Nothing\"", output);
        }

        [Fact]
        public void InputNoControlTook_FailsWithExitCode1()
        {
            using var project = new EditorProject();

            var output = project.Run("window", "PartDetailTextureBuilderWindow", "click", "No Such Button");

            Assert.Equal(1, project.ExitCode);
            Assert.Contains("error: input: no control took click \"No Such Button\"", output);

            // Input with no window or inspector drawn at all.
            output = project.Run("type", "Name=x");

            Assert.Equal(1, project.ExitCode);
            Assert.Contains("error: end of run: no window or inspector was drawn to take the queued input", output);
        }
    }
}
