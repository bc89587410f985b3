/*
 * Starts the application by running the conversion form on an STA thread. If an exception escapes
 * the message loop, it is logged as fatal and its message is shown before the application exits.
 */
using System;
using System.Windows.Forms;
using BPGPconv;

namespace App
{
    internal static class Program
    {
        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new BPGconvForm());
            }
            catch (Exception ex)
            {
                VXNFramework.Logging.VXNLog.Fatal(ex, "Exeption in Main");
                MessageBox.Show(ex.Message);

                Application.ExitThread();
                Application.Exit();
                return;
            }
        }
    }
}
