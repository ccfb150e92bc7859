using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Client.MirGraphics;

namespace Client.MirControls
{
    public class MirControl : IDisposable
    {
        /// <summary>
        /// The control the mouse was pressed on, and the one under the mouse.
        /// </summary>
        public static MirControl ActiveControl, MouseControl;

        public readonly List<MirControl> Controls = new List<MirControl>();
        private MirControl _parent;

        public Point Location;
        public bool Visible = true, Enabled = true, NotControl, Movable, Sort, Border;
        public Color ForeColour = Color.White, BorderColour = Color.Black;

        public event EventHandler Click, BeforeDraw;

        public MirControl Parent
        {
            get { return _parent; }
            set
            {
                _parent?.Controls.Remove(this);
                _parent = value;
                _parent?.Controls.Add(this);
            }
        }

        public virtual Size Size { get; set; }
        public virtual string Hint { get; set; }

        public Point DisplayLocation => Parent == null ? Location
            : new Point(Parent.DisplayLocation.X + Location.X, Parent.DisplayLocation.Y + Location.Y);

        public virtual void Show()
        {
            Visible = true;
        }

        public virtual void Hide()
        {
            Visible = false;
        }

        /// <summary>
        /// Rejoining the parent puts the control last among its siblings: drawn last, hit first.
        /// </summary>
        public void BringToFront()
        {
            Parent = Parent;
        }

        /// <summary>
        /// Every frame draws anew, so a change shows on the next frame without marking anything.
        /// </summary>
        public void Redraw()
        {
        }

        /// <summary>
        /// BeforeDraw runs even while the control is hidden; then the control and its children draw.
        /// </summary>
        public virtual void Draw()
        {
            BeforeDraw?.Invoke(this, EventArgs.Empty);
            if (!Visible) return;

            DrawControl();
            if (Border)
                using (Pen pen = new Pen(BorderColour))
                    DXManager.Graphics.DrawRectangle(pen, new Rectangle(DisplayLocation, Size));

            for (int i = 0; i < Controls.Count; i++)
                Controls[i].Draw();
        }

        protected virtual void DrawControl()
        {
        }

        /// <summary>
        /// The topmost visible control under the point that takes the mouse.
        /// </summary>
        public MirControl ControlAt(Point point)
        {
            if (!Visible) return null;
            for (int i = Controls.Count - 1; i >= 0; i--)
            {
                MirControl control = Controls[i].ControlAt(point);
                if (control != null) return control;
            }
            return !NotControl && new Rectangle(DisplayLocation, Size).Contains(point) ? this : null;
        }

        public virtual void OnClick(MouseEventArgs e)
        {
            if (Enabled && e.Button == MouseButtons.Left)
                Click?.Invoke(this, e);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing) Parent = null;
        }
    }
}
