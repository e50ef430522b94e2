#region Using directives

using System;
using System.Collections;
using System.IO;

using DataDynamics.ActiveReports.Converter;
using Xunit;

#endregion

namespace Tests
{
    /// <summary>
    /// The job "convert given report files in place", through ARReportConverter.GoMisterD.
    /// </summary>
    public class GoMisterDTests
    {
        internal const string Rpx =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<ActiveReportsLayout Version=\"3.1\">\r\n  <Sections>\r\n" +
            "    <Section Type=\"ReportHeader\" Name=\"ReportHeader\" Height=\"360\" />\r\n" +
            "    <Section Type=\"Detail\" Name=\"Detail\" Height=\"1440\" />\r\n" +
            "    <Section Type=\"ReportFooter\" Name=\"ReportFooter\" Height=\"720\" />\r\n" +
            "  </Sections>\r\n</ActiveReportsLayout>\r\n";

        /// <summary>
        /// An old C# report: its InitializeReport loads the layout, sets the sections and hooks FetchData.
        /// </summary>
        internal static string CSharpReport(string baseClass)
        {
            return Lines(
                "using DataDynamics.ActiveReports;",
                "namespace Sales",
                "{",
                "    public class rptSales : " + baseClass,
                "    {",
                "        public rptSales()",
                "        {",
                "            InitializeReport();",
                "        }",
                "        private void rptSales_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)",
                "        {",
                "        }",
                "        #region ActiveReports Designer generated code",
                "        public void InitializeReport()",
                "        {",
                "            this.LoadLayout(this.GetType(), \"Sales.rptSales.rpx\");",
                "            this.ReportHeader = ((DataDynamics.ActiveReports.ReportHeader)(this.Sections[\"ReportHeader\"]));",
                "            this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections[\"Detail\"]));",
                "            this.ReportFooter = ((DataDynamics.ActiveReports.ReportFooter)(this.Sections[\"ReportFooter\"]));",
                "            this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.rptSales_FetchData);",
                "        }",
                "        #endregion",
                "    }",
                "}");
        }

        static string VBReport(string baseClass, bool withSections)
        {
            return Lines(
                "Imports DataDynamics.ActiveReports",
                "Public Class rptSales",
                "    Inherits " + baseClass,
                "    Public Sub New()",
                "        MyBase.New()",
                "        InitializeReport()",
                "        AddHandler Me.FetchData, New DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(AddressOf Me.rptSales_FetchData)",
                "    End Sub",
                "    Private Sub rptSales_FetchData(ByVal sender As Object, ByVal eArgs As DataDynamics.ActiveReports.ActiveReport.FetchEventArgs)",
                "    End Sub",
                "#Region \"ActiveReports Designer generated code\"",
                "    Public Sub InitializeReport()",
                "        Me.LoadLayout(Me.GetType, \"rptSales.rpx\")",
                withSections ? "        Me.ReportHeader = CType(Me.Sections(\"ReportHeader\"), DataDynamics.ActiveReports.ReportHeader)" : "",
                withSections ? "        Me.Detail = CType(Me.Sections(\"Detail\"), DataDynamics.ActiveReports.Detail)" : "",
                withSections ? "        Me.ReportFooter = CType(Me.Sections(\"ReportFooter\"), DataDynamics.ActiveReports.ReportFooter)" : "",
                "    End Sub",
                "#End Region",
                "End Class");
        }

        internal static string Lines(params string[] lines)
        {
            return string.Join("\r\n", lines) + "\r\n";
        }

        /// <summary>
        /// Writes the report pair to a new folder, converts it and returns the new code file's text.
        /// </summary>
        static string Convert(string code, string language, string folder)
        {
            Directory.CreateDirectory(folder);
            string codeFile = Path.Combine(folder, language == ARReportConverter.CSHARP_LANG ? "rptSales.cs" : "rptSales.vb");
            MisterDRPX rpx;
            rpx.rpxFileName = Path.Combine(folder, "rptSales.rpx");
            rpx.codeFileName = codeFile;
            File.WriteAllText(rpx.rpxFileName, Rpx);
            File.WriteAllText(codeFile, code);

            ArrayList list = new ArrayList();
            list.Add(rpx);
            new ARReportConverter().GoMisterD(list, language);
            return File.ReadAllText(codeFile);
        }

