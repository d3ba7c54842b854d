// Stand-in for Add-in Express (AddinExpress.MSO, AddinExpress.XL): the add-in module that the host application
// connects, and the Excel task panes that it creates and docks at the right of the host's window.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AddinExpress.XL;

namespace AddinExpress.MSO {
    public class ADXAddinModule : Component {
        internal readonly List<ADXExcelTaskPanesManager> taskPanesManagers = new List<ADXExcelTaskPanesManager>();
        public object HostApplication { get; private set; }
        public event EventHandler AddinInitialize;

        // What the host does on start: hands the module its application, then shows the task panes the module declares.
        public void Connect(object hostApplication, Control hostWindow) {
            HostApplication = hostApplication;
            AddinInitialize?.Invoke(this, EventArgs.Empty);
            foreach (ADXExcelTaskPanesManager manager in taskPanesManagers) {
                foreach (ADXExcelTaskPanesCollectionItem item in manager.Items) {
                    var pane = (ADXExcelTaskPane)Activator.CreateInstance(GetType().Assembly.GetType(item.TaskPaneClassName));
                    pane.AddinModule = this;
                    pane.Item = item;
                    item.TaskPaneInstances.Add(pane);
                    pane.DockIn(hostWindow);
                }
            }
        }
    }

    public class ADXPostMessageReceivedEventArgs : EventArgs {
        public IntPtr WParam { get; set; }
        public IntPtr LParam { get; set; }
    }
}

namespace AddinExpress.XL {
    using AddinExpress.MSO;

    public class ADXExcelTaskPanesManager : Component {
        public ADXExcelTaskPanesManager(ADXAddinModule addinModule) {
            addinModule.taskPanesManagers.Add(this);
        }
        public List<ADXExcelTaskPanesCollectionItem> Items { get; } = new List<ADXExcelTaskPanesCollectionItem>();
    }

    public class ADXExcelTaskPanesCollectionItem {
        public string TaskPaneClassName { get; set; }
        public List<ADXExcelTaskPane> TaskPaneInstances { get; } = new List<ADXExcelTaskPane>();
    }

    public class ADXExcelTaskPane : Form {
        public class ADXSplitterMoveEventArgs : EventArgs {
            public Size NewRegionSize { get; set; }
            public bool Cancel { get; set; }
        }

        public ADXAddinModule AddinModule { get; internal set; }
        public ADXExcelTaskPanesCollectionItem Item { get; internal set; }
        public event EventHandler<ADXPostMessageReceivedEventArgs> ADXPostMessageReceived;
        public event EventHandler<ADXSplitterMoveEventArgs> ADXSplitterMove;

        // Raises ADXPostMessageReceived once the messages queued before it are handled.
        public void ADXPostMessage(IntPtr wParam, IntPtr lParam) {
            BeginInvoke((Action)(() => ADXPostMessageReceived?.Invoke(this, new ADXPostMessageReceivedEventArgs { WParam = wParam, LParam = lParam })));
        }

        internal void DockIn(Control window) {
            TopLevel = false;
            FormBorderStyle = FormBorderStyle.None;
            Dock = DockStyle.Right;
            var splitter = new Splitter { Dock = DockStyle.Right };
            int width = Width;
            bool cancel = false;
            splitter.SplitterMoving += (sender, e) => {
                var args = new ADXSplitterMoveEventArgs { NewRegionSize = new Size(window.ClientSize.Width - e.SplitX - splitter.Width, Height) };
                ADXSplitterMove?.Invoke(this, args);
                width = Width;
                cancel = args.Cancel;
            };
            splitter.SplitterMoved += (sender, e) => {
                if (cancel)
                    Width = width;
            };
            window.Controls.Add(splitter);
            window.Controls.Add(this);
            Show();
        }

        // Excel activates a docked pane when the focus enters it.
        protected override void OnEnter(EventArgs e) {
            base.OnEnter(e);
            OnActivated(e);
        }

        protected override void OnLeave(EventArgs e) {
            base.OnLeave(e);
            OnDeactivate(e);
        }
    }
}
