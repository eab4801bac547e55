using System;
using System.Windows.Forms;

namespace CodeMeasure
{
    static class Program
    {
        /* The first command-line argument, if any, names the configuration file to offer. */
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new MainForm(args.Length > 0 ? args[0] : null));
        }
    }
}
