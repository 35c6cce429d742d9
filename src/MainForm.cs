/*
 * Runs the main window's side of a capture: the Ev* handlers answer the buttons, the hotkey, the
 * tray icon and the settings boxes, and the work itself goes through Program. A capture hides this
 * window and opens the selection area, which later calls ShowCapture. A non-null result is kept in
 * capture, previewed, measured in the status text and uploaded when that setting is on. Upload and
 * Save act only on the kept capture.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    public partial class MainForm : Form
    {
        // Последний снимок экрана
        public Bitmap capture = null;

        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// These getters expose the designer's private controls to Program and the tests.
        /// </summary>
        public NotifyIcon GetTrayIcon() { return trayIcon; }
        public Button GetCaptureButton() { return captureButton; }
        public Button GetUploadButton() { return uploadButton; }
        public Button GetSaveButton() { return saveButton; }
        public LinkLabel GetLinkField() { return linkField; }
        public Label GetTextField() { return textField; }
        public SaveFileDialog GetSaveDialog() { return saveDialog; }
        public TabControl GetTabControl() { return tabControl; }

        /// <summary>
        /// Возврат окна после выделения области; null - выделение отменено
        /// </summary>
        public void ShowCapture(Bitmap b)
        {
            Show();
            // A cancelled selection only brings the window back and keeps the previous capture.
            if (b == null)
            {
                return;
            }
            capture = b;
            preview.Image = b;
            // Zoom scales the image to fit the box; Normal shows it at full size from the top-left
            // corner.
            preview.SizeMode = Program.autoResize ? PictureBoxSizeMode.Zoom : PictureBoxSizeMode.Normal;
            // Tab 0 is Capture, so the new preview is in view.
            tabControl.SelectedIndex = 0;
            Program.SetStatus(Program.BitmapTypeSize(b));
            if (Program.uploadAfterCapture)
            {
                Program.SendFile(b);
            }
        }

        public void EvCaptureClick(object sender, EventArgs e)
        {
            Hide();
            Application.DoEvents(); // окно должно скрыться до снимка экрана
            Program.ShowSelectionArea();
        }

        public void EvKeyUp(object sender, KeyPressedEventArgs e)
        {
            EvCaptureClick(sender, e);
        }

        public void EvUploadClick(object sender, EventArgs e)
        {
            if (capture != null)
            {
                Program.SendFile(capture);
            }
        }

        public void EvSaveClick(object sender, EventArgs e)
        {
            if (capture != null)
            {
                saveDialog.ShowDialog();
            }
        }

        public void EvSaveOk(object sender, CancelEventArgs e)
        {
            // FilterIndex counts from 1 through the filter string, so 1 saves PNG and 2 saves
            // JPEG.
            capture.Save(saveDialog.FileName, saveDialog.FilterIndex == 1 ? ImageFormat.Png : ImageFormat.Jpeg);
        }

        public void EvLinkClick(object sender, LinkLabelLinkClickedEventArgs e)
        {
            linkField.LinkVisited = true;
            Process.Start(e.Link.LinkData.ToString());
        }

        // Сворачивание в трей
        public void EvResize(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Minimized)
            {
                Hide();
            }
        }

        public void EvDoubleClick(object sender, EventArgs e)
        {
            // под Mono Show свёрнутого окна сразу вызывает SizeChanged, и EvResize снова скрыл бы его
            SizeChanged -= EvResize;
            Show();
            SizeChanged += EvResize;
            // Setting the state after Show brings the window back from minimized to its normal
            // size.
            WindowState = FormWindowState.Normal;
            Activate();
        }

        // Без первого модификатора второй сбрасывается, как его сохранит SaveConfig
        public void EvSelectedIndexChanged(object sender, EventArgs e)
        {
            if (hotkeyBoxOne.SelectedIndex == 0)
            {
                hotkeyBoxTwo.SelectedIndex = 0;
            }
        }
    }
}
