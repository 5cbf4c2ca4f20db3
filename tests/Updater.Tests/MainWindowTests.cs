/*
 * Checks two things: a newly built Main_Updater, whose texts come from the English clsMessages and
 * whose Update button follows the licence radio buttons; and XMLConfig reading a small
 * configuration file written to a new folder.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Updater.Utilities;
using Xunit;

namespace Updater.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void WindowStartsBehindTheLicenceChoice()
        {
            using (var form = new Main_Updater())
            {
                var messages = new clsMessages("EN");
                Assert.Equal(messages.GetMessage("Titolo"), form.Text);
                var tip = Ui.Field<ToolTip>(form, "wt_toolTip");
                Assert.Equal(messages.GetMessage("UPDATE"), tip.GetToolTip(Ui.Field<Button>(form, "btnUpdate")));
                Assert.False(string.IsNullOrEmpty(Ui.Field<RichTextBox>(form, "wt_lic").Text));
                Assert.Equal(8, Ui.Field<ImageList>(form, "imgList").Images.Count);

                var btnUpdate = Ui.Field<Button>(form, "btnUpdate");
                // Update starts disabled, rdOK_Click enables it and rdCancel_Click disables it
                // again, so the licence choice gates the update.
                Assert.False(btnUpdate.Enabled);
                Ui.Click(form, "rdOK_Click");
                Assert.True(btnUpdate.Enabled);
                Ui.Click(form, "rdCancel_Click");
                Assert.False(btnUpdate.Enabled);
            }
        }

        [Fact]
        public void XMLConfigReadsKeysAndThrowsOnWhatIsMissing()
        {
            string dir = Ui.NewDir();
            string file = Path.Combine(dir, "Configurazione.xml");
            File.WriteAllText(file, "<Configurazione><NODO><ConnString>Data Source=x;Initial Catalog=TELENET;</ConnString><LINGUA>IT</LINGUA><SDCARDONLY>S</SDCARDONLY></NODO></Configurazione>");

            var cfg = new XMLConfig();
            cfg.Open(file);
            Assert.Equal(file, cfg.ConfigPath);
            Assert.Equal("IT", cfg.GetKey("LINGUA", "NODO"));
            Assert.Equal("S", cfg.GetKey("SDCARDONLY", "NODO"));
            // USRID is not under NODO, so GetKey is expected to throw rather than return a value,
            // and Open is expected to throw for a file that does not exist.
            Assert.ThrowsAny<Exception>(() => cfg.GetKey("USRID", "NODO"));
            Assert.ThrowsAny<Exception>(() => new XMLConfig().Open(Path.Combine(dir, "manca.xml")));
        }
    }
}
