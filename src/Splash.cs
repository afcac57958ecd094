/*
 * A borderless, centred 400×200 window shows logo.gif stretched to fit, and closes itself on the
 * first tick of a two-second timer.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PrineTra
{
    /// <summary>
    /// 启动画面：显示logo.gif，约两秒后自己关闭
    /// </summary>
    internal class Splash : Form
    {
        private System.Windows.Forms.Timer timer;

        public Splash()
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ShowInTaskbar = false;
            this.ClientSize = new Size(400, 200);
            // Image.FromFile throws if logo.gif is missing beside the executable, so construction
            // fails.
            this.BackgroundImage = Image.FromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logo.gif"));
            this.BackgroundImageLayout = ImageLayout.Stretch;

            timer = new System.Windows.Forms.Timer();
            timer.Interval = 2000;
            timer.Tick += new EventHandler(this.timer_Tick);
            timer.Start();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Stopping first keeps the timer from ticking again after the close.
            timer.Stop();
            this.Close();
        }
    }
}
