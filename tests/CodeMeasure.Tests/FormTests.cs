/*
 * Exercises MainForm and its dialogs through Helpers, which calls their private handlers by
 * reflection and closes the message boxes they raise. The tests cover start-up with a
 * configuration file named, and the About and licence windows under a licensing stub that refuses
 * everything. They also cover moving folders in the list, opening the help guide, and saving and
 * reloading configuration files, including a badly formatted one.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static CodeMeasure.Tests.Helpers;

namespace CodeMeasure.Tests
{
    public class FormTests
    {
        [Fact]
        public void Start_OpensMainWindowWithTheConfigurationNamed_AndExitCloses()
        {
            // The name given to MainForm, as Main passes args[0], becomes the open dialog's file
            // name; the file does not have to exist.
            MainForm form = StartMainForm("versions.cmc");
            CodeMeasureApp cma1 = Get<CodeMeasureApp>(form, "cma1");

            Assert.NotNull(cma1);
            // Showing the form runs MainForm_Load, which sets this flag.
            Assert.True(cma1.CrypKeyInitialized);
            Assert.Equal("versions.cmc", Get<OpenFileDialog>(form, "openConfigFileDialog").FileName);
            Assert.Equal(new[] { "&File", "&Help" }, form.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text));

            Click(form, "quitToolStripMenuItem_Click");
            // Either result of quitting passes: the form may be disposed or only hidden.
            Assert.True(form.IsDisposed || !form.Visible);
        }

        [Fact]
        public void HelpAbout_ShowsProgramVersionAndCompany()
        {
            MainForm form = StartMainForm(null);
            Click(form, "aboutToolStripMenuItem_Click");
            Application.DoEvents();
            AboutForm about = Application.OpenForms.OfType<AboutForm>().Single();

            Assert.Equal("CodeMeasure", Get<Label>(about, "ProgramLabel").Text);
            // Only the start of the version text is fixed.
            Assert.StartsWith("Version 1.0", Get<Label>(about, "VersionLabel").Text);
            Assert.Equal("Northwind Software", Get<Label>(about, "CompanyLabel").Text);
            about.Close();
            form.Close();
        }

        [Fact]
        public void ListButtons_MoveRemoveAndClearFolders()
        {
            MainForm form = StartMainForm(null);
            CheckedListBox list = Get<CheckedListBox>(form, "VersionList");
            list.Items.AddRange(new object[] { "v1", "v2" });
            list.Items.Add("v3", true);

            // The check marks (include subdirectories) move with their folders.
            list.SelectedIndex = 2;
            Click(form, "UpButton_Click");
            Assert.Equal(new[] { "v1", "v3", "v2" }, list.Items.Cast<string>());
            // v3 moves up to index 1 and keeps its check mark, and the selection follows it.
            Assert.Equal(new[] { 1 }, list.CheckedIndices.Cast<int>());
            Assert.Equal(1, list.SelectedIndex);

            list.SelectedIndex = 0;
            Click(form, "DownButton_Click");
            Assert.Equal(new[] { "v3", "v1", "v2" }, list.Items.Cast<string>());
            Assert.Equal(new[] { 0 }, list.CheckedIndices.Cast<int>());

            // Removes the selected folder, v1, which Down left selected at index 1.
            Click(form, "RemoveButton_Click");
            Assert.Equal(new[] { "v3", "v2" }, list.Items.Cast<string>());
            // Removing a folder marks the settings as changed; clearing the list resets the flag.
            Assert.True(form.ParametersModified);

            Click(form, "ClearButton_Click");
            Assert.Empty(list.Items);
            Assert.False(form.ParametersModified);
            form.Close();
        }

        [Fact]
        public unsafe void HelpLicense_ShowsThisMachinesSiteCodeAndNoDays()
        {
            MainForm form = StartMainForm(null);
            Click(form, "licenseToolStripMenuItem_Click");
            Application.DoEvents();
            AuthorizeForm license = Application.OpenForms.OfType<AuthorizeForm>().Single();

            CodeMeasureApp app = new CodeMeasureApp();
            sbyte* code = stackalloc sbyte[64];
            // The site code is computed from the machine name, so the form must show the same text
            // as a direct call.
            Assert.Equal(0, app.CRYP_GetSiteCode(app.CrypKey_ErrString, code));
            Assert.Equal(new string(code), Get<TextBox>(license, "SiteCode").Text);
            // The licensing stub reports no licence days.
            Assert.Equal("0", Get<TextBox>(license, "DaysRemaining").Text);

            Click(license, "CancelButton_Click");
            Assert.True(license.IsDisposed || !license.Visible);
            form.Close();
        }

        [Fact]
        public unsafe void Licence_IsRefused_KeyCheckAndDays()
        {
            CodeMeasureApp app = new CodeMeasureApp();
            sbyte* key = app.convert_string_to_char("ABCD-1234");

            // The stub refuses every key. The engine reports that refusal as 7, and CheckLicense
            // gives 9 because the stub never authorizes.
            Assert.Equal(7, app.CRYP_SaveSiteKey(app.CrypKey_ErrString, key));
            Assert.Matches("^License error: .*refused.*\\. Contact Northwind Software", app.getErrorMessage(7));
            Assert.Equal(9, app.CRYP_CheckLicense());
            Assert.Equal(0, app.CRYP_GetLicenseDays());

            // The form's Apply Authorization: an empty key, then a key that the library refuses.
            AuthorizeForm license = new AuthorizeForm();
            license.Show();
            // An empty key gives the form's own message; a filled-in key gives the library's
            // refusal.
            Assert.Contains(CloseMessageBoxes(() => Click(license, "AuthorizeButton_Click")),
                            t => t.StartsWith("You must enter a valid Authorization Key"));
            Get<TextBox>(license, "AuthorizationKey").Text = "ABCD-1234";
            Assert.Contains(CloseMessageBoxes(() => Click(license, "AuthorizeButton_Click")),
                            t => t.StartsWith("License error: ") && t.Contains("refused"));
            license.Close();
        }

        [Fact]
        public void HelpIndex_OpensTheGuideShippedBesideTheProgram()
        {
            MainForm form = StartMainForm(null);
            Click(form, "indexToolStripMenuItem_Click");
            // The guide must sit in the program's base folder.
            string guide = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "CodeMeasure.htm");
            Assert.Contains("<h1>CodeMeasure user guide</h1>", File.ReadAllText(guide));
            form.Close();
        }

        [Fact]
        public void SaveThenOpen_RoundTripsEverySetting()
        {
            string file = Path.Combine(Tree(), "settings.cmc");
            MainForm form = StartMainForm(null);
            CheckedListBox list = Get<CheckedListBox>(form, "VersionList");
            list.Items.Add("/src/v1", true);
            list.Items.Add("/src/v2, final", false);
            Get<TextBox>(form, "FileTypes").Text = "*.c *.h";
            Get<RadioButton>(form, "PreVerButton").Checked = true;
            Get<SaveFileDialog>(form, "saveConfigFileDialog").FileName = file;

            Click(form, "saveToolStripMenuItem_Click");
            // The file holds one setting per line: the file types, the Previous mode, both limits,
            // and one Folder line per folder with 1 or 0 for its check mark. A comma in a path is
            // written as it is.
            Assert.Equal(new[] { "FileTypes=*.c *.h", "CompareTo=Previous", "MaxPercent=0", "MaxLines=0",
                                 "Folder=1 /src/v1", "Folder=0 /src/v2, final" }, File.ReadAllLines(file));
            // Saving clears the modified flag.
            Assert.False(form.ParametersModified);

            Click(form, "ClearButton_Click");
            Get<TextBox>(form, "FileTypes").Text = "";
            Get<RadioButton>(form, "FirstVerButton").Checked = true;
            // The settings are changed first, so the assertions below prove that the values came
            // from the file.
            Call(form, "openConfigFile", file);

            Assert.Equal(new[] { "/src/v1", "/src/v2, final" }, list.Items.Cast<string>());
            Assert.Equal(new[] { CheckState.Checked, CheckState.Unchecked }, new[] { list.GetItemCheckState(0), list.GetItemCheckState(1) });
            Assert.Equal("*.c *.h", Get<TextBox>(form, "FileTypes").Text);
            Assert.True(Get<RadioButton>(form, "PreVerButton").Checked);
            // The status bar shows only the file name, while the save dialog gets the full path,
            // so a later save writes back to the same file.
            Assert.Equal("Configuration file: settings.cmc", Get<ToolStripStatusLabel>(form, "Statusfile").Text);
            Assert.Equal(file, Get<SaveFileDialog>(form, "saveConfigFileDialog").FileName);
            Assert.False(form.ParametersModified);
            form.Close();
        }

        [Fact]
        public void Open_RefusesAMissingOrBadlyFormattedFile_AndLeavesTheForm()
        {
            string folder = Tree("bad.cmc", "FileTypes=*.c\nFolder=1 /src/v1\nColour=blue\n");
            CodeMeasureApp cma = new CodeMeasureApp();
            string pattern;
            bool first;
            int pct, lines;

            // A missing file gives 3.
            Assert.Equal(3, cma.ReadCMCfile(Path.Combine(folder, "none.cmc"), out pattern, new System.Collections.Generic.List<string>(),
                                            new System.Collections.Generic.List<bool>(), out first, out pct, out lines));

            MainForm form = StartMainForm(null);
            CheckedListBox list = Get<CheckedListBox>(form, "VersionList");
            list.Items.Add("/src/kept");
            // The refusal changes nothing: the list keeps its folder and the status bar still
            // shows none.
            Assert.Contains("Badly formatted command file.",
                            CloseMessageBoxes(() => Call(form, "openConfigFile", Path.Combine(folder, "bad.cmc"))));
            Assert.Equal(new[] { "/src/kept" }, list.Items.Cast<string>());
            Assert.Equal("Configuration file: none", Get<ToolStripStatusLabel>(form, "Statusfile").Text);
            form.Close();
        }
    }
}
