namespace RASP.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Xunit;

    public class LagrangeToRASPTests
    {
        private static readonly string Temp = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "app", "temp");

        [Fact]
        public void Start_ResetsTempAndCancelledPromptLaunchesNothing()
        {
            Directory.CreateDirectory(Temp);
            File.WriteAllText(Path.Combine(Temp, "1.lagrange"), "");
            LagrangeToRASP form = new LagrangeToRASP();
            using (Prompts prompts = new Prompts(form))
            {
                form.Show();
                Assert.Equal(new[] { "Open" }, prompts.Seen);
            }
            Assert.Empty(Directory.GetFileSystemEntries(Temp));
            form.Close();
        }

        // Answers the modal prompts that the form opens, in turn: a path fills a file prompt and
        // accepts it, and a prompt without an answer is closed (cancelled).
        private sealed class Prompts : IDisposable
        {
            public readonly List<string> Seen = new List<string>();
            private readonly Queue<string> answers;
            private readonly Timer timer = new Timer { Interval = 100 };

            public Prompts(Form owner, params string[] answers)
            {
                this.answers = new Queue<string>(answers);
                timer.Tick += (s, e) =>
                {
                    foreach (Form prompt in Application.OpenForms.Cast<Form>().Where(f => f != owner && f.Visible).ToList())
                    {
                        Seen.Add(prompt.Text);
                        string answer = this.answers.Count > 0 ? this.answers.Dequeue() : null;
                        if (answer == null)
                        {
                            prompt.Close();
                            continue;
                        }
                        prompt.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = answer;
                        prompt.AcceptButton.PerformClick();
                    }
                };
                timer.Start();
            }

            public void Dispose()
            {
                timer.Dispose();
            }
        }
    }
}
