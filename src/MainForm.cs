/*
 * A Windows Forms tool that shows and changes Windows access control for the current user, for
 * files and for registry keys. The constructor builds the controls, fills the identity boxes from
 * the current Windows identity, then loads the well-known SID list. Each button handler reads a
 * text box, check box or combo index and passes plain values to a worker method. The worker reads
 * a security object and lists its access rules in ShowRightsForm, shows the object in
 * ObjectInformationForm, or adds a deny rule and writes it back. Three registry workers use the
 * same switch to turn root combo indexes 0 to 4 into hives, so that switch must match the combo's
 * item order.
 */
namespace Access_Control
{
    using System;
    using System.IO;
    using System.Text;
    using System.Diagnostics;
    using System.Collections.Generic;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Windows.Forms;

    public class MainForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button showFileRightsButton;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox fileNameTextBox;
        private System.Windows.Forms.OpenFileDialog browseFileDialog;
        private System.Windows.Forms.Label frameworkVersionLabel;
        private System.Windows.Forms.CheckBox showInheritedFileRightsCheckBox;
        private System.Windows.Forms.CheckBox showFileSIDsCheckBox;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox showRegistrySIDsCheckBox;
        private System.Windows.Forms.CheckBox showInheritedRegistryRightsCheckBox;
        private System.Windows.Forms.Button showRegistryRightsButton;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox registryKeyTextBox;
        /// <summary>
        /// Its items are read only by index: the registry workers map 0 to ClassesRoot, 1 to
        /// CurrentUser, 2 to LocalMachine, 3 to Users and 4 to CurrentConfig, so reordering these
        /// items changes which hive is opened.
        /// </summary>
        private System.Windows.Forms.ComboBox registryRootComboBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button showFileObjectInformationButton;
        private System.Windows.Forms.Button denyFileReadFromSelfButton;
        private System.Windows.Forms.Button showRegistryObjectInformationButton;
        private System.Windows.Forms.Button denyRegistryCreateSubkeyFromSelfButton;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.TextBox currentUserTextBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox currentSIDTextBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Button showSIDValueButton;
        /// <summary>
        /// Left empty by the designer and filled at startup from the WellKnownSidType enum, so its
        /// item order is the order of Enum.GetValues.
        /// </summary>
        private System.Windows.Forms.ComboBox wellKnownSIDsComboBox;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox currentDomainSIDTextBox;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button convertUserNameButton;
        private System.Windows.Forms.TextBox convertUserNameTextBox;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button createSecurityDescriptorButton;
        /// <summary>
        /// Its designer text is a template whose {0} is replaced once at startup by the current
        /// user's SID string.
        /// </summary>
        private System.Windows.Forms.TextBox createSecurityDescriptorTextBox;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.CheckBox preventAutoInheritanceCheckBox;
        private System.Windows.Forms.ToolTip toolTips;
        private System.Windows.Forms.CheckBox createTempFileWithSDCheckBox;
        private System.Windows.Forms.PictureBox pictureBox1;

