using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The forms share one message loop per thread under Mono: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CodeMeasure.Tests
{
    /* Reaches the forms' private members, builds source trees in temporary folders, runs the engine
     * as GoButton_Click fills it, and closes the message boxes that a handler shows. */
    static class Helpers
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        public static T Get<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, Members).GetValue(target);
        }

        public static void Set(object target, string name, object value)
        {
            target.GetType().GetField(name, Members).SetValue(target, value);
        }

        public static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, Members).Invoke(target, args);
        }

        /* Clicks a handler, as a button or menu item does */
        public static void Click(object target, string handler)
        {
            Call(target, handler, null, EventArgs.Empty);
        }

        /* Makes a folder with the files given as name, text pairs; a name may hold a subdirectory */
        public static string Tree(params string[] namesAndTexts)
        {
            string root = Path.Combine(Path.GetTempPath(), "cm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            for (int i = 0; i < namesAndTexts.Length; i += 2)
            {
                string file = Path.Combine(root, namesAndTexts[i]);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, namesAndTexts[i + 1]);
            }
            return root;
        }

        /* Fills a CodeMeasureApp as GoButton_Click does, for *.c and *.h, and compares the folders */
        public static unsafe CodeMeasureApp Compare(out int status, bool first, bool subdirs, int maxpct, int maxlines, params string[] folders)
        {
            CodeMeasureApp cma = new CodeMeasureApp();
            cma.VersionDirList = (sbyte**)Module1.malloc((uint)(folders.Length * sizeof(sbyte*)));
            cma.SubdirList = (bool*)Module1.malloc((uint)folders.Length);
            for (int i = 0; i < folders.Length; i++)
            {
                cma.VersionDirList[i] = cma.convert_string_to_char(folders[i]);
                cma.SubdirList[i] = subdirs;
            }
            cma.NumVersions = folders.Length;
            cma.FileTypeArray = (sbyte**)Module1.malloc((uint)(2 * sizeof(sbyte*)));
            cma.FileTypeArray[0] = cma.convert_string_to_char("*.c");
            cma.FileTypeArray[1] = cma.convert_string_to_char("*.h");
            cma.NumFileTypes = 2;
            cma.MaxPercentChanged = maxpct;
            cma.MaxLinesChanged = maxlines;
            status = cma.CompareVersions(first);
            return cma;
        }

        public static int[] Row(int[,] CLOC_array, int version)
        {
            return Enumerable.Range(0, 14).Select(k => CLOC_array[version, k]).ToArray();
        }

        /* Runs action and closes each message box it shows; returns the texts those boxes held */
        public static List<string> CloseMessageBoxes(Action action)
        {
            List<string> texts = new List<string>();
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    texts.AddRange(box.GetType().GetFields(Members).Where(f => f.FieldType == typeof(string))
                                      .Select(f => (string)f.GetValue(box)).Where(t => !string.IsNullOrEmpty(t)));
                    box.Close();
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Dispose(); }
            return texts;
        }

        /* The main window as Main builds it, shown so that MainForm_Load runs */
        public static MainForm StartMainForm(string CMCfilename)
        {
            MainForm form = new MainForm(CMCfilename);
            form.Show();
            Application.DoEvents();
            return form;
        }
    }
}
