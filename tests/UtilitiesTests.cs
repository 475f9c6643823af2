/*
 * xUnit tests that run Utilities against real folders under the system temp path. Each test makes
 * its own folder through NewFolder, builds a small layout of files and subfolders, calls one
 * method, and then checks the resulting file system or tree. The ExecuteCMD test depends on
 * /bin/sh and chmod. The settings test points APPDATA at its temp folder, which changes it for the
 * whole process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace GameSync.Tests
{
    public class UtilitiesTests
    {
        /// <summary>
        /// A GUID name gives each test its own folder, so runs and tests don't see each other's
        /// files.
        /// </summary>
        private static string NewFolder()
        {
            string strPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(strPath);
            return strPath;
        }

        [Fact]
        public void ListDirectoryAddsOneLeafPerSubfolder()
        {
            string strPath = NewFolder();
            Directory.CreateDirectory(Path.Combine(strPath, "ModA"));
            File.WriteAllText(Path.Combine(strPath, "ModA", "mod.xml"), "<mod />");
            // A loose top-level file lets the test check that only subfolders become leaves.
            File.WriteAllText(Path.Combine(strPath, "readme.txt"), "");
            var treeView = new TreeView();
            // This stale node must be gone after the call, because the Single assertion below
            // accepts only one root.
            treeView.Nodes.Add("old");

            Utilities.ListDirectory(treeView, strPath);

            var root = Assert.Single(treeView.Nodes.Cast<TreeNode>());
            Assert.Equal(Path.GetFileName(strPath), root.Text);
            var leaf = Assert.Single(root.Nodes.Cast<TreeNode>());
            Assert.Equal("ModA", leaf.Text);
            Assert.Equal(Path.Combine(strPath, "ModA"), leaf.Tag);
            // ModA contains mod.xml, yet the leaf has no children, so the listing goes only one
            // level deep.
            Assert.Empty(leaf.Nodes);

            // A missing folder leaves the tree empty instead of throwing.
            Utilities.ListDirectory(treeView, Path.Combine(strPath, "missing"));
            Assert.Empty(treeView.Nodes);
        }

        [Fact]
        public void ClearDuplicateIconsGathersIconsIntoSDX()
        {
            string strPath = NewFolder();
            foreach (var mod in new[] { "ModA", "ModB" })
            {
                Directory.CreateDirectory(Path.Combine(strPath, mod, "ItemIcons"));
                // Both mods hold a shared.png with different contents. Only the file names are
                // asserted, so which copy ends up in SDX is not checked.
                File.WriteAllText(Path.Combine(strPath, mod, "ItemIcons", "shared.png"), mod);
            }
            File.WriteAllText(Path.Combine(strPath, "ModA", "ItemIcons", "own.png"), "A");
            // A mod folder without ItemIcons must be passed over without error.
            Directory.CreateDirectory(Path.Combine(strPath, "NoIcons"));

            Utilities.ClearDuplicateIcons(strPath);

            string strIcons = Path.Combine(strPath, "SDX", "ItemIcons");
            Assert.Equal(new[] { "own.png", "shared.png" }, Directory.GetFiles(strIcons).Select(Path.GetFileName).OrderBy(x => x));
            // The source ItemIcons folders may still exist, but they must be empty.
            Assert.Empty(Directory.GetFiles(Path.Combine(strPath, "ModA", "ItemIcons")));
            Assert.Empty(Directory.GetFiles(Path.Combine(strPath, "ModB", "ItemIcons")));
        }

        [Fact]
        public void DeleteReadOnlyDirectoryRemovesNestedReadOnlyFiles()
        {
            string strPath = NewFolder();
            string strNested = Path.Combine(strPath, "a", "b");
            Directory.CreateDirectory(strNested);
            string strFile = Path.Combine(strNested, "locked.txt");
            File.WriteAllText(strFile, "x");
            File.SetAttributes(strFile, FileAttributes.ReadOnly);

            Utilities.DeleteReadOnlyDirectory(strPath);
            // A second call on a folder that is already gone must not throw.
            Utilities.DeleteReadOnlyDirectory(strPath);

            Assert.False(Directory.Exists(strPath));
        }

        [Fact]
        public void ExecuteCMDRunsACommandByItsPathInItsFolder()
        {
            string strPath = NewFolder();
            string strScript = Path.Combine(strPath, "run.sh");
            // The script writes its first argument to a relative out.txt. Finding that file beside
            // the script shows that the command ran with the script's own folder as its working
            // directory.
            File.WriteAllText(strScript, "#!/bin/sh\necho \"$1\" > out.txt\n");
            // The shebang script must be executable before ExecuteCMD can start it by its path.
            Process.Start("chmod", "+x " + strScript).WaitForExit();

            Utilities.ExecuteCMD(strScript, "hello");

            Assert.Equal("hello\n", File.ReadAllText(Path.Combine(strPath, "out.txt")));
        }

        [Fact]
        public void GameDirIsReadBackAsWritten()
        {
            string strPath = NewFolder();
            Environment.SetEnvironmentVariable("APPDATA", strPath);
            string strINIFolder = Path.Combine(strPath, "SDX", "Targets", "7 Days To Die");
            Directory.CreateDirectory(strINIFolder);

            // Spaces and an equals sign in the value check that it comes back whole, without being
            // split.
            Utilities.SetSDXLauncherSettings("/games/My Game=1");
            Assert.Equal("/games/My Game=1", Utilities.GetSDXLauncherSettings());

            // Rewriting the file with only a section header and no key makes the getter return an
            // empty string.
            File.WriteAllLines(Path.Combine(strINIFolder, "Settings.ini"), new[] { "[Main]" });
            Assert.Equal("", Utilities.GetSDXLauncherSettings());
        }
    }
}
