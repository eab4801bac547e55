/*
 * Drives the comparison engine either through MainForm's Go handler or through Helpers.Compare,
 * which fills a CodeMeasureApp directly, and checks each version's 14 counts in CLOC_array against
 * sums traced by hand from small temporary source trees. The columns follow the spreadsheet header
 * checked below: base files, files, new files, base LOC, LOC, CLOC, new file LOC, deleted files,
 * continuing files, modified continuing files, continuing LOC, unmodified continuing LOC, modified
 * continuing LOC and unmodified continuing files. Other tests cover the graph series, refused
 * settings, error codes, CSV output and the licence check on saving.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Xunit;
using static CodeMeasure.Tests.Helpers;

namespace CodeMeasure.Tests
{
    public class ComparisonTests
    {
        /* Three versions: a.c kept, b.c changed, d.c deleted, r.c renamed to q.c with a change, n.c
         * added then changed, sub/s.h kept, sub/t.h added in the third version. */
        static string[] ThreeVersions()
        {
            return new[]
            {
                Tree("a.c", "int a;\n\nint b;\nint c;\n", "b.c", "x1\nx2\nx3\nx4\n", "d.c", "d1\nd2\n",
                     "r.c", "r1\nr2\nr3\nr4\nr5\n", "sub/s.h", "s1\ns2\n"),
                Tree("a.c", "int a;\n\nint b;\nint c;\n", "b.c", "x1\nx2\ny3\nx4\nx5\n", "n.c", "n1\n",
                     "q.c", "r1\nr2\nr3\nr4\nz5\n", "sub/s.h", "s1\ns2\n"),
                Tree("a.c", "int a;\n\nint b;\nint c;\n", "b.c", "x1\nx2\ny3\nx4\nx5\n", "n.c", "n1\nn2\n",
                     "q.c", "r1\nr2\nr3\nr4\nz5\n", "sub/s.h", "s1\ns2\n", "sub/t.h", "t1\n"),
            };
        }

        /// <summary>
        /// Every version of ThreeVersions compared with itself: 5 files and 16 lines (3+4+2+5+2,
        /// since a.c's blank line is not counted), all of them continuing and unmodified, with
        /// nothing new, changed or deleted.
        /// </summary>
        static readonly int[] VersionWithItself = { 5, 5, 0, 16, 16, 0, 0, 0, 5, 0, 16, 16, 0, 5 };

        [Fact]
        public void StartAnalysis_DrawsTheCLOCGraph_ThenCloseReturnsForASecondRun()
        {
            MainForm form = StartMainForm(null);
            CheckedListBox list = Get<CheckedListBox>(form, "VersionList");
            foreach (string folder in ThreeVersions()) list.Items.Add(folder, true);
            Get<TextBox>(form, "FileTypes").Text = "*.c *.h";

            Click(form, "GoButton_Click");
            GraphForm graph = Application.OpenForms.OfType<GraphForm>().Single();
            CodeMeasureApp cma1 = Get<CodeMeasureApp>(form, "cma1");
            Assert.False(form.Visible);
            Assert.Equal(3, cma1.NumCompletedVersions);
            // Row 0 is the first version, which is only ever compared with itself.
            Assert.Equal(VersionWithItself, Row(cma1.CLOC_array, 0));
            // Second version against the first: n.c is new (1 line), d.c is deleted, and r.c pairs
            // with q.c. CLOC 4 is y3 and x5 in b.c, z5 in q.c, and n1. Continuing LOC 12 counts
            // the lines that carry over: x1, x2 and x4, r1 to r4, and all 5 lines of a.c and s.h.
            Assert.Equal(new[] { 5, 5, 1, 16, 16, 4, 1, 1, 4, 2, 12, 5, 10, 2 }, Row(cma1.CLOC_array, 1));
            // Third version, still against the first: n.c (2 lines) and t.h (1 line) are new, so
            // CLOC grows by 2 to 6 and LOC grows to 18.
            Assert.Equal(new[] { 5, 6, 2, 16, 18, 6, 3, 1, 4, 2, 12, 5, 10, 2 }, Row(cma1.CLOC_array, 2));

            Chart chart = Get<Chart>(graph, "chart1");
            // Percentages for each version. CLOC over LOC gives 4 of 16 as 25 and 6 of 18 as 33.
            // New/Mod Files is new plus modified files over files, 3 of 5 and 4 of 6. LOC Growth
            // is LOC over the first version's 16, so 18 gives 112.
            Assert.Equal(new double[] { 0, 25, 33 }, chart.Series.FindByName("CLOC Change").Points.Select(p => p.YValues[0]));
            Assert.Equal(new double[] { 0, 60, 67 }, chart.Series.FindByName("New/Mod Files").Points.Select(p => p.YValues[0]));
            Assert.Equal(new double[] { 100, 100, 112 }, chart.Series.FindByName("LOC Growth").Points.Select(p => p.YValues[0]));

            // Unchecking the box both disables the series and removes it from the legend.
            Get<CheckBox>(graph, "Checkbox_LOCgrowth").Checked = false;
            Assert.False(chart.Series.FindByName("LOC Growth").Enabled);
            Assert.False(chart.Series.FindByName("LOC Growth").IsVisibleInLegend);

            // Closing the graph shows the main form again and empties the engine's version list,
            // so the same form can run a second analysis.
            Click(graph, "CloseButton_Click");
            Assert.True(form.Visible);
            Assert.Equal(0, cma1.NumVersions);

            // Compares each version with the previous one instead of the first.
            Get<RadioButton>(form, "PreVerButton").Checked = true;
            Click(form, "GoButton_Click");
            // Picks the graph that is visible and not disposed, so a form left over from the first
            // run, if still listed in OpenForms, does not match.
            graph = Application.OpenForms.OfType<GraphForm>().Single(g => !g.IsDisposed && g.Visible);
            // Row 1 is unchanged, because the previous version of the second is the first.
            Assert.Equal(new[] { 5, 5, 1, 16, 16, 4, 1, 1, 4, 2, 12, 5, 10, 2 }, Row(cma1.CLOC_array, 1));
            // Third version against the second: the only new lines are n2 and t1 (CLOC 2), nothing
            // is deleted, and n.c is the one modified continuing file.
            Assert.Equal(new[] { 5, 6, 1, 16, 18, 2, 1, 0, 5, 1, 16, 15, 2, 4 }, Row(cma1.CLOC_array, 2));
            graph.Close();
            form.Close();
        }

        [Fact]
        public void StartAnalysis_RefusesBadSettings_WithTheirMessages()
        {
            MainForm form = StartMainForm(null);
            CheckedListBox list = Get<CheckedListBox>(form, "VersionList");
            // The checks run in order, and each message needs the earlier settings to be right.
            // One empty folder is too few; a second, missing folder passes the count. Then the
            // file types are checked, then the percent, and only then whether the folders exist.
            list.Items.Add(Tree());
            Assert.Contains("Too few folders are specified for comparison.", CloseMessageBoxes(() => Click(form, "GoButton_Click")));
            list.Items.Add(Path.Combine(Path.GetTempPath(), "cm-missing"));
            Assert.Contains("File type not entered.", CloseMessageBoxes(() => Click(form, "GoButton_Click")));
            Get<TextBox>(form, "FileTypes").Text = "*.c";
            Get<TextBox>(form, "MaxPct").Text = "x";
            Assert.Contains("Maximum percent must be an integer between 0 and 99.", CloseMessageBoxes(() => Click(form, "GoButton_Click")));
            Get<TextBox>(form, "MaxPct").Text = "0";
            Assert.Contains("Version directory does not exist.", CloseMessageBoxes(() => Click(form, "GoButton_Click")));
            // A refused start leaves the main form up and loads no versions.
            Assert.True(form.Visible);
            Assert.Equal(0, Get<CodeMeasureApp>(form, "cma1").NumVersions);
            form.Close();
        }

        [Fact]
        public void Pairing_ByContentAlongTheFewerFiles_KeepsOnlyScoresOver50()
        {
            int status;
            // Two base files are left and one file: the file continues old2.c (4 of 5 lines), not old1.c.
            CodeMeasureApp cma = Compare(out status, true, true, 0, 0,
                Tree("old1.c", "p1\np2\np3\n", "old2.c", "k1\nk2\nk3\nk4\nk5\n"),
                Tree("new.c", "k1\nk2\nk3\nk4\nchanged\n"));
            Assert.Equal(0, status);
            // Base LOC 8 is 3+5. new.c keeps 4 of old2.c's 5 lines (80%), so old1.c counts as
            // deleted, and the changed line is the single CLOC.
            Assert.Equal(new[] { 2, 1, 0, 8, 5, 1, 0, 1, 1, 1, 4, 0, 5, 0 }, Row(cma.CLOC_array, 1));

            // Half of the lines continuing is not enough.
            cma = Compare(out status, true, true, 0, 0, Tree("old.c", "k1\nk2\n"), Tree("new.c", "k1\nother\n"));
            // Both files are unpaired: old.c counts as deleted and new.c as new, so both of its
            // lines are CLOC and new file LOC.
            Assert.Equal(new[] { 1, 1, 1, 2, 2, 2, 2, 1, 0, 0, 0, 0, 0, 0 }, Row(cma.CLOC_array, 1));
        }

        [Fact]
        public void UnmodifiedPairs_AreWithinMaxLinesAndMaxPercent()
        {
            string v1 = Tree("f.c", "1\n2\n3\n4\n5\n6\n7\n8\n9\n10\n");
            string v2 = Tree("f.c", "1\n2\n3\n4\n5\n6\n7\n8\n9\nten\n");   // 2 changed lines of 10
            int status;

            // The limits are inclusive: 2 changed lines, which is 20% of 10, pass maxpct 20 and
            // maxlines 2. A limit of 19% or of 1 line makes f.c modified, and column 13,
            // unmodified continuing files, drops to 0.
            Assert.Equal(1, Compare(out status, true, true, 20, 2, v1, v2).CLOC_array[1, 13]);
            Assert.Equal(0, Compare(out status, true, true, 19, 2, v1, v2).CLOC_array[1, 13]);
            Assert.Equal(0, Compare(out status, true, true, 20, 1, v1, v2).CLOC_array[1, 13]);
        }

        [Fact]
        public void LinesOfCode_IgnoreWhitespaceAndBlankLines()
        {
            int status;
            CodeMeasureApp cma = Compare(out status, true, true, 0, 0,
                Tree("f.c", "int a;\nint b;"),
                Tree("f.c", "\r\n   int a;\t \r\n\r\n\t\r\n  int b;"));
            // Apart from leading and trailing spaces and tabs, CRLF line endings and blank lines,
            // the two files match: 2 LOC each, no CLOC, and the file stays unmodified.
            Assert.Equal(new[] { 1, 1, 0, 2, 2, 0, 0, 0, 1, 0, 2, 2, 0, 1 }, Row(cma.CLOC_array, 1));

            // A line of bytes outside 1..126 only: the next line keeps its first character.
            cma = Compare(out status, true, true, 0, 0, Tree("f.c", "y\n"), Tree("f.c", "\u00e9\ny\n"));
            // File.WriteAllText writes é as two UTF-8 bytes above 126, so that line counts as
            // blank: LOC stays 1 and y still matches.
            Assert.Equal(new[] { 1, 1, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 }, Row(cma.CLOC_array, 1));
        }

        [Fact]
        public void Subdirectories_AreIncludedOnlyWhenChecked()
        {
            string v1 = Tree("a.c", "a\n", "sub/deep/b.h", "b\n", "notes.txt", "n\n");
            int status;

            // notes.txt matches neither pattern. With subdirectories, a.c and sub/deep/b.h give 2
            // files and 2 lines; without them, only a.c is counted.
            Assert.Equal(new[] { 2, 2, 0, 2, 2 }, Row(Compare(out status, true, true, 0, 0, v1, v1).CLOC_array, 1).Take(5));
            Assert.Equal(new[] { 1, 1, 0, 1, 1 }, Row(Compare(out status, true, false, 0, 0, v1, v1).CLOC_array, 1).Take(5));
        }

        [Fact]
        public unsafe void CompareStrings_OrdersAsStrcmp_WithOrWithoutCase()
        {
            CodeMeasureApp cma = new CodeMeasureApp();
            sbyte* upper = cma.convert_string_to_char("Abc"), lower = cma.convert_string_to_char("abc"),
                   longer = cma.convert_string_to_char("abcd"), dummy = stackalloc sbyte[CodeMeasureApp.MAXRECLEN];

            // true compares with case, as strcmp does, so 'A' (65) sorts before 'a' (97). false
            // ignores case. A proper prefix sorts first.
            Assert.True(cma.CompareStrings(upper, lower, dummy, true) < 0);
            Assert.True(cma.CompareStrings(lower, upper, dummy, true) > 0);
            Assert.Equal(0, cma.CompareStrings(upper, lower, dummy, false));
            Assert.True(cma.CompareStrings(lower, longer, dummy, false) < 0);
            Assert.Equal(0, cma.CompareStrings(lower, lower, dummy, true));
        }

        [Fact]
        public void Comparison_ReturnsItsErrorCodes()
        {
            int status;
            string v1 = Tree("a.c", "a\n");

            // A second folder that does not exist gives status 33.
            Compare(out status, true, true, 0, 0, v1, Path.Combine(Path.GetTempPath(), "cm-missing"));
            Assert.Equal(33, status);

            // Ten files left on each side of a directory: 10! pairings are too many for MatrixCalc.
            string[] base10 = Enumerable.Range(0, 10).SelectMany(i => new[] { "b" + i + ".c", "b" + i }).ToArray();
            string[] files10 = Enumerable.Range(0, 10).SelectMany(i => new[] { "f" + i + ".c", "f" + i }).ToArray();
            // 10! is 3,628,800 pairings. The run stops with status 29 after only the first version
            // is complete.
            CodeMeasureApp cma = Compare(out status, true, true, 0, 0, Tree(base10), Tree(files10));
            Assert.Equal(29, status);
            Assert.Equal(1, cma.NumCompletedVersions);

            // A file with one line more than MAXLINES gives status 31.
            Compare(out status, true, true, 0, 0, v1, Tree("big.c", string.Concat(Enumerable.Repeat("x\n", CodeMeasureApp.MAXLINES + 1))));
            Assert.Equal(31, status);
        }

        [Fact]
        public unsafe void Spreadsheet_HoldsTheHeaderAndOneRowAVersion()
        {
            int status;
            // The second folder's name holds a comma and quotes, so its spreadsheet cell must be
            // quoted.
            string v1 = Tree("a.c", "a\n"), v2 = Path.Combine(Tree(), "v2, \"final\"");
            Directory.CreateDirectory(v2);
            File.WriteAllText(Path.Combine(v2, "a.c"), "a\nb\n");
            // Compares with the previous version; with only two versions this gives the same
            // result as comparing with the first.
            CodeMeasureApp cma = Compare(out status, false, true, 0, 0, v1, v2);
            string file = Path.Combine(Tree(), "cloc.csv");

            cma.SSFilename = cma.convert_string_to_char(file);
            Assert.Equal(0, cma.WriteSSfile());
            // The first path is written bare; the second is written in quotes with each quote
            // doubled. Row 1 counts b as the one CLOC, in the modified file a.c.
            Assert.Equal(new[]
            {
                "Version,Folder,Base files,Files,New files,Base LOC,LOC,CLOC,New file LOC,Deleted files,Continuing files," +
                "Modified continuing files,Continuing LOC,Unmod continuing LOC,Modified continuing LOC,Unmod continuing files",
                "0," + v1 + ",1,1,0,1,1,0,0,0,1,0,1,1,0,1",
                "1,\"" + v2.Replace("\"", "\"\"") + "\",1,1,0,1,2,1,0,0,1,1,1,0,2,0",
            }, File.ReadAllLines(file, Encoding.Default));

            cma.SSFilename = cma.convert_string_to_char(Path.Combine(Path.GetTempPath(), "cm-missing", "cloc.csv"));
            // A path into a missing folder cannot be opened, so WriteSSfile returns 23.
            Assert.Equal(23, cma.WriteSSfile());
        }

        [Fact]
        public void SaveSpreadsheet_IsRefusedWithoutALicence()
        {
            int status;
            CodeMeasureApp cma = Compare(out status, true, true, 0, 0, ThreeVersions());
            Form main = new Form();
            // GraphForm is built directly over the engine's results, with a plain Form standing as
            // its main window.
            GraphForm graph = new GraphForm(cma.CLOC_array, cma.NumCompletedVersions, main, cma);
            graph.Show();
            string file = Path.Combine(Tree(), "cloc.csv");
            Get<SaveFileDialog>(graph, "saveSSFileDialog").FileName = file;

            // The licensing stub authorizes nothing, so the save handler stops with this message,
            // writes no file and leaves SSFileSaved false.
            Assert.Contains("License error: this option is not licensed. Contact Northwind Software for a license.",
                            CloseMessageBoxes(() => Click(graph, "SaveButton_Click")));
            Assert.False(File.Exists(file));
            Assert.False(Get<bool>(graph, "SSFileSaved"));
            graph.Close();
        }
    }
}
