namespace WindowsFormsApplication1
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.trayIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.saveDialog = new System.Windows.Forms.SaveFileDialog();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabCapture = new System.Windows.Forms.TabPage();
            this.tabSettings = new System.Windows.Forms.TabPage();
            this.captureButton = new System.Windows.Forms.Button();
            this.uploadButton = new System.Windows.Forms.Button();
            this.saveButton = new System.Windows.Forms.Button();
            this.textField = new System.Windows.Forms.Label();
            this.linkField = new System.Windows.Forms.LinkLabel();
            this.preview = new System.Windows.Forms.PictureBox();
            this.hotkeyLabel = new System.Windows.Forms.Label();
            this.hotkeyBoxOne = new System.Windows.Forms.ComboBox();
            this.hotkeyBoxTwo = new System.Windows.Forms.ComboBox();
            this.hotkeyBoxThree = new System.Windows.Forms.ComboBox();
            this.uploadAfterCapture = new System.Windows.Forms.CheckBox();
            this.autoResize = new System.Windows.Forms.CheckBox();
            this.buttonApply = new System.Windows.Forms.Button();
            // 
            // trayIcon
            // 
            this.trayIcon.Text = "Screenshot";
            this.trayIcon.Visible = true;
            // 
            // saveDialog
            // 
            this.saveDialog.Filter = "PNG|*.png|JPEG|*.jpg";
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabCapture);
            this.tabControl.Controls.Add(this.tabSettings);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // tabCapture
            // 
            this.tabCapture.Controls.Add(this.captureButton);
            this.tabCapture.Controls.Add(this.uploadButton);
            this.tabCapture.Controls.Add(this.saveButton);
            this.tabCapture.Controls.Add(this.textField);
            this.tabCapture.Controls.Add(this.linkField);
            this.tabCapture.Controls.Add(this.preview);
            this.tabCapture.Text = "Capture";
            // 
            // tabSettings
            // 
            this.tabSettings.Controls.Add(this.hotkeyLabel);
            this.tabSettings.Controls.Add(this.hotkeyBoxOne);
            this.tabSettings.Controls.Add(this.hotkeyBoxTwo);
            this.tabSettings.Controls.Add(this.hotkeyBoxThree);
            this.tabSettings.Controls.Add(this.uploadAfterCapture);
            this.tabSettings.Controls.Add(this.autoResize);
            this.tabSettings.Controls.Add(this.buttonApply);
            this.tabSettings.Text = "Settings";
            // 
            // captureButton
            // 
            this.captureButton.Location = new System.Drawing.Point(8, 8);
            this.captureButton.Text = "Capture";
            // 
            // uploadButton
            // 
            this.uploadButton.Location = new System.Drawing.Point(88, 8);
            this.uploadButton.Text = "Upload";
            // 
            // saveButton
            // 
            this.saveButton.Location = new System.Drawing.Point(168, 8);
            this.saveButton.Text = "Save";
            // 
            // textField
            // 
            this.textField.AutoSize = true;
            this.textField.Location = new System.Drawing.Point(256, 13);
            // 
            // linkField
            // 
            this.linkField.AutoSize = true;
            this.linkField.Location = new System.Drawing.Point(256, 13);
            // 
            // preview
            // 
            this.preview.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.preview.Location = new System.Drawing.Point(8, 40);
            this.preview.Size = new System.Drawing.Size(536, 284);
            // 
            // hotkeyLabel
            // 
            this.hotkeyLabel.AutoSize = true;
            this.hotkeyLabel.Location = new System.Drawing.Point(8, 12);
            this.hotkeyLabel.Text = "Hotkey";
            // 
            // hotkeyBoxOne
            // 
            this.hotkeyBoxOne.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.hotkeyBoxOne.Location = new System.Drawing.Point(64, 8);
            this.hotkeyBoxOne.Width = 80;
            // 
            // hotkeyBoxTwo
            // 
            this.hotkeyBoxTwo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.hotkeyBoxTwo.Location = new System.Drawing.Point(152, 8);
            this.hotkeyBoxTwo.Width = 80;
            // 
            // hotkeyBoxThree
            // 
            this.hotkeyBoxThree.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.hotkeyBoxThree.Location = new System.Drawing.Point(240, 8);
            this.hotkeyBoxThree.Width = 48;
            // 
            // uploadAfterCapture
            // 
            this.uploadAfterCapture.AutoSize = true;
            this.uploadAfterCapture.Location = new System.Drawing.Point(8, 40);
            this.uploadAfterCapture.Text = "Upload after capture";
            // 
            // autoResize
            // 
            this.autoResize.AutoSize = true;
            this.autoResize.Location = new System.Drawing.Point(8, 64);
            this.autoResize.Text = "Fit the capture to the window";
            // 
            // buttonApply
            // 
            this.buttonApply.Location = new System.Drawing.Point(8, 92);
            this.buttonApply.Text = "Apply";
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(560, 360);
            this.Controls.Add(this.tabControl);
            this.Text = "Screenshot";
        }

        private System.Windows.Forms.NotifyIcon trayIcon;
        private System.Windows.Forms.SaveFileDialog saveDialog;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabCapture;
        private System.Windows.Forms.TabPage tabSettings;
        private System.Windows.Forms.Button captureButton;
        private System.Windows.Forms.Button uploadButton;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Label textField;
        private System.Windows.Forms.LinkLabel linkField;
        private System.Windows.Forms.PictureBox preview;
        private System.Windows.Forms.Label hotkeyLabel;
        public System.Windows.Forms.ComboBox hotkeyBoxOne;
        public System.Windows.Forms.ComboBox hotkeyBoxTwo;
        public System.Windows.Forms.ComboBox hotkeyBoxThree;
        public System.Windows.Forms.CheckBox uploadAfterCapture;
        public System.Windows.Forms.CheckBox autoResize;
        public System.Windows.Forms.Button buttonApply;
    }
}
