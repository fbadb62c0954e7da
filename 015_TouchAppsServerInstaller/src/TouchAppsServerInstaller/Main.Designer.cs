namespace TouchAppsServerInstaller
{
    partial class Main
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
            this.buttonInstall = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelSqlserverInstance = new System.Windows.Forms.Label();
            this.textBoxSqlserverInstance = new System.Windows.Forms.TextBox();
            this.textBoxDatabase = new System.Windows.Forms.TextBox();
            this.labelDatabase = new System.Windows.Forms.Label();
            this.labelName = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.labelID = new System.Windows.Forms.Label();
            this.textBoxID = new System.Windows.Forms.TextBox();
            this.labelInstallationID = new System.Windows.Forms.Label();
            this.textBoxInstallationID = new System.Windows.Forms.TextBox();
            this.labelSystemID = new System.Windows.Forms.Label();
            this.textBoxSystemID = new System.Windows.Forms.TextBox();
            this.comboBoxApplicationsVersion = new System.Windows.Forms.ComboBox();
            this.comboBoxInstallationType = new System.Windows.Forms.ComboBox();
            this.labelApplicationsVersion = new System.Windows.Forms.Label();
            this.labelInstallationType = new System.Windows.Forms.Label();
            this.labelApplicationServerURL = new System.Windows.Forms.Label();
            this.textBoxApplicationServerURL = new System.Windows.Forms.TextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.textBoxDeployUserID = new System.Windows.Forms.TextBox();
            this.textBoxRuntimeUserID = new System.Windows.Forms.TextBox();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelValue = new System.Windows.Forms.ToolStripStatusLabel();
            this.labelSite = new System.Windows.Forms.Label();
            this.textBoxSiteName = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.panelDeploy = new System.Windows.Forms.Panel();
            this.radioButtonDeployUser = new System.Windows.Forms.RadioButton();
            this.radioButtonDeployIntegrated = new System.Windows.Forms.RadioButton();
            this.label5 = new System.Windows.Forms.Label();
            this.textBoxDeployPassword = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.buttonDeployConnect = new System.Windows.Forms.Button();
            this.buttonTestRuntimeConnection = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.textBoxRuntimePassword = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.panelRuntime = new System.Windows.Forms.Panel();
            this.radioButtonRuntimeUser = new System.Windows.Forms.RadioButton();
            this.radioButtonRuntimeIntegrated = new System.Windows.Forms.RadioButton();
            this.label10 = new System.Windows.Forms.Label();
            this.checkBoxCreateRuntimeUser = new System.Windows.Forms.CheckBox();
            this.textBoxLog = new System.Windows.Forms.TextBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabDatabase = new System.Windows.Forms.TabPage();
            this.tabCustomer = new System.Windows.Forms.TabPage();
            this.chkUploadUsageLog = new System.Windows.Forms.CheckBox();
            this.buttonPingApplicationServer = new System.Windows.Forms.Button();
            this.buttonConnectApplicationServer = new System.Windows.Forms.Button();
            this.textBoxWELTADORPassword = new System.Windows.Forms.TextBox();
            this.labelWELTADORPassword = new System.Windows.Forms.Label();
            this.textBoxWELTADORUser = new System.Windows.Forms.TextBox();
            this.labelWELTADORUser = new System.Windows.Forms.Label();
            this.tabIIS = new System.Windows.Forms.TabPage();
            this.textBoxApplicationInfo = new System.Windows.Forms.TextBox();
            this.labelApplicationInfo = new System.Windows.Forms.Label();
            this.textBoxExternalURL = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxLoopbackURL = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxWebSiteURL = new System.Windows.Forms.TextBox();
            this.labelWebSiteURL = new System.Windows.Forms.Label();
            this.tabLog = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonBack = new System.Windows.Forms.Button();
            this.buttonNext = new System.Windows.Forms.Button();
            this.statusStrip1.SuspendLayout();
            this.panelDeploy.SuspendLayout();
            this.panelRuntime.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabDatabase.SuspendLayout();
            this.tabCustomer.SuspendLayout();
            this.tabIIS.SuspendLayout();
            this.tabLog.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonInstall
            // 
            this.buttonInstall.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonInstall.Enabled = false;
            this.buttonInstall.Location = new System.Drawing.Point(363, 256);
            this.buttonInstall.Name = "buttonInstall";
            this.buttonInstall.Size = new System.Drawing.Size(75, 23);
            this.buttonInstall.TabIndex = 2;
            this.buttonInstall.Text = "&Install";
            this.buttonInstall.UseVisualStyleBackColor = true;
            this.buttonInstall.Click += new System.EventHandler(this.buttonInstall_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(444, 256);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // labelSqlserverInstance
            // 
            this.labelSqlserverInstance.AutoSize = true;
            this.labelSqlserverInstance.Location = new System.Drawing.Point(8, 5);
            this.labelSqlserverInstance.Name = "labelSqlserverInstance";
            this.labelSqlserverInstance.Size = new System.Drawing.Size(109, 13);
            this.labelSqlserverInstance.TabIndex = 3;
            this.labelSqlserverInstance.Text = "SQL Server Instance:";
            // 
            // textBoxSqlserverInstance
            // 
            this.textBoxSqlserverInstance.Location = new System.Drawing.Point(153, 2);
            this.textBoxSqlserverInstance.Name = "textBoxSqlserverInstance";
            this.textBoxSqlserverInstance.Size = new System.Drawing.Size(362, 20);
            this.textBoxSqlserverInstance.TabIndex = 0;
            // 
            // textBoxDatabase
            // 
            this.textBoxDatabase.Location = new System.Drawing.Point(153, 28);
            this.textBoxDatabase.Name = "textBoxDatabase";
            this.textBoxDatabase.Size = new System.Drawing.Size(362, 20);
            this.textBoxDatabase.TabIndex = 1;
            // 
            // labelDatabase
            // 
            this.labelDatabase.AutoSize = true;
            this.labelDatabase.Location = new System.Drawing.Point(8, 31);
            this.labelDatabase.Name = "labelDatabase";
            this.labelDatabase.Size = new System.Drawing.Size(56, 13);
            this.labelDatabase.TabIndex = 6;
            this.labelDatabase.Text = "Database:";
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Location = new System.Drawing.Point(7, 31);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(85, 13);
            this.labelName.TabIndex = 20;
            this.labelName.Text = "Customer Name:";
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(152, 28);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(363, 20);
            this.textBoxName.TabIndex = 19;
            this.textBoxName.TextChanged += new System.EventHandler(this.textBoxName_TextChanged);
            // 
            // labelID
            // 
            this.labelID.AutoSize = true;
            this.labelID.Location = new System.Drawing.Point(7, 6);
            this.labelID.Name = "labelID";
            this.labelID.Size = new System.Drawing.Size(68, 13);
            this.labelID.TabIndex = 18;
            this.labelID.Text = "Customer ID:";
            // 
            // textBoxID
            // 
            this.textBoxID.Location = new System.Drawing.Point(152, 3);
            this.textBoxID.Name = "textBoxID";
            this.textBoxID.Size = new System.Drawing.Size(363, 20);
            this.textBoxID.TabIndex = 17;
            this.toolTip1.SetToolTip(this.textBoxID, "Here you enter your WELTADOR Customer ID.");
            this.textBoxID.TextChanged += new System.EventHandler(this.textBoxID_TextChanged);
            // 
            // labelInstallationID
            // 
            this.labelInstallationID.AutoSize = true;
            this.labelInstallationID.Location = new System.Drawing.Point(7, 82);
            this.labelInstallationID.Name = "labelInstallationID";
            this.labelInstallationID.Size = new System.Drawing.Size(74, 13);
            this.labelInstallationID.TabIndex = 25;
            this.labelInstallationID.Text = "Installation ID:";
            // 
            // textBoxInstallationID
            // 
            this.textBoxInstallationID.Location = new System.Drawing.Point(152, 79);
            this.textBoxInstallationID.Name = "textBoxInstallationID";
            this.textBoxInstallationID.Size = new System.Drawing.Size(363, 20);
            this.textBoxInstallationID.TabIndex = 24;
            this.textBoxInstallationID.TextChanged += new System.EventHandler(this.textBoxInstallationID_TextChanged);
            // 
            // labelSystemID
            // 
            this.labelSystemID.AutoSize = true;
            this.labelSystemID.Location = new System.Drawing.Point(7, 57);
            this.labelSystemID.Name = "labelSystemID";
            this.labelSystemID.Size = new System.Drawing.Size(58, 13);
            this.labelSystemID.TabIndex = 23;
            this.labelSystemID.Text = "System ID:";
            // 
            // textBoxSystemID
            // 
            this.textBoxSystemID.Location = new System.Drawing.Point(152, 54);
            this.textBoxSystemID.Name = "textBoxSystemID";
            this.textBoxSystemID.Size = new System.Drawing.Size(363, 20);
            this.textBoxSystemID.TabIndex = 22;
            this.textBoxSystemID.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxSystemID_KeyUp);
            // 
            // comboBoxApplicationsVersion
            // 
            this.comboBoxApplicationsVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxApplicationsVersion.FormattingEnabled = true;
            this.comboBoxApplicationsVersion.Location = new System.Drawing.Point(152, 131);
            this.comboBoxApplicationsVersion.Name = "comboBoxApplicationsVersion";
            this.comboBoxApplicationsVersion.Size = new System.Drawing.Size(162, 21);
            this.comboBoxApplicationsVersion.TabIndex = 26;
            this.comboBoxApplicationsVersion.SelectedIndexChanged += new System.EventHandler(this.comboBoxApplicationsVersion_SelectedIndexChanged);
            // 
            // comboBoxInstallationType
            // 
            this.comboBoxInstallationType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxInstallationType.FormattingEnabled = true;
            this.comboBoxInstallationType.Items.AddRange(new object[] {
            "Prod",
            "Test"});
            this.comboBoxInstallationType.Location = new System.Drawing.Point(152, 159);
            this.comboBoxInstallationType.Name = "comboBoxInstallationType";
            this.comboBoxInstallationType.Size = new System.Drawing.Size(162, 21);
            this.comboBoxInstallationType.TabIndex = 27;
            this.comboBoxInstallationType.SelectedIndexChanged += new System.EventHandler(this.comboBoxInstallationType_SelectedIndexChanged);
            // 
            // labelApplicationsVersion
            // 
            this.labelApplicationsVersion.AutoSize = true;
            this.labelApplicationsVersion.Location = new System.Drawing.Point(7, 134);
            this.labelApplicationsVersion.Name = "labelApplicationsVersion";
            this.labelApplicationsVersion.Size = new System.Drawing.Size(105, 13);
            this.labelApplicationsVersion.TabIndex = 28;
            this.labelApplicationsVersion.Text = "Applications Version:";
            // 
            // labelInstallationType
            // 
            this.labelInstallationType.AutoSize = true;
            this.labelInstallationType.Location = new System.Drawing.Point(7, 162);
            this.labelInstallationType.Name = "labelInstallationType";
            this.labelInstallationType.Size = new System.Drawing.Size(87, 13);
            this.labelInstallationType.TabIndex = 29;
            this.labelInstallationType.Text = "Installation Type:";
            // 
            // labelApplicationServerURL
            // 
            this.labelApplicationServerURL.AutoSize = true;
            this.labelApplicationServerURL.Location = new System.Drawing.Point(7, 108);
            this.labelApplicationServerURL.Name = "labelApplicationServerURL";
            this.labelApplicationServerURL.Size = new System.Drawing.Size(121, 13);
            this.labelApplicationServerURL.TabIndex = 31;
            this.labelApplicationServerURL.Text = "Application Server URL:";
            // 
            // textBoxApplicationServerURL
            // 
            this.textBoxApplicationServerURL.Location = new System.Drawing.Point(152, 105);
            this.textBoxApplicationServerURL.Name = "textBoxApplicationServerURL";
            this.textBoxApplicationServerURL.Size = new System.Drawing.Size(250, 20);
            this.textBoxApplicationServerURL.TabIndex = 30;
            this.textBoxApplicationServerURL.TextChanged += new System.EventHandler(this.textBoxApplicationServerURL_TextChanged);
            // 
            // textBoxDeployUserID
            // 
            this.textBoxDeployUserID.Location = new System.Drawing.Point(153, 87);
            this.textBoxDeployUserID.Name = "textBoxDeployUserID";
            this.textBoxDeployUserID.Size = new System.Drawing.Size(362, 20);
            this.textBoxDeployUserID.TabIndex = 2;
            this.toolTip1.SetToolTip(this.textBoxDeployUserID, "Here you enter your WELTADOR Customer ID.");
            this.textBoxDeployUserID.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxDeployUserID_KeyUp);
            // 
            // textBoxRuntimeUserID
            // 
            this.textBoxRuntimeUserID.Location = new System.Drawing.Point(151, 164);
            this.textBoxRuntimeUserID.Name = "textBoxRuntimeUserID";
            this.textBoxRuntimeUserID.Size = new System.Drawing.Size(364, 20);
            this.textBoxRuntimeUserID.TabIndex = 4;
            this.toolTip1.SetToolTip(this.textBoxRuntimeUserID, "Here you enter your WELTADOR Customer ID.");
            this.textBoxRuntimeUserID.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxRuntimeUserID_KeyUp);
            // 
            // statusStrip1
            // 
            this.statusStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.toolStripStatusLabelValue});
            this.statusStrip1.Location = new System.Drawing.Point(0, 282);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(531, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 32;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(42, 17);
            this.toolStripStatusLabel1.Text = "Status:";
            // 
            // toolStripStatusLabelValue
            // 
            this.toolStripStatusLabelValue.Name = "toolStripStatusLabelValue";
            this.toolStripStatusLabelValue.Size = new System.Drawing.Size(0, 17);
            // 
            // labelSite
            // 
            this.labelSite.AutoSize = true;
            this.labelSite.Location = new System.Drawing.Point(6, 6);
            this.labelSite.Name = "labelSite";
            this.labelSite.Size = new System.Drawing.Size(93, 13);
            this.labelSite.TabIndex = 36;
            this.labelSite.Text = "Application Name:";
            // 
            // textBoxSiteName
            // 
            this.textBoxSiteName.Location = new System.Drawing.Point(151, 3);
            this.textBoxSiteName.Name = "textBoxSiteName";
            this.textBoxSiteName.Size = new System.Drawing.Size(364, 20);
            this.textBoxSiteName.TabIndex = 0;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(8, 61);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(100, 13);
            this.label4.TabIndex = 42;
            this.label4.Text = "Deploy Connection:";
            // 
            // panelDeploy
            // 
            this.panelDeploy.Controls.Add(this.radioButtonDeployUser);
            this.panelDeploy.Controls.Add(this.radioButtonDeployIntegrated);
            this.panelDeploy.Location = new System.Drawing.Point(153, 56);
            this.panelDeploy.Name = "panelDeploy";
            this.panelDeploy.Size = new System.Drawing.Size(362, 25);
            this.panelDeploy.TabIndex = 45;
            // 
            // radioButtonDeployUser
            // 
            this.radioButtonDeployUser.AutoSize = true;
            this.radioButtonDeployUser.Location = new System.Drawing.Point(95, 5);
            this.radioButtonDeployUser.Name = "radioButtonDeployUser";
            this.radioButtonDeployUser.Size = new System.Drawing.Size(73, 17);
            this.radioButtonDeployUser.TabIndex = 1;
            this.radioButtonDeployUser.Text = "User/Pwd";
            this.radioButtonDeployUser.UseVisualStyleBackColor = true;
            // 
            // radioButtonDeployIntegrated
            // 
            this.radioButtonDeployIntegrated.AutoSize = true;
            this.radioButtonDeployIntegrated.Checked = true;
            this.radioButtonDeployIntegrated.Location = new System.Drawing.Point(3, 5);
            this.radioButtonDeployIntegrated.Name = "radioButtonDeployIntegrated";
            this.radioButtonDeployIntegrated.Size = new System.Drawing.Size(73, 17);
            this.radioButtonDeployIntegrated.TabIndex = 0;
            this.radioButtonDeployIntegrated.TabStop = true;
            this.radioButtonDeployIntegrated.Text = "Integrated";
            this.radioButtonDeployIntegrated.UseVisualStyleBackColor = true;
            this.radioButtonDeployIntegrated.CheckedChanged += new System.EventHandler(this.radioButtonDeployIntegrated_CheckedChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(8, 115);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(56, 13);
            this.label5.TabIndex = 49;
            this.label5.Text = "Password:";
            // 
            // textBoxDeployPassword
            // 
            this.textBoxDeployPassword.Location = new System.Drawing.Point(153, 112);
            this.textBoxDeployPassword.Name = "textBoxDeployPassword";
            this.textBoxDeployPassword.PasswordChar = '*';
            this.textBoxDeployPassword.Size = new System.Drawing.Size(362, 20);
            this.textBoxDeployPassword.TabIndex = 3;
            this.textBoxDeployPassword.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxDeployPassword_KeyUp);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(8, 90);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(46, 13);
            this.label7.TabIndex = 47;
            this.label7.Text = "User ID:";
            // 
            // buttonDeployConnect
            // 
            this.buttonDeployConnect.Location = new System.Drawing.Point(410, 138);
            this.buttonDeployConnect.Name = "buttonDeployConnect";
            this.buttonDeployConnect.Size = new System.Drawing.Size(105, 23);
            this.buttonDeployConnect.TabIndex = 4;
            this.buttonDeployConnect.Text = "&Test connection";
            this.buttonDeployConnect.UseVisualStyleBackColor = true;
            this.buttonDeployConnect.Click += new System.EventHandler(this.buttonDeployConnect_Click);
            // 
            // buttonTestRuntimeConnection
            // 
            this.buttonTestRuntimeConnection.Location = new System.Drawing.Point(413, 214);
            this.buttonTestRuntimeConnection.Name = "buttonTestRuntimeConnection";
            this.buttonTestRuntimeConnection.Size = new System.Drawing.Size(102, 23);
            this.buttonTestRuntimeConnection.TabIndex = 6;
            this.buttonTestRuntimeConnection.Text = "&Test Connection";
            this.buttonTestRuntimeConnection.UseVisualStyleBackColor = true;
            this.buttonTestRuntimeConnection.Click += new System.EventHandler(this.buttonTestRuntimeConnection_Click);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(8, 192);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(56, 13);
            this.label8.TabIndex = 56;
            this.label8.Text = "Password:";
            // 
            // textBoxRuntimePassword
            // 
            this.textBoxRuntimePassword.Location = new System.Drawing.Point(151, 189);
            this.textBoxRuntimePassword.Name = "textBoxRuntimePassword";
            this.textBoxRuntimePassword.PasswordChar = '*';
            this.textBoxRuntimePassword.Size = new System.Drawing.Size(364, 20);
            this.textBoxRuntimePassword.TabIndex = 5;
            this.textBoxRuntimePassword.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxRuntimePassword_KeyUp);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(8, 167);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(46, 13);
            this.label9.TabIndex = 54;
            this.label9.Text = "User ID:";
            // 
            // panelRuntime
            // 
            this.panelRuntime.Controls.Add(this.radioButtonRuntimeUser);
            this.panelRuntime.Controls.Add(this.radioButtonRuntimeIntegrated);
            this.panelRuntime.Location = new System.Drawing.Point(151, 133);
            this.panelRuntime.Name = "panelRuntime";
            this.panelRuntime.Size = new System.Drawing.Size(362, 25);
            this.panelRuntime.TabIndex = 52;
            // 
            // radioButtonRuntimeUser
            // 
            this.radioButtonRuntimeUser.AutoSize = true;
            this.radioButtonRuntimeUser.Location = new System.Drawing.Point(107, 4);
            this.radioButtonRuntimeUser.Name = "radioButtonRuntimeUser";
            this.radioButtonRuntimeUser.Size = new System.Drawing.Size(73, 17);
            this.radioButtonRuntimeUser.TabIndex = 1;
            this.radioButtonRuntimeUser.Text = "User/Pwd";
            this.radioButtonRuntimeUser.UseVisualStyleBackColor = true;
            // 
            // radioButtonRuntimeIntegrated
            // 
            this.radioButtonRuntimeIntegrated.AutoSize = true;
            this.radioButtonRuntimeIntegrated.Checked = true;
            this.radioButtonRuntimeIntegrated.Location = new System.Drawing.Point(3, 4);
            this.radioButtonRuntimeIntegrated.Name = "radioButtonRuntimeIntegrated";
            this.radioButtonRuntimeIntegrated.Size = new System.Drawing.Size(73, 17);
            this.radioButtonRuntimeIntegrated.TabIndex = 0;
            this.radioButtonRuntimeIntegrated.TabStop = true;
            this.radioButtonRuntimeIntegrated.Text = "Integrated";
            this.radioButtonRuntimeIntegrated.UseVisualStyleBackColor = true;
            this.radioButtonRuntimeIntegrated.CheckedChanged += new System.EventHandler(this.radioButtonRuntimeIntegrated_CheckedChanged);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(8, 140);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(124, 13);
            this.label10.TabIndex = 51;
            this.label10.Text = "Runtime DB Connection:";
            // 
            // checkBoxCreateRuntimeUser
            // 
            this.checkBoxCreateRuntimeUser.AutoSize = true;
            this.checkBoxCreateRuntimeUser.Checked = true;
            this.checkBoxCreateRuntimeUser.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxCreateRuntimeUser.Location = new System.Drawing.Point(11, 220);
            this.checkBoxCreateRuntimeUser.Name = "checkBoxCreateRuntimeUser";
            this.checkBoxCreateRuntimeUser.Size = new System.Drawing.Size(124, 17);
            this.checkBoxCreateRuntimeUser.TabIndex = 58;
            this.checkBoxCreateRuntimeUser.Text = "Create Runtime User";
            this.checkBoxCreateRuntimeUser.UseVisualStyleBackColor = true;
            // 
            // textBoxLog
            // 
            this.textBoxLog.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxLog.Location = new System.Drawing.Point(8, 26);
            this.textBoxLog.Multiline = true;
            this.textBoxLog.Name = "textBoxLog";
            this.textBoxLog.ReadOnly = true;
            this.textBoxLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxLog.Size = new System.Drawing.Size(507, 216);
            this.textBoxLog.TabIndex = 10;
            // 
            // tabControl1
            // 
            this.tabControl1.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
            this.tabControl1.Controls.Add(this.tabDatabase);
            this.tabControl1.Controls.Add(this.tabCustomer);
            this.tabControl1.Controls.Add(this.tabIIS);
            this.tabControl1.Controls.Add(this.tabLog);
            this.tabControl1.ItemSize = new System.Drawing.Size(0, 1);
            this.tabControl1.Location = new System.Drawing.Point(0, 1);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(531, 254);
            this.tabControl1.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.tabControl1.TabIndex = 59;
            // 
            // tabDatabase
            // 
            this.tabDatabase.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.tabDatabase.Controls.Add(this.textBoxSqlserverInstance);
            this.tabDatabase.Controls.Add(this.labelSqlserverInstance);
            this.tabDatabase.Controls.Add(this.textBoxDatabase);
            this.tabDatabase.Controls.Add(this.labelDatabase);
            this.tabDatabase.Controls.Add(this.label4);
            this.tabDatabase.Controls.Add(this.panelDeploy);
            this.tabDatabase.Controls.Add(this.textBoxDeployUserID);
            this.tabDatabase.Controls.Add(this.label7);
            this.tabDatabase.Controls.Add(this.textBoxDeployPassword);
            this.tabDatabase.Controls.Add(this.buttonDeployConnect);
            this.tabDatabase.Controls.Add(this.label5);
            this.tabDatabase.Location = new System.Drawing.Point(4, 5);
            this.tabDatabase.Name = "tabDatabase";
            this.tabDatabase.Padding = new System.Windows.Forms.Padding(3);
            this.tabDatabase.Size = new System.Drawing.Size(523, 245);
            this.tabDatabase.TabIndex = 1;
            this.tabDatabase.Text = "Database";
            // 
            // tabCustomer
            // 
            this.tabCustomer.Controls.Add(this.chkUploadUsageLog);
            this.tabCustomer.Controls.Add(this.buttonPingApplicationServer);
            this.tabCustomer.Controls.Add(this.buttonConnectApplicationServer);
            this.tabCustomer.Controls.Add(this.textBoxWELTADORPassword);
            this.tabCustomer.Controls.Add(this.labelWELTADORPassword);
            this.tabCustomer.Controls.Add(this.textBoxWELTADORUser);
            this.tabCustomer.Controls.Add(this.labelWELTADORUser);
            this.tabCustomer.Controls.Add(this.textBoxID);
            this.tabCustomer.Controls.Add(this.labelID);
            this.tabCustomer.Controls.Add(this.textBoxName);
            this.tabCustomer.Controls.Add(this.labelName);
            this.tabCustomer.Controls.Add(this.textBoxSystemID);
            this.tabCustomer.Controls.Add(this.labelSystemID);
            this.tabCustomer.Controls.Add(this.textBoxInstallationID);
            this.tabCustomer.Controls.Add(this.labelInstallationID);
            this.tabCustomer.Controls.Add(this.comboBoxApplicationsVersion);
            this.tabCustomer.Controls.Add(this.comboBoxInstallationType);
            this.tabCustomer.Controls.Add(this.labelApplicationsVersion);
            this.tabCustomer.Controls.Add(this.labelInstallationType);
            this.tabCustomer.Controls.Add(this.textBoxApplicationServerURL);
            this.tabCustomer.Controls.Add(this.labelApplicationServerURL);
            this.tabCustomer.Location = new System.Drawing.Point(4, 5);
            this.tabCustomer.Name = "tabCustomer";
            this.tabCustomer.Size = new System.Drawing.Size(523, 245);
            this.tabCustomer.TabIndex = 2;
            this.tabCustomer.Text = "Customer";
            // 
            // chkUploadUsageLog
            // 
            this.chkUploadUsageLog.AutoSize = true;
            this.chkUploadUsageLog.Location = new System.Drawing.Point(400, 161);
            this.chkUploadUsageLog.Name = "chkUploadUsageLog";
            this.chkUploadUsageLog.Size = new System.Drawing.Size(115, 17);
            this.chkUploadUsageLog.TabIndex = 63;
            this.chkUploadUsageLog.Text = "Upload Usage Log";
            this.chkUploadUsageLog.UseVisualStyleBackColor = true;
            // 
            // buttonPingApplicationServer
            // 
            this.buttonPingApplicationServer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonPingApplicationServer.Location = new System.Drawing.Point(417, 103);
            this.buttonPingApplicationServer.Name = "buttonPingApplicationServer";
            this.buttonPingApplicationServer.Size = new System.Drawing.Size(98, 23);
            this.buttonPingApplicationServer.TabIndex = 62;
            this.buttonPingApplicationServer.Text = "&Ping";
            this.buttonPingApplicationServer.UseVisualStyleBackColor = true;
            this.buttonPingApplicationServer.Click += new System.EventHandler(this.buttonPingApplicationServer_Click);
            // 
            // buttonConnectApplicationServer
            // 
            this.buttonConnectApplicationServer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonConnectApplicationServer.Location = new System.Drawing.Point(417, 210);
            this.buttonConnectApplicationServer.Name = "buttonConnectApplicationServer";
            this.buttonConnectApplicationServer.Size = new System.Drawing.Size(98, 23);
            this.buttonConnectApplicationServer.TabIndex = 61;
            this.buttonConnectApplicationServer.Text = "&Test Connection";
            this.buttonConnectApplicationServer.UseVisualStyleBackColor = true;
            this.buttonConnectApplicationServer.Click += new System.EventHandler(this.buttonConnectApplicationServer_Click);
            // 
            // textBoxWELTADORPassword
            // 
            this.textBoxWELTADORPassword.Location = new System.Drawing.Point(152, 212);
            this.textBoxWELTADORPassword.Name = "textBoxWELTADORPassword";
            this.textBoxWELTADORPassword.PasswordChar = '*';
            this.textBoxWELTADORPassword.Size = new System.Drawing.Size(250, 20);
            this.textBoxWELTADORPassword.TabIndex = 34;
            this.textBoxWELTADORPassword.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxWELTADORPassword_KeyUp);
            // 
            // labelWELTADORPassword
            // 
            this.labelWELTADORPassword.AutoSize = true;
            this.labelWELTADORPassword.Location = new System.Drawing.Point(7, 215);
            this.labelWELTADORPassword.Name = "labelWELTADORPassword";
            this.labelWELTADORPassword.Size = new System.Drawing.Size(56, 13);
            this.labelWELTADORPassword.TabIndex = 35;
            this.labelWELTADORPassword.Text = "Password:";
            // 
            // textBoxWELTADORUser
            // 
            this.textBoxWELTADORUser.Location = new System.Drawing.Point(152, 186);
            this.textBoxWELTADORUser.Name = "textBoxWELTADORUser";
            this.textBoxWELTADORUser.Size = new System.Drawing.Size(250, 20);
            this.textBoxWELTADORUser.TabIndex = 32;
            this.textBoxWELTADORUser.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxWELTADORUser_KeyUp);
            // 
            // labelWELTADORUser
            // 
            this.labelWELTADORUser.AutoSize = true;
            this.labelWELTADORUser.Location = new System.Drawing.Point(7, 189);
            this.labelWELTADORUser.Name = "labelWELTADORUser";
            this.labelWELTADORUser.Size = new System.Drawing.Size(111, 13);
            this.labelWELTADORUser.TabIndex = 33;
            this.labelWELTADORUser.Text = "WELTADOR Applications User:";
            // 
            // tabIIS
            // 
            this.tabIIS.Controls.Add(this.textBoxApplicationInfo);
            this.tabIIS.Controls.Add(this.labelApplicationInfo);
            this.tabIIS.Controls.Add(this.textBoxExternalURL);
            this.tabIIS.Controls.Add(this.label3);
            this.tabIIS.Controls.Add(this.textBoxLoopbackURL);
            this.tabIIS.Controls.Add(this.label2);
            this.tabIIS.Controls.Add(this.textBoxWebSiteURL);
            this.tabIIS.Controls.Add(this.labelWebSiteURL);
            this.tabIIS.Controls.Add(this.textBoxSiteName);
            this.tabIIS.Controls.Add(this.checkBoxCreateRuntimeUser);
            this.tabIIS.Controls.Add(this.labelSite);
            this.tabIIS.Controls.Add(this.buttonTestRuntimeConnection);
            this.tabIIS.Controls.Add(this.label8);
            this.tabIIS.Controls.Add(this.textBoxRuntimePassword);
            this.tabIIS.Controls.Add(this.label10);
            this.tabIIS.Controls.Add(this.label9);
            this.tabIIS.Controls.Add(this.panelRuntime);
            this.tabIIS.Controls.Add(this.textBoxRuntimeUserID);
            this.tabIIS.Location = new System.Drawing.Point(4, 5);
            this.tabIIS.Name = "tabIIS";
            this.tabIIS.Size = new System.Drawing.Size(523, 245);
            this.tabIIS.TabIndex = 3;
            this.tabIIS.Text = "IIS";
            // 
            // textBoxApplicationInfo
            // 
            this.textBoxApplicationInfo.Location = new System.Drawing.Point(152, 29);
            this.textBoxApplicationInfo.Name = "textBoxApplicationInfo";
            this.textBoxApplicationInfo.Size = new System.Drawing.Size(364, 20);
            this.textBoxApplicationInfo.TabIndex = 64;
            // 
            // labelApplicationInfo
            // 
            this.labelApplicationInfo.AutoSize = true;
            this.labelApplicationInfo.Location = new System.Drawing.Point(7, 32);
            this.labelApplicationInfo.Name = "labelApplicationInfo";
            this.labelApplicationInfo.Size = new System.Drawing.Size(83, 13);
            this.labelApplicationInfo.TabIndex = 65;
            this.labelApplicationInfo.Text = "Application Info:";
            // 
            // textBoxExternalURL
            // 
            this.textBoxExternalURL.Location = new System.Drawing.Point(151, 108);
            this.textBoxExternalURL.Name = "textBoxExternalURL";
            this.textBoxExternalURL.Size = new System.Drawing.Size(364, 20);
            this.textBoxExternalURL.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(8, 111);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(73, 13);
            this.label3.TabIndex = 63;
            this.label3.Text = "External URL:";
            // 
            // textBoxLoopbackURL
            // 
            this.textBoxLoopbackURL.Location = new System.Drawing.Point(151, 82);
            this.textBoxLoopbackURL.Name = "textBoxLoopbackURL";
            this.textBoxLoopbackURL.Size = new System.Drawing.Size(364, 20);
            this.textBoxLoopbackURL.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 85);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(83, 13);
            this.label2.TabIndex = 61;
            this.label2.Text = "Loopback URL:";
            // 
            // textBoxWebSiteURL
            // 
            this.textBoxWebSiteURL.Location = new System.Drawing.Point(151, 56);
            this.textBoxWebSiteURL.Name = "textBoxWebSiteURL";
            this.textBoxWebSiteURL.Size = new System.Drawing.Size(364, 20);
            this.textBoxWebSiteURL.TabIndex = 1;
            // 
            // labelWebSiteURL
            // 
            this.labelWebSiteURL.AutoSize = true;
            this.labelWebSiteURL.Location = new System.Drawing.Point(8, 59);
            this.labelWebSiteURL.Name = "labelWebSiteURL";
            this.labelWebSiteURL.Size = new System.Drawing.Size(53, 13);
            this.labelWebSiteURL.TabIndex = 59;
            this.labelWebSiteURL.Text = "Site URL:";
            // 
            // tabLog
            // 
            this.tabLog.Controls.Add(this.label1);
            this.tabLog.Controls.Add(this.textBoxLog);
            this.tabLog.Location = new System.Drawing.Point(4, 5);
            this.tabLog.Name = "tabLog";
            this.tabLog.Size = new System.Drawing.Size(523, 245);
            this.tabLog.TabIndex = 4;
            this.tabLog.Text = "Log";
            this.tabLog.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "Progress";
            // 
            // buttonBack
            // 
            this.buttonBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonBack.Enabled = false;
            this.buttonBack.Location = new System.Drawing.Point(201, 256);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Size = new System.Drawing.Size(75, 23);
            this.buttonBack.TabIndex = 0;
            this.buttonBack.Text = "< &Back";
            this.buttonBack.UseVisualStyleBackColor = true;
            this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
            // 
            // buttonNext
            // 
            this.buttonNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonNext.Location = new System.Drawing.Point(282, 256);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(75, 23);
            this.buttonNext.TabIndex = 1;
            this.buttonNext.Text = "&Next >";
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // Main
            // 
            this.AcceptButton = this.buttonNext;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(531, 304);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonInstall);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Main";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "WELTADOR Touch Apps Server Installer";
            this.Load += new System.EventHandler(this.Main_Load);
            this.Shown += new System.EventHandler(this.Main_Shown);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.panelDeploy.ResumeLayout(false);
            this.panelDeploy.PerformLayout();
            this.panelRuntime.ResumeLayout(false);
            this.panelRuntime.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabDatabase.ResumeLayout(false);
            this.tabDatabase.PerformLayout();
            this.tabCustomer.ResumeLayout(false);
            this.tabCustomer.PerformLayout();
            this.tabIIS.ResumeLayout(false);
            this.tabIIS.PerformLayout();
            this.tabLog.ResumeLayout(false);
            this.tabLog.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button buttonInstall;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelSqlserverInstance;
        private System.Windows.Forms.TextBox textBoxSqlserverInstance;
        private System.Windows.Forms.TextBox textBoxDatabase;
        private System.Windows.Forms.Label labelDatabase;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.Label labelID;
        private System.Windows.Forms.TextBox textBoxID;
        private System.Windows.Forms.Label labelInstallationID;
        private System.Windows.Forms.TextBox textBoxInstallationID;
        private System.Windows.Forms.Label labelSystemID;
        private System.Windows.Forms.TextBox textBoxSystemID;
        private System.Windows.Forms.ComboBox comboBoxApplicationsVersion;
        private System.Windows.Forms.ComboBox comboBoxInstallationType;
        private System.Windows.Forms.Label labelApplicationsVersion;
        private System.Windows.Forms.Label labelInstallationType;
        private System.Windows.Forms.Label labelApplicationServerURL;
        private System.Windows.Forms.TextBox textBoxApplicationServerURL;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelValue;
        private System.Windows.Forms.Label labelSite;
        private System.Windows.Forms.TextBox textBoxSiteName;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel panelDeploy;
        private System.Windows.Forms.RadioButton radioButtonDeployUser;
        private System.Windows.Forms.RadioButton radioButtonDeployIntegrated;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox textBoxDeployPassword;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox textBoxDeployUserID;
        private System.Windows.Forms.Button buttonDeployConnect;
        private System.Windows.Forms.Button buttonTestRuntimeConnection;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox textBoxRuntimePassword;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox textBoxRuntimeUserID;
        private System.Windows.Forms.Panel panelRuntime;
        private System.Windows.Forms.RadioButton radioButtonRuntimeUser;
        private System.Windows.Forms.RadioButton radioButtonRuntimeIntegrated;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.CheckBox checkBoxCreateRuntimeUser;
        private System.Windows.Forms.TextBox textBoxLog;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabDatabase;
        private System.Windows.Forms.TabPage tabCustomer;
        private System.Windows.Forms.TabPage tabIIS;
        private System.Windows.Forms.TabPage tabLog;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonBack;
        private System.Windows.Forms.Button buttonNext;
        private System.Windows.Forms.TextBox textBoxWebSiteURL;
        private System.Windows.Forms.Label labelWebSiteURL;
        private System.Windows.Forms.TextBox textBoxWELTADORUser;
        private System.Windows.Forms.Label labelWELTADORUser;
        private System.Windows.Forms.TextBox textBoxWELTADORPassword;
        private System.Windows.Forms.Label labelWELTADORPassword;
        private System.Windows.Forms.Button buttonConnectApplicationServer;
        private System.Windows.Forms.Button buttonPingApplicationServer;
        private System.Windows.Forms.CheckBox chkUploadUsageLog;
        private System.Windows.Forms.TextBox textBoxLoopbackURL;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxExternalURL;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxApplicationInfo;
        private System.Windows.Forms.Label labelApplicationInfo;
    }
}
