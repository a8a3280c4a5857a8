/*
 * Tests the DirUtils folder helpers inside a temporary folder that each test creates and disposes;
 * In builds paths below that folder.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Plugin.SEM.Infrastructure.Tests
{
    public sealed class DirUtilsTests : IDisposable
    {
        private readonly TempFolder folder = new TempFolder();

        public void Dispose()
        {
            folder.Dispose();
        }

        private string In(params string[] parts)
        {
            return Path.Combine(folder.Path, Path.Combine(parts));
        }

        [Fact]
        public void CreatesClearsAndDeletesFolders()
        {
            DirUtils.CreateDirectoryRecursively(In("a", "b", "c"));
            // Only the parent folders of a file path are created, so "file.txt" must not appear as
            // a directory.
            DirUtils.CreateDirectoryForPathIfNeeded(In("d", "e", "file.txt"));
            File.WriteAllText(In("a", "top.txt"), "x");

            Assert.True(Directory.Exists(In("a", "b", "c")));
            Assert.True(Directory.Exists(In("d", "e")));
            Assert.False(Directory.Exists(In("d", "e", "file.txt")));

            // Clearing removes the contents but keeps the folder itself.
            DirUtils.ClearDirectory(In("a"));
            Assert.True(Directory.Exists(In("a")));
            Assert.Empty(Directory.EnumerateFileSystemEntries(In("a")));
            // Clearing a folder that does not exist must not throw.
            DirUtils.ClearDirectory(In("missing"));

            DirUtils.DeleteDirectoryRecursively(In("d"));
            Assert.False(Directory.Exists(In("d")));
            // A second delete of a folder that is already gone must not throw.
            DirUtils.DeleteDirectoryRecursively(In("d"));
        }

        [Fact]
        public void ListsFoldersToADepthAndFilesRecursively()
        {
            Directory.CreateDirectory(In("a", "a1", "a2"));
            Directory.CreateDirectory(In("b"));
            File.WriteAllText(In("top.tif"), "x");
            File.WriteAllText(In("a", "a1", "deep.tif"), "x");
            File.WriteAllText(In("a", "a1", "deep.jpg"), "x");

            // Depth 0 returns only direct children and depth 1 adds one more level, so "a2" at
            // depth 2 is left out. Results are sorted because the asserts do not depend on
            // enumeration order.
            Assert.Equal(new[] { In("a"), In("b") }, DirUtils.GetDirectoriesToDepth(folder.Path, 0).OrderBy(p => p));
            Assert.Equal(new[] { In("a"), In("a", "a1"), In("b") }, DirUtils.GetDirectoriesToDepth(folder.Path, 1).OrderBy(p => p));
            Assert.Equal(new[] { In("a", "a1", "deep.tif"), In("top.tif") }, DirUtils.GetFilesRecursive(folder.Path, "*.tif").OrderBy(p => p));
            // With no pattern, all three files at any depth are counted.
            Assert.Equal(3, DirUtils.GetFilesRecursive(folder.Path).Count);
        }
    }
}