        /// <summary>
        /// When disposing, releases the designer container, which owns the tooltip component, and
        /// then lets the base form dispose its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places every control and wires the Click handlers. It must run before any
        /// other method touches a control. Its Text values (file path, registry key, SDDL template,
        /// account name) are the defaults the handlers read.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.denyFileReadFromSelfButton = new System.Windows.Forms.Button();
            this.showFileObjectInformationButton = new System.Windows.Forms.Button();
            this.showFileSIDsCheckBox = new System.Windows.Forms.CheckBox();
            this.showInheritedFileRightsCheckBox = new System.Windows.Forms.CheckBox();
            this.showFileRightsButton = new System.Windows.Forms.Button();
            this.browseButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.fileNameTextBox = new System.Windows.Forms.TextBox();
            this.browseFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.frameworkVersionLabel = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.denyRegistryCreateSubkeyFromSelfButton = new System.Windows.Forms.Button();
            this.showRegistryObjectInformationButton = new System.Windows.Forms.Button();
            this.registryRootComboBox = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.showRegistrySIDsCheckBox = new System.Windows.Forms.CheckBox();
            this.showInheritedRegistryRightsCheckBox = new System.Windows.Forms.CheckBox();
            this.showRegistryRightsButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.registryKeyTextBox = new System.Windows.Forms.TextBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.currentDomainSIDTextBox = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.currentSIDTextBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.currentUserTextBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.createTempFileWithSDCheckBox = new System.Windows.Forms.CheckBox();
            this.preventAutoInheritanceCheckBox = new System.Windows.Forms.CheckBox();
            this.createSecurityDescriptorButton = new System.Windows.Forms.Button();
            this.createSecurityDescriptorTextBox = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.convertUserNameButton = new System.Windows.Forms.Button();
            this.convertUserNameTextBox = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.showSIDValueButton = new System.Windows.Forms.Button();
            this.wellKnownSIDsComboBox = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.denyFileReadFromSelfButton);
            this.groupBox1.Controls.Add(this.showFileObjectInformationButton);
            this.groupBox1.Controls.Add(this.showFileSIDsCheckBox);
            this.groupBox1.Controls.Add(this.showInheritedFileRightsCheckBox);
            this.groupBox1.Controls.Add(this.showFileRightsButton);
            this.groupBox1.Controls.Add(this.browseButton);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.fileNameTextBox);
            this.groupBox1.Location = new System.Drawing.Point(13, 167);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(325, 121);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "File System";
            // 
            // denyFileReadFromSelfButton
            // 
            this.denyFileReadFromSelfButton.Location = new System.Drawing.Point(112, 89);
            this.denyFileReadFromSelfButton.Name = "denyFileReadFromSelfButton";
            this.denyFileReadFromSelfButton.Size = new System.Drawing.Size(126, 23);
            this.denyFileReadFromSelfButton.TabIndex = 7;
            this.denyFileReadFromSelfButton.Text = "D&eny Read From Self";
            this.denyFileReadFromSelfButton.Click += new System.EventHandler(this.denyFileReadFromSelfButton_Click);
            // 
            // showFileObjectInformationButton
            // 
            this.showFileObjectInformationButton.Location = new System.Drawing.Point(6, 89);
            this.showFileObjectInformationButton.Name = "showFileObjectInformationButton";
            this.showFileObjectInformationButton.Size = new System.Drawing.Size(98, 23);
            this.showFileObjectInformationButton.TabIndex = 6;
            this.showFileObjectInformationButton.Text = "&Object Info...";
            this.showFileObjectInformationButton.Click += new System.EventHandler(this.showFileObjectInformationButton_Click);
            // 
            // showFileSIDsCheckBox
            // 
            this.showFileSIDsCheckBox.AutoSize = true;
            this.showFileSIDsCheckBox.Location = new System.Drawing.Point(244, 63);
            this.showFileSIDsCheckBox.Name = "showFileSIDsCheckBox";
            this.showFileSIDsCheckBox.Size = new System.Drawing.Size(49, 17);
            this.showFileSIDsCheckBox.TabIndex = 5;
            this.showFileSIDsCheckBox.Text = "&SIDs";
            // 
            // showInheritedFileRightsCheckBox
            // 
            this.showInheritedFileRightsCheckBox.AutoSize = true;
            this.showInheritedFileRightsCheckBox.Checked = true;
            this.showInheritedFileRightsCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showInheritedFileRightsCheckBox.Location = new System.Drawing.Point(112, 63);
            this.showInheritedFileRightsCheckBox.Name = "showInheritedFileRightsCheckBox";
            this.showInheritedFileRightsCheckBox.Size = new System.Drawing.Size(130, 17);
            this.showInheritedFileRightsCheckBox.TabIndex = 4;
            this.showInheritedFileRightsCheckBox.Text = "Show &Inherited Rights";
            // 
            // showFileRightsButton
            // 
            this.showFileRightsButton.Location = new System.Drawing.Point(6, 59);
            this.showFileRightsButton.Name = "showFileRightsButton";
            this.showFileRightsButton.Size = new System.Drawing.Size(98, 23);
            this.showFileRightsButton.TabIndex = 3;
            this.showFileRightsButton.Text = "S&how Rights...";
            this.showFileRightsButton.Click += new System.EventHandler(this.showFileRightsButton_Click);
            // 
            // browseButton
            // 
            this.browseButton.Location = new System.Drawing.Point(244, 34);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(75, 23);
            this.browseButton.TabIndex = 2;
            this.browseButton.Text = "&Browse...";
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(52, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "&Filename:";
            // 
            // fileNameTextBox
            // 
            this.fileNameTextBox.Location = new System.Drawing.Point(6, 37);
            this.fileNameTextBox.Name = "fileNameTextBox";
            this.fileNameTextBox.Size = new System.Drawing.Size(232, 20);
            this.fileNameTextBox.TabIndex = 1;
            this.fileNameTextBox.Text = "C:\\Windows\\System32\\EULA.txt";
            // 
            // browseFileDialog
            // 
            this.browseFileDialog.Filter = "All Files (*.*)|*.*";
            this.browseFileDialog.Title = "Browse For A File";
            // 
            // frameworkVersionLabel
            // 
            this.frameworkVersionLabel.AutoSize = true;
            this.frameworkVersionLabel.Font = new System.Drawing.Font("Tahoma", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.frameworkVersionLabel.Location = new System.Drawing.Point(412, 402);
            this.frameworkVersionLabel.Name = "frameworkVersionLabel";
            this.frameworkVersionLabel.Size = new System.Drawing.Size(176, 11);
            this.frameworkVersionLabel.TabIndex = 2;
            this.frameworkVersionLabel.Text = ".NET Framework version: n.n.nnnn.nnnn";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.denyRegistryCreateSubkeyFromSelfButton);
            this.groupBox2.Controls.Add(this.showRegistryObjectInformationButton);
            this.groupBox2.Controls.Add(this.registryRootComboBox);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.showRegistrySIDsCheckBox);
            this.groupBox2.Controls.Add(this.showInheritedRegistryRightsCheckBox);
            this.groupBox2.Controls.Add(this.showRegistryRightsButton);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.registryKeyTextBox);
            this.groupBox2.Location = new System.Drawing.Point(13, 294);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(325, 121);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Registry";
            // 
            // denyRegistryCreateSubkeyFromSelfButton
            // 
            this.denyRegistryCreateSubkeyFromSelfButton.Location = new System.Drawing.Point(112, 92);
            this.denyRegistryCreateSubkeyFromSelfButton.Name = "denyRegistryCreateSubkeyFromSelfButton";
            this.denyRegistryCreateSubkeyFromSelfButton.Size = new System.Drawing.Size(177, 23);
            this.denyRegistryCreateSubkeyFromSelfButton.TabIndex = 8;
            this.denyRegistryCreateSubkeyFromSelfButton.Text = "De&ny Create Subkey From Self";
            this.denyRegistryCreateSubkeyFromSelfButton.Click += new System.EventHandler(this.denyRegistryCreateSubkeyFromSelfButton_Click);
            // 
            // showRegistryObjectInformationButton
            // 
            this.showRegistryObjectInformationButton.Location = new System.Drawing.Point(6, 92);
            this.showRegistryObjectInformationButton.Name = "showRegistryObjectInformationButton";
            this.showRegistryObjectInformationButton.Size = new System.Drawing.Size(98, 23);
            this.showRegistryObjectInformationButton.TabIndex = 7;
            this.showRegistryObjectInformationButton.Text = "O&bject Info...";
            this.showRegistryObjectInformationButton.Click += new System.EventHandler(this.showRegistryObjectInformationButton_Click);
            // 
            // registryRootComboBox
            // 
            this.registryRootComboBox.FormattingEnabled = true;
            this.registryRootComboBox.Items.AddRange(new object[] {
            "Classes_Root",
            "Current_User",
            "Local_Machine",
            "Users",
            "Current_Config"});
            this.registryRootComboBox.Location = new System.Drawing.Point(8, 32);
            this.registryRootComboBox.Name = "registryRootComboBox";
            this.registryRootComboBox.Size = new System.Drawing.Size(98, 21);
            this.registryRootComboBox.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(7, 15);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(33, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "&Root:";
            // 
            // showRegistrySIDsCheckBox
            // 
            this.showRegistrySIDsCheckBox.AutoSize = true;
            this.showRegistrySIDsCheckBox.Location = new System.Drawing.Point(244, 63);
            this.showRegistrySIDsCheckBox.Name = "showRegistrySIDsCheckBox";
            this.showRegistrySIDsCheckBox.Size = new System.Drawing.Size(49, 17);
            this.showRegistrySIDsCheckBox.TabIndex = 6;
            this.showRegistrySIDsCheckBox.Text = "SI&Ds";
            // 
            // showInheritedRegistryRightsCheckBox
            // 
            this.showInheritedRegistryRightsCheckBox.AutoSize = true;
            this.showInheritedRegistryRightsCheckBox.Checked = true;
            this.showInheritedRegistryRightsCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showInheritedRegistryRightsCheckBox.Location = new System.Drawing.Point(112, 63);
            this.showInheritedRegistryRightsCheckBox.Name = "showInheritedRegistryRightsCheckBox";
            this.showInheritedRegistryRightsCheckBox.Size = new System.Drawing.Size(130, 17);
            this.showInheritedRegistryRightsCheckBox.TabIndex = 5;
            this.showInheritedRegistryRightsCheckBox.Text = "Show I&nherited Rights";
            // 
            // showRegistryRightsButton
            // 
            this.showRegistryRightsButton.Location = new System.Drawing.Point(6, 59);
            this.showRegistryRightsButton.Name = "showRegistryRightsButton";
            this.showRegistryRightsButton.Size = new System.Drawing.Size(98, 23);
            this.showRegistryRightsButton.TabIndex = 4;
            this.showRegistryRightsButton.Text = "Sho&w Rights...";
            this.showRegistryRightsButton.Click += new System.EventHandler(this.showRegistryRightsButton_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(109, 15);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(28, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "&Key:";
            // 
            // registryKeyTextBox
            // 
            this.registryKeyTextBox.Location = new System.Drawing.Point(112, 32);
            this.registryKeyTextBox.Name = "registryKeyTextBox";
            this.registryKeyTextBox.Size = new System.Drawing.Size(207, 20);
            this.registryKeyTextBox.TabIndex = 3;
            this.registryKeyTextBox.Text = "Software\\Microsoft\\Clock";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.currentDomainSIDTextBox);
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Controls.Add(this.currentSIDTextBox);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this.currentUserTextBox);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Location = new System.Drawing.Point(13, 12);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(325, 149);
            this.groupBox3.TabIndex = 3;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Who Am I?";
            // 
            // currentDomainSIDTextBox
            // 
            this.currentDomainSIDTextBox.Location = new System.Drawing.Point(8, 119);
            this.currentDomainSIDTextBox.Name = "currentDomainSIDTextBox";
            this.currentDomainSIDTextBox.ReadOnly = true;
            this.currentDomainSIDTextBox.Size = new System.Drawing.Size(312, 20);
            this.currentDomainSIDTextBox.TabIndex = 5;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(7, 102);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(104, 13);
            this.label7.TabIndex = 4;
            this.label7.Text = "Current Domain SID:";
            // 
            // currentSIDTextBox
            // 
            this.currentSIDTextBox.Location = new System.Drawing.Point(7, 76);
            this.currentSIDTextBox.Name = "currentSIDTextBox";
            this.currentSIDTextBox.ReadOnly = true;
            this.currentSIDTextBox.Size = new System.Drawing.Size(312, 20);
            this.currentSIDTextBox.TabIndex = 3;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 59);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(65, 13);
            this.label5.TabIndex = 2;
            this.label5.Text = "Current SID:";
            // 
            // currentUserTextBox
            // 
            this.currentUserTextBox.Location = new System.Drawing.Point(7, 33);
            this.currentUserTextBox.Name = "currentUserTextBox";
            this.currentUserTextBox.ReadOnly = true;
            this.currentUserTextBox.Size = new System.Drawing.Size(312, 20);
            this.currentUserTextBox.TabIndex = 1;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 16);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(69, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Current User:";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.createTempFileWithSDCheckBox);
            this.groupBox4.Controls.Add(this.preventAutoInheritanceCheckBox);
            this.groupBox4.Controls.Add(this.createSecurityDescriptorButton);
            this.groupBox4.Controls.Add(this.createSecurityDescriptorTextBox);
            this.groupBox4.Controls.Add(this.label9);
            this.groupBox4.Controls.Add(this.convertUserNameButton);
            this.groupBox4.Controls.Add(this.convertUserNameTextBox);
            this.groupBox4.Controls.Add(this.label8);
            this.groupBox4.Controls.Add(this.showSIDValueButton);
            this.groupBox4.Controls.Add(this.wellKnownSIDsComboBox);
            this.groupBox4.Controls.Add(this.label6);
            this.groupBox4.Location = new System.Drawing.Point(345, 13);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(247, 275);
            this.groupBox4.TabIndex = 4;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Low-level APIs";
            // 
            // createTempFileWithSDCheckBox
            // 
            this.createTempFileWithSDCheckBox.AutoSize = true;
            this.createTempFileWithSDCheckBox.Checked = true;
            this.createTempFileWithSDCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.createTempFileWithSDCheckBox.Location = new System.Drawing.Point(92, 244);
            this.createTempFileWithSDCheckBox.Name = "createTempFileWithSDCheckBox";
            this.createTempFileWithSDCheckBox.Size = new System.Drawing.Size(146, 17);
            this.createTempFileWithSDCheckBox.TabIndex = 10;
            this.createTempFileWithSDCheckBox.Text = "Create &Temp File with SD";
            // 
            // preventAutoInheritanceCheckBox
            // 
            this.preventAutoInheritanceCheckBox.AutoSize = true;
            this.preventAutoInheritanceCheckBox.Location = new System.Drawing.Point(9, 217);
            this.preventAutoInheritanceCheckBox.Name = "preventAutoInheritanceCheckBox";
            this.preventAutoInheritanceCheckBox.Size = new System.Drawing.Size(144, 17);
            this.preventAutoInheritanceCheckBox.TabIndex = 9;
            this.preventAutoInheritanceCheckBox.Text = "&Prevent Auto-Inheritance";
            // 
            // createSecurityDescriptorButton
            // 
            this.createSecurityDescriptorButton.Location = new System.Drawing.Point(6, 240);
            this.createSecurityDescriptorButton.Name = "createSecurityDescriptorButton";
            this.createSecurityDescriptorButton.Size = new System.Drawing.Size(75, 23);
            this.createSecurityDescriptorButton.TabIndex = 8;
            this.createSecurityDescriptorButton.Text = "C&reate";
            this.createSecurityDescriptorButton.Click += new System.EventHandler(this.createSecurityDescriptorButton_Click);
            // 
            // createSecurityDescriptorTextBox
            // 
            this.createSecurityDescriptorTextBox.Location = new System.Drawing.Point(9, 191);
            this.createSecurityDescriptorTextBox.Name = "createSecurityDescriptorTextBox";
            this.createSecurityDescriptorTextBox.Size = new System.Drawing.Size(232, 20);
            this.createSecurityDescriptorTextBox.TabIndex = 7;
            this.createSecurityDescriptorTextBox.Text = "O:{0}G:S-1-5-32-545D:PAI(A;;GA;;;WD)";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(8, 174);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(188, 13);
            this.label9.TabIndex = 6;
            this.label9.Text = "Cre&ate Security Descriptor from SDDL:";
            // 
            // convertUserNameButton
            // 
            this.convertUserNameButton.Location = new System.Drawing.Point(9, 143);
            this.convertUserNameButton.Name = "convertUserNameButton";
            this.convertUserNameButton.Size = new System.Drawing.Size(75, 23);
            this.convertUserNameButton.TabIndex = 5;
            this.convertUserNameButton.Text = "C&onvert";
            this.convertUserNameButton.Click += new System.EventHandler(this.convertUserNameButton_Click);
            // 
            // convertUserNameTextBox
            // 
            this.convertUserNameTextBox.Location = new System.Drawing.Point(9, 117);
            this.convertUserNameTextBox.Name = "convertUserNameTextBox";
            this.convertUserNameTextBox.Size = new System.Drawing.Size(232, 20);
            this.convertUserNameTextBox.TabIndex = 4;
            this.convertUserNameTextBox.Text = "Guest";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(8, 101);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(140, 13);
            this.label8.TabIndex = 3;
            this.label8.Text = "&Convert User Name To SID:";
            // 
            // showSIDValueButton
            // 
            this.showSIDValueButton.Location = new System.Drawing.Point(8, 65);
            this.showSIDValueButton.Name = "showSIDValueButton";
            this.showSIDValueButton.Size = new System.Drawing.Size(112, 23);
            this.showSIDValueButton.TabIndex = 2;
            this.showSIDValueButton.Text = "Show SID &Value";
            this.showSIDValueButton.Click += new System.EventHandler(this.showSIDValueButton_Click);
            // 
            // wellKnownSIDsComboBox
            // 
            this.wellKnownSIDsComboBox.FormattingEnabled = true;
            this.wellKnownSIDsComboBox.Location = new System.Drawing.Point(7, 37);
            this.wellKnownSIDsComboBox.Name = "wellKnownSIDsComboBox";
            this.wellKnownSIDsComboBox.Size = new System.Drawing.Size(234, 21);
            this.wellKnownSIDsComboBox.TabIndex = 1;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(7, 20);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(92, 13);
            this.label6.TabIndex = 0;
            this.label6.Text = "&Well-known SIDs:";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(345, 294);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(247, 100);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 5;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(604, 422);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.frameworkVersionLabel);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Text = "Access Control in .NET 2.0";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Holds the components created with a container, here the tooltip, so that Dispose can
        /// free them together.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public MainForm()
        {
            InitializeComponent();

            // Must come after InitializeComponent, because it reads and then rewrites the SDDL
            // template text that the designer set.
            GetCurrentUserInformation();
            PopulateUI();
        }

        private void PopulateUI()
        {
            // Clearing first means a second call does not add the enum names twice.
            wellKnownSIDsComboBox.Items.Clear();

            Array values = Enum.GetValues(typeof(WellKnownSidType));

            foreach (WellKnownSidType sid in values)
            {
                wellKnownSIDsComboBox.Items.Add(sid.ToString());
            }

            // Index 0 is always valid here because the enum has values; a selection means the SID
            // button has an item to act on from the start.
            wellKnownSIDsComboBox.SelectedIndex = 0;
            frameworkVersionLabel.Text = ".NET Framework version: " + System.Environment.Version.ToString();
            // After the version text changes, the AutoSize label has a new width, so its left edge
            // is moved to make its right edge line up with groupBox4.
            frameworkVersionLabel.Left = groupBox4.Right - frameworkVersionLabel.Width;
            // Current_User is the default root, matching the default key text.
            registryRootComboBox.SelectedIndex = 1;
        }

        private void GetCurrentUserInformation()
        {
            // Every SID shown or used by this form comes from the token of the process's own
            // Windows identity.
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            SecurityIdentifier SID = identity.User;

            currentUserTextBox.Text = identity.Name;
            currentSIDTextBox.Text = SID.Value;
            currentDomainSIDTextBox.Text = SID.AccountDomainSid.Value;

            // Replaces {0} in the template with the user SID, for example O:{0}G:... becomes
            // O:S-1-5-21-...G:.... The text is overwritten, so this works only once, and a
            // template with an unmatched brace would throw FormatException.
            createSecurityDescriptorTextBox.Text = string.Format(createSecurityDescriptorTextBox.Text, SID.Value);
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            // The text box changes only when the user confirms the dialog; Cancel keeps the typed
            // path.
            if (browseFileDialog.ShowDialog() == DialogResult.OK)
            {
                fileNameTextBox.Text = browseFileDialog.FileName;
            }
        }

        private void showFileRightsButton_Click(object sender, EventArgs e)
        {
            string filename = fileNameTextBox.Text;
            ShowFileRights(filename);
        }
        
        private void ShowFileRights(string filename)
        {
            // Reads the file's security descriptor; a missing or unreadable file throws, and
            // nothing in this method catches it.
            FileSecurity security = System.IO.File.GetAccessControl(filename);
            // Picks how each rule's identity is written: as an account name by default, or as a
            // raw SID string when the SIDs box is checked.
            Type type = typeof(NTAccount);

            if (showFileSIDsCheckBox.Checked)
            {
                type = typeof(SecurityIdentifier);
            }

            // true always includes explicit rules; inherited rules are included only when the
            // Inherited box is checked.
            AuthorizationRuleCollection rules = security.GetAccessRules(true, showInheritedFileRightsCheckBox.Checked, type);
            
            List<RuleData> ruleList = new List<RuleData>(10); 

            // The cast holds because a FileSecurity yields FileSystemAccessRule entries.
            foreach (FileSystemAccessRule rule in rules)
            {
                RuleData data = new RuleData();
                data.Type = rule.AccessControlType.ToString();
                data.Name = rule.IdentityReference.Value;
                data.Rights = rule.FileSystemRights.ToString();

                ruleList.Add(data);
            }

            ShowRightsForm rightsForm = new ShowRightsForm();
            // The SDDL string comes from the same object, so the dialog shows the listed rules
            // next to the raw descriptor they were read from.
            string sddl = security.GetSecurityDescriptorSddlForm(AccessControlSections.All);
            rightsForm.ShowRuleData(filename, sddl, ruleList);
        }

        private void showRegistryRightsButton_Click(object sender, EventArgs e)
        {
            int baseIndex = registryRootComboBox.SelectedIndex;
            string keyName = registryKeyTextBox.Text;
            ShowRegistryRights(baseIndex, keyName);
        }

        private void ShowRegistryRights(int baseIndex, string keyName)
        {
            Microsoft.Win32.RegistryKey baseKey = null;

            // An index outside 0 to 4, such as -1 when the root text was typed in rather than
            // picked, leaves baseKey null, and the method does nothing.
            switch (baseIndex)
            {
                case 0:
                    baseKey = Microsoft.Win32.Registry.ClassesRoot;
                    break;
                case 1:
                    baseKey = Microsoft.Win32.Registry.CurrentUser;
                    break;
                case 2:
                    baseKey = Microsoft.Win32.Registry.LocalMachine;
                    break;
                case 3:
                    baseKey = Microsoft.Win32.Registry.Users;
                    break;
                case 4:
                    baseKey = Microsoft.Win32.Registry.CurrentConfig;
                    break;
            }

            if (baseKey != null)
            {
                // Opens the key read-only, which is enough for reading; a missing key returns null
                // and the method ends without a message.
                Microsoft.Win32.RegistryKey key = baseKey.OpenSubKey(keyName);

                if (key == null) return;

                try
                {
                    RegistrySecurity security = 
                        key.GetAccessControl(AccessControlSections.Access);

                    Type type = typeof(NTAccount);

                    if (showRegistrySIDsCheckBox.Checked)
                    {
                        type = typeof(SecurityIdentifier);
                    }

                    AuthorizationRuleCollection rules = security.GetAccessRules(true, showInheritedRegistryRightsCheckBox.Checked, type);
                    
                    List<RuleData> ruleList = new List<RuleData>(10);

                    foreach (RegistryAccessRule rule in rules)
                    {
                        RuleData data = new RuleData();
                        data.Type = rule.AccessControlType.ToString();
                        data.Name = rule.IdentityReference.Value;
                        data.Rights = rule.RegistryRights.ToString();

                        ruleList.Add(data);
                    }

                    ShowRightsForm rightsForm = new ShowRightsForm();
                    string sddl = security.GetSecurityDescriptorSddlForm(AccessControlSections.All);
                    // key.Name is the full path including the hive name, so the dialog title shows
                    // where the key lives.
                    rightsForm.ShowRuleData(key.Name, sddl, ruleList);
                }
                finally
                {
                    // Closes the key even when reading its security or showing the form throws.
                    key.Close();
                }
            }
        }

        private void showFileObjectInformationButton_Click(object sender, EventArgs e)
        {
            string filename = fileNameTextBox.Text;
            ShowFileObjectInformation(filename);
        }

        /// <summary>
        /// Walks BaseType up to Object, whose BaseType is null. For a FileSecurity the result
        /// starts "System.Security.AccessControl.FileSecurity", followed by one "  --&gt; " line
        /// for each ancestor.
        /// </summary>
        private string GetInheritancePath(object obj)
        {
            Type theType = obj.GetType();
            StringBuilder inheritance = new StringBuilder(theType.FullName);

            for (Type baseType = theType.BaseType; baseType != null; baseType = baseType.BaseType)
            {
                inheritance.Append("\r\n  --> " + baseType.FullName);
            }

            return inheritance.ToString();
        }

        private void ShowFileObjectInformation(string filename)
        {
            FileSecurity security = System.IO.File.GetAccessControl(filename);

            string inheritance = GetInheritancePath(security);
            ObjectInformationForm info = new ObjectInformationForm();
            info.inheritanceTextBox.Text = inheritance;
            info.objectPropertyGrid.SelectedObject = security;
            // Show rather than ShowDialog, so several information windows can stay open next to
            // the main form.
            info.Show();
        }

        private void showRegistryObjectInformationButton_Click(object sender, EventArgs e)
        {
            int baseIndex = registryRootComboBox.SelectedIndex;
            string keyName = registryKeyTextBox.Text;
            ShowRegistryObjectInformation(baseIndex, keyName);
        }

        private void ShowRegistryObjectInformation(int baseIndex, string keyName)
        {
            Microsoft.Win32.RegistryKey baseKey = null;

            switch (baseIndex)
            {
                case 0:
                    baseKey = Microsoft.Win32.Registry.ClassesRoot;
                    break;
                case 1:
                    baseKey = Microsoft.Win32.Registry.CurrentUser;
                    break;
                case 2:
                    baseKey = Microsoft.Win32.Registry.LocalMachine;
                    break;
                case 3:
                    baseKey = Microsoft.Win32.Registry.Users;
                    break;
                case 4:
                    baseKey = Microsoft.Win32.Registry.CurrentConfig;
                    break;
            }

            if (baseKey != null)
            {
                Microsoft.Win32.RegistryKey key = baseKey.OpenSubKey(keyName);

                if (key == null) return;

                try
                {
                    RegistrySecurity security = key.GetAccessControl(AccessControlSections.Access);
                    string inheritance = GetInheritancePath(security);
                    ObjectInformationForm info = new ObjectInformationForm();
                    info.inheritanceTextBox.Text = inheritance;
                    info.objectPropertyGrid.SelectedObject = security;
                    info.Show();
                }
                finally
                {
                    key.Close();
                }
            }
        }

        private void denyFileReadFromSelfButton_Click(object sender, EventArgs e)
        {
            string filename = fileNameTextBox.Text;
            DenyFileReadFromSelf(filename);
        }

        /// <summary>
        /// Adds a rule that denies Read on the file to the current user's own SID. Afterwards the
        /// user may no longer be able to read the file until the rule is removed.
        /// </summary>
        private void DenyFileReadFromSelf(string filename)
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            SecurityIdentifier SID = identity.User;

            FileSystemAccessRule rule = new FileSystemAccessRule(
                SID,
                FileSystemRights.Read,
                AccessControlType.Deny);

            FileSecurity security = System.IO.File.GetAccessControl(filename);
            // AddAccessRule changes only the in-memory object; the file is not changed until
            // SetAccessControl writes the object back.
            security.AddAccessRule(rule);
            System.IO.File.SetAccessControl(filename, security);
            MessageBox.Show("New access control entries have been set.", this.Text);
        }

        private void denyRegistryCreateSubkeyFromSelfButton_Click(object sender, EventArgs e)
        {
            int baseIndex = registryRootComboBox.SelectedIndex;
            string keyName = registryKeyTextBox.Text;
            DenyRegistryCreateSubkeyFromSelf(baseIndex, keyName);
        }

        private void DenyRegistryCreateSubkeyFromSelf(int baseIndex, string keyName)
        {
            Microsoft.Win32.RegistryKey baseKey = null;

            switch (baseIndex)
            {
                case 0:
                    baseKey = Microsoft.Win32.Registry.ClassesRoot;
                    break;
                case 1:
                    baseKey = Microsoft.Win32.Registry.CurrentUser;
                    break;
                case 2:
                    baseKey = Microsoft.Win32.Registry.LocalMachine;
                    break;
                case 3:
                    baseKey = Microsoft.Win32.Registry.Users;
                    break;
                case 4:
                    baseKey = Microsoft.Win32.Registry.CurrentConfig;
                    break;
            }

            if (baseKey != null)
            {
                // Opened writable because the key's security is written back below; the read-only
                // handle used by the other registry workers is not used for that.
                Microsoft.Win32.RegistryKey key = baseKey.OpenSubKey(keyName, true);

                if (key == null) return;

                try
                {
                    WindowsIdentity identity = WindowsIdentity.GetCurrent();
                    SecurityIdentifier SID = identity.User;

                    RegistryAccessRule rule = new RegistryAccessRule(
                        SID,
                        RegistryRights.CreateSubKey,
                        AccessControlType.Deny);

                    // Same read-modify-write order as the file case: read the Access section, add
                    // the deny rule for CreateSubKey, then write it back to the same open key.
                    RegistrySecurity security = key.GetAccessControl(AccessControlSections.Access);
                    security.AddAccessRule(rule);
                    key.SetAccessControl(security);
                    MessageBox.Show("New access control entries have been set.", this.Text);
                }
                finally
                {
                    key.Close();
                }
            }
        }

        private void showSIDValueButton_Click(object sender, EventArgs e)
        {
            int sidIndex = wellKnownSIDsComboBox.SelectedIndex;
            ShowSIDValue(sidIndex);
        }

        private void ShowSIDValue(int sidIndex)
        {
            // -1 means no item is selected (for example, when text was typed in), so there is
            // nothing to look up.
            if (sidIndex < 0) return;

            // The combo index is not the enum value: the list is filled from Enum.GetValues, where
            // one value stands twice (MaxDefined is another name for it), so the index is looked up
            // in that same list.
            WellKnownSidType sidType = (WellKnownSidType)Enum.GetValues(typeof(WellKnownSidType)).GetValue(sidIndex);

            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            SecurityIdentifier userSid = identity.User;
            // The account domain SID is passed so that domain-relative well-known types can be
            // built; types that are not domain-relative do not use it.
            SecurityIdentifier domainSid = userSid.AccountDomainSid;

            SecurityIdentifier sid = new SecurityIdentifier(sidType, domainSid);
            string message = string.Format("{0} equals:\r\n\r\n{1}", sidType.ToString(), sid.Value);

            MessageBox.Show(message, this.Text);
        }

        private void convertUserNameButton_Click(object sender, EventArgs e)
        {
            string account = convertUserNameTextBox.Text;
            ConvertUserNameToSID(account);
        }

        private void ConvertUserNameToSID(string name)
        {
            NTAccount account = new NTAccount(name);
            // Translate asks Windows to resolve the name and throws IdentityNotMappedException if
            // no such account exists; the default text is "Guest".
            SecurityIdentifier sid = (SecurityIdentifier) account.Translate(typeof(SecurityIdentifier));

            string message = string.Format("{0} equals:\r\n\r\n{1}", account.Value, sid.Value);
            MessageBox.Show(message, this.Text);
        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {
            LaunchWebBrowser();
        }

        /// <summary>
        /// UseShellExecute lets the shell open the fixed address with its default handler rather
        /// than trying to run it as a program.
        /// </summary>
        private static void LaunchWebBrowser()
        {
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.UseShellExecute = true;
            psi.FileName = "http://www.publisher.example/audiences/load?id=AUDIENCE_ID";
            Process.Start(psi);
        }

        private void createSecurityDescriptorButton_Click(object sender, EventArgs e)
        {
            string sddl = createSecurityDescriptorTextBox.Text;
            bool preventAutoInheritance = preventAutoInheritanceCheckBox.Checked;
            // The descriptor is always built and its canonical-order result is always shown; a
            // temp file is written only when that box is checked.
            CommonSecurityDescriptor sd = CreateSecurityDescriptor(sddl, preventAutoInheritance);

            if (createTempFileWithSDCheckBox.Checked)
            {
                CreateTempFileWithSecurityDescriptor(sd);
            }
        }

        private CommonSecurityDescriptor CreateSecurityDescriptor(string sddl, bool preventAutoInheritance)
        {
            // Parses the SDDL text and throws on malformed input before any file is touched.
            RawSecurityDescriptor rsd = new RawSecurityDescriptor(sddl);

            if (preventAutoInheritance)
            {
                // Marks the DACL as protected, so it does not take entries from a parent object.
                rsd.SetFlags(ControlFlags.DiscretionaryAclProtected);
            }

            // The two false arguments mark the descriptor as neither a container nor a
            // directory-service object, which fits a plain file.
            CommonSecurityDescriptor sd = new CommonSecurityDescriptor(false, false, rsd);

            string canon = sd.IsDiscretionaryAclCanonical ? "Yes" : "No";
            string message = string.Format(
                "Security Descriptor has been created.\r\n\r\nDACL is in canonical order: {0}.", 
                canon);
            MessageBox.Show(message, this.Text);

            return sd;
        }

        private void CreateTempFileWithSecurityDescriptor(CommonSecurityDescriptor sd)
        {
            // GetTempFileName creates an empty file with a unique name and returns its path, so
            // the file exists before its ACL is set.
            string filename = Path.GetTempFileName();

            FileSecurity security = new FileSecurity();
            string sddl = sd.GetSddlForm(AccessControlSections.All);
            // The descriptor is copied into a FileSecurity through its SDDL string, because the
            // file API takes a FileSecurity, not a CommonSecurityDescriptor.
            security.SetSecurityDescriptorSddlForm(sddl, AccessControlSections.All);

            // CreateText writes over the empty temp file; the writer is closed in finally so the
            // handle is released before the ACL is applied.
            StreamWriter sw = System.IO.File.CreateText(filename);
            
            try
            {
                sw.WriteLine("Hello, World!");
                sw.WriteLine();
                sw.Write("It is now: ");
                sw.Write(DateTime.Now);
                sw.WriteLine(".");
            }
            finally
            {
                sw.Close();
            }

            // The new descriptor is applied only after the text is written, so the new rules
            // cannot block this method's own write.
            System.IO.File.SetAccessControl(filename, security);

            string message = string.Format("Created the following temp file: \r\n\r\n{0}\r\n\r\nNew Security Descriptor is:\r\n\r\n{1}", filename, sddl);
            MessageBox.Show(message, this.Text);
        }
    }
}
