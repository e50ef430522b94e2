// Stand-in for the IDE that loads the package (a host program, not rebuilt): opens the old-style
// project files named on its command line as the projects of one solution, runs the package's
// "convert reports" command in them and prints the projects it leaves.

#region Using directives

using System;
using System.ComponentModel.Design;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Microsoft.Win32;

using DataDynamics.ActiveReports.Package;

#endregion

namespace VisualStudio
{
    /// <summary>
    /// The IDE's UI service (IUIService): shows dialogs modally.
    /// </summary>
    public class UIService : Automation
    {
        public UIService() : base(typeof(IUIService))
        {
        }

        public virtual DialogResult ShowDialog(Form form)
        {
            return form.ShowDialog();
        }
    }

    public class Program
    {
        /// <summary>
        /// Records the report runtime's folder as its installer would.
        /// </summary>
        public static void RecordInstallPath()
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Data Dynamics\\ActiveReports for .Net 3.0");
            key.SetValue("InstallPath", Path.GetDirectoryName(typeof(DataDynamics.ActiveReports.ActiveReport3).Assembly.Location));
            key.Close();
        }

        /// <summary>
        /// Starts the package with the IDE's services and runs its "convert reports" command.
        /// </summary>
        public static void RunCommand(Dte dte, UIService uiService)
        {
            ServiceContainer services = new ServiceContainer();
            services.AddService(typeof(EnvDTE.DTE), dte.GetTransparentProxy());
            services.AddService(typeof(IUIService), uiService.GetTransparentProxy());
            new ARVSPackage(services).OnConvertReports(null, EventArgs.Empty);
        }

        [STAThread]
        static void Main(string[] args)
        {
            RecordInstallPath();
            Dte dte = new Dte(args);
            RunCommand(dte, new UIService());

            foreach (Project project in dte.Projects)
            {
                Console.WriteLine("Project " + project.FileName);
                Console.WriteLine("  Items:");
                PrintItems(project.Items, "    ");
                Console.WriteLine("  References:");
                foreach (Reference reference in project.ReferenceList.List)
                {
                    Console.WriteLine("    " + reference.Name + (reference.Path == null ? "" : " (" + reference.Path + ")"));
                }
            }
        }

        private static void PrintItems(ProjectItems items, string indent)
        {
            foreach (ProjectItem item in items.List)
            {
                Console.WriteLine(indent + Path.GetFileName(item.FileName) + " (" + item.FileName + ")");
                PrintItems(item.Items, indent + "  ");
            }
        }
    }
}
