/*
 * A form that shows one button per virtual desktop in a grid and switches to a desktop when its
 * button is clicked. Buttons come from the controller's desktop array and are placed by the
 * configured column and row counts, and the current desktop's button is highlighted. The
 * controller's VirtualDesktopChanged event only recolours the buttons, while ConfigurationChanged
 * rebuilds them. On closing, the form writes its location and size back to the configuration and
 * saves it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SharpDesktop
{
    public class Pager : Form
    {
        #region Members

        private Configuration _config;
        private VirtualDesktopController _controller;

        #endregion Members

        #region Constructors

        public Pager(Configuration config, VirtualDesktopController controller)
        {
            // _config is set before Size and Location, because changing the size raises layout and
            // OnLayout reads _config.
            _config = config;
            _controller = controller;

            // A tool window, so that the watcher leaves it off every desktop
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            // With a Manual start position, the saved location is used as given instead of being
            // chosen by Windows Forms.
            this.StartPosition = FormStartPosition.Manual;
            this.Location = _config.PagerLocation;
            this.Size = _config.PagerSize;
            this.Text = "SharpDesktop";

            _controller.VirtualDesktopChanged += new EventHandler(_controller_VirtualDesktopChanged);
            _controller.ConfigurationChanged += new EventHandler(_controller_ConfigurationChanged);

            CreateButtons();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Buttons are added in the order of the desktop array, so control i stands for desktop i,
        /// and OnLayout places it by that index.
        /// </summary>
        private void CreateButtons()
        {
            this.Controls.Clear();

            foreach (VirtualDesktop vd in _controller.GetVirtualDesktopArray())
            {
                Button button = new Button();
                button.Tag = vd;
                // With ShowNames on but an empty name, the button falls back to the number from
                // GetDesktopNumber. The pager test expects the second button to read "2".
                if (_config.ShowNames && vd.VirtualDesktopName != "")
                {
                    button.Text = vd.VirtualDesktopName;
                }
                else
                {
                    button.Text = _controller.GetDesktopNumber(vd).ToString();
                }
                button.Click += new EventHandler(button_Click);
                this.Controls.Add(button);
            }

            // Lays out the new buttons at once rather than on the next resize, and then colours
            // them for the current desktop.
            this.PerformLayout();
            MarkCurrentDesktop();
        }

        private void MarkCurrentDesktop()
        {
            // Tags are compared by reference, so only the button holding the controller's current
            // VirtualDesktop instance is highlighted.
            foreach (Control button in this.Controls)
            {
                button.BackColor = button.Tag == _controller.CurrentVirtualDesktop ? SystemColors.Highlight : SystemColors.Control;
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            // XLayout columns by YLayout rows over the client area
            int width = this.ClientSize.Width / _config.XLayout;
            // Integer division. With a client area of 100 by 200 and a 1 by 4 layout, each button
            // is 100 by 50. A layout count of zero throws DivideByZeroException.
            int height = this.ClientSize.Height / _config.YLayout;

            for (int i = 0; i < this.Controls.Count; i++)
            {
                // Column is i % XLayout and row is i / XLayout. With XLayout 2, button 3 goes to
                // column 1, row 1. Buttons beyond XLayout times YLayout fall below the client
                // area.
                this.Controls[i].SetBounds((i % _config.XLayout) * width, (i / _config.XLayout) * height, width, height);
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // This runs before base.OnFormClosing, so the save happens before any FormClosing
            // handler, even one that then cancels the close.
            _config.PagerLocation = this.Location;
            _config.PagerSize = this.Size;
            _config.SaveChanges();

            base.OnFormClosing(e);
        }

        #endregion Methods

        #region EventHandlers

        void button_Click(object sender, EventArgs e)
        {
            // Tag holds the VirtualDesktop set in CreateButtons.
            _controller.ShowVirtualDesktop((VirtualDesktop)((Control)sender).Tag);
        }

        void _controller_VirtualDesktopChanged(object sender, EventArgs e)
        {
            MarkCurrentDesktop();
        }

        void _controller_ConfigurationChanged(object sender, EventArgs e)
        {
            CreateButtons();
        }

        #endregion EventHandlers
    }
}
