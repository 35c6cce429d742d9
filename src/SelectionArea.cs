/*
 * Lets the user drag a rectangle over a frozen snapshot of the screen and cuts that part out.
 * Mouse down fixes one corner, moving with the left button held rebuilds and repaints the
 * rectangle, and mouse up crops the snapshot held by Program.backgroundArea; every ending goes
 * through Finish.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    /// <summary>
    /// Форма выделения рабочей области: лежит над BackgroundForm, пользователь тянет мышью прямоугольник
    /// </summary>
    public class SelectionArea : BackgroundForm
    {
        private Point start;
        private Rectangle selection = Rectangle.Empty;

        public SelectionArea()
        {
            DoubleBuffered = true;
            Cursor = Cursors.Cross;
        }

        // Focus() формы под Mono не даёт ей клавиатуру: Escape должен сюда доходить
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                BeginInvoke(new Action(Activate));
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            start = e.Location;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Min and max make any drag direction work: start (100, 80) and pointer (40, 120)
                // give a 60 by 40 rectangle at (40, 80).
                selection = Rectangle.FromLTRB(Math.Min(start.X, e.X), Math.Min(start.Y, e.Y), Math.Max(start.X, e.X), Math.Max(start.Y, e.Y));
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            OnMouseMove(e); // прямоугольник до точки отпускания
            Bitmap screen = (Bitmap)Program.backgroundArea.BackgroundImage;
            // Clipping keeps Clone inside the bitmap; on a 1024-pixel-wide screen a drag from x
            // 1000 to 1100 keeps 24 pixels.
            selection.Intersect(new Rectangle(Point.Empty, screen.Size));
            // A click without a drag gives zero size and counts as a cancel.
            Finish(selection.Width == 0 || selection.Height == 0 ? null : screen.Clone(selection, screen.PixelFormat));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Finish(null);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.DrawImage(Program.backgroundArea.BackgroundImage, 0, 0);
            e.Graphics.DrawRectangle(Pens.Red, selection);
        }

        /// <summary>
        /// Скрывает обе формы и возвращает главное окно; null - выделение отменено
        /// </summary>
        private void Finish(Bitmap b)
        {
            Visible = false;
            Program.backgroundArea.Visible = false;
            // Cleared so the next session does not paint the old outline.
            selection = Rectangle.Empty;
            Program.mainForm.ShowCapture(b);
        }
    }
}
