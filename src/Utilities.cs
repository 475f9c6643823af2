/*
 * Static helpers for a Windows Forms tool that manages a game's mod folders. They delete folder
 * trees that hold read-only files, show a folder's subfolders in a TreeView, and read and write
 * the game folder in a launcher's Settings.ini under the roaming app-data folder. They also run an
 * external command and wait for it, and gather each mod's ItemIcons into one shared folder. The
 * methods share no state. The delete and run helpers report exceptions in a MessageBox instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace GameSync
{
    public class Utilities
    {
        /// <summary>
        /// Works depth-first: subfolders are emptied and removed before this folder's files, so the
        /// final non-recursive Directory.Delete meets an empty folder. A missing path returns
        /// quietly.
        /// </summary>
        public static void DeleteReadOnlyDirectory(string directory)
        {
            try
            {
                if (!Directory.Exists(directory)) return;
                foreach (var subdirectory in Directory.EnumerateDirectories(directory))
                {
                    DeleteReadOnlyDirectory(subdirectory);
                }
                foreach (var fileName in Directory.EnumerateFiles(directory))
                {
                    var fileInfo = new FileInfo(fileName);
                    // Clearing the attributes removes the read-only flag, which would otherwise
                    // make Delete throw.
                    fileInfo.Attributes = FileAttributes.Normal;
                    fileInfo.Delete();
                }
                Directory.Delete(directory);
            }
            catch (Exception err)
            {
                MessageBox.Show(" Error Clearing out directory: " + directory + ". If you have the SDX Launcher Open, close it, and try again.\n" + err.ToString());
            }
        }

        public static void ListDirectory(TreeView treeView, string path)
        {
            // Clearing first means a missing path leaves an empty tree rather than stale nodes.
            treeView.Nodes.Clear();
            if (Directory.Exists(path))
            {
                var rootDirectoryInfo = new DirectoryInfo(path);
                treeView.Nodes.Add(CreateDirectoryNode(rootDirectoryInfo));
            }
        }

        /// <summary>
        /// Builds only one level: a root node plus one child per direct subfolder, with the child's
        /// Tag holding its full path for later lookup.
        /// </summary>
        private static TreeNode CreateDirectoryNode(DirectoryInfo directoryInfo)
        {
            var directoryNode = new TreeNode(directoryInfo.Name);
            foreach (var directory in directoryInfo.GetDirectories())
            {
                var newnode = new TreeNode(directory.Name);
                newnode.Tag = directory.FullName;

                foreach (FileInfo file in directory.GetFiles())
                {
                    if (file.Name == "mod.xml")
                    {
                    }
                }
                directoryNode.Nodes.Add(newnode);
            }

            return directoryNode;
        }

        public static string GetSDXLauncherSettings()
        {
            string gamedir = "";
            string strINIPath = Path.Combine("%APPDATA%", "SDX", "Targets", "7 Days To Die", "Settings.ini");
            // Throws if the file does not exist. Returns an empty string when no line starts with
            // GameDir, e.g. "GameDir = C:\Games" gives "C:\Games".
            var lines = File.ReadAllLines(Environment.ExpandEnvironmentVariables(strINIPath));
            foreach (var item in lines)
            {
                // All that follows the first '=', so a folder name may hold '=' too.
                if (item.StartsWith("GameDir")) return item.Substring(item.IndexOf('=') + 1).Trim();
            }
            return gamedir;

        }
        /// <summary>
        /// Overwrites the whole file with just a section header and the GameDir line, so any other
        /// settings are lost. The spaces around '=' are removed by the Trim in the reader.
        /// </summary>
        public static void SetSDXLauncherSettings(string strGameDir)
        {
            string strINIPath = Path.Combine("%APPDATA%", "SDX", "Targets", "7 Days To Die", "Settings.ini");
            var lines = new List<string>();
            lines.Add("[Main]");
            lines.Add("GameDir = " + strGameDir);
            File.WriteAllLines(Environment.ExpandEnvironmentVariables(strINIPath), lines.ToArray());
        }

        public static void ExecuteCMD(string strCommand, string strArguments)
        {
            try
            {
                Process batProcess = new Process();
                batProcess.StartInfo.FileName = strCommand;
                batProcess.StartInfo.Arguments = strArguments;
                // Redirecting standard input requires UseShellExecute to be false.
                batProcess.StartInfo.UseShellExecute = false;
                batProcess.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                // Relative paths used by the command resolve against the command's own folder.
                batProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(strCommand);
                batProcess.StartInfo.RedirectStandardInput = true;
                batProcess.Start();
                // Blocks the calling thread until the process ends, then pauses a further second
                // before returning.
                batProcess.WaitForExit();
                batProcess.StandardInput.Close();
                batProcess.Dispose();
                System.Threading.Thread.Sleep(1000);
            }
            catch (Exception err)
            {
                MessageBox.Show("Exception occured: " + err.ToString());
            }
        }

        /// <summary>
        /// Moves every mod's ItemIcons files into SDX/ItemIcons. The first copy of a file name to
        /// arrive wins: if mods A and B both hold x.png, the one enumerated first is moved and the
        /// other is deleted.
        /// </summary>
        public static void ClearDuplicateIcons(string strPath)
        {
            DirectoryInfo Mods = new DirectoryInfo(strPath);
            string strIconPath = Path.Combine(strPath, "SDX");
            if (!Directory.Exists(strIconPath)) Directory.CreateDirectory(strIconPath);
            Directory.CreateDirectory(Path.Combine(strIconPath, "ItemIcons"));

            // The SDX folder is skipped so the shared icon folder is never treated as a mod.
            foreach (var folder in Mods.GetDirectories().Where(x => x.Name != "SDX"))
            {
                string strExistingIcons = Path.Combine(folder.FullName, "ItemIcons");
                if (Directory.Exists(strExistingIcons))
                {
                    DirectoryInfo Icons = new DirectoryInfo(strExistingIcons);
                    foreach (var item in Icons.GetFiles())
                    {
                        string strNewIconPath = Path.Combine(strIconPath, "ItemIcons", item.Name);
                        if (File.Exists(strNewIconPath))
                        {
                            File.Delete(item.FullName);
                        }
                        else
                        {
                            File.Move(item.FullName, strNewIconPath);
                        }
                    }
                }
            }
            
        }
    }
}