        static string NewFolder()
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void ConvertsCSharpReportInPlace()
        {
            string folder = NewFolder();
            string code = Convert(CSharpReport("ActiveReport"), ARReportConverter.CSHARP_LANG, folder);

            Assert.Equal(CSharpReport("ActiveReport"), File.ReadAllText(Path.Combine(folder, "rptSales.cs.old")));
            Assert.Equal(Rpx, File.ReadAllText(Path.Combine(folder, "rptSales.rpx.old")));
            Assert.Contains("public class rptSales : DataDynamics.ActiveReports.ActiveReport3\r\n", code);
            Assert.Contains("public void InitializeComponent()", code);
            Assert.Contains("this.Detail = new DataDynamics.ActiveReports.Detail();", code);
            Assert.Contains("this.ReportHeader.Height = 0.25F;", code);
            Assert.Contains("this.Detail.Height = 1F;", code);
            Assert.Contains("this.ReportFooter.Height = 0.5F;", code);
            Assert.Contains("this.Sections.Add(this.ReportHeader);", code);
            Assert.Contains("this.Sections.Add(this.Detail);", code);
            Assert.Contains("this.Sections.Add(this.ReportFooter);", code);
            Assert.Contains("this.FetchData += new DataDynamics.ActiveReports.ActiveReport3.FetchEventHandler(this.rptSales_FetchData);\r\n", code);
            Assert.Contains("DataDynamics.ActiveReports.ActiveReport3.FetchEventArgs eArgs", code);
            Assert.Contains("public rptSales()\r\n        {\r\n            InitializeComponent();", code);
            Assert.DoesNotContain("LoadLayout", code);
            Assert.DoesNotContain("InitializeReport", code);
        }

        [Fact]
        public void ConvertsVBReportInPlace()
        {
            string code = Convert(VBReport("ActiveReport", true), ARReportConverter.VB_LANG, NewFolder());

            Assert.Contains("Inherits DataDynamics.ActiveReports.ActiveReport3\r\n", code);
            Assert.Contains("Private Sub InitializeComponent()", code);
            Assert.Contains("Me.Detail = New DataDynamics.ActiveReports.Detail()", code);
            Assert.Contains("Me.Detail.Height = 1!", code);
            Assert.Contains("Me.Sections.Add(Me.ReportFooter)", code);
            Assert.Contains("New DataDynamics.ActiveReports.ActiveReport3.FetchEventHandler(AddressOf Me.rptSales_FetchData)", code);
            Assert.Contains("        InitializeComponent()\r\n", code);
            Assert.DoesNotContain("LoadLayout", code);
        }
        [Fact]
        public void BaseClassBecomesActiveReport3InEachForm()
        {
            string[] baseClasses = { "ActiveReport", "DataDynamics.ActiveReports.ActiveReport", "ActiveReport3", "DataDynamics.ActiveReports.ActiveReport3" };
            string[] expected = { "DataDynamics.ActiveReports.ActiveReport3", "DataDynamics.ActiveReports.ActiveReport3", "ActiveReport3", "DataDynamics.ActiveReports.ActiveReport3" };
            for (int i = 0; i < baseClasses.Length; i++)
            {
                Assert.Contains("public class rptSales : " + expected[i] + "\r\n", Convert(CSharpReport(baseClasses[i]), ARReportConverter.CSHARP_LANG, NewFolder()));
                Assert.Contains("Inherits " + expected[i] + "\r\n", Convert(VBReport(baseClasses[i], true), ARReportConverter.VB_LANG, NewFolder()));
            }
        }

        [Fact]
        public void ReplacesWholeDesignerRegionOfBaseReport()
        {
            string cs = CSharpReport("ActiveReport").Replace("this.LoadLayout(this.GetType()", "LoadLayout(GetType()");
            cs = cs.Substring(0, cs.IndexOf("            this.ReportHeader")) + cs.Substring(cs.IndexOf("            this.FetchData"));
            cs = Convert(cs, ARReportConverter.CSHARP_LANG, NewFolder());
            string vb = Convert(VBReport("ActiveReport", false), ARReportConverter.VB_LANG, NewFolder());

            Assert.Matches(@"#region ActiveReports Designer generated code\s+private DataDynamics.ActiveReports.ReportHeader ReportHeader;", cs);
            Assert.Matches(@"this.Sections.Add\(this.ReportFooter\);\s+this.FetchData \+= new DataDynamics.ActiveReports.ActiveReport3.FetchEventHandler\(this.rptSales_FetchData\);\s+}\s+#endregion\s+}\s+}", cs);
            Assert.Matches(@"#Region ""ActiveReports Designer generated code""\s+Private ReportHeader As DataDynamics.ActiveReports.ReportHeader", vb);
            Assert.Matches(@"Me.Sections.Add\(Me.ReportFooter\)\s+End Sub\s+#End Region\s+End Class", vb);
            Assert.DoesNotContain("InitializeReport", cs + vb);
        }

        [Fact]
        public void ResourceManagerNamesTheReportClass()
        {
            string code = CSharpReport("ActiveReport").Replace("InitializeReport();", "InitializeReport();\r\n            new System.Resources.ResourceManager(typeof(ActiveReport1));");
            code = Convert(code, ARReportConverter.CSHARP_LANG, NewFolder());

            Assert.Contains("new System.Resources.ResourceManager(typeof(rptSales));", code);
        }

        [Fact]
        public void NullOrEmptyListDoesNothing()
        {
            new ARReportConverter().GoMisterD(null, ARReportConverter.CSHARP_LANG);
            new ARReportConverter().GoMisterD(new ArrayList(), ARReportConverter.CSHARP_LANG);
        }
    }
}
