/*
 * Each test gets a fresh empty temp file, puts its path into the main form's file name box and
 * presses the file buttons through the base class's helpers. Dispose deletes the file afterwards.
 * The assertions read each rights result as rows "Type|Name|Rights", then the SDDL, then the
 * caption.
 */
namespace Access_Control.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security.AccessControl;
    using System.Windows.Forms;
    using Xunit;

    /// <summary>
    /// The File System group on a temp file of the test's own.
    /// </summary>
    public class FileTests : MainFormDriver
    {
        /// <summary>
        /// The temp folder plus a new GUID gives every test instance its own file name, so no two
        /// tests share a file.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public FileTests()
        {
            File.WriteAllText(file, "");
            Find<TextBox>("fileNameTextBox").Text = file;
        }

        public override void Dispose()
        {
            File.Delete(file);
            base.Dispose();
        }

        [Fact]
        public void ShowRightsListsTheDefaultEntriesByNameBySidAndOnlyExplicitOnes()
        {
            // The same button is pressed three times while the check boxes change: by name, by
            // SID, then by SID with inherited entries hidden.
            List<string> byName = RulesOf("showFileRightsButton");
            Find<CheckBox>("showFileSIDsCheckBox").Checked = true;
            List<string> bySid = RulesOf("showFileRightsButton");
            Find<CheckBox>("showInheritedFileRightsCheckBox").Checked = false;
            List<string> explicitOnly = RulesOf("showFileRightsButton");

            // A temp file is the user's, rw for the user and r for the rest: rows, SDDL, caption.
            Assert.Equal(5, byName.Count);
            // Rules 0 and 2 are checked, and rule 1 (the group's entry) is left unchecked. The
            // user's rw mode bits map to Write and Read.
            Assert.Equal("Allow|" + User + "|Write, Read", byName[0]);
            Assert.Equal("Allow|Everyone|Read", byName[2]);
            Assert.Equal("Allow|" + Sid + "|Write, Read", bySid[0]);
            Assert.Equal("Allow|S-1-1-0|Read", bySid[2]);
            // Every default entry carries the inherited flag, so hiding inherited rights leaves a
            // list of two: the SDDL and the caption, which is the file path.
            Assert.Equal(new[] { byName[3], file }, explicitOnly);
            Assert.StartsWith("O:" + Sid + "G:", byName[3]);
            // The SDDL the dialog shows must equal what the framework itself reports for the file
            // across all sections.
            Assert.Equal(File.GetAccessControl(file).GetSecurityDescriptorSddlForm(AccessControlSections.All), byName[3]);
        }

        [Fact]
        public void ObjectInfoShowsTheFileSecurityAndItsTypeChain()
        {
            Tuple<string, object> info = ObjectInfoOf("showFileObjectInformationButton");

            // The first line is the security object's own type; each base type follows after
            // "-->", ending at System.Object.
            Assert.StartsWith("System.Security.AccessControl.FileSecurity\r\n", info.Item1);
            Assert.EndsWith("--> System.Object", info.Item1);
            Assert.IsType<FileSecurity>(info.Item2);
        }

        [Fact]
        public void DenyReadFromSelfAddsADenyEntryThatShowRightsLists()
        {
            Assert.Equal(new[] { "New access control entries have been set." }, MessagesOf("denyFileReadFromSelfButton"));

            List<string> rules = RulesOf("showFileRightsButton");
            // The new deny entry is listed first, ahead of the inherited allow entries.
            Assert.Equal("Deny|" + User + "|Read", rules[0]);
            // Only the DACL was written: the owner stays.
            Assert.StartsWith("O:" + Sid + "G:", rules[rules.Count - 2]);
        }

        [Fact]
        public void AFileThatDoesNotExistThrowsFileNotFound()
        {
            Find<TextBox>("fileNameTextBox").Text = file + ".missing";

            // A path that is neither a file nor a folder yields no descriptor, and the click is
            // expected to surface that as FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => Find<Button>("showFileRightsButton").PerformClick());
        }
    }
}
