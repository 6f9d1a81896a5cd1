/*
 * Provides a form that stays out of the taskbar and hosts a tray NotifyIcon. Its context menu has
 * one "Beenden" item, which raises CloseEvent. The form exposes balloon notifications, the tray
 * tooltip and the tray icon. NotifyIconHelper sets the tooltip text through NotifyIcon's private
 * members by reflection, cutting long text instead of passing it to the public setter.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ValreRix.Desktop
{
    public class TrayForm : Form
    {
        public TrayForm()
        {
            InitializeComponent();
            InitTray();
        }

        /// <summary>
        /// A public delegate field raised by the tray menu item; whoever assigns it decides how the
        /// program shuts down.
        /// </summary>
        public EventHandler CloseEvent;

        /// <summary>
        /// The timeout is in milliseconds; title and icon are optional.
        /// </summary>
        public void ShowNotification(string text, string title = null, int timeout = 3000, ToolTipIcon icon = ToolTipIcon.None)
        {
            notifyIcon.ShowBalloonTip(timeout, title, text, icon);
        }

        /// <summary>
        /// Initializes the tray notification icon.
        /// </summary>
        private void InitTray()
        {
            // Must run after InitializeComponent, which creates contextMenuStrip and notifyIcon.
            contextMenuStrip.Items.Add(new ToolStripMenuItem("Beenden", null, (sender, e) => CloseEvent?.Invoke(this, EventArgs.Empty)));
            notifyIcon.ContextMenuStrip = contextMenuStrip;
        }

        public string NotifyToolTip
        {
            get => notifyIcon.Text;
            // Goes through the helper so long tooltip text is truncated instead of being rejected.
            set => notifyIcon.SetNotifyIconText(value);
        }

        public Icon NotifyIcon
        {
            get => notifyIcon.Icon;
            set => notifyIcon.Icon = value;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container owns notifyIcon and contextMenuStrip, so disposing it also
            // disposes them.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrayForm));
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.SuspendLayout();
            // 
            // notifyIcon
            // 
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Visible = true;
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(61, 4);
            // 
            // TrayForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "TrayForm";
            this.ShowInTaskbar = false;
            this.Text = "ValreRix Desktop Tray";
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components;
        private NotifyIcon notifyIcon;
        private ContextMenuStrip contextMenuStrip;
    }

    public static class NotifyIconHelper
    {
        /// <summary>
        /// Writes the private text field by reflection, so the public Text setter and its length
        /// check are skipped.
        /// </summary>
        public static void SetNotifyIconText(this NotifyIcon ni, string text)
        {
            // Text longer than 128 characters is cut to 128; for example, 200 characters become
            // the first 128, and exactly 128 stays unchanged.
            if (text.Length >= 128)
            {
                text = text.Substring(0, 128);
            }

            var t = typeof(NotifyIcon);
            const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
            t.GetField("text", hidden).SetValue(ni, text);
            // Refreshes the shown icon only when NotifyIcon's private added flag says it is
            // currently in the tray.
            if ((bool)t.GetField("added", hidden).GetValue(ni))
            {
                t.GetMethod("UpdateIcon", hidden).Invoke(ni, new object[] { true });
            }
        }
    }
}
