using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Updater.Utilities;
using Xunit;

namespace Updater.Tests
{
    /// <summary>An installation older than 2022.5 on .NET 4.8: the key driver stand-in answers no key, WMI finds no interface.</summary>
    public class FrameworkStepTests
    {
        readonly clsMessages _msg = new clsMessages("EN");

        Main_Updater AtDataloggerQuestion(out string installation)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
                key.SetValue("Release", 528040);
            var p = new Package(StandIn.Default, new Version(2022, 4, 0, 0), new Version(2024, 1, 0, 0), sdCardOnly: "S");
            installation = p.Installation;
            var form = p.Window();
            Ui.Click(form, "btnUpdate_Click");
            Ui.WaitWorker(form);
            // The text of wt_txt is used as the failure message, so a run that does not stop at
            // step 2 shows what the updater logged.
            Assert.True(2 == Ui.Field<int>(form, "_iUpdateStep"), Ui.Field<TextBox>(form, "wt_txt").Text);
            Assert.True(Ui.Field<Button>(form, "btnYes").Visible);
            Assert.Equal(_msg.GetMessage(_msg.MSG_ASK_DATALOGGER), Ui.Field<Label>(form, "lblInfo").Text);
            Assert.Contains(_msg.GetMessage(_msg.MSG_INTERFACE_DOESNOT_DETECTED), Ui.Field<TextBox>(form, "wt_txt").Text);
            return form;
        }

        [Fact]
        public void NoGoesOnWithTheUpdate()
        {
            string installation;
            using (var form = AtDataloggerQuestion(out installation))
            {
                Ui.Click(form, "btnNO_Click");
                Assert.Equal(3, Ui.Field<int>(form, "_iUpdateStep"));
                Ui.WaitWorker(form);
                Assert.True(File.Exists(Path.Combine(installation, "SYS_BACKUP", "TeleNet.exe")));
                Assert.Equal(_msg.GetMessage(_msg.MSG_END_OK), Ui.Info(form));
            }
        }

        [Fact]
        public void YesYesYesGoesOnAndYesNoStops()
        {
            string installation;
            using (var form = AtDataloggerQuestion(out installation))
            {
                Ui.Click(form, "btnYes_Click");
                Assert.Equal(_msg.GetMessage(_msg.MSG_ASK_LINKED_KEY), Ui.Field<Label>(form, "lblInfo").Text);
                Ui.Click(form, "btnYes_Click");
                Assert.Equal(_msg.GetMessage(_msg.MSG_ASK_CONTINUE), Ui.Field<Label>(form, "lblInfo").Text);
                Ui.Click(form, "btnYes_Click");
                Assert.Equal(3, Ui.Field<int>(form, "_iUpdateStep"));
                Ui.WaitWorker(form);
                Assert.Equal(_msg.GetMessage(_msg.MSG_END_OK), Ui.Info(form));
            }
            using (var form = AtDataloggerQuestion(out installation))
            {
                Ui.Click(form, "btnYes_Click");
                Ui.Click(form, "btnNO_Click");
                Assert.Equal(5, Ui.Field<int>(form, "_iUpdateStep"));
                Assert.Equal(_msg.GetMessage(_msg.MSG_HAVE_TO_LINK_KEY), Ui.Field<Label>(form, "lblInfo").Text);
                Assert.False(Ui.Field<Button>(form, "btnYes").Visible);
                // The installation has no SYS_BACKUP folder, so the update stopped before anything
                // was backed up; in the No path above, TeleNet.exe ends up there.
                Assert.False(Directory.Exists(Path.Combine(installation, "SYS_BACKUP")));
            }
        }
    }
}
