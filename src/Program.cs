/*
 * Starts the Windows Forms application on an STA thread with visual styles and GDI-based text
 * rendering, then runs Main_Updater until its window closes.
 */
using System;
using System.Windows.Forms;

namespace Updater
{
    static class Program
    {
        /// <summary>
        /// Punto di ingresso principale dell'applicazione.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Main_Updater());
        }
    }
}
