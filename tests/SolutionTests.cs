/*
 * Tests the report conversion command end to end. Each test writes a small project with report
 * code files and layouts to a fresh temporary folder, opens it in a Dte, and runs the command
 * through a UI service that clicks OK or Cancel by itself. The test then compares a flattened text
 * of the project's items and references, and checks the files left on disk.
 */
#region Using directives

using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

using VisualStudio;
using Xunit;

#endregion

// Windows Forms under Mono takes one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The job "convert the reports of the open solution", from the package's start class in the
    /// stand-in IDE.
    /// </summary>
    public class SolutionTests
    {
        /// <summary>
        /// Presses OK or Cancel as soon as the dialog shows.
        /// </summary>
        class PressingUIService : UIService
        {
            /// <summary>
            /// Chooses which button the dialog gets: true clicks AcceptButton, false clicks
            /// CancelButton.
            /// </summary>
            private bool ok;

            public PressingUIService(bool ok)
            {
                this.ok = ok;
            }

            public override DialogResult ShowDialog(Form form)
            {
                // The handler is attached before the blocking ShowDialog call, so the click runs
                // once the form is visible inside its modal loop, and ShowDialog can return
                // without user input.
                form.Shown += delegate { (ok ? form.AcceptButton : form.CancelButton).PerformClick(); };
                return form.ShowDialog();
            }
        }

        /// <summary>
        /// Two code files depend on their layouts, rptInv sits in the Reports subfolder, and
        /// rptNew.rpx has no code file, so the command must generate one.
        /// </summary>
        const string Project =
            "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\r\n" +
            "  <PropertyGroup>\r\n    <RootNamespace>Sales</RootNamespace>\r\n  </PropertyGroup>\r\n" +
            "  <ItemGroup>\r\n    <Reference Include=\"System\" />\r\n" +
            "    <Reference Include=\"ActiveReports, Version=4.2.1.1238, Culture=neutral\" />\r\n" +
            "    <Reference Include=\"ActiveReports.Viewer, Version=4.2.1.1238, Culture=neutral\" />\r\n  </ItemGroup>\r\n" +
            "  <ItemGroup>\r\n    <Compile Include=\"rptSales.cs\">\r\n      <DependentUpon>rptSales.rpx</DependentUpon>\r\n    </Compile>\r\n" +
            "    <Compile Include=\"Reports\\rptInv.cs\">\r\n      <DependentUpon>rptInv.rpx</DependentUpon>\r\n    </Compile>\r\n" +
            "    <EmbeddedResource Include=\"rptSales.rpx\" />\r\n    <EmbeddedResource Include=\"Reports\\rptInv.rpx\" />\r\n" +
            "    <EmbeddedResource Include=\"rptNew.rpx\" />\r\n  </ItemGroup>\r\n</Project>\r\n";

        /// <summary>
        /// Writes the project and its reports to a new folder, runs the command on it and returns the folder.
        /// </summary>
        static string Convert(bool ok, out Dte dte)
        {
            // The "N" format gives 32 hex digits with no hyphens, and each call gets a new folder,
            // so the two tests never see each other's files.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // Creating the Reports subfolder also creates the folder above it.
            Directory.CreateDirectory(Path.Combine(folder, "Reports"));
            File.WriteAllText(Path.Combine(folder, "Sales.csproj"), Project);
            File.WriteAllText(Path.Combine(folder, "rptSales.cs"), GoMisterDTests.CSharpReport("ActiveReport"));
            // Same report source as rptSales.cs with the class name replaced.
            File.WriteAllText(Path.Combine(folder, "Reports/rptInv.cs"), GoMisterDTests.CSharpReport("ActiveReport").Replace("rptSales", "rptInv"));
            foreach (string rpx in new string[] { "rptSales.rpx", "Reports/rptInv.rpx", "rptNew.rpx" })
            {
                File.WriteAllText(Path.Combine(folder, rpx), GoMisterDTests.Rpx);
            }

            VisualStudio.Program.RecordInstallPath();
            // The Dte is built from the project path written above, so the command sees the items
            // and references declared in Project.
            dte = new Dte(new string[] { Path.Combine(folder, "Sales.csproj") });
            VisualStudio.Program.RunCommand(dte, new PressingUIService(ok));
            return folder;
        }

        /// <summary>
        /// The project's items as "name(children)" and its references as "name path".
        /// </summary>
        static string Describe(Dte dte)
        {
            VisualStudio.Project project = (VisualStudio.Project)dte.Projects[0];
            string text = Items(project.Items);
            // Each reference adds " name path". An empty path still adds the separator, so System
            // gives "System " and the next reference adds another leading space.
            foreach (Reference reference in project.ReferenceList.List)
            {
                text += " " + reference.Name + " " + reference.Path;
            }
            return text;
        }

        static string Items(ProjectItems items)
        {
            string text = string.Empty;
            foreach (ProjectItem item in items.List)
            {
                // Recursion writes each item's children in parentheses after its file name. For
                // example, rptSales.rpx with child rptSales.cs gives
                // "rptSales.rpx(rptSales.cs())", and an empty collection gives "".
                text += Path.GetFileName(item.FileName) + "(" + Items(item.Items) + ")";
            }
            return text;
        }

        [Fact]
        public void OkConvertsEveryReportOfTheProject()
        {
            Dte dte;
            string folder = Convert(true, out dte);
            string installPath = Path.GetDirectoryName(typeof(DataDynamics.ActiveReports.ActiveReport3).Assembly.Location);

            // After OK, the layouts are gone from the project, every code file is top level with
            // no children, and both references carry full paths in the assembly's folder.
            Assert.Equal("Reports()rptSales.cs()rptInv.cs()rptNew.cs() System " +
                         " ActiveReports3 " + Path.Combine(installPath, "ActiveReports3.dll") +
                         " ActiveReports.Viewer3 " + Path.Combine(installPath, "ActiveReports.Viewer3.dll"), Describe(dte));
            Assert.Contains("this.Detail.Height = 1F;", File.ReadAllText(Path.Combine(folder, "Reports/rptInv.cs")));
            Assert.Contains("public class rptSales : DataDynamics.ActiveReports.ActiveReport3", File.ReadAllText(Path.Combine(folder, "rptSales.cs")));
            Assert.Equal(GoMisterDTests.Rpx, File.ReadAllText(Path.Combine(folder, "rptSales.rpx.old")));
            // The original layout survives only as the .old copy.
            Assert.False(File.Exists(Path.Combine(folder, "rptSales.rpx")));
            string generated = File.ReadAllText(Path.Combine(folder, "rptNew.cs"));
            Assert.Contains("namespace Sales\r\n", generated);
            Assert.Contains("public class rptNew : DataDynamics.ActiveReports.ActiveReport3", generated);
            Assert.Contains("this.Detail.Height = 1F;", generated);
            Assert.StartsWith("using", File.ReadAllText(Path.Combine(folder, "rptNew.cs.old")));
        }

        [Fact]
        public void CancelChangesNothing()
        {
            Dte dte;
            string folder = Convert(false, out dte);

            // After Cancel, the item tree still nests each code file under its layout, and the
            // references have empty paths.
            Assert.Equal("rptSales.rpx(rptSales.cs())Reports(rptInv.rpx(rptInv.cs()))rptNew.rpx() System  ActiveReports  ActiveReports.Viewer ", Describe(dte));
            Assert.Equal(GoMisterDTests.CSharpReport("ActiveReport"), File.ReadAllText(Path.Combine(folder, "rptSales.cs")));
            // Six files are the project, two code files and three layouts, so Cancel wrote no
            // backups and no generated code.
            Assert.Equal(6, Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Length);
        }
    }
}
