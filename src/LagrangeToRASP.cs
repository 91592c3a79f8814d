/*
 * Runs lagrange.exe on a chosen config file and turns its result file into a text report with
 * [TAXON], [TREE] and [RESULT] sections. Opening a file, at form load or from File > Open, resets
 * app\temp, copies the file there as data.matrix, counts its taxon lines into ModuleVAR.taxon_num,
 * starts lagrange.exe and enables Timer1. Each tick either sets the progress bar from the numbered
 * .lagrange files in app\temp or, once e.lagrange appears, stops the timer, parses results.txt
 * with read_lagrange and offers to save the report. read_lagrange calls read_tree to fill
 * taxon_list and node_list, and these fields together with ModuleVAR.taxon_num carry the state
 * from one step to the next.
 */
namespace RASP
{
    using global::RASP.My;
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;

    public partial class LagrangeToRASP : Form
    {
        /// <summary>
        /// Report text built up by read_lagrange and extended by Timer1_Tick with one line per
        /// internal node before it is written to rasp_results.txt.
        /// </summary>
        private string rasp_result;
        private int[] node_id;
        /// <summary>
        /// Indexed by the position of a node label in node_list; each entry holds pairs of range
        /// and percentage, highest percentage first, and stays null for a node without an
        /// ancestral-states block.
        /// </summary>
        private string[] node_value;
        /// <summary>
        /// One-based tip names in left-to-right tree order, filled by read_tree; index 0 is never
        /// set.
        /// </summary>
        private string[] taxon_list;
        /// <summary>
        /// Internal node labels in order of their closing parentheses; index 0 is the empty string
        /// left before the first ')'.
        /// </summary>
        private string[] node_list;

