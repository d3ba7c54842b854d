using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;

namespace AddinExpress.AddIns.Templates {
    // A task pane's frame: a bar with About, Help, Support and the logo, above the pane's own controls.
    public class TaskPaneTemplate : UserControl {
        public BarManager addinBarManager;
        private BarButtonItem barHelp;

        public TaskPaneTemplate() {
            addinBarManager = new BarManager { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
            // The click target is passed as a lambda so the event is read when the button is
            // clicked. Handlers added after construction, as the designer adds them, are then
            // still called. Passing the event itself would capture its empty value here.
            AddItem("About", () => AdxAboutClick);
            barHelp = AddItem("Help", () => AdxHelpClick);
            AddItem("Support", () => AdxSupportClick);
            AddItem("Show Entire Row", () => AdxLogoClick).Alignment = ToolStripItemAlignment.Right;
            // Docking runs in reverse order of addition, so the bar added last takes its top strip
            // first and the fill panel gets the rest. Swapping these two lets the panel cover the
            // bar.
            Controls.Add(InnerPanel);
            Controls.Add(addinBarManager);
        }

        public event EventHandler AdxAboutClick;
        public event EventHandler AdxHelpClick;
        public event EventHandler AdxSupportClick;
        public event EventHandler AdxLogoClick;

        public Panel InnerPanel { get; } = new Panel { Dock = DockStyle.Fill };

        public BarItemVisibility ShowHelpButton {
            get { return barHelp.Visibility; }
            set { barHelp.Visibility = value; }
        }

        private BarButtonItem AddItem(string caption, Func<EventHandler> click) {
            var item = new BarButtonItem { Text = caption };
            // With no subscriber the click does nothing; the sender handlers see is the template,
            // not the bar item.
            item.Click += (sender, e) => click()?.Invoke(this, e);
            addinBarManager.Items.Add(item);
            return item;
        }
    }

    public class RegistratorInfo {
        public RegistratorInfo(string productName, string supportEmail, string uninstallFeedbackUrl, string websiteUrl, string productVersion, string helpFilePath) {
            ProductName = productName;
            SupportEmail = supportEmail;
            UninstallFeedbackUrl = uninstallFeedbackUrl;
            WebsiteUrl = websiteUrl;
            ProductVersion = productVersion;
            HelpFilePath = helpFilePath;
        }

        public string ProductName { get; }
        public string SupportEmail { get; }
        public string UninstallFeedbackUrl { get; }
        public string WebsiteUrl { get; }
        public string ProductVersion { get; }
        public string HelpFilePath { get; }
    }

    public class aboutForm : Form {
        public aboutForm(RegistratorInfo info) {
            Text = "About " + info.ProductName;
            ClientSize = new Size(320, 130);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            // Top-docked controls added later sit higher, so from the top the form shows the
            // label, the website link, then the support link, with OK at the bottom.
            Controls.Add(new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK });
            // Shows just the address of a mailto link, e.g. "mailto:name@host?subject=s" gives
            // "name@host", while clicking opens the full mailto.
            AddLink("Support: " + info.SupportEmail.Split('?')[0].Replace("mailto:", ""), info.SupportEmail);
            AddLink(info.WebsiteUrl, info.WebsiteUrl);
            Controls.Add(new Label { Text = info.ProductName + Environment.NewLine + "Version " + info.ProductVersion, Dock = DockStyle.Top, Height = 50 });
        }

        public aboutForm(RegistratorInfo info, Control centerInControl) : this(info) {
            StartPosition = FormStartPosition.Manual;
            Rectangle bounds = centerInControl.RectangleToScreen(centerInControl.ClientRectangle);
            // Centres on the control in screen coordinates: a 400×300 control at (100,100) and a
            // 340×170 form give (130,165).
            Location = new Point(bounds.X + (bounds.Width - Width) / 2, bounds.Y + (bounds.Height - Height) / 2);
        }

        private void AddLink(string text, string target) {
            var link = new LinkLabel { Text = text, Dock = DockStyle.Top };
            link.LinkClicked += (sender, e) => Process.Start(target);
            Controls.Add(link);
        }
    }
}
