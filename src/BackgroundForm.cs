/*
 * Makes a borderless, topmost window that covers exactly the primary screen and stays off the
 * taskbar, so a snapshot drawn in it looks like the desktop.
 */
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    /// <summary>
    /// Полноэкранная форма поверх всех окон: показывает снимок всего экрана (BackgroundImage)
    /// </summary>
    public class BackgroundForm : Form
    {
        public BackgroundForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Bounds = Screen.PrimaryScreen.Bounds;
            ShowInTaskbar = false;
            TopMost = true;
        }
    }
}
