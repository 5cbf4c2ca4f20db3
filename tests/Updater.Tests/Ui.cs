/*
 * Drives the Main_Updater window through its private fields and handlers by reflection. It waits
 * for the window's BackgroundWorker while pumping messages, and prepares installations: a fresh
 * temp folder, an empty TeleNet.exe with a chosen version, and Configurazione.xml. The assembly
 * attribute turns off parallel tests, so windows, the clipboard, the registry and StandIn.Default
 * are not used by two tests at once.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Updater.Tests
{
    /// <summary>Reaches the window's private controls and handlers, as the designer wires them, and lays out installations.</summary>
    static class Ui
    {
        /// <summary>
        /// Covers public and non-public instance members, not static ones.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        public static T Field<T>(object o, string name)
        {
            // A misspelled name makes GetField return null, which ends in a
            // NullReferenceException.
            return (T)o.GetType().GetField(name, Any).GetValue(o);
        }

        public static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, Any).Invoke(o, args);
        }

        public static void Click(Form form, string handler)
        {
            // Handlers take (sender, EventArgs); the sender is passed as null.
            Call(form, handler, null, EventArgs.Empty);
        }

        /// <summary>Pumps the window's messages until the condition holds.</summary>
        public static void Until(Func<bool> condition, int seconds = 60)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                // Fails the test after 60 seconds by default.
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
                // DoEvents lets callbacks that run on the window's thread, such as the worker's
                // completion handler, execute while the test waits.
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        /// <summary>Starts the update with the Update button and waits for it to end.</summary>
        public static void Update(Form form)
        {
            Click(form, "btnUpdate_Click");
            WaitWorker(form);
        }

        public static string Log(Form form)
        {
            return Field<TextBox>(form, "wt_txt").Text;
        }

        public static string Info(Form form)
        {
            return Field<System.Windows.Forms.Label>(form, "lblInfo").Text;
        }

        /// <summary>Waits for the worker and its completion handler to finish.</summary>
        public static void WaitWorker(Form form)
        {
            var worker = Field<System.ComponentModel.BackgroundWorker>(form, "wt_lavoratore");
            Until(() => !worker.IsBusy);
            // IsBusy can turn false before the completion handler has finished writing the labels
            // and log. Twenty more rounds, about 200 ms, give it time.
            for (int i = 0; i < 20; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
        }

        public static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "updater-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Writes an empty assembly named TeleNet with the given version.</summary>
        public static void TeleNetExe(string dir, Version version)
        {
            var name = new AssemblyName("TeleNet") { Version = version };
            // Only the assembly name and version matter; the tests read them back with
            // AssemblyName.GetAssemblyName.
            var ab = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, dir);
            ab.DefineDynamicModule("TeleNet", "TeleNet.exe");
            ab.Save("TeleNet.exe");
        }

        public static void Config(string dir, string connString, string lingua, string sdCardOnly)
        {
            // Only the connection string is XML-escaped; lingua and sdCardOnly are inserted as
            // they are.
            File.WriteAllText(Path.Combine(dir, "Configurazione.xml"),
                "<Configurazione><NODO><ConnString>" + System.Security.SecurityElement.Escape(connString) + "</ConnString><LINGUA>" + lingua
                + "</LINGUA><SDCARDONLY>" + sdCardOnly + "</SDCARDONLY></NODO></Configurazione>");
        }

        /// <summary>A window past the licence choice, with the installation path typed in.</summary>
        public static Main_Updater WindowFor(string installation)
        {
            var form = new Main_Updater();
            form.Show();
            // Passes the licence choice so the Update button can be used.
            Click(form, "rdOK_Click");
            if (installation != null)
            {
                var path = Field<TextBox>(form, "wt_MainPath");
                // Shown and filled in, so the update takes its path from the text box.
                path.Visible = true;
                path.Text = installation;
            }
            return form;
        }
    }
}
