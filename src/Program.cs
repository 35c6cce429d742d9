/*
 * Runs a tray screenshot tool: Main wires MainForm's events, fills the hotkey lists, then loads
 * config.xml or creates it before starting the message loop. LoadConfig and SaveConfig move
 * settings between the XML element, the form's controls and a global KeyboardHook, and every save
 * ends in a reload so the hotkey is registered again. ShowSelectionArea copies the primary screen
 * into a bitmap and shows it behind the selection form. SendFile encodes a bitmap and posts it
 * from a worker thread. The SetStatus, SetLink, SetClipboardText and EnableControlButtons helpers
 * re-invoke themselves through mainForm.Invoke when called off the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Net;
using System.IO;
using System.Threading;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Imaging;

namespace WindowsFormsApplication1
{
    static class Program
    {

        /// <summary>
        /// Measured in kilobytes, because both callers compare it against the stream length divided
        /// by 1024.
        /// </summary>
        public const int PNG_MAXIMUM_SIZE = 150;
        /// <summary>
        /// These fields are shared global state; Main creates the forms once, and every helper
        /// below assumes mainForm already exists.
        /// </summary>
        public static MainForm mainForm;
        public static SelectionArea selectionArea;
        public static BackgroundForm backgroundArea;
        /// <summary>
        /// Stays null until config.xml is loaded or SaveConfig builds a new root, so LoadConfig
        /// must not run before one of those.
        /// </summary>
        public static XElement config;
        /// <summary>
        /// Null until the first LoadConfig; each later call disposes it and creates a replacement.
        /// </summary>
        public static KeyboardHook hook = null;
        public static bool uploadAfterCapture = false;
        public static bool autoResize = true;

        /// <summary>
        /// ShowSelectionArea uses these Win32 device-context imports to copy the desktop into a
        /// managed bitmap.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, ExactSpelling = true)]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll", ExactSpelling = true)]
        public static extern IntPtr BitBlt(IntPtr hDestDC, int x, int y, int nWidth, int nHeight, IntPtr hSrcDC, int xSrc, int ySrc, int dwRop);

        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();

        
        /// <summary>
        /// Точка входа в приложение
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Загрузка главной формы
            mainForm = new MainForm();
            // Both icons are read from files relative to the working directory; the tray gets the
            // 16x16 size.
            mainForm.Icon = new Icon("icon.ico");
            mainForm.GetTrayIcon().Icon = new Icon("icon.ico", 16, 16);

            // Регистрация событий на различные объекты формы

            mainForm.SizeChanged += new EventHandler(mainForm.EvResize);
            mainForm.GetTrayIcon().DoubleClick += new EventHandler(mainForm.EvDoubleClick);
            mainForm.GetCaptureButton().Click += new EventHandler(mainForm.EvCaptureClick);
            mainForm.GetUploadButton().Click += new EventHandler(mainForm.EvUploadClick);
            mainForm.GetSaveButton().Click += new EventHandler(mainForm.EvSaveClick);
            mainForm.GetLinkField().LinkClicked += new LinkLabelLinkClickedEventHandler(mainForm.EvLinkClick);
            mainForm.GetSaveDialog().FileOk += new CancelEventHandler(mainForm.EvSaveOk);
            // Apply saves and thereby re-registers the hotkey, because SaveConfig ends by calling
            // LoadConfig.
            mainForm.buttonApply.Click += (Object sender, EventArgs ea) => 
            {
                SaveConfig();
            };
            // Returning to the first tab reloads the stored settings, so unsaved edits in the
            // combo boxes are replaced by the file's values.
            mainForm.GetTabControl().SelectedIndexChanged += (Object sender, EventArgs ea) =>
            {
                if (mainForm.GetTabControl().SelectedIndex == 0)
                {
                    LoadConfig();
                }
            };
            // The second modifier only matters when a first one is chosen, which matches
            // SaveConfig and LoadConfig ignoring box two whenever box one is None.
            mainForm.hotkeyBoxOne.SelectedIndexChanged += (Object sender, EventArgs ea) =>
            {
                mainForm.hotkeyBoxTwo.Enabled = mainForm.hotkeyBoxOne.SelectedIndex != 0;
            };

            // Создание формы выделения рабочей области
            selectionArea = new SelectionArea();
            backgroundArea = new BackgroundForm();

            // Заполнение выпадающих списков

            mainForm.hotkeyBoxOne.Items.Add("None");
            mainForm.hotkeyBoxOne.Items.Add("Alt");
            mainForm.hotkeyBoxOne.Items.Add("Control");
            mainForm.hotkeyBoxOne.Items.Add("Shift");
            mainForm.hotkeyBoxOne.Items.Add("Win");

            mainForm.hotkeyBoxTwo.Items.Add("None");
            mainForm.hotkeyBoxTwo.Items.Add("Alt");
            mainForm.hotkeyBoxTwo.Items.Add("Control");
            mainForm.hotkeyBoxTwo.Items.Add("Shift");
            mainForm.hotkeyBoxTwo.Items.Add("Win");

            // Casting the codes to char gives the capital letters A to Z, and the next loop adds
            // the digits 0 to 9, so every entry is one character.
            for (int i = 65; i < 91; i++)
            {
                mainForm.hotkeyBoxThree.Items.Add((char)i);
            }

            for (int i = 48; i < 58; i++)
            {
                mainForm.hotkeyBoxThree.Items.Add((char)i);
            }

            // Changing from no selection to 0 already fires the handler added above, which
            // disables hotkeyBoxTwo at startup.
            mainForm.hotkeyBoxOne.SelectedIndex = 0;
            mainForm.hotkeyBoxTwo.SelectedIndex = 0;
            mainForm.hotkeyBoxThree.SelectedIndex = 0;

            // This is attached after the defaults are set, so the default selections do not raise
            // EvSelectedIndexChanged.
            mainForm.hotkeyBoxOne.SelectedIndexChanged += new EventHandler(mainForm.EvSelectedIndexChanged);
            
            #region Загрузка конфига
            Notify("Program has started");
            // On first run, SaveConfig writes the defaults currently in the controls (None, None,
            // first letter) and then loads them.
            if (!File.Exists("config.xml"))
            {
                Notify("Config is missing!");
                SaveConfig();
            }
            else
            {
                // Загрузка файла конфигурации
                config = XElement.Load("config.xml");

                LoadConfig();
            }
            #endregion

            Application.Run(mainForm);
        }

        /// <summary>
        /// Загружает значение из файла конфигурации в выпадающий список
        /// </summary>
        /// <param name="obj"> Выпадающий список </param>
        /// <param name="name"> Имя элемента в конфигурации </param>
        private static void LoadToComboBox(ComboBox obj, string name)
        {
            // A missing element selects index 1 and not the None entry at 0.
            if (config.Element(name) == null)
            {
                obj.SelectedIndex = 1;
                return;
            }
            string value = config.Element(name).Value;
            // A linear scan that compares each item's ToString with the stored text and stops with
            // i at the first match, e.g. "Shift" gives 3 in the modifier lists.
            IEnumerator enumerator = obj.Items.GetEnumerator();
            int i = 0;
            while (enumerator.MoveNext())
            {
                if (value.Equals(enumerator.Current.ToString()))
                {
                    break;
                }
                else
                {
                    ++i;
                }
            }
            enumerator.Reset();
            obj.SelectedIndex = i;
        }

        /// <summary>
        /// Загрузка конфигурации и настройка состояния программы в соответствии с ней
        /// </summary>
        public static void LoadConfig()
        {
            LoadToComboBox(mainForm.hotkeyBoxOne, "hotkeyOne");
            LoadToComboBox(mainForm.hotkeyBoxTwo, "hotkeyTwo");
            LoadToComboBox(mainForm.hotkeyBoxThree, "hotkeyThree");
            
            // Anything other than an element whose text is exactly "True", which is what
            // bool.ToString writes, counts as false.
            uploadAfterCapture = ((config.Element("uploadAfterCapture") != null) && (config.Element("uploadAfterCapture").Value.Equals("True")));
            autoResize = ((config.Element("autoResize") != null) && (config.Element("autoResize").Value.Equals("True")));

            mainForm.uploadAfterCapture.Checked = uploadAfterCapture;
            mainForm.autoResize.Checked = autoResize;

            // Parsing ignores case, and the names stored by SaveConfig are the ModKeys names, so
            // they parse back directly.
            ModKeys mk1 = (ModKeys)Enum.Parse(typeof(ModKeys), config.Element("hotkeyOne").Value, true);
            ModKeys mk2 = (ModKeys)Enum.Parse(typeof(ModKeys), config.Element("hotkeyTwo").Value, true);
            // The stored character's code is used directly as the Keys value, so 'A' becomes
            // Keys.A.
            Keys k = (Keys)config.Element("hotkeyThree").Value[0];

            ModKeys mk = ModKeys.None;

            // The modifiers are combined as flags only when the first is set; for example Alt and
            // Shift give 0x0001 | 0x0004 = 0x0005.
            if (mk1 != ModKeys.None)
            {
                mk = mk1;
                if (mk2 != ModKeys.None)
                {
                    mk |= mk2;
                }
            }
            
            // Disposing the old hook first keeps repeated loads from stacking handlers and
            // registrations.
            if (hook != null)
                hook.Dispose();

            hook = new KeyboardHook();
            hook.KeyPressed += new EventHandler<KeyPressedEventArgs>(mainForm.EvKeyUp);
            
            hook.RegisterHotKey(mk, k);
        }

        /// <summary>
        /// Сохранение конфигурации без лишних телодвижений + автоматически загружает настройки после сохранения
        /// </summary>
        public static void SaveConfig()
        {
            // Only the first save without config.xml reaches this, creating an empty root that the
            // steps below fill.
            if (config == null)
            {
                config = new XElement("config");
            }

            ModKeys mk1 = ModKeys.None;
            ModKeys mk2 = ModKeys.None;
            // Index 0 is None, so the remaining indices shift by one into ModKeyIndex; the second
            // box is read only when the first is set.
            if (mainForm.hotkeyBoxOne.SelectedIndex != 0)
            {
                mk1 = KeyPressedEventArgs.ModKeyIndex[mainForm.hotkeyBoxOne.SelectedIndex - 1];

                if (mainForm.hotkeyBoxTwo.SelectedIndex != 0)
                {
                    mk2 = KeyPressedEventArgs.ModKeyIndex[mainForm.hotkeyBoxTwo.SelectedIndex - 1];
                }
            }

            // Only the first character of the selected item is kept, which is the whole item for
            // the single-character entries.
            Keys k = (Keys)mainForm.hotkeyBoxThree.SelectedItem.ToString()[0];

            // These two flags are updated in place if they exist or appended otherwise; the hotkey
            // elements use SetElementValue, which does both in one call.
            if (config.Element("uploadAfterCapture") != null)
            {
                config.Element("uploadAfterCapture").Value = mainForm.uploadAfterCapture.Checked.ToString();
            }
            else
            {
                config.Add(new XElement("uploadAfterCapture", mainForm.uploadAfterCapture.Checked.ToString()));
            }

            if (config.Element("autoResize") != null)
            {
                config.Element("autoResize").Value = mainForm.autoResize.Checked.ToString();
            }
            else
            {
                config.Add(new XElement("autoResize", mainForm.autoResize.Checked.ToString()));
            }
            
            config.SetElementValue("hotkeyOne", Enum.GetName(typeof(ModKeys), mk1));
            config.SetElementValue("hotkeyTwo", Enum.GetName(typeof(ModKeys), mk2));
            config.SetElementValue("hotkeyThree", (char)k);

            config.Save("config.xml");

            // Reloading re-reads the values just written and rebuilds the hook, so the new hotkey
            // takes effect at once.
            LoadConfig();
        }

        /// <summary>
        /// Builds a size label for the format SendFile would upload: PNG unless the PNG is at least
        /// 150 KB, then JPEG, so a 200 KB PNG that becomes a 45.3 KB JPEG yields "JPG, 45 kb".
        /// </summary>
        internal static string BitmapTypeSize(Bitmap b)
        {
            string type = "PNG, ";
            MemoryStream ms = new MemoryStream();
            b.Save(ms, ImageFormat.Png);
            double size = ms.Length / 1024.0;
            if (size >= PNG_MAXIMUM_SIZE)
            {
                ms.Dispose();
                ms.Close();
                ms = new MemoryStream();
                b.Save(ms, ImageFormat.Jpeg);
                size = ms.Length / 1024.0;
                type = "JPG, ";
            }
            ms.Dispose();
            ms.Close();
            // Math.Round with no mode rounds halves to even, so 12.5 shows as 12.
            type += Math.Round(size) + " kb";
            return type;
        }

        /// <summary>
        /// Функция загрузки картинки на сервер
        /// </summary>
        /// <param name="b"> Битмап который требуется загрузить </param>
        [STAThread]
        public static void SendFile(Bitmap b)
        {
            // The encode and upload run on a new thread so the form keeps responding; UI changes
            // go through the Invoke-marshalling helpers below.
            Thread t = new Thread(delegate()
            {
                try
                {
                    Notify("Uploading...");
                    SetStatus("Uploading...");
                    // The capture and upload buttons stay disabled until either the success path
                    // or the catch block re-enables them.
                    EnableControlButtons(false);

                    // Конвертирование картинки в архив PNG

                    byte[] data;
                    MemoryStream ms = new MemoryStream();
                    b.Save(ms, ImageFormat.Png);

                    double size = ms.Length / 1024.0;
                    // The same 150 KB threshold as BitmapTypeSize, so the format shown by that
                    // label is the format actually sent.
                    if (size >= PNG_MAXIMUM_SIZE)
                    {
                        ms.Dispose();
                        ms.Close();

                        ms = new MemoryStream();
                        b.Save(ms, ImageFormat.Jpeg);
                    }

                    data = ms.ToArray();
                    ms.Dispose();
                    ms.Close();

                    // Отправление картинки

                    WebClient wc = new WebClient();
                    wc.Headers.Add("Content-Type", "binary/octet-stream");

                    // The raw image bytes are the POST body, and the response body is read as
                    // UTF-8 and appended to the base address to form the link.
                    byte[] returnValue = wc.UploadData("http://screenshots.example/scr.php", "POST", data);
                    string result = Encoding.UTF8.GetString(returnValue, 0, returnValue.Length);

                    // The same link goes to the clipboard, the balloon tip and the link label.
                    SetClipboardText("http://screenshots.example/s/" + result);
                    Notify("Link has been saved to clipboard\nhttp://screenshots.example/s/" + result);
                    SetLink("http://screenshots.example/s/" + result);

                    EnableControlButtons(true);
                }
                catch (Exception e)
                {
                    // Any failure during encoding or upload ends here and shows the exception text
                    // in a message box.
                    SetStatus("Error");
                    MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    EnableControlButtons(true);
                }
            });
            t.Start();
        }

        /// <summary>
        /// Функция отображения формы выделения рабочей области
        /// </summary>
        public static void ShowSelectionArea()
        {
            // The thread waits 125 ms before copying the screen and again before showing the
            // forms.
            Thread.Sleep(125);

            // Only the primary screen's size is captured, starting from the desktop DC's origin.
            int sw = Screen.PrimaryScreen.Bounds.Width;
            int sh = Screen.PrimaryScreen.Bounds.Height;
            Bitmap bmp = new Bitmap(sw, sh);
            Graphics screenshot = Graphics.FromImage(bmp);
            IntPtr hdcSrc = GetDC(GetDesktopWindow());
            IntPtr hdcDest = screenshot.GetHdc();
            BitBlt(hdcDest, 0, 0, sw, sh, hdcSrc, 0, 0, 0x00CC0020);
            // Both device contexts are released, and the Graphics disposed, before the bitmap is
            // handed to the background form.
            ReleaseDC(GetDesktopWindow(), hdcSrc);
            screenshot.ReleaseHdc(hdcDest);
            screenshot.Dispose();
            
            Thread.Sleep(125);
            // The previous capture is disposed before being replaced, so only the latest
            // screenshot is kept.
            if (backgroundArea.BackgroundImage != null)
                backgroundArea.BackgroundImage.Dispose();
            backgroundArea.BackgroundImage = bmp;
            // The background form is shown first and the selection form after it, and the
            // selection form takes focus.
            backgroundArea.Visible = true;
            selectionArea.Visible = true;
            selectionArea.Focus();
        }

        /// <summary>
        /// Функция отправки уведомления в трей
        /// </summary>
        /// <param name="data">текст уведомления</param>
        public static void Notify(String data)
        {
            // The icon is hidden and shown again before the balloon; 200 is the timeout in
            // milliseconds passed to ShowBalloonTip.
            mainForm.GetTrayIcon().Visible = false;
            mainForm.GetTrayIcon().Visible = true;
            mainForm.GetTrayIcon().ShowBalloonTip(200, "Notify", data, ToolTipIcon.Info);
        }

        /// <summary>
        /// Функция записи данных в статусное окно
        /// </summary>
        /// <param name="data">текст который требуется записать</param>
        public static void SetStatus(String data)
        {
            // проверка, возможно ли прямое обращение к элементам?
            if (mainForm.GetTextField().InvokeRequired)
            {
                SetTextCallback d = new SetTextCallback(SetStatus);
                mainForm.Invoke(d, new object[] { data });
            }
            else
            {
                // The status text and the link label replace each other, and SetLink does the
                // reverse.
                mainForm.GetTextField().Visible = true;
                mainForm.GetTextField().Text = data;
                mainForm.GetLinkField().Visible = false;
            }
        }

        /// <summary>
        /// Функция записи данных в объект ссылки в окне программы
        /// </summary>
        /// <param name="data"> Ссылка которую требуется записать </param>
        public static void SetLink(String data)
        {
            // проверка, возможно ли прямое обращение к элементам?
            if (mainForm.GetLinkField().InvokeRequired)
            {
                SetTextCallback d = new SetTextCallback(SetLink);
                mainForm.Invoke(d, new object[] { data });
            }
            else
            {
                mainForm.GetLinkField().Visible = true;
                mainForm.GetLinkField().Text = data;
                // The first link's LinkData carries the address for the LinkClicked handler, and
                // the visited state is reset for each new link.
                mainForm.GetLinkField().Links[0].LinkData = data;
                mainForm.GetLinkField().LinkVisited = false;
                mainForm.GetTextField().Visible = false;
            }
        }

        /// <summary>
        /// Функция записи ссылки в системный буфер
        /// </summary>
        /// <param name="data"> Текст который требуется записать </param>
        public static void SetClipboardText(String data)
        {
            // проверка, возможно ли прямое обращение к элементам?
            if (mainForm.GetTextField().InvokeRequired)
            {
                // Clipboard calls must run on an STA thread, so calls from the upload thread are
                // marshalled to the UI thread, which Main marks STAThread.
                SetTextCallback d = new SetTextCallback(SetClipboardText);
                mainForm.Invoke(d, new object[] { data });
                return;
            }
            Clipboard.SetText(data);
        }

        /// <summary>
        /// Функция блокировки / разблокировки основных кнопок
        /// </summary>
        /// <param name="enable">если true, то кнопки разблокируются</param>
        public static void EnableControlButtons(bool enable)
        {
            // проверка, возможно ли прямое обращение к элементам?
            if (mainForm.GetUploadButton().InvokeRequired)
            {
                EnableControlButtonsCallback d = new EnableControlButtonsCallback(EnableControlButtons);
                mainForm.Invoke(d, new object[] { enable });
                return;
            }
            // Only capture and upload are toggled; the save button stays as it was.
            mainForm.GetCaptureButton().Enabled = enable;
            mainForm.GetUploadButton().Enabled = enable;
        }


        // Объявляем делегаты. Функции должны соответствовать им
        delegate void EnableControlButtonsCallback(bool enable);
        /// <summary>
        /// The delegate signatures match the helpers that pass themselves to Invoke with one
        /// argument array.
        /// </summary>
        delegate void SetTextCallback(String text);

    }

    /// <summary>
    /// The values are single bits, so modifiers combine with | as LoadConfig does, and None (0)
    /// means no modifier.
    /// </summary>
    [Flags]
    public enum ModKeys : uint
    {
        None = 0x0000,
        Alt = 0x0001,
        Control = 0x0002,
        Shift = 0x0004,
        Win = 0x0008
    }
}
