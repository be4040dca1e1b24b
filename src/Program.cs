/*
 * Entry point: enables visual styles and GDI+ text rendering defaults, then runs the message loop
 * on the program's main window, Form, until it closes.
 */
using System;
using System.Windows.Forms;

namespace FirstCorrect_GUI
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form());
        }
    }
}
