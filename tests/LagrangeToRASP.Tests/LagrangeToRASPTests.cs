/*
 * These tests drive the LagrangeToRASP form end to end through the shared app/temp folder, the
 * Timer1 tick and the modal prompts the form opens. Prompts answers those prompts from a queue of
 * paths using a WinForms timer. Pump spins the message loop until a condition holds or 30 seconds
 * pass. Tick tests first rebuild the folder with ResetTemp. The pipe test uses FinalizerHold to
 * block the finalizer thread until the analysis has written its end file.
 */
namespace RASP.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using Timer = System.Windows.Forms.Timer;
    using Xunit;

    public class LagrangeToRASPTests
    {
        /// <summary>
        /// The folder under the test base directory where the form's lagrange files appear; tests
        /// seed it and inspect it directly.
        /// </summary>
        private static readonly string Temp = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "app", "temp");

        [Fact]
        public void Start_ResetsTempAndCancelledPromptLaunchesNothing()
        {
            // Seeds a leftover lagrange file, so the empty check below shows that showing the form
            // cleared the folder.
            Directory.CreateDirectory(Temp);
            File.WriteAllText(Path.Combine(Temp, "1.lagrange"), "");
            LagrangeToRASP form = new LagrangeToRASP();
            using (Prompts prompts = new Prompts(form))
            {
                form.Show();
                // No answers are queued, so Prompts closes the single "Open" prompt, and no other
                // prompt follows.
                Assert.Equal(new[] { "Open" }, prompts.Seen);
            }
            Assert.Empty(Directory.GetFileSystemEntries(Temp));
            form.Close();
        }

        [Fact]
        public void Run_ExampleConfigIsAnalysedConvertedAndSaved()
        {
            string saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            LagrangeToRASP form = new LagrangeToRASP();
            // The config path answers the first prompt and the save path answers the second.
            using (Prompts prompts = new Prompts(form, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "example.py"), saved))
            {
                form.Show();
                // Three prompts are expected: two get answers, and the third has none left, so it
                // is closed.
                Pump(() => prompts.Seen.Count == 3);
            }
            form.Close();
            Assert.Equal(
                "Lagrange result file\r\n[TAXON]\r\n1\tAlpha\tA\r\n2\tBeta\tA\r\n3\tGamma\tAB\r\n4\tDelta\tAB\r\n5\tEpsilon\tA\r\n" +
                "[TREE]\r\nTree=((1:1,2:1)N6:2,((3:1,4:1)N7:1,5:2)N8:1)N9;\r\n[RESULT]\r\nLagrange results:\r\n" +
                "node 6 (LR): A 100.00\r\nnode 7 (LR): AB 100.00\r\nnode 8 (LR): AB 66.67 A 33.33\r\nnode 9 (LR): A 60.00 AB 40.00\r\n",
                File.ReadAllText(saved));
            File.Delete(saved);
        }

        [Fact]
        public void Run_AnalysisPrintingMoreThanThePipeHolds_EndsWhileNoCollectionCanCloseThePipeAndIsSaved()
        {
            // 500 taxa in all 15 ranges of four areas: the analysis prints far more than the 64 KB a
            // pipe holds. Left unread, the pipe stalls it until a finalizer closes the pipe, so the
            // finalizer thread is held until the run has ended.
            string[] taxa = Enumerable.Range(1, 500).Select(i => "t" + i).ToArray();
            // Builds a caterpillar tree: each step wraps the clade so far with the next tip, e.g.
            // ((t1:1,t2:1):1,t3:1), which gives 499 internal nodes for 500 tips.
            string tree = taxa.Skip(1).Aggregate(taxa[0], (clade, tip) => "(" + clade + ":1," + tip + ":1)");
            string config = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".py");
            // Taxon i takes the areas whose bits are set in i % 15 + 1, which cycles through all
            // 15 non-empty subsets of four areas; e.g. i = 4 gives 5, areas 0 and 2. The trailing
            // comma keeps a single area a Python tuple.
            File.WriteAllText(config, "data = {\n 'area_labels': ['A', 'B', 'C', 'D'],\n 'newick_trees': [{'name': 'Tree0', 'newick': '" + tree + ";'}],\n" +
                " 'taxa': [" + string.Join(",\n", taxa.Select(t => "'" + t + "'")) + "],\n" +
                " 'taxon_range_data': {" + string.Join(",\n", taxa.Select((t, i) => "'" + t + "': (" + string.Join(", ", Enumerable.Range(0, 4).Where(a => (i % 15 + 1 & 1 << a) != 0)) + ",)")) + "}}\n");
            string saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            LagrangeToRASP form = new LagrangeToRASP();
            using (Prompts prompts = new Prompts(form, config, saved))
            {
                // Allocates and collects until some FinalizerHold finalizer signals Held, checking
                // every 100 ms; the finalizer thread then stays blocked in Release.WaitOne.
                do
                {
                    new FinalizerHold();
                    GC.Collect();
                }
                while (!FinalizerHold.Held.WaitOne(100));
                try
                {
                    form.Show();
                    Pump(() => File.Exists(Path.Combine(Temp, "e.lagrange")));
                    // Pump returns silently on timeout, so this assert is what turns a stalled
                    // analysis into a failure.
                    Assert.True(File.Exists(Path.Combine(Temp, "e.lagrange")));
                }
                finally
                {
                    // Released in finally so that a failed assert does not leave the finalizer
                    // thread blocked for later tests.
                    FinalizerHold.Release.Set();
                }
                Pump(() => prompts.Seen.Count == 3);
            }
            form.Close();
            // One node line per internal node of the caterpillar tree.
            Assert.Equal(499, File.ReadAllLines(saved).Count(line => line.StartsWith("node ")));
            File.Delete(config);
            File.Delete(saved);
        }

        [Fact]
        public void Tick_BeforeTheEndFile_SetsProgressFromTheLagrangeFiles()
        {
            LagrangeToRASP form = new LagrangeToRASP();
            ResetTemp();
            File.WriteAllText(Path.Combine(Temp, "1.lagrange"), "");
            File.WriteAllText(Path.Combine(Temp, "2.lagrange"), "");
            ModuleVAR.taxon_num = 4;
            form.Timer1.Enabled = true;
            // Waits for the first tick that moves the bar off zero.
            Pump(() => form.ProgressBar1.Value != 0);
            form.Timer1.Enabled = false;
            Assert.Equal(75, form.ProgressBar1.Value);
            // A config whose taxa list is on one line counts as one taxon: the bar stops at full.
            ModuleVAR.taxon_num = 1;
            form.Timer1.Enabled = true;
            Pump(() => form.ProgressBar1.Value != 75);
            form.Timer1.Enabled = false;
            Assert.Equal(100, form.ProgressBar1.Value);
        }

        [Fact]
        public void Tick_AtTheEndFile_NumbersTipsInTreeOrderAndNodesAsCladesCloseWithRangesHighestFirst()
        {
            LagrangeToRASP form = new LagrangeToRASP();
            ResetTemp();
            // Taxa in the data section are out of tree order, result blocks list N7 first, and the
            // ranges within each node are unsorted.
            File.WriteAllText(Path.Combine(Temp, "results.txt"),
                "#Begin data\nC\tB\nA\tA\nB\tAB\nD\tA\n#End data\n#Begin tree\n((A:1,(B:1,C:1)N5:1)N6:1,D:2)N7;\n" +
                "#Begin result\nAncestral states N7:\nB 0.1\nAB 0.6\nA 0.3\n\nAncestral states N5:\nAB 0.75\nB 0.25\n\n" +
                "Ancestral states N6:\nA 0.2\nAB 0.8\n\n");
            // The end file's presence makes the tick build the result file.
            File.WriteAllText(Path.Combine(Temp, "e.lagrange"), "");
            using (Prompts prompts = new Prompts(form))
            {
                form.Timer1.Enabled = true;
                // The single prompt receives no answer and is closed; the result file is checked
                // afterwards.
                Pump(() => prompts.Seen.Count == 1);
            }
            // Tips are numbered by their order in the tree (A, B, C, D), even though C comes first
            // in the data. Nodes appear as their clades close (5, 6, 7). The 0.6, 0.3 and 0.1 of
            // N7 become AB 60.00, A 30.00, B 10.00.
            Assert.Equal(
                "Lagrange result file\r\n[TAXON]\r\n1\tA\tA\r\n2\tB\tAB\r\n3\tC\tB\r\n4\tD\tA\r\n" +
                "[TREE]\r\nTree=((1:1,(2:1,3:1)N5:1)N6:1,4:2)N7;\r\n[RESULT]\r\nLagrange results:\r\n" +
                "node 5 (LR): AB 75.00 B 25.00\r\nnode 6 (LR): AB 80.00 A 20.00\r\nnode 7 (LR): AB 60.00 A 30.00 B 10.00\r\n",
                File.ReadAllText(Path.Combine(Temp, "rasp_results.txt")));
        }

        /// <summary>
        /// Deletes and recreates the folder so a tick sees only the files the test writes.
        /// </summary>
        private static void ResetTemp()
        {
            ModuleVAR.format_path();
            if (Directory.Exists(Temp))
            {
                Directory.Delete(Temp, true);
            }
            Directory.CreateDirectory(Temp);
        }

        private static void Pump(Func<bool> done)
        {
            // Waits at most 30 seconds and returns without error on timeout, so callers assert
            // afterwards.
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!done() && DateTime.Now < end)
            {
                // Lets the form's timer, the Prompts timer and other queued handlers run on this
                // thread.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        // Once collected, keeps the finalizer thread waiting until released.
        private sealed class FinalizerHold
        {
            /// <summary>
            /// Held signals that a finalizer has started; Release lets it finish.
            /// </summary>
            public static readonly ManualResetEvent Held = new ManualResetEvent(false), Release = new ManualResetEvent(false);

            ~FinalizerHold()
            {
                Held.Set();
                Release.WaitOne();
            }
        }

        // Answers the modal prompts that the form opens, in turn: a path fills a file prompt and
        // accepts it, and a prompt without an answer is closed (cancelled).
        private sealed class Prompts : IDisposable
        {
            /// <summary>
            /// The caption of every prompt handled, in order.
            /// </summary>
            public readonly List<string> Seen = new List<string>();
            private readonly Queue<string> answers;
            private readonly Timer timer = new Timer { Interval = 100 };

            public Prompts(Form owner, params string[] answers)
            {
                this.answers = new Queue<string>(answers);
                timer.Tick += (s, e) =>
                {
                    // Takes a snapshot because closing or accepting a prompt changes OpenForms;
                    // the owner and hidden forms are skipped.
                    foreach (Form prompt in Application.OpenForms.Cast<Form>().Where(f => f != owner && f.Visible).ToList())
                    {
                        Seen.Add(prompt.Text);
                        // Once the queue is empty, every further prompt is cancelled.
                        string answer = this.answers.Count > 0 ? this.answers.Dequeue() : null;
                        if (answer == null)
                        {
                            prompt.Close();
                            continue;
                        }
                        // Writes the path into the first editable (DropDown) combo box; First
                        // throws if the prompt has none.
                        prompt.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = answer;
                        prompt.AcceptButton.PerformClick();
                    }
                };
                timer.Start();
            }

            /// <summary>
            /// After disposal, prompts are no longer answered and stay open.
            /// </summary>
            public void Dispose()
            {
                timer.Dispose();
            }
        }
    }
}
