using System;
using System.IO;
using Kernel.Helpers;
using Xunit;

namespace Kernel.Tests
{
    /// <summary>
    /// The project tree's test for the system images folder (Paths.IsSystemImagesChildPath, 005 StudioController):
    /// its folders are system folders and its files get no document node.
    /// </summary>
    [Collection("TagManager")]
    public class PathsSuiteTreesTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "trees-" + Guid.NewGuid().ToString("N"));

        public PathsSuiteTreesTests()
        {
            Directory.CreateDirectory(folder);
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void OnlyWhatLiesInsideTheSystemImagesFolderIsItsChild()
        {
            string system = Paths.SystemImagesPath.TrimEnd('/', '\\');

            Assert.True(Paths.IsSystemImagesChildPath(Path.Combine(system, "Pumps", "valve.png")));
            Assert.True(Paths.IsSystemImagesChildPath(system.ToUpperInvariant() + "/logo.png"));
            // A sibling whose name starts the same, the folder itself and the images folder are not its children.
            Assert.False(Paths.IsSystemImagesChildPath(system + "Old/logo.png"));
            Assert.False(Paths.IsSystemImagesChildPath(system));
            Assert.False(Paths.IsSystemImagesChildPath(Path.Combine(Paths.ImagesPath, "logo.png")));
        }

        [Fact]
        public void ARelativePathKeepsTheAccentedLettersOfTheFileName()
        {
            string file = Path.Combine(folder, "Images", "café é.png");

            Assert.Equal("Images\\café é.png", Paths.GetPathRelativeFromProjectPath(file, true));
        }
    }
}
