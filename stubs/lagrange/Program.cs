// Stand-in for the Lagrange analysis program, which no registry serves. It does not do the
// likelihood reconstruction of ancestral ranges: each internal node's ranges get the share of that
// node's descendant tips that have them. It reads and writes the files the form uses, in the form's
// layout, run with the app folder as its working folder, and reports each node's result on its
// console.
namespace LagrangeStub
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    internal static class Program
    {
        private static void Main()
        {
            string config = File.ReadAllText(Path.Combine("temp", "data.matrix"));
            string[] areas = Quoted(Value(config, "area_labels", @"\[([^\]]*)\]"));
            string newick = Value(config, "newick", "'([^']*)'");
            string[] taxa = Quoted(Value(config, "taxa", @"\[([^\]]*)\]"));
            Dictionary<string, string> ranges = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Value(config, "taxon_range_data", @"\{([^}]*)\}"), @"'([^']*)'\s*:\s*\(([^)]*)\)"))
            {
                ranges[m.Groups[1].Value] = string.Concat(m.Groups[2].Value.Split(',')
                    .Where(i => i.Trim() != "").Select(i => areas[int.Parse(i.Trim())]));
            }

            // Each ")" closes a clade: it is labelled N<k> in the order the ")" appear, and its
            // descendant tips are kept for its result.
            StringBuilder tree = new StringBuilder();
            Stack<List<string>> open = new Stack<List<string>>();
            List<List<string>> nodes = new List<List<string>>();
            string name = "";
            bool branchLength = false;
            foreach (char c in newick)
            {
                tree.Append(c);
                if (c == ':')
                {
                    branchLength = true;
                }
                else if (c == '(')
                {
                    open.Push(new List<string>());
                }
                else if (c == ',' || c == ')')
                {
                    if (name.Trim() != "")
                    {
                        open.Peek().Add(name.Trim());
                    }
                    name = "";
                    branchLength = false;
                    if (c == ')')
                    {
                        List<string> tips = open.Pop();
                        nodes.Add(tips);
                        if (open.Count > 0)
                        {
                            open.Peek().AddRange(tips);
                        }
                        tree.Append("N" + (taxa.Length + nodes.Count));
                    }
                }
                else if (!branchLength && c != ';')
                {
                    name += c;
                }
            }

            using (StreamWriter writer = new StreamWriter(Path.Combine("temp", "results.txt")))
            {
                writer.WriteLine("#Begin data");
                foreach (string taxon in taxa)
                {
                    writer.WriteLine(taxon + "\t" + ranges[taxon]);
                }
                writer.WriteLine("#End data");
                writer.WriteLine("#Begin tree");
                writer.WriteLine(tree);
                writer.WriteLine("#Begin result");
                for (int i = 0; i < nodes.Count; i++)
                {
                    StringBuilder node = new StringBuilder();
                    node.AppendLine("Ancestral states N" + (taxa.Length + i + 1) + ":");
                    foreach (IGrouping<string, string> range in nodes[i].GroupBy(tip => ranges[tip]))
                    {
                        double share = (double)range.Count() / nodes[i].Count;
                        node.AppendLine(range.Key + " " + share.ToString("0.######", CultureInfo.InvariantCulture));
                    }
                    node.AppendLine();
                    Console.Write(node);
                    writer.Write(node);
                    writer.Flush();
                    File.Create(Path.Combine("temp", (i + 1) + ".lagrange")).Close();
                }
            }
            File.Create(Path.Combine("temp", "e.lagrange")).Close();
        }

        // The text that the pattern captures right after the config's 'key': entry.
        private static string Value(string config, string key, string pattern)
        {
            return Regex.Match(config, "'" + key + @"'\s*:\s*" + pattern).Groups[1].Value;
        }

        private static string[] Quoted(string list)
        {
            return Regex.Matches(list, "'([^']*)'").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }
    }
}
