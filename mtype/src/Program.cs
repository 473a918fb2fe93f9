/*
 * Starts the Windows Forms application: enables visual styles and runs Form1's message loop until
 * that form closes.
 */
using System;
using System.Windows.Forms;

namespace mtype
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
