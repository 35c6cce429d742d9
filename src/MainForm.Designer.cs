using System.Drawing;
using System.Windows.Forms;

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
            this.trayIcon = new NotifyIcon(this.components);
            this.saveDialog = new SaveFileDialog();
            this.tabControl = new TabControl();
            this.tabCapture = new TabPage();
            this.tabSettings = new TabPage();
            this.captureButton = new Button();
            this.uploadButton = new Button();
            this.saveButton = new Button();
            this.textField = new Label();
            this.linkField = new LinkLabel();
            this.preview = new PictureBox();
            this.hotkeyLabel = new Label();
            this.hotkeyBoxOne = new ComboBox();
            this.hotkeyBoxTwo = new ComboBox();
            this.hotkeyBoxThree = new ComboBox();
            this.uploadAfterCapture = new CheckBox();
            this.autoResize = new CheckBox();
            this.buttonApply = new Button();
            this.trayIcon.Text = "Screenshot";
            this.trayIcon.Visible = true;
            this.saveDialog.Filter = "PNG|*.png|JPEG|*.jpg";
            this.tabControl.Controls.Add(this.tabCapture);
            this.tabControl.Controls.Add(this.tabSettings);
            this.tabControl.Dock = DockStyle.Fill;
            this.tabCapture.Controls.Add(this.captureButton);
            this.tabCapture.Controls.Add(this.uploadButton);
            this.tabCapture.Controls.Add(this.saveButton);
            this.tabCapture.Controls.Add(this.textField);
            this.tabCapture.Controls.Add(this.linkField);
            this.tabCapture.Controls.Add(this.preview);
            this.tabCapture.Text = "Capture";
            this.tabSettings.Controls.Add(this.hotkeyLabel);
            this.tabSettings.Controls.Add(this.hotkeyBoxOne);
            this.tabSettings.Controls.Add(this.hotkeyBoxTwo);
            this.tabSettings.Controls.Add(this.hotkeyBoxThree);
            this.tabSettings.Controls.Add(this.uploadAfterCapture);
            this.tabSettings.Controls.Add(this.autoResize);
            this.tabSettings.Controls.Add(this.buttonApply);
            this.tabSettings.Text = "Settings";
            this.captureButton.Location = new Point(8, 8);
            this.captureButton.Text = "Capture";
            this.uploadButton.Location = new Point(88, 8);
            this.uploadButton.Text = "Upload";
            this.saveButton.Location = new Point(168, 8);
            this.saveButton.Text = "Save";
            this.textField.AutoSize = true;
            this.textField.Location = new Point(256, 13);
            this.linkField.AutoSize = true;
            this.linkField.Location = new Point(256, 13);
            this.preview.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.preview.Location = new Point(8, 40);
            this.preview.Size = new Size(536, 284);
            this.hotkeyLabel.AutoSize = true;
            this.hotkeyLabel.Location = new Point(8, 12);
            this.hotkeyLabel.Text = "Hotkey";
            this.hotkeyBoxOne.DropDownStyle = ComboBoxStyle.DropDownList;
            this.hotkeyBoxOne.Location = new Point(64, 8);
            this.hotkeyBoxOne.Width = 80;
            this.hotkeyBoxTwo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.hotkeyBoxTwo.Location = new Point(152, 8);
            this.hotkeyBoxTwo.Width = 80;
            this.hotkeyBoxThree.DropDownStyle = ComboBoxStyle.DropDownList;
            this.hotkeyBoxThree.Location = new Point(240, 8);
            this.hotkeyBoxThree.Width = 48;
            this.uploadAfterCapture.AutoSize = true;
            this.uploadAfterCapture.Location = new Point(8, 40);
            this.uploadAfterCapture.Text = "Upload after capture";
            this.autoResize.AutoSize = true;
            this.autoResize.Location = new Point(8, 64);
            this.autoResize.Text = "Fit the capture to the window";
            this.buttonApply.Location = new Point(8, 92);
            this.buttonApply.Text = "Apply";
            this.ClientSize = new Size(560, 360);
            this.Controls.Add(this.tabControl);
            this.Text = "Screenshot";
        }

        private NotifyIcon trayIcon;
        private SaveFileDialog saveDialog;
        private TabControl tabControl;
        private TabPage tabCapture;
        private TabPage tabSettings;
        private Button captureButton;
        private Button uploadButton;
        private Button saveButton;
        private Label textField;
        private LinkLabel linkField;
        private PictureBox preview;
        private Label hotkeyLabel;
        public ComboBox hotkeyBoxOne;
        public ComboBox hotkeyBoxTwo;
        public ComboBox hotkeyBoxThree;
        public CheckBox uploadAfterCapture;
        public CheckBox autoResize;
        public Button buttonApply;
    }
}
