/*
 * Turns system-wide hotkeys into a KeyPressed event: RegisterHotKey binds a key combination to
 * this control's own window under a new id, Windows posts WM_HOTKEY to that window, and WndProc
 * unpacks the message into KeyPressedEventArgs. The ModKeys value is passed to Win32 unchanged as
 * the modifier mask and read back unchanged from lParam. ModKeyIndex maps a combo-box index i
 * above 0 to ModKeyIndex[i - 1], so index 2 means Control and index 3 means Shift.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    /// <summary>
    /// Глобальная горячая клавиша: регистрируется для своего скрытого окна, нажатие приходит как WM_HOTKEY.
    /// Окно - Control, а не NativeWindow: под Mono NativeWindow.DestroyHandle падает с InvalidCastException
    /// </summary>
    public sealed class KeyboardHook : Control
    {
        private const int WM_HOTKEY = 0x0312;

        [DllImport("user32.dll")]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll")]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        private int currentId = 0;

        public event EventHandler<KeyPressedEventArgs> KeyPressed;

        public KeyboardHook()
        {
            // The handle is created at once, so hotkeys have a window to be posted to without the
            // control being shown.
            CreateHandle();
        }

        /// <summary>
        /// Регистрация горячей клавиши
        /// </summary>
        public void RegisterHotKey(ModKeys modifier, Keys key)
        {
            // Ids run 1, 2, 3 and so on, which is the range Dispose walks back down.
            RegisterHotKey(Handle, ++currentId, (uint)modifier, (uint)key);
        }

        protected override void WndProc(ref Message m)
        {
            // в lParam: младшее слово - модификаторы, старшее - клавиша
            if (m.Msg == WM_HOTKEY && KeyPressed != null)
            {
                int lParam = (int)m.LParam;
                KeyPressed(this, new KeyPressedEventArgs((ModKeys)(lParam & 0xFFFF), (Keys)((lParam >> 16) & 0xFFFF)));
            }
            base.WndProc(ref m);
        }

        protected override void Dispose(bool disposing)
        {
            for (int i = currentId; i > 0; i--)
            {
                UnregisterHotKey(Handle, i);
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Данные о нажатой горячей клавише
    /// </summary>
    public class KeyPressedEventArgs : EventArgs
    {
        // Модификаторы в порядке выпадающих списков (после "None")
        public static readonly ModKeys[] ModKeyIndex = { ModKeys.Alt, ModKeys.Control, ModKeys.Shift, ModKeys.Win };

        public ModKeys Modifier { get; private set; }
        public Keys Key { get; private set; }

        public KeyPressedEventArgs(ModKeys modifier, Keys key)
        {
            Modifier = modifier;
            Key = key;
        }
    }
}
