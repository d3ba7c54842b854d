// The stand-in Excel program: opens the workbook given on its command line, connects the add-in module found beside it
// as Excel connects a registered add-in, shows its window with the add-in's task pane and a Name Box, and saves the
// workbook when the window closes.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Windows.Forms;
using AddinExpress.MSO;

namespace Microsoft.Office.Interop.Excel {
    public class ExcelWindow : Form {
        public ExcelWindow(Application application, ADXAddinModule addinModule) {
            Text = "Microsoft Excel";
            ClientSize = new Size(900, 600);
            var nameBox = new TextBox { Dock = DockStyle.Top };
            nameBox.KeyDown += (sender, e) => {
                if (e.KeyCode != Keys.Enter)
                    return;
                try {
                    application.get_Range(nameBox.Text).Select();
                } catch (Exception) {
                    SystemSounds.Beep.Play();
                }
            };
            application.SheetSelectionChange += (sheet, target) => nameBox.Text = target.Worksheet.Name + "!" + target.Address.Replace("$", "");
            Controls.Add(nameBox);
            application.window = this;
            addinModule.Connect(application, this);
            FormClosed += (sender, e) => application.Save();
        }

        [STAThread]
        public static void Main(string[] args) {
            var addinModule = (from file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll")
                               from type in ExportedTypes(file)
                               where type.IsSubclassOf(typeof(ADXAddinModule))
                               select (ADXAddinModule)Activator.CreateInstance(type)).First();
            System.Windows.Forms.Application.Run(new ExcelWindow(new Application(Path.GetFullPath(args[0])), addinModule));
        }

        private static Type[] ExportedTypes(string file) {
            try {
                return Assembly.LoadFrom(file).GetExportedTypes();
            } catch (Exception) {
                return new Type[0];
            }
        }
    }
}
