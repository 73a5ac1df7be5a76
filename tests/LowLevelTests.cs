/*
 * Drives the main form's low-level controls: name-to-SID conversion, building a descriptor from
 * SDDL with an optional temp file, showing a well-known SID, and clicking the logo. Expected
 * account SIDs are built from the domain SID the form shows, so they hold on any machine. Messages
 * that carry several values are split on blank lines to reach the parts.
 */
namespace Access_Control.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Threading;
    using System.Windows.Forms;
    using Xunit;

    /// <summary>
    /// The Low-level APIs group and the logo.
    /// </summary>
    public class LowLevelTests : MainFormDriver
    {
        /// <summary>
        /// The SID is read from the form on each use. Machine accounts are this prefix plus a RID,
        /// for example 500 for Administrator and 501 for Guest.
        /// </summary>
        private string DomainSid
        {
            get { return Find<TextBox>("currentDomainSIDTextBox").Text; }
        }

        [Fact]
        public void ConvertTurnsGuestAndTheUserIntoTheirSidsAndRefusesAnUnknownName()
        {
            TextBox name = Find<TextBox>("convertUserNameTextBox");

            // The name box is expected to start with Guest, so the first press converts it to the
            // domain SID ending in 501.
            Assert.Equal(new[] { "Guest equals:\r\n\r\n" + DomainSid + "-501" }, MessagesOf("convertUserNameButton"));
            name.Text = Find<TextBox>("currentUserTextBox").Text;
            Assert.Equal(new[] { name.Text + " equals:\r\n\r\n" + Sid }, MessagesOf("convertUserNameButton"));
            name.Text = "no-such-user-here";
            // An unknown name cannot be mapped, so the translation throws instead of showing a
            // message.
            Assert.Throws<IdentityNotMappedException>(() => Find<Button>("convertUserNameButton").PerformClick());
        }

        [Fact]
        public void CreateWithTheDefaultSddlMakesTheTempFileWithThatDescriptor()
        {
            // With the form's defaults and the temp-file box ticked, two messages come back. Split
            // on blank lines, the second holds the file path at index 1 and the file's SDDL at
            // index 3.
            List<string> messages = MessagesOf("createSecurityDescriptorButton");

            Assert.Equal("Security Descriptor has been created.\r\n\r\nDACL is in canonical order: Yes.", messages[0]);
            string[] parts = messages[1].Split(new[] { "\r\n\r\n" }, StringSplitOptions.None);
            try
            {
                // "D:PAI" marks the DACL as protected and auto-inherited. The descriptor read back
                // from the file must keep both flags.
                Assert.StartsWith("O:" + Sid + "G:BUD:PAI", parts[3]);
                Assert.StartsWith("Hello, World!", File.ReadAllText(parts[1]));
                Assert.Equal(parts[3], File.GetAccessControl(parts[1]).GetSecurityDescriptorSddlForm(AccessControlSections.All));
            }
            finally
            {
                // The temp file is removed even when an assertion fails.
                File.Delete(parts[1]);
            }
        }

        [Fact]
        public void CreateReportsAnAllowBeforeADenyAndProtectsTheDaclOnRequest()
        {
            TextBox sddl = Find<TextBox>("createSecurityDescriptorTextBox");
            Find<CheckBox>("createTempFileWithSDCheckBox").Checked = false;

            // An allow for Everyone (WD) before a deny for Guests (BG) breaks canonical order,
            // which puts deny entries first, so the report says No. With the file box cleared,
            // only that one message is expected.
            sddl.Text = "O:" + Sid + "D:(A;;GA;;;WD)(D;;GA;;;BG)";
            Assert.Equal(new[] { "Security Descriptor has been created.\r\n\r\nDACL is in canonical order: No." }, MessagesOf("createSecurityDescriptorButton"));

            sddl.Text = "O:" + Sid + "D:(A;;GA;;;WD)";
            // Preventing auto-inheritance is expected to show as the protected flag, "D:P", in the
            // file's SDDL.
            Find<CheckBox>("preventAutoInheritanceCheckBox").Checked = true;
            Find<CheckBox>("createTempFileWithSDCheckBox").Checked = true;
            string[] parts = MessagesOf("createSecurityDescriptorButton")[1].Split(new[] { "\r\n\r\n" }, StringSplitOptions.None);
            // The file is deleted before the assertion, so a failing check leaves no file behind.
            File.Delete(parts[1]);
            Assert.Contains("D:P", parts[3]);
        }

        [Fact]
        public void ShowSidValueShowsTheSelectedType()
        {
            ComboBox types = Find<ComboBox>("wellKnownSIDsComboBox");
            string[] shown = new string[3];

            shown[0] = MessagesOf("showSIDValueButton")[0];
            // Index 61 is expected to hold WinBuiltinTerminalServerLicenseServersSid, a built-in
            // SID that is the same on every machine. The last type is chosen by name, and its SID
            // begins with the domain SID.
            types.SelectedIndex = 61;
            shown[1] = MessagesOf("showSIDValueButton")[0];
            types.SelectedIndex = types.Items.IndexOf("AccountAdministratorSid");
            shown[2] = MessagesOf("showSIDValueButton")[0];

            Assert.Equal(new[]
            {
                "NullSid equals:\r\n\r\nS-1-0-0",
                "WinBuiltinTerminalServerLicenseServersSid equals:\r\n\r\nS-1-5-32-561",
                "AccountAdministratorSid equals:\r\n\r\n" + DomainSid + "-500",
            }, shown);
        }

        [Fact]
        public void ClickingTheLogoHandsThePublisherPageToTheBrowser()
        {
            string log = Path.GetTempFileName();
            // Four folders up from the test output folder, stubs/browser is put first on PATH. The
            // xdg-open run for a shell-executed URL is then found there, and it is expected to
            // write the URL to the file named by BROWSER_STAND_IN_LOG.
            string browser = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/browser"));
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("BROWSER_STAND_IN_LOG", log);
            Environment.SetEnvironmentVariable("PATH", browser + Path.PathSeparator + path);

            try
            {
                // A PictureBox has no PerformClick: its Click event is raised as a mouse click does.
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(Find<PictureBox>("pictureBox1"), new object[] { EventArgs.Empty });

                // The launcher runs in another process, so the test polls at most 50 times at 100
                // ms, about five seconds, until the log is no longer empty.
                for (int wait = 0; wait < 50 && new FileInfo(log).Length == 0; wait++) Thread.Sleep(100);
                // The log must hold exactly the URL followed by one newline.
                Assert.Equal("http://www.publisher.example/audiences/load?id=AUDIENCE_ID\n", File.ReadAllText(log));
            }
            finally
            {
                // PATH is put back so later tests in the same process find programs as before.
                Environment.SetEnvironmentVariable("PATH", path);
                File.Delete(log);
            }
        }
    }
}
