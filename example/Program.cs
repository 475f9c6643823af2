/*
 * Command-line runner that takes a verb and a path from its arguments and hands them to one
 * Utilities method per verb. Each known verb returns 0. A missing or unknown verb prints the usage
 * line and returns 1.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace GameSync.Example
{
    public class Program
    {
        public static int Main(string[] args)
        {
            // Missing arguments become empty strings, so a bare call reaches the usage line
            // instead of throwing, and get-gamedir needs no path.
            string strVerb = args.Length > 0 ? args[0] : "";
            string strPath = args.Length > 1 ? args[1] : "";
            switch (strVerb)
            {
                case "list":
                    // The TreeView only holds the listing. Top-level nodes are printed as they
                    // are, and each child is indented by two spaces and followed by its Tag.
                    var treeView = new TreeView();
                    Utilities.ListDirectory(treeView, strPath);
                    foreach (TreeNode root in treeView.Nodes)
                    {
                        Console.WriteLine(root.Text);
                        foreach (TreeNode leaf in root.Nodes)
                        {
                            Console.WriteLine("  " + leaf.Text + "  " + leaf.Tag);
                        }
                    }
                    return 0;
                case "clear-icons":
                    Utilities.ClearDuplicateIcons(strPath);
                    return 0;
                case "delete":
                    Utilities.DeleteReadOnlyDirectory(strPath);
                    return 0;
                case "set-gamedir":
                    Utilities.SetSDXLauncherSettings(strPath);
                    return 0;
                case "get-gamedir":
                    Console.WriteLine(Utilities.GetSDXLauncherSettings());
                    return 0;
                case "run":
                    // Arguments after the second are joined with single spaces, so "run tool a b"
                    // passes "a b" and any quoting is lost.
                    Utilities.ExecuteCMD(strPath, string.Join(" ", args.Skip(2)));
                    return 0;
            }
            Console.WriteLine("Verbs: list FOLDER | clear-icons FOLDER | delete FOLDER | set-gamedir FOLDER | get-gamedir | run COMMAND [ARGUMENTS]");
            return 1;
        }
    }
}
