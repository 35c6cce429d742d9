/*
 * Runs the real program once for the whole test run and drives it as a user would. The static
 * constructor of App gives it a fresh working folder, a fixed screen size and its own thread, then
 * waits for the main window. Run marshals every control access onto that thread, WaitFor polls,
 * and xdotool supplies real mouse and key input. Since all tests share one program and one config
 * file, each test first calls Apply, and parallel runs are switched off.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WindowsFormsApplication1
{
    /// <summary>
    /// Программа, запущенная один раз так же, как её запускает пользователь; тесты водят её через её же элементы
    /// </summary>
    static class App
    {
        public static readonly string StartConfig;

        static App()
        {
            // A unique folder becomes the working directory, so config.xml starts absent and is
            // written fresh by the program at startup.
            string folder = Path.Combine(Path.GetTempPath(), "screenshot-tests-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "icon.ico"), Path.Combine(folder, "icon.ico"));
            Environment.CurrentDirectory = folder;
            // Defines a 1024 by 768 monitor at the origin, fixing the screen bounds that the
            // capture clipping test relies on.
            Process.Start("xrandr", "--setmonitor A 1024/0x768/0+0+0 none").WaitForExit();
            // Main is private and static, so it is found by reflection; the thread is STA as
            // Windows Forms and the clipboard require, and background so it does not keep the test
            // process alive.
            Thread main = new Thread(() => typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
            main.SetApartmentState(ApartmentState.STA);
            main.IsBackground = true;
            main.Start();
            // Run uses Invoke, which needs the form's handle, so the handle is checked before
            // Visible is asked for.
            WaitFor(() => Program.mainForm != null && Program.mainForm.IsHandleCreated && Run(() => Program.mainForm.Visible));
            StartConfig = File.ReadAllText("config.xml");
        }

        public static T Run<T>(Func<T> f)
        {
            // Controls may only be touched from the thread that owns them, so Invoke runs the
            // delegate there and passes its result back.
            return (T)Program.mainForm.Invoke(f);
        }

        public static void Run(Action a)
        {
            Program.mainForm.Invoke(a);
        }

        public static void WaitFor(Func<bool> condition)
        {
            // Polls up to 100 times at 100 ms, about 10 seconds; the check after the loop turns a
            // timeout into a failed assertion.
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(condition());
        }

        public static void XDoTool(string args)
        {
            Process.Start("xdotool", args).WaitForExit();
        }

        public static void WaitForCaptureAndDo(string xdotool)
        {
            WaitFor(() => Run(() => Program.selectionArea.Visible));
            // The pause gives the selection form time to appear and be activated before input is
            // sent to it.
            Thread.Sleep(300);
            XDoTool(xdotool);
            // Finish leaves exactly this state after both a completed and a cancelled selection.
            WaitFor(() => Run(() => Program.mainForm.Visible && !Program.selectionArea.Visible));
        }

        public static Bitmap Capture(Rectangle r)
        {
            Run(() => Program.mainForm.GetCaptureButton().PerformClick());
            // Right is Left plus Width, so a drag from (650, 350) to (750, 400) selects 100 by 50
            // pixels.
            WaitForCaptureAndDo(string.Format("mousemove {0} {1} mousedown 1 mousemove {2} {3} mouseup 1", r.Left, r.Top, r.Right, r.Bottom));
            return Program.mainForm.capture;
        }

        public static string Hotkey()
        {
            return Run(() => Program.mainForm.hotkeyBoxOne.Text + " " + Program.mainForm.hotkeyBoxTwo.Text + " " + Program.mainForm.hotkeyBoxThree.Text);
        }

        public static void Apply(int one, int two, char key, bool upload, bool resize)
        {
            Run(() =>
            {
                MainForm f = Program.mainForm;
                // Index 0 of each modifier box means no modifier; the key box is set by its
                // character item.
                f.GetTabControl().SelectedIndex = 1;
                f.hotkeyBoxOne.SelectedIndex = one;
                f.hotkeyBoxTwo.SelectedIndex = two;
                f.hotkeyBoxThree.SelectedItem = key;
                f.uploadAfterCapture.Checked = upload;
                f.autoResize.Checked = resize;
                f.buttonApply.PerformClick();
                f.GetTabControl().SelectedIndex = 0;
            });
        }
    }

    public class ProgramTests
    {
        [Fact]
        public void StartShowsTheMainWindowAndWritesTheDefaultConfig()
        {
            Assert.True(App.Run(() => Program.mainForm.Visible && Program.mainForm.GetTrayIcon().Icon != null));
            // Elements run upload after capture, fit to window, first modifier, second modifier,
            // key, as the Apply test confirms, so the defaults are no upload, no fitting and a
            // bare A.
            Assert.Equal(new[] { "False", "False", "None", "None", "A" }, XElement.Parse(App.StartConfig).Elements().Select(e => e.Value));
        }

        [Fact]
        public void CaptureTakesTheDraggedRectangleOfTheScreen()
        {
            App.Apply(0, 0, 'A', false, false);
            Form marker = App.Run(() =>
            {
                // A solid red window around the dragged area makes the captured pixels
                // predictable: the drag lies inside its 600 to 800 by 300 to 500 bounds.
                Form f = new Form { BackColor = Color.Red, FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(600, 300, 200, 200) };
                f.Show();
                return f;
            });
            try
            {
                Thread.Sleep(500);
                Bitmap capture = App.Capture(new Rectangle(650, 350, 100, 50));
                Assert.Equal(new Size(100, 50), capture.Size);
                Assert.Equal(Color.Red.ToArgb(), capture.GetPixel(0, 0).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), capture.GetPixel(99, 49).ToArgb());
                Assert.Equal(Program.BitmapTypeSize(capture), App.Run(() => Program.mainForm.GetTextField().Text));
                // The 1024-pixel screen clips a drag from x 1000 to 1100 to 24 pixels, while the
                // height of 30 stays whole.
                Assert.Equal(new Size(24, 30), App.Capture(new Rectangle(1000, 10, 100, 30)).Size);
            }
            finally
            {
                App.Run(() => marker.Close());
            }
        }

        [Fact]
        public void HotkeyStartsACaptureAndEscapeOrAClickWithoutDragCancelsIt()
        {
            App.Apply(0, 0, 'A', false, false);
            Bitmap before = Program.mainForm.capture;
            App.XDoTool("key a");
            App.WaitForCaptureAndDo("key Escape");
            App.XDoTool("key a");
            // A click without a drag is an empty selection and cancels as well, so capture must
            // still be the same object.
            App.WaitForCaptureAndDo("mousemove 100 100 click 1");
            Assert.Same(before, Program.mainForm.capture);
        }

        [Fact]
        public void SettingsUploadAfterCaptureAndFitTheCapture()
        {
            App.Apply(0, 0, 'A', true, true);
            // With upload after capture on, ShowCapture starts the upload itself, and the link
            // appearing proves it.
            App.Capture(new Rectangle(10, 10, 30, 30));
            App.WaitFor(() => App.Run(() => Program.mainForm.GetLinkField().Visible));
            // The preview box is private, so it is read by reflection.
            PictureBox preview = (PictureBox)typeof(MainForm).GetField("preview", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Program.mainForm);
            Assert.Equal(PictureBoxSizeMode.Zoom, App.Run(() => preview.SizeMode));
        }

        [Fact]
        public void UploadShowsTheLinkAndCopiesItAndTheServerHoldsTheImage()
        {
            App.Apply(0, 0, 'A', false, false);
            Bitmap capture = App.Capture(new Rectangle(10, 10, 30, 30));
            App.Run(() => Program.mainForm.GetUploadButton().PerformClick());
            App.WaitFor(() => App.Run(() => Program.mainForm.GetLinkField().Visible));
            string link = App.Run(() => Program.mainForm.GetLinkField().Text);
            Assert.Matches(@"^http://screenshots\.example/s/\d+\.png$", link);
            Assert.Equal(link, App.Run(() => Clipboard.GetText()));
            MemoryStream sent = new MemoryStream();
            capture.Save(sent, ImageFormat.Png);
            // The server must return exactly the bytes of the capture encoded as PNG here.
            Assert.Equal(sent.ToArray(), new WebClient().DownloadData(link));
        }

        [Fact]
        public void UploadErrorShowsErrorAndGivesTheButtonsBackWhenTheMessageIsClosed()
        {
            App.Apply(0, 0, 'A', false, false);
            App.Capture(new Rectangle(10, 10, 30, 30));
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            // A local proxy address makes the upload fail; the old proxy is restored in finally so
            // later tests can upload.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
            try
            {
                App.Run(() => Program.mainForm.GetUploadButton().PerformClick());
                App.WaitFor(() => App.Run(() => Program.mainForm.GetTextField().Text) == "Error");
                // While the error message is open the upload button stays disabled; Return in the
                // window titled Error closes it and gives the buttons back.
                Assert.False(App.Run(() => Program.mainForm.GetUploadButton().Enabled));
                App.XDoTool("search --sync --name ^Error$ windowfocus --sync key Return");
                App.WaitFor(() => App.Run(() => Program.mainForm.GetUploadButton().Enabled && Program.mainForm.GetCaptureButton().Enabled));
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
            }
            // A disposed bitmap cannot be encoded, which drives SendFile into the same error path
            // without a network fault.
            Bitmap unsaved = new Bitmap(1, 1);
            unsaved.Dispose();
            Program.SendFile(unsaved);
            App.XDoTool("search --sync --name ^Error$ windowfocus --sync key Return");
            App.WaitFor(() => App.Run(() => Program.mainForm.GetUploadButton().Enabled));
        }

        [Fact]
        public void SaveWritesTheCaptureInTheChosenFormat()
        {
            App.Apply(0, 0, 'A', false, false);
            Bitmap capture = App.Capture(new Rectangle(10, 10, 30, 20));
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            foreach (ImageFormat format in new[] { ImageFormat.Png, ImageFormat.Jpeg })
            {
                string file = Path.Combine(folder, format == ImageFormat.Png ? "saved.png" : "saved.jpg");
                App.Run(() =>
                {
                    Program.mainForm.GetSaveDialog().FileName = file;
                    Program.mainForm.GetSaveDialog().FilterIndex = format == ImageFormat.Png ? 1 : 2;
                    // BeginInvoke queues the click so the modal dialog does not block this Invoke;
                    // xdotool then confirms it with the preset file name.
                    Program.mainForm.BeginInvoke(new Action(Program.mainForm.GetSaveButton().PerformClick));
                });
                App.XDoTool("search --sync --name \"^Save As$\" windowactivate --sync key Return");
                App.WaitFor(() => App.Run(() => File.Exists(file)));
                using (Image saved = Image.FromFile(file))
                {
                    // The file's format id, not its extension, proves the chosen filter was
                    // honoured.
                    Assert.Equal(format.Guid, saved.RawFormat.Guid);
                    Assert.Equal(capture.Size, saved.Size);
                }
            }
        }

        [Fact]
        public void ApplyStoresTheSettingsWithADigitKeyReloadsThemAndRegistersTheHotkey()
        {
            // Box indexes 2 and 3 map through ModKeyIndex to Control and Shift.
            App.Apply(2, 3, '5', false, true);
            Assert.Equal(new[] { "False", "True", "Control", "Shift", "5" }, XElement.Load("config.xml").Elements().Select(e => e.Value));
            // Reloading the written file checks that the settings survive a round trip.
            App.Run(() => { Program.config = XElement.Load("config.xml"); Program.LoadConfig(); });
            Assert.Equal("Control Shift 5", App.Hotkey());
            App.XDoTool("key ctrl+shift+5");
            App.WaitForCaptureAndDo("key Escape");
        }

        [Fact]
        public void LeavingSettingsWithoutApplyDropsTheChangeAndNoFirstModifierClearsTheSecond()
        {
            App.Apply(1, 2, 'B', false, false);
            App.Run(() =>
            {
                MainForm f = Program.mainForm;
                f.GetTabControl().SelectedIndex = 1;
                // Clearing the first modifier must reset the second at once.
                f.hotkeyBoxOne.SelectedIndex = 0;
                Assert.Equal(0, f.hotkeyBoxTwo.SelectedIndex);
                Assert.False(f.hotkeyBoxTwo.Enabled);
                f.hotkeyBoxThree.SelectedItem = 'Z';
                f.GetTabControl().SelectedIndex = 0;
            });
            // Leaving the tab without Apply must bring back the saved Alt, Control and B.
            Assert.Equal("Alt Control B", App.Hotkey());
        }

        [Fact]
        public void MinimizeHidesTheWindowAndTheTrayIconBringsItBack()
        {
            // как кнопка свёртывания в заголовке окна; повторяется, пока openbox не примет окно
            App.WaitFor(() =>
            {
                App.XDoTool("search --name ^Screenshot$ windowminimize");
                return !App.Run(() => Program.mainForm.Visible);
            });
            // Raises the tray icon's DoubleClick through its non-public OnDoubleClick, the event a
            // user's double-click fires.
            App.Run(() => typeof(NotifyIcon).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Program.mainForm.GetTrayIcon(), new object[] { EventArgs.Empty }));
            App.WaitFor(() => App.Run(() => Program.mainForm.Visible && Program.mainForm.WindowState == FormWindowState.Normal));
        }
    }
}
