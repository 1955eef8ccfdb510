using System;
using System.Windows.Forms;

namespace UseWordTemplate
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // MainForm closes itself in Load; under Mono, Application.Run then throws
            // ObjectDisposedException, while ShowDialog returns cleanly.
            new MainForm(args).ShowDialog();
        }
    }
}
