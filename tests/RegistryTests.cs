/*
 * Tests the Registry group against a new key under HKEY_CURRENT_USER, named with a GUID so each
 * test has a key of its own. The constructor creates that key and types its path into the key box.
 * Dispose deletes the key before the base class disposes the form. Each test clicks a button
 * through the driver and checks what comes back: the rules dialog, the object information window
 * or the message box text.
 */
namespace Access_Control.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Security.AccessControl;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using Xunit;

    /// <summary>
    /// The Registry group on a key under HKEY_CURRENT_USER of the test's own.
    /// </summary>
    public class RegistryTests : MainFormDriver
    {
        private readonly string keyName = "Software\\AccessControlTests\\" + Guid.NewGuid();

        public RegistryTests()
        {
            // CreateSubKey returns an open key; closing it at once leaves only the key itself for
            // the form to open.
            Registry.CurrentUser.CreateSubKey(keyName).Close();
            Find<TextBox>("registryKeyTextBox").Text = keyName;
        }

        public override void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(keyName);
            base.Dispose();
        }

        [Fact]
        public void ShowRightsListsTheDefaultEntriesByNameBySidAndOnlyExplicitOnes()
        {
            List<string> byName = RulesOf("showRegistryRightsButton");
            Find<CheckBox>("showRegistrySIDsCheckBox").Checked = true;
            List<string> bySid = RulesOf("showRegistryRightsButton");
            Find<CheckBox>("showInheritedRegistryRightsCheckBox").Checked = false;
            List<string> explicitOnly = RulesOf("showRegistryRightsButton");

            // RulesOf appends the SDDL text and the caption after the rows, so dropping the last
            // two items leaves the three default rows.
            Assert.Equal(new[] { "Allow|" + User + "|FullControl", "Allow|NT AUTHORITY\\SYSTEM|FullControl", "Allow|BUILTIN\\Administrators|FullControl" },
                byName.GetRange(0, byName.Count - 2));
            // With SIDs shown, row 1 names SYSTEM as S-1-5-18 instead of NT AUTHORITY\SYSTEM.
            Assert.Equal("Allow|S-1-5-18|FullControl", bySid[1]);
            // Only the SDDL text and the caption remain, because every default entry carries the
            // ID flag and none is explicit.
            Assert.Equal(2, explicitOnly.Count);
            // Only the DACL is read from a key.
            Assert.Equal("D:(A;ID;KA;;;" + Sid + ")(A;ID;KA;;;SY)(A;ID;KA;;;BA)", byName[3]);
            // After three rows, index 4 is the caption, which is the full path under the hive.
            Assert.Equal("HKEY_CURRENT_USER\\" + keyName, byName[4], ignoreCase: true);
        }

        [Fact]
        public void AKeyThatDoesNotExistOpensNothing()
        {
            Find<TextBox>("registryKeyTextBox").Text = keyName + "\\missing";

            // RulesOf returns null when the click opens no rules dialog.
            Assert.Null(RulesOf("showRegistryRightsButton"));
        }

        [Fact]
        public void ObjectInfoShowsTheRegistrySecurityAndItsTypeChain()
        {
            Tuple<string, object> info = ObjectInfoOf("showRegistryObjectInformationButton");

            Assert.StartsWith("System.Security.AccessControl.RegistrySecurity\r\n", info.Item1);
            Assert.EndsWith("--> System.Object", info.Item1);
            Assert.IsType<RegistrySecurity>(info.Item2);
        }

        [Fact]
        public void DenyCreateSubkeyFromSelfAddsADenyEntryThatShowRightsLists()
        {
            Assert.Equal(new[] { "New access control entries have been set." }, MessagesOf("denyRegistryCreateSubkeyFromSelfButton"));

            List<string> rules = RulesOf("showRegistryRightsButton");
            // The new deny entry comes first in the listed rules.
            Assert.Equal("Deny|" + User + "|CreateSubKey", rules[0]);
        }
    }
}
