/*
 * Checks what MainForm shows just after the driver starts it, and that Browse copies a picked
 * file's path into the file name box. The start test reads the current SID once and checks the
 * domain SID and the default descriptor text against it. The Browse test fills in Mono's open
 * dialog through ClickThrough with a temporary file.
 */
namespace Access_Control.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Security.Principal;
    using System.Windows.Forms;
    using Xunit;

    /// <summary>
    /// The start: the four groups filled, and Browse.
    /// </summary>
    public class StartTests : MainFormDriver
    {
        [Fact]
        public void StartShowsTheCurrentUserAndFillsTheGroups()
        {
            string sid = Find<TextBox>("currentSIDTextBox").Text;
            ComboBox wellKnownSids = Find<ComboBox>("wellKnownSIDsComboBox");

            Assert.Equal(Environment.UserName, Find<TextBox>("currentUserTextBox").Text);
            Assert.Matches(@"^S-1-5-21-\d+-\d+-\d+-\d+$", sid);
            // The domain SID is the user SID without its last part, so S-1-5-21-1-2-3-1001 gives
            // S-1-5-21-1-2-3.
            Assert.Equal(sid.Substring(0, sid.LastIndexOf('-')), Find<TextBox>("currentDomainSIDTextBox").Text);
            // The default descriptor is owned by the user, has group S-1-5-32-545 and has a
            // protected DACL granting GA to WD.
            Assert.Equal("O:" + sid + "G:S-1-5-32-545D:PAI(A;;GA;;;WD)", Find<TextBox>("createSecurityDescriptorTextBox").Text);
            // The combo holds one item per WellKnownSidType value.
            Assert.Equal(Enum.GetValues(typeof(WellKnownSidType)).Length, wellKnownSids.Items.Count);
            Assert.Equal("NullSid", wellKnownSids.SelectedItem);
            Assert.Equal("Current_User", Find<ComboBox>("registryRootComboBox").SelectedItem);
            Assert.Equal(".NET Framework version: " + Environment.Version, Find<Label>("frameworkVersionLabel").Text);
        }

        [Fact]
        public void BrowsePutsThePickedFileInTheFilenameBox()
        {
            string file = Path.GetTempFileName();

            try
            {
                ClickThrough("browseButton", dialog =>
                {
                    // Mono's dialog names none of its controls: the file name is its one editable combo.
                    dialog.Controls.OfType<ComboBox>().Single(box => box.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                    dialog.Controls.OfType<Button>().Single(button => button.Text == "Open").PerformClick();
                    // The result is unused; only the file name the dialog hands back matters.
                    return 0;
                });

                Assert.Equal(file, Find<TextBox>("fileNameTextBox").Text);
            }
            finally
            {
                // GetTempFileName creates the file, so it is deleted even when the assertion
                // fails.
                File.Delete(file);
            }
        }
    }
}