        private void LagrangeToRASP_Load(object sender, EventArgs e)
        {
            Thread.CurrentThread.CurrentCulture = ModuleVAR.ci;
            ModuleVAR.format_path();
            // The directory is created first so it exists when DeleteDir is called on it, and is
            // created again afterwards in case DeleteDir removed it.
            My.MyProject.Computer.FileSystem.CreateDirectory(
                ModuleVAR.root_path + @"app\temp"
            );
            ModuleVAR.DeleteDir(ModuleVAR.root_path + @"app\temp");
            My.MyProject.Computer.FileSystem.CreateDirectory(
                ModuleVAR.root_path + @"app\temp"
            );
            OpenFileDialog dialog = new OpenFileDialog
            {
                Filter = "Lagrange Config File (*.py)|*.py;*.PY|ALL Files(*.*)|*.*",
                FileName = "",
                Multiselect = false,
                DefaultExt = ".trees",
                CheckFileExists = true,
                CheckPathExists = true
            };
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                File.Copy(dialog.FileName, ModuleVAR.root_path + @"app\temp\data.matrix", true);
                using StreamReader reader = new StreamReader(
                    ModuleVAR.root_path + @"app\temp\data.matrix"
                );
                string line = "";
                // Spaces are stripped before matching, so a line such as ' taxa' : still counts as
                // the start of the taxa block. If the marker never appears, ReadLine returns null
                // at end of file and the next Replace call throws.
                while (!line.Replace(" ", "").StartsWith("'taxa'"))
                {
                    line = reader.ReadLine();
                }
                // Counts the 'taxa' line itself and every line after it up to but not including
                // the 'taxon_range_data' line; a 'taxa' line followed by three lines gives 4.
                int taxonCount = 0;
                while (!line.Replace(" ", "").StartsWith("'taxon_range_data'"))
                {
                    taxonCount = checked(taxonCount + 1);
                    line = reader.ReadLine();
                }
                ModuleVAR.taxon_num = taxonCount;
                reader.Close();
                Process process = new Process();
                process.StartInfo.FileName = Path.Combine(ModuleVAR.root_path, "app", "lagrange.exe");
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.WorkingDirectory =
                    Path.Combine(ModuleVAR.root_path, "app");
                process.StartInfo.CreateNoWindow = true;
                // Output and error are redirected and read asynchronously, so the child does not
                // block on a full pipe while the form keeps running.
                process.StartInfo.RedirectStandardInput = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.Start();
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                // From here on, progress and completion are detected only by Timer1 polling
                // app\temp.
                this.Timer1.Enabled = true;
            }
        }
        public void read_lagrange(string path) {
            string linein;
            checked {
                using StreamReader sr = new StreamReader(path);
                linein = "";
                string dataLine = "";
                // The [TAXON] header is written now, but its rows are added only after read_tree
                // has fixed the tip order.
                rasp_result = "Lagrange result file\r\n";
                rasp_result = rasp_result + "[TAXON]\r\n";
                while (!dataLine.StartsWith("#Begin data"))
                {
                    dataLine = sr.ReadLine();
                }
                // Both arrays grow by one element per data line and the new element is filled, so
                // slot 0 stays empty and the data rows sit at indices 1..n.
                string[] dataTaxa = new string[1];
                string[] dataRanges = new string[1];
                dataLine = sr.ReadLine();
                do
                {
                    dataRanges = (string[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(dataRanges, new string[Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(
                        Microsoft.VisualBasic.CompilerServices.Operators.AddObject(
                            Information.UBound(dataRanges, 1), 1
                        )
                    ) + 1]);
                    dataTaxa = (string[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(dataTaxa, new string[Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(
                        Microsoft.VisualBasic.CompilerServices.Operators.AddObject(
                            Information.UBound(dataTaxa, 1), 1
                        )
                    ) + 1]);
                    // Each data line is split on tabs into taxon name and range.
                    dataTaxa[Information.UBound(dataTaxa, 1)] = dataLine.Split(new char[] { '\t' })[0];
                    dataRanges[Information.UBound(dataRanges, 1)] = dataLine.Split(new char[] { '\t' })[1];
                    dataLine = sr.ReadLine();
                }
                while (!dataLine.StartsWith("#End data"));
                // This count is replaced at once when read_tree recounts the tips from the tree.
                ModuleVAR.taxon_num = Information.UBound(dataTaxa, 1);
                while (!linein.StartsWith("#Begin tree"))
                {
                    linein = sr.ReadLine();
                }
                linein = sr.ReadLine();
                // read_tree gets the line with ")N" turned into ")", so node labels such as N3
                // become 3 in node_list.
                this.read_tree(linein.Replace(")N", ")"));
                for (int i = 1; i <= ModuleVAR.taxon_num; i++)
                {
                    // Rows follow tree order, not data order; the range is looked up by name, and
                    // a tip whose name is not in the data section gives index -1, so the array
                    // access throws.
                    this.rasp_result = this.rasp_result + i.ToString() + "\t" + this.taxon_list[i] + "\t" + dataRanges[Array.IndexOf(dataTaxa, this.taxon_list[i])] + "\r\n";
                }
                for (int i = 1; i <= ModuleVAR.taxon_num; i++)
                {
                    // Names are matched only next to delimiters, so a name that is part of a
                    // longer name is not replaced. The $%* markers keep an inserted number from
                    // matching a later tip that is named like a number; they are removed once all
                    // tips are done. For example, (A:1,B:1) becomes ($%*1$%*:1,$%*2$%*:1), then
                    // (1:1,2:1).
                    linein = linein.Replace("(" + this.taxon_list[i] + ",", "($%*" + i.ToString() + "$%*,");
                    linein = linein.Replace("," + this.taxon_list[i] + ")", ",$%*" + i.ToString() + "$%*)");
                    linein = linein.Replace("," + this.taxon_list[i] + ",", ",$%*" + i.ToString() + "$%*,");
                    linein = linein.Replace("(" + this.taxon_list[i] + ":", "($%*" + i.ToString() + "$%*:");
                    linein = linein.Replace("," + this.taxon_list[i] + ":", ",$%*" + i.ToString() + "$%*:");
                    linein = linein.Replace("," + this.taxon_list[i] + ":", ",$%*" + i.ToString() + "$%*:");
                }
                linein = linein.Replace("$%*", "");
                this.rasp_result = this.rasp_result + "[TREE]\r\nTree=" + linein + "\r\n";
                // A bifurcating tree with n tips has n-1 internal nodes, which fit in indices
                // 0..n-1 when node_list numbers them from 1.
                this.node_id = new int[ModuleVAR.taxon_num - 1 + 1];
                this.node_value = new string[ModuleVAR.taxon_num - 1 + 1];
                this.rasp_result = this.rasp_result + "[RESULT]\r\nLagrange results:\r\n";
                while (!linein.StartsWith("#Begin result"))
                {
                    linein = sr.ReadLine();
                }
                do
                {
                    // The test ignores case; the third space-separated token, with N and colons
                    // removed, is then looked up in node_list.
                    if (linein.ToUpper().StartsWith("Ancestral states".ToUpper()))
                    {
                        int nodeIndex = Array.IndexOf(this.node_list, linein.Split(new char[] { ' ' })[2].Replace("N", "").Replace(":", ""));
                        linein = sr.ReadLine();
                        string[] stateRanges = new string[1];
                        float[] stateProbabilities = new float[1];
                        // Reads range and probability pairs until a blank line or end of file; as
                        // with the data arrays, slot 0 stays empty with probability 0.
                        do
                        {
                            stateRanges = (string[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(stateRanges, new string[Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(
                            Microsoft.VisualBasic.CompilerServices.Operators.AddObject(
                            Information.UBound(stateRanges, 1), 1
                                )
                            ) + 1]);
                            stateProbabilities = (float[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(stateProbabilities, new float[Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(
                            Microsoft.VisualBasic.CompilerServices.Operators.AddObject(
                            Information.UBound(stateProbabilities, 1), 1
                                )
                            ) + 1]);
                            stateRanges[Information.UBound(stateRanges, 1)] = linein.Split(new char[] { ' ' })[0];
                            // A probability such as 0.4521 is stored as the percentage 45.21.
                            stateProbabilities[Information.UBound(stateProbabilities, 1)] = (float)(Conversion.Val(linein.Split(new char[] { ' ' })[1]) * 100.0);
                            linein = sr.ReadLine();
                        }
                        while (!string.IsNullOrEmpty(linein));
                        // Sorting by probability also reorders the ranges. Reading from the end
                        // gives descending order and skips the empty slot, which sorts lowest.
                        // Probabilities 0.7 for A and 0.2 for B give [0, 20, 70], and the node
                        // value becomes " A 70.00 B 20.00".
                        Array.Sort<float, string>(stateProbabilities, stateRanges);
                        Array.Sort<float>(stateProbabilities);
                        for (int i = 1; i <= Information.UBound(stateProbabilities, 1); i++)
                        {
                            this.node_value[nodeIndex] = this.node_value[nodeIndex] + " " + stateRanges[stateRanges.Length - i] + " ";
                            this.node_value[nodeIndex] = this.node_value[nodeIndex] + stateProbabilities[stateProbabilities.Length - i].ToString("F2");
                        }
                    }
                    linein = sr.ReadLine();
                }
                while (linein != null);
                sr.Close();
            }
        }

        public void read_tree(string treeline) {
            checked {
                int index;
                // Text before the first '(' and every ';' are dropped, leaving only the
                // parenthesised tree.
                string tree = treeline.Substring(treeline.IndexOf("("), treeline.Length - treeline.IndexOf("(")).Replace(";", "");
                string topology = "";
                bool inNodeLabel = false;
                string nodeLabels = "";
                index = 0;
            // First pass: characters from each ')' up to the next ':' are kept, so
            // "((A:1,B:1)3:1,C:2)2" yields ")3)2" and node_list ["", "3", "2"].
            while (index < tree.Length)
            {
                char ch = tree[index];
                if (ch == ')')
                    inNodeLabel = true;

                if (ch == ':')
                    inNodeLabel = false;
                if (inNodeLabel)
                    nodeLabels += ch.ToString();
                index++;
            }
            this.node_list = nodeLabels.Split(new char[] { ')' });
            bool skipping = false;
            index = 0;
            // Second pass drops branch lengths and node labels: ':' starts skipping, ',' '(' and
            // ')' stop it, and a ')' is kept but starts skipping again so the label after it is
            // lost, giving "((A,B),C)".
            while (index < tree.Length)
            {
                char ch = tree[index];
                if (ch == ':')
                {
                    skipping = true;
                }
                if (ch == ',' | ch == '(' | ch == ')')
                {
                    skipping = false;
                }
                if (ch == ')')
                {
                    topology = topology + ch.ToString();
                    skipping = true;
                }
                if (!skipping)
                {
                    topology = topology + ch.ToString();
                }
                index++;
            }
            // Tips are counted as commas plus one, which assumes every comma separates two
            // subtrees.
            ModuleVAR.taxon_num = topology.Length - topology.Replace(",", "").Length + 1;
            this.taxon_list = new string[ModuleVAR.taxon_num + 1];
            int tipNumber = 1;
            bool afterDelimiter = true;
            tree = topology;
            topology = "";
            index = 0;
            // Third pass: characters between delimiters build taxon_list[tipNumber], and tipNumber
            // moves on only when a delimiter closes a name, so "((A,B),C)" gives A, B and C at
            // indices 1 to 3.
            while (index < tree.Length)
            {
                char ch = tree[index];
                if (ch == ',' | ch == '(' | ch == ')')
                {
                    if (!afterDelimiter)
                    {
                        topology = topology + tipNumber.ToString();
                        topology = topology + ch.ToString();
                        tipNumber++;
                    }
                    else
                    {
                        topology = topology + ch.ToString();
                    }
                    afterDelimiter = true;
                }
                else
                {
                    this.taxon_list[tipNumber] += ch.ToString();
                    afterDelimiter = false;
                }
                index++;
            }
        }
    }

        private void Timer1_Tick(object sender, EventArgs e)
        {
            // e.lagrange is taken as the signal that lagrange has finished and results.txt is
            // complete.
            if (File.Exists(ModuleVAR.root_path + @"app\temp\e.lagrange"))
            {
                // The timer is stopped before the results are parsed, so that further ticks cannot
                // parse them again, neither after a parse that throws nor during the save dialog.
                this.Timer1.Enabled = false;
                this.read_lagrange(ModuleVAR.root_path + @"app\temp\results.txt");
                checked
                {
                    for (int i = 1; i <= ModuleVAR.taxon_num - 1; i++)
                    {
                        // Internal nodes are numbered after the tips, so with 3 tips node_value[1]
                        // and node_value[2] become nodes 4 and 5; a null entry adds nothing after
                        // the colon.
                        this.rasp_result = this.rasp_result + "node " + (i + ModuleVAR.taxon_num).ToString() + " (LR):" + this.node_value[i] + "\r\n";
                    }
                    StreamWriter writer = new StreamWriter(ModuleVAR.root_path + @"app\temp\rasp_results.txt");
                    writer.Write(this.rasp_result);
                    writer.Close();
                    this.ProgressBar1.Value = 0;
                    SaveFileDialog dialog = new SaveFileDialog
                    {
                        Filter = "Text File (*.txt)|*.txt;*.TXT|ALL Files(*.*)|*.*",
                        FileName = "",
                        DefaultExt = ".txt",
                        CheckFileExists = false,
                        CheckPathExists = true
                    };
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        // The chosen file is overwritten if it exists; cancelling the dialog
                        // leaves the report only in app\temp.
                        File.Copy(ModuleVAR.root_path + @"app\temp\rasp_results.txt", dialog.FileName, true);
                        Interaction.MsgBox("Save Successfully!", MsgBoxStyle.Information, null);
                    }
                }
            }
            else
            {
                int fileNumber = 0;
                // This finds the first missing n.lagrange, treating how many exist as progress.
                // The progress value stops at 100 if the files outnumber taxon_num.
                do
                {
                    fileNumber = checked(fileNumber + 1);
                }
                while (File.Exists(ModuleVAR.root_path + @"app\temp\" + fileNumber.ToString() + ".lagrange"));
                // With 1.lagrange and 2.lagrange present and taxon_num 10, fileNumber ends at 3
                // and the bar shows 30.
                this.ProgressBar1.Value = Math.Min(100, checked((int)Math.Round(100 * fileNumber / (double)ModuleVAR.taxon_num)));
            }
        }

        private void OpenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same reset of app\temp as at form load, so files from an earlier run cannot trigger
            // completion or inflate progress.
            My.MyProject.Computer.FileSystem.CreateDirectory(
                ModuleVAR.root_path + @"app\temp"
            );
            ModuleVAR.DeleteDir(ModuleVAR.root_path + @"app\temp");
            My.MyProject.Computer.FileSystem.CreateDirectory(
                ModuleVAR.root_path + @"app\temp"
            );
            OpenFileDialog dialog = new OpenFileDialog
            {
                Filter = "Lagrange Config File (*.py)|*.py;*.PY|ALL Files(*.*)|*.*",
                FileName = "",
                Multiselect = false,
                DefaultExt = ".trees",
                CheckFileExists = true,
                CheckPathExists = true
            };
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                File.Copy(dialog.FileName, ModuleVAR.root_path + @"app\temp\data.matrix", true);
                using StreamReader reader = new StreamReader(ModuleVAR.root_path + @"app\temp\data.matrix");
                string line = "";
                while (!line.Replace(" ", "").StartsWith("'taxa'"))
                {
                    line = reader.ReadLine();
                }
                int taxonCount = 0;
                while (!line.Replace(" ", "").StartsWith("'taxon_range_data'"))
                {
                    taxonCount = checked(taxonCount + 1);
                    line = reader.ReadLine();
                }
                ModuleVAR.taxon_num = taxonCount;
                reader.Close();
                Process process = new Process();
                process.StartInfo.FileName = Path.Combine(ModuleVAR.root_path, "app", "lagrange.exe");
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.WorkingDirectory =
                    Path.Combine(ModuleVAR.root_path, "app");
                // Unlike the load path, output is not redirected here; the progress bar is cleared
                // before polling starts again.
                process.Start();
                this.ProgressBar1.Value = 0;
                this.Timer1.Enabled = true;
            }
        }
    }
}
