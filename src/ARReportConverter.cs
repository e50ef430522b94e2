/*
 * Converts report layout files (.rpx) and their C# or VB code-behind into code whose designer
 * section is regenerated from the layout. From the IDE, RunConverter walks each project in the
 * solution, collects its .rpx items with their first nested code item, and lists them in a dialog;
 * OK starts ModifyRpX. ModifyRpX backs up both files as .old, loads the layout into a designer
 * host, and generates InitializeComponent with CodeDom. It then splices that text into the code
 * file by string search, renames the base class, fetch types and resource-manager calls, replaces
 * the project items and swaps assembly references. GoMisterD runs the same text pipeline on a
 * given list without touching project items or references.
 */
namespace DataDynamics.ActiveReports.Converter
{
    using System;
    using System.IO;
    using System.Text;
    using System.Reflection;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using System.Drawing;
    using System.CodeDom;
    using System.CodeDom.Compiler;
    using Microsoft.Win32;

    using EnvDTE;
    using VSLangProj;

    using DataDynamics.ActiveReports.Dialogs;
    using DataDynamics.ActiveReports.Package;

    /// <summary>
    /// Its fields carry the IDE handles, the current project, the dialog and the counts through
    /// every step of a run, so conversions for two projects must not overlap on one instance.
    /// </summary>
    public class ARReportConverter
    {
        #region Consts
        
        /// <summary>
        /// AR1 occurs inside AR2, and AR2 occurs inside REPLACE_AR followed by '3'; ReplaceText
        /// uses that trailing '3' to tell an already converted base class from one that still needs
        /// renaming.
        /// </summary>
        private const string AR1 = "ActiveReport";
        private const string AR2 = "DataDynamics.ActiveReports.ActiveReport";
        /// <summary>
        /// Replacement base type written in place of AR1 or AR2 in the class header, for example
        /// turning ": ActiveReport {" into ": DataDynamics.ActiveReports.ActiveReport3 {".
        /// </summary>
        private const string REPLACE_AR = "DataDynamics.ActiveReports.ActiveReport3";
        private const string COLON = ":";
        private const string INHERITS = "Inherits";
        /// <summary>
        /// Signature looked up in the CodeDom output to find where the generated method body
        /// starts; the VB form is paired with ENDCOMPONENT_VB to find where it stops.
        /// </summary>
        private const string INITIALIZECOMPONENT_CSHARP = "private void InitializeComponent()";
        private const string INITIALIZECOMPONENT_VB = "Private Sub InitializeComponent()";
        private const string ENDCOMPONENT_VB = "End Sub";
        private const char startBrace = '{';
        private const char endBrace = '}';
        /// <summary>
        /// Both visibilities are tried, private first, when locating the hand-written method that
        /// the generated body replaces and that IsBaseReport inspects.
        /// </summary>
        private const string INITIALIZEREPORT_CSHARP1 = "private void InitializeReport()";
        private const string INITIALIZEREPORT_CSHARP2 = "public void InitializeReport()";
        private const string INITIALIZEREPORT_VB1 = "Private Sub InitializeReport()";
        private const string INITIALIZEREPORT_VB2 = "Public Sub InitializeReport()";
        /// <summary>
        /// Nested fetch types under the old report class; ReplaceText rewrites every occurrence to
        /// the matching *_REP name under the new class.
        /// </summary>
        private const string FETCHDATA_1 = "DataDynamics.ActiveReports.ActiveReport.FetchEventArgs";
        private const string FETCHDATA_2 = "DataDynamics.ActiveReports.ActiveReport.FetchEventHandler";
        private const string FETCHDATA_1_REP = "DataDynamics.ActiveReports.ActiveReport3.FetchEventArgs";
        private const string FETCHDATA_2_REP = "DataDynamics.ActiveReports.ActiveReport3.FetchEventHandler";
        /// <summary>
        /// Region markers that enclose the designer block for a base report; GetTextForBaseReport
        /// writes them and ReplaceText uses them to find the old block.
        /// </summary>
        private const string STARTREGION = "#region ActiveReports Designer generated code";
        private const string ENDREGION = "#endregion";
        private const string ENDREGION_VB = "#End Region";
        private const string STARTREGION_VB = "#Region \"ActiveReports Designer generated code\"";
        /// <summary>
        /// Member-access prefixes counted inside InitializeReport by IsBaseReport to tell a base
        /// report from one whose method already sets up members.
        /// </summary>
        private const string THISDOT = "this.";
        private const string MEDOT = "Me.";
        /// <summary>
        /// Resource-manager constructor prefixes; FindClassName and ReplaceClassName use the *_2005
        /// pair when the DTE version string is "8.0" and the plain pair otherwise.
        /// </summary>
        private const string RESOURCE_CS = "new System.Resources.ResourceManager(typeof(";
        private const string RESOURCE_VB = "New System.Resources.ResourceManager(GetType(";
        private const string RESOURCE_CS_2005 = "new System.ComponentModel.ComponentResourceManager(typeof(";
        private const string RESOURCE_VB_2005 = "New System.ComponentModel.ComponentResourceManager(GetType(";

        /// <summary>
        /// Compared against CodeModel.Language to choose the C# or VB branch in every switch; any
        /// other language value matches no case and leaves that step's defaults in place.
        /// </summary>
        public const string CSHARP_LANG = "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}";
        public const string VB_LANG = "{B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}";
        #endregion Consts

        /// <summary>
        /// Replaced by a fresh form on each OpenProject call, so the list box and its handlers
        /// start empty for every project.
        /// </summary>
        DataDynamics.ActiveReports.Dialogs.RpxForm rpxForm = new RpxForm();
        /// <summary>
        /// Project that ModifyRpX adds regenerated files to and ChangeReferences edits;
        /// OpenProjects sets it before showing that project's dialog.
        /// </summary>
        Project project = null;
        #region Member variables
        
        DTE dte = null;
        IUIService uiService = null;
        /// <summary>
        /// Service container handed to every DesignerHost that GetInitializedComponentText builds.
        /// </summary>
        ServiceContainer svc = null;
        /// <summary>
        /// Replaced by dte.Version when the IDE constructor completes; the parameterless
        /// constructor keeps this value, so the non-"8.0" resource patterns are the ones matched on
        /// that path.
        /// </summary>
        string version  = "7.1";
        
        /// <summary>
        /// Created on first use and cleared for each project; holds RpxFileInfo copies found by
        /// OpenProjectItems until they are moved into the dialog's list box.
        /// </summary>
        System.Collections.ArrayList rpxFileList = null;

        /// <summary>
        /// Only OnBtnOk assigns these two, and always to the same value; ChangeReferences compares
        /// them to decide whether old references are removed.
        /// </summary>
        int rpxCount = 0;
        int rpxSelectedCount = 0;
        #endregion  Member variables

        #region Methods
        public ARReportConverter(EnvDTE.DTE dte, IUIService uiService)
        {
            // The container is created before the try, so it exists even when the remaining setup
            // returns early.
            svc = new ServiceContainer();
            try
            {
                this.dte = dte;
                this.uiService = uiService;
            }
            catch (Exception e)
            {
                return;
            }
            // Overwrites the "7.1" default; later, FindClassName and ReplaceClassName pick the
            // resource pattern by comparing this string with "8.0".
            version = dte.Version;
        }

        internal void RunConverter()
        {
            // Nothing can be converted without the IDE automation object, which only the
            // two-argument constructor supplies.
            if (dte == null) return;

            Projects projects = dte.Solution.Projects;

            // An empty solution gets a message instead of a dialog.
            if ((projects == null) || (projects.Count == 0))
            {
                MessageBox.Show(Globals.GetString("CONVERTERNOSOLUTION", "There are no projects in the solution."),
                                Globals.GetString("ARCONVERTER", "ActiveReports Report Converter"));
                return;
            }

            OpenProjects(projects);
        }

        public ARReportConverter()
        {
        }
        
        /// <summary>
        /// Entry point that converts a caller-built list of MisterDRPX entries in place; a null or
        /// empty list does nothing.
        /// </summary>
        public void GoMisterD(System.Collections.ArrayList list,string language)
        {
            if (list == null) return;
            if (list.Count == 0) return;

            MisterDModifyRpX(list,language);
        }

        
        /// <summary>
        /// Because of the Conditional attribute, calls to this method compile only where DEBUG is
        /// defined, so release builds show no box.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void ShowMessageBox(string text,string caption)
        {
            MessageBox.Show(text,caption);
        }
        
        /// <summary>
        /// Each project gets its own pass and dialog; the field project is set before OpenProject
        /// so the conversion triggered from that dialog works on the right project. The result is
        /// always true.
        /// </summary>
        private bool OpenProjects(Projects projects)
        {      
            foreach(Project p in projects)
            {
                ProjectItems items = p.ProjectItems; 
                project = items.ContainingProject;
                OpenProject(items.ContainingProject);
            }

            return true;
        }
        /// <summary>
        /// Recurses through folder items and records each file whose name ends in ".rpx", paired
        /// with its first nested item as the code file.
        /// </summary>
        private void OpenProjectItems(ProjectItems projectItems)
        {
            foreach(ProjectItem item in projectItems)
            {
                if (item.Properties == null) continue;

                Properties projectItemProperties = item.Properties;
                string fileName = item.get_FileNames(0);

                if (projectItemProperties.Count == 7)
                {
                    //This ProjectItem is a folder.
                    OpenProjectItems(item.ProjectItems);
                }

                if (fileName.EndsWith(".rpx") == true)
                {
                    // RpxFileInfo is a value type here (its fields are set on an unassigned
                    // local), so the list stores copies; codeFileName and codeItem stay null when
                    // the rpx has no nested item.
                    RpxFileInfo rpxInfo;
                    
                    rpxInfo.rpxFileName = fileName;
                    rpxInfo.codeFileName = null;
                    rpxInfo.rpxItem = item;
                    rpxInfo.codeItem = null;

                    if (item.ProjectItems != null)
                    {
                        // Only the first nested item is taken; the break ends the loop after it.
                        foreach (ProjectItem codeItem in item.ProjectItems)
                        {
                            rpxInfo.codeFileName = codeItem.get_FileNames(0);
                            rpxInfo.codeItem = codeItem;
                            break;
                        }
                    }

                    rpxFileList.Add(rpxInfo);
                }
            }
        }

        /// <summary>
        /// Builds the rpx list for one project, shows it in the modal dialog, and returns false
        /// with a message when the project has no rpx files.
        /// </summary>
        private bool OpenProject(Project project)
        {
            rpxForm = new RpxForm();

            if (rpxFileList == null)
            {
                rpxFileList = new System.Collections.ArrayList();
            }
            rpxFileList.Clear();

            OpenProjectItems(project.ProjectItems);

            if (rpxFileList.Count == 0)
            {
                MessageBox.Show(Globals.GetString("CONVERTERNORPXFILES", "No RPX files found in project."),
                                Globals.GetString("ARCONVERTER", "ActiveReports Report Converter"));
                return false;
            }

            // Handlers are attached just for the modal session and detached afterwards; detaching
            // with a new delegate works because delegates of the same target and method compare
            // equal.
            rpxForm._btnOK.Click += new EventHandler(OnBtnOk);
            rpxForm._btnCancel.Click += new EventHandler(OnBtnCancel);

            foreach (RpxFileInfo rpxInfo in rpxFileList)
            {
                rpxForm._listBox.Items.Add(rpxInfo);
            }
            
            // Modal: OnBtnOk, and with it the whole conversion, runs inside this call before it
            // returns.
            uiService.ShowDialog(rpxForm);

            rpxForm._btnOK.Click -= new EventHandler(OnBtnOk);
            rpxForm._btnCancel.Click -= new EventHandler(OnBtnCancel);
            
            return true;
        }

        /// <summary>
        /// Both counts take the number of listed items; the conversion covers every item in the
        /// list box, not only selected ones.
        /// </summary>
        private void OnBtnOk(object sender, EventArgs e)
        {
            rpxCount = rpxForm._listBox.Items.Count;
            rpxSelectedCount = rpxCount;

            if (rpxSelectedCount == 0)
                return;

            ModifyRpX();
        }

        private void OnBtnCancel(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// For each listed report it reads or generates the code file, writes .old backups,
        /// regenerates the designer code from the layout, deletes the old project items, writes the
        /// new code file and adds it back with its .resx. Any exception ends the whole loop with
        /// one message box; earlier reports stay converted and later ones are left untouched.
        /// </summary>
        private void ModifyRpX()
        {
            string tempCodeFile = null;
            string tempRpxFile = null;
            string codeFileName = string.Empty;
            try
            {
                foreach (RpxFileInfo rpxInfo in rpxForm._listBox.Items)
                {
                    // compute some stuff regarding the rpx and its associated code files
                    string rpxFolder = Path.GetDirectoryName(rpxInfo.rpxFileName);
                    // Language comes from the project's code model and must equal CSHARP_LANG or
                    // VB_LANG for the generation steps to produce text.
                    string language = rpxInfo.rpxItem.ContainingProject.CodeModel.Language;
                    codeFileName = rpxInfo.codeFileName;
                    string code = string.Empty;
                    bool generateCode = true;
                    
                    // if the rpx file has no associated code file tag on to the end of the list a file with proper
                    // extensions; its empty designer region is then filled from the layout as a base report's is
                    if (codeFileName == null)
                    {
                        string defaultNameSpace = string.Empty;
                        try
                        {
                            // A missing or unreadable DefaultNamespace property throws here, and
                            // the namespace falls back to "Default".
                            defaultNameSpace = rpxInfo.rpxItem.ContainingProject.Properties.Item("DefaultNamespace").Value as string;
                        }
                        catch 
                        {
                            defaultNameSpace = "Default";
                        }

                        codeFileName = GenDefaultCodeFile(rpxInfo.rpxFileName,defaultNameSpace, language, out code);
                    }
                    else
                    {
                        // this is when the report has a code file, now we need to open the code file
                        // so the InitializeReports method can be updated with the correct resources.
                        StreamReader stream = new StreamReader(rpxInfo.codeFileName, Encoding.UTF8);
                        // The code is read into memory before the items are deleted, since the
                        // file is then rewritten from this text.
                        code = stream.ReadToEnd();
                        stream.Close();
                    }

                    // create a backup code and rpx files
                    // name of files will be same but in new folder
                    tempCodeFile = string.Format("{0}\\{1}", rpxFolder, "tempCode");
                    tempRpxFile = string.Format("{0}\\{1}", rpxFolder, "tempRpx");
                    
                    // create .old versions of the rpx file and its associated code file
                    File.Copy(codeFileName, tempCodeFile, true);
                    File.Copy(rpxInfo.rpxFileName, tempRpxFile, true);
                    File.Copy(tempCodeFile, codeFileName + ".old", true);
                    File.Copy(tempRpxFile, rpxInfo.rpxFileName + ".old", true);
                    File.Delete(tempCodeFile);
                    File.Delete(tempRpxFile);

                    string InitializeComponentText = string.Empty;
                    string resourceFile = string.Empty;
                    if (generateCode == true)
                    {
                        // rpxInfo.codeFileName is still null for a file made by
                        // GenDefaultCodeFile, because only the local codeFileName was set, so a
                        // generated template is always treated as a base report.
                        bool isBaseReport = rpxInfo.codeFileName == null || IsBaseReport(code, language);
                        // The layout is regenerated into InitializeComponent text, and any
                        // resources are written to a .resx beside the code file.
                        InitializeComponentText = GetInitializedComponentText(rpxInfo.rpxFileName, language, isBaseReport, codeFileName, out resourceFile);
                        code = ReplaceText(code, InitializeComponentText, language, isBaseReport);
                        // The class name is taken from the spliced code, so the resource-manager
                        // call that the splice brought in is pointed at the real class.
                        string className = FindClassName(code, language);
                        if (className != string.Empty)
                        {
                            code = ReplaceClassName(code, className, language);
                        }
                    }
                    
                    // delete the rpx and cs file
                    if (rpxInfo.codeItem != null)
                    {
                        // ProjectItem.Delete removes the item from the project and from disk; only
                        // the code file is written back below, so the layout survives as its .old
                        // copy.
                        rpxInfo.codeItem.Delete();
                    }
                    rpxInfo.rpxItem.Delete();

                    // create the code file
                    FileStream fs = new FileStream(codeFileName, FileMode.Create, FileAccess.Write, FileShare.None);
                    TextWriter tw = new StreamWriter(fs, Encoding.UTF8);
                    
                    // write the new code that is in the streamreader to the new cs file(doesnt have designer generated code in it)
                    tw.Write(code);
                    tw.Flush();
                    fs.Close();
                    
                    // add the newly created cs file and resource file to the project
                    ProjectItem item = project.ProjectItems.AddFromFile(codeFileName);
                    if (string.Empty != resourceFile)
                    {
                        item.ProjectItems.AddFromFile(resourceFile);
                    }

                    // Runs once for each converted report, inside the loop.
                    ChangeReferences();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Exception thrown while converting project: " + e.Message, "ActiveReports Report Converter");
            }
        }

        /// <summary>
        /// Loads the rpx into a designer host and generates a class declaration with CodeDom. If
        /// the declaration has a field named "ds", InitializeComponent gets "this.ds =
        /// (T)this.DataSource" added, where T is the runtime type of the report's DataSource. The
        /// class is rendered in the project language, resources are written to a .resx, and only
        /// the part that ReplaceText splices is returned. Returns null when the language matches
        /// neither constant.
        /// </summary>
        private string GetInitializedComponentText(string rpxFileName, string language, bool isBaseReport,string codeFileName,out string resxFileName)
        {
            resxFileName = string.Empty;

            ConverterDesignerLoader designerLoader = new ConverterDesignerLoader(rpxFileName);
            DesignerHost designerHost = new DesignerHost(svc);
            designerHost.LoadDocument(designerLoader);

            CodeTypeDeclaration codeTypeDeclaration = designerLoader.GenerateInitializeComponent();

            foreach(CodeTypeMember typeMember in codeTypeDeclaration.Members)
            {
                // we will look for the "ds" member, else we have to move on
                if(typeMember is System.CodeDom.CodeMemberField)
                {
                    CodeMemberField memberField = typeMember as CodeMemberField;
                    // CompareTo is an ordinal-style exact name test here, so only a field named
                    // exactly "ds" triggers the added assignment.
                    if(memberField.Name.CompareTo("ds") == 0)
                    {
                        foreach(CodeTypeMember typeMember2 in codeTypeDeclaration.Members)
                        {
                            if(typeMember2 is System.CodeDom.CodeMemberMethod)
                            {
                                CodeMemberMethod method = typeMember2 as CodeMemberMethod;
                                if(method.Name.CompareTo("InitializeComponent") == 0)
                                {
                                    // Add the bit that sets the ds
                                    ActiveReport3 activeReport = designerHost.RootComponent as ActiveReport3;
                                    CodeFieldReferenceExpression target = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "ds");
                                    CodeFieldReferenceExpression from = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "DataSource");
                                    CodeCastExpression cce = new CodeCastExpression(activeReport.DataSource.GetType(), from);
                                    CodeAssignStatement assign = new CodeAssignStatement(target, cce);
                                    method.Statements.Add(assign);
                                }
                            }
                        }
                    }
                }
            }

            CodeGeneratorOptions options = new CodeGeneratorOptions();
            options.BracingStyle = "C";
            options.ElseOnClosing = false;
            options.IndentString = "    ";
            options.BlankLinesBetweenMembers = false;

            CodeCompileUnit unit = new CodeCompileUnit();
            // The wrapping namespace is only scaffolding for the generator; GetText and
            // GetTextForBaseReport cut the needed span out of the rendered text, and the namespace
            // name is not part of that span.
            System.CodeDom.CodeNamespace sampleCode = new System.CodeDom.CodeNamespace("ARTemp");
            unit.Namespaces.Add(sampleCode);
            sampleCode.Types.Add(codeTypeDeclaration);

            ICodeGenerator gen = null;
            switch (language)
            {
                case CSHARP_LANG:
                    gen = new Microsoft.CSharp.CSharpCodeProvider().CreateGenerator();
                    break;
                case VB_LANG:
                    gen = new Microsoft.VisualBasic.VBCodeProvider().CreateGenerator();
                    break;
            }           
            if(gen == null)
                return null;
            
            MemoryStream ms = new MemoryStream();
            StreamWriter sw = new StreamWriter(ms, Encoding.UTF8);
            
            // generate code onto stream
            gen.GenerateCodeFromCompileUnit(unit, sw, options);
            // The writer buffers, so it must be flushed before the stream is rewound or the reader
            // would see only part of the code.
            sw.Flush();

            // reset the stream so it generates from the start of the stream
            ms.Position = 0;
            string text = null;
            StreamReader sr = new StreamReader(ms, Encoding.UTF8);
            
            // read generated code from stream into text
            text = sr.ReadToEnd();            
            sr.Close();

            if(text == null)
            {
                throw new Exception("text returned null for intialize componenet 1");
            }

            DesignerSerializationManager manager
                = designerLoader.GetService(typeof(System.ComponentModel.Design.Serialization.IDesignerSerializationManager)) 
                as DesignerSerializationManager;
            // The serialization session is terminated after the code is generated and before
            // resources are requested.
            manager.Terminate(null);

            // A null stream means no resources, and resxFileName stays empty so the caller adds no
            // .resx item.
            MemoryStream resourceStream = designerLoader.GenerateResources();
            if (resourceStream != null)
            {
                resxFileName = GetResourceFile(codeFileName, resourceStream);
            }

            // just return the Initializecomponent  + contructor code
            if (isBaseReport == false)
            {
                text = GetText(text, language);
            }
            else
            {
                text = GetTextForBaseReport(text, language);
            }

            return text;
        }

        /// <summary>
        /// For a report whose code already has its own members, returns just the body to splice. C#
        /// yields the text from the opening brace after the InitializeComponent signature through
        /// the brace FindEndOfInitializeComponent picks, braces included; for example, index 100
        /// and endindex 180 give 81 characters. VB yields the text from the signature up to, but
        /// not including, the next "End Sub", which stays in the target file. Empty when either end
        /// is missing or out of order.
        /// </summary>
        private string GetText(string text, string language)
        {
            int index = 0;
            int endindex = 0;
            switch (language)
            {
                case CSHARP_LANG:
                    index = text.IndexOf(INITIALIZECOMPONENT_CSHARP);
                    if (index != -1)
                    {
                        // The index moves from the signature to its opening brace, so the returned
                        // C# text starts with '{' and replaces the old method's braced body.
                        index = text.IndexOf(startBrace, index);
                    }
                    
                    //hack to fin the delimiter
                    if (index == -1)
                        break;
                    
                    endindex = FindEndOfInitializeComponent(text, index);
                    break;

                case VB_LANG:
                    index = text.IndexOf(INITIALIZECOMPONENT_VB);
                    if (index != -1)
                    {
                        endindex = text.IndexOf(ENDCOMPONENT_VB, index);
                    }
                    break;
            }
            string code = string.Empty;
            switch (language)
            {
                case CSHARP_LANG:
                    if (index != -1 && endindex != -1 && endindex > index)
                        code = text.Substring(index, endindex - index + 1);
                    break;

                case VB_LANG:
                    if (index != -1 && endindex != -1 && endindex > index)
                        code = text.Substring(index, endindex - index);
                    break;
            }
            return code;
        }

        /// <summary>
        /// For a base report, wraps the generated members in a designer region. In C#, the code
        /// runs from just after InitializeComponent's opening brace to one character past the end
        /// brace (Substring start index+1, length endindex-index+1). It is preceded by the text
        /// from the first '{' after the ActiveReport3 name through one character past the next '{'.
        /// In VB, it is everything after the ActiveReport3 name through the end of the next "End
        /// Sub".
        /// </summary>
        private string GetTextForBaseReport(string text,string language)
        {
            int index = 0;
            int endindex = 0;
            string argsToConstructor = string.Empty;
            
            switch (language)
            {
                case CSHARP_LANG:
                    // this lookup is needed to fin the beginning and end of the InitializeComponent() block
                    index = text.IndexOf(INITIALIZECOMPONENT_CSHARP);
                    if (index != -1)
                    {
                        index = text.IndexOf(startBrace, index);
                    }
                    
                    if (index == -1)
                        break;
                    
                    endindex = FindEndOfInitializeComponent(text, index);
                    break;

                case VB_LANG:
                    // In VB the generated class header names ActiveReport3, and everything after
                    // that name up to the first "End Sub" is taken.
                    index = text.IndexOf(REPLACE_AR);
                    if (index != -1)
                    {
                        endindex = text.IndexOf(ENDCOMPONENT_VB, index);
                    }
                    break;
            }

            // isolating InitializeComponent section
            string code = string.Empty;
            int len = 0;
            switch (language)
            {
                case CSHARP_LANG:
                    len = endindex - index + 1;
                    if (index != -1 && endindex != -1 && endindex > index)
                        code = text.Substring(index + 1, len);
                    break;

                case VB_LANG:
                    // The name length is added before the index checks, so the extracted VB text
                    // starts right after the base-type name.
                    index += REPLACE_AR.Length;
                    len = endindex - index + ENDCOMPONENT_VB.Length;
                    if (index != -1 && endindex != -1 && endindex > index)
                        code = text.Substring(index, len);
                    break;
            }

            switch (language)
            {
                case CSHARP_LANG:
                    // find the first constructor call: public sample(Args....)
                    // this is needed to isolate the constructor code which will be included in the designer generated code block.
                    int constructorIndex = text.IndexOf(REPLACE_AR);
                    
                    if (constructorIndex != -1)
                    {
                        constructorIndex = text.IndexOf(startBrace, constructorIndex);
                    }

                    if (constructorIndex != -1)
                    {
                        endindex = text.IndexOf(startBrace, constructorIndex + 1);
                    }
                    argsToConstructor = text.Substring(constructorIndex + 1, endindex - constructorIndex + 1);
                    break;
                
                case VB_LANG:
                    argsToConstructor = string.Empty;
                    break;
            }

            // Wrap the text into a new designer generated block
            StringBuilder sb = new StringBuilder();
            switch (language)
            {
                case CSHARP_LANG:
                    sb.Append(STARTREGION);
                    sb.Append(argsToConstructor);
                    sb.Append(code);
                    sb.Append(ENDREGION);
                    break;

                case VB_LANG:
                    sb.Append(STARTREGION_VB);
                    sb.Append(code);
                    sb.Append(Environment.NewLine);
                    sb.Append(ENDREGION_VB);
                    break;
            }

            code = sb.ToString();

            return code;
        }

        /// <summary>
        /// Three passes over the code text: rename the base class in the class header to
        /// ActiveReport3, replace the old InitializeReport body or designer region with
        /// replaceText, then rename InitializeReport to InitializeComponent and the fetch types to
        /// their ActiveReport3 forms. In C#, subscriptions found with "+=" in the old body are
        /// carried into the new text. Throws when no report type name follows the header.
        /// </summary>
        private string ReplaceText(string code, string replaceText, string language,bool isBaseReport)
        {
            int index = 0;
            int endIndex = 0;
            int length = 0;
            StringBuilder sb = null;

            switch (language)
            {
                case CSHARP_LANG:
                {                                       
                    // find AR3.
                    index = code.IndexOf(COLON);
                    // find the opening brace of the constructor block
                    if (index != -1)
                    {
                        endIndex = code.IndexOf(startBrace, index);
                    }

                    sb = new StringBuilder(code);

                    // look for the activereports string following the colon
                    // this can be either just activereport or the dolly dotted one; the short name
                    // also stands inside the dotted one, so it is looked for only when no dotted one
                    // stands before the brace
                    int activeReportIndex = code.IndexOf(AR2, index, endIndex - index) != -1 ? -1 : code.IndexOf(AR1, index);
                    if (activeReportIndex == -1)
                    {
                        activeReportIndex = code.IndexOf(AR2, index);
                        if (activeReportIndex == -1)
                        {
                            throw new Exception("couldnt find Activereport after : ");
                        }

                        // if we are here, we have found the dolly dotted one.
                        // need to check if the report is already converted, as this will be the case if the user clicks the update reports 
                        // menu item twice
                        int checkIndex = activeReportIndex + AR2.Length;
                        // A '3' right after the found name means the class already derives from
                        // ActiveReport3, so running the converter twice leaves the header
                        // unchanged.
                        if (!(code.Length > checkIndex && code[checkIndex] == '3'))
                        {
                            // replace the dotted ar2 with AR3. 
                            sb.Replace(AR2, REPLACE_AR, index, endIndex - index);
                        }
                    }
                    else
                    {
                        // if we are here, we have found the undotted one
                        int checkIndex = activeReportIndex + AR1.Length;
                        if (!(code.Length > checkIndex && code[checkIndex] == '3'))
                        {
                            // Example: ": ActiveReport {" has no dotted name, the short name is
                            // followed by ' ', and the span becomes ":
                            // DataDynamics.ActiveReports.ActiveReport3 {".
                            sb.Replace(AR1, REPLACE_AR, index, endIndex - index);
                        }
                    }
                    code = sb.ToString();
                    
                    break;
                }
                case VB_LANG:
                {
                    // In VB the header span runs from "Inherits" to the next "Public", which is
                    // expected to begin the first member.
                    index = code.IndexOf(INHERITS);
                    if (index != -1)
                    {
                        endIndex = code.IndexOf("Public", index);
                    }
                    
                    sb = new StringBuilder(code);
                    
                    // As for C#, the short name is looked for only when no dotted one stands in the span.
                    int activeReportIndex = code.IndexOf(AR2, index, endIndex - index) != -1 ? -1 : code.IndexOf(AR1, index);
                    if (activeReportIndex == -1)
                    {
                        activeReportIndex = code.IndexOf(AR2, index);
                        if (activeReportIndex == -1)
                        {
                            throw new Exception("couldnt find Activereport after : ");
                        }
                        
                        int checkIndex = activeReportIndex + AR2.Length;
                        if (!(code.Length > checkIndex && code[checkIndex] == '3'))
                        {
                            sb.Replace(AR2, REPLACE_AR, index, endIndex - index); // so replace it...
                        }
                    }
                    else
                    {
                        int checkIndex = activeReportIndex + AR1.Length;
                        if (!(code.Length > checkIndex && code[checkIndex] == '3'))
                        {
                            sb.Replace(AR1, REPLACE_AR, index, endIndex - index);
                        }

                    }

                    code = sb.ToString();
                    
                    break;
                }
            }

            int initializeComponentStartIndex = 0;
            int initializeComponentEndIndex = 0;

            // find static Designer generated block or just the initializereport method
            switch (language)
            {
                case CSHARP_LANG:
                {
                    // Not base: the old span is InitializeReport's body from its '{' to the first
                    // '}' after it, so that body must hold no nested braces for the whole body to
                    // be replaced.
                    if (!isBaseReport)
                    {
                        initializeComponentStartIndex = code.IndexOf(INITIALIZEREPORT_CSHARP1);
                        if (initializeComponentStartIndex == -1)
                        {
                            initializeComponentStartIndex = code.IndexOf(INITIALIZEREPORT_CSHARP2);
                        }
                        if (initializeComponentStartIndex != -1)
                        {
                            initializeComponentStartIndex = code.IndexOf(startBrace, initializeComponentStartIndex);
                        }
                        // If this is the case, then user did -not- have initializereport on the code file
                        // so just return
                        if (initializeComponentStartIndex == -1)
                            break;
                        initializeComponentEndIndex = code.IndexOf(endBrace, initializeComponentStartIndex);
                    }
                    else
                    {
                        // Base: the old span starts at the designer region marker; its end is the
                        // start of the next region end marker.
                        initializeComponentStartIndex = code.IndexOf(STARTREGION);
                        if (initializeComponentStartIndex == -1)
                            break; // exit if the designer region was not found
                        initializeComponentEndIndex = code.IndexOf(ENDREGION, initializeComponentStartIndex);
                    }
                    break;
                }
                case VB_LANG:
                {
                    if (!isBaseReport)
                    {
                        initializeComponentStartIndex = code.IndexOf(INITIALIZEREPORT_VB1);
                        if (initializeComponentStartIndex == -1)
                        {
                            initializeComponentStartIndex = code.IndexOf(INITIALIZEREPORT_VB2);
                        }
                        if (initializeComponentStartIndex != -1)
                        {
                            initializeComponentEndIndex = code.IndexOf(ENDCOMPONENT_VB, initializeComponentStartIndex);
                        }
                    }
                    else
                    {
                        initializeComponentStartIndex = code.IndexOf(STARTREGION_VB);
                        if (initializeComponentStartIndex != -1)
                        {
                            initializeComponentEndIndex = code.IndexOf(ENDREGION_VB, initializeComponentStartIndex);
                        }
                    }

                    break;
                }
            }

            switch (language)
            {
                case CSHARP_LANG:
                {
                    if (!isBaseReport)
                    {
                        length = initializeComponentEndIndex - initializeComponentStartIndex + 1;
                    }
                    else
                    {
                        // The base span covers the end marker and one character more; for example,
                        // start 10 and marker at 50 give length 41 + 10 = 51, covering positions
                        // 10 to 60.
                        length = initializeComponentEndIndex - initializeComponentStartIndex + 1 + ENDREGION.Length;
                    }
                    break;
                }
                case VB_LANG:
                {
                    if (!isBaseReport)
                    {
                        // The VB non-base span stops before "End Sub", matching GetText, which
                        // also leaves that line out.
                        length = initializeComponentEndIndex - initializeComponentStartIndex;
                    }
                    else
                    {
                        length = initializeComponentEndIndex - initializeComponentStartIndex + ENDREGION_VB.Length;
                    }
                    break;
                }
            }

            string oldCode = string.Empty;
            string events = string.Empty;
            switch (language)
            {
                case CSHARP_LANG:
                {
                    // A missing or reversed span leaves oldCode empty, and then no body is
                    // replaced, but the renames at the end still run.
                    if ((initializeComponentStartIndex != -1) && (initializeComponentEndIndex != -1) && (initializeComponentEndIndex > initializeComponentStartIndex))
                        oldCode = code.Substring(initializeComponentStartIndex, length);
                    // Only C# carries subscriptions over; in VB the old body's event hookups are
                    // not copied.
                    events = FindEventsInOldCode(oldCode, language);
                    break;
                }
                case VB_LANG:
                {
                    if ((initializeComponentStartIndex != -1) && (initializeComponentEndIndex != -1) && (initializeComponentEndIndex > initializeComponentStartIndex))
                        oldCode = code.Substring(initializeComponentStartIndex, length);
                    break;
                }
            }

            if (events != string.Empty)
            {
                // The recovered subscriptions are inserted two characters before the end of the
                // generated method, so they land inside its closing brace; a base report's text
                // ends with the region end marker after it.
                replaceText = replaceText.Insert(replaceText.Length - 2 - (isBaseReport ? ENDREGION.Length : 0), events);
            }
            if ((oldCode != null) && (oldCode != string.Empty))
            {
                // string.Replace swaps every occurrence of the exact old text, not just the
                // located one.
                code = code.Replace(oldCode, replaceText);
            }
    
            // Renames every occurrence in the file, so calls such as one from the constructor
            // follow the method to its new name.
            code = code.Replace("InitializeReport", "InitializeComponent");

            if(code.IndexOf(FETCHDATA_1) != -1)
            {
                code = code.Replace(FETCHDATA_1,FETCHDATA_1_REP);
            }

            if(code.IndexOf(FETCHDATA_2) != -1)
            {
                code = code.Replace(FETCHDATA_2,FETCHDATA_2_REP);
            }

            return code;
        }

        /// <summary>
        /// Counts '}' backwards from the end of the generated text and returns the position of the
        /// third one; startIndex is not used. With a namespace and class around the members, that
        /// is InitializeComponent's closing brace when it is the last member written. Returns 0 if
        /// fewer than three are found before index 0.
        /// </summary>
        private int FindEndOfInitializeComponent(string code, int startIndex)
        {
            int endindex = 0;
            int numBraces = 0;
            for (int i = code.Length - 1; i > 0; --i)
            {
                if (code[i] == endBrace)
                    ++numBraces;
                if (numBraces == 3)
                {
                    endindex = i;      
                    break;
                }
            }
            return endindex;
        }

        /// <summary>
        /// Builds a code file for an rpx that has none from an embedded template for the language,
        /// filling in the namespace and the class name taken from the rpx file name. For example,
        /// "C:\r\Rep.rpx" yields class Rep written to "C:\r\Rep.cs" (or .vb). The file is
        /// overwritten if it exists, and the template text is returned through code.
        /// </summary>
        private string GenDefaultCodeFile(string rpxFileName, string nameSpace, string lang, out string code)
        {
            string className = Path.GetFileNameWithoutExtension(rpxFileName);
            string rpxFolder = Path.GetDirectoryName(rpxFileName);
            Stream stream = null;
            StreamReader sr = null;

            string codeFileName = string.Empty;
            code = string.Empty;

            switch (lang)
            {
                case CSHARP_LANG:
                    stream = GetType().Module.Assembly.GetManifestResourceStream("DataDynamics.ActiveReports.Package.Resources.ActiveReport.cs");
                    sr = new StreamReader(stream, Encoding.UTF8);
                    code = sr.ReadToEnd();
                    codeFileName = string.Format("{0}\\{1}.cs", rpxFolder, className);
                    break;
                case VB_LANG:
                    stream = GetType().Module.Assembly.GetManifestResourceStream("DataDynamics.ActiveReports.Package.Resources.ActiveReport.vb");
                    sr = new StreamReader(stream, Encoding.UTF8);
                    code = sr.ReadToEnd();
                    codeFileName = string.Format("{0}\\{1}.vb", rpxFolder, className);
                    break;
            }
            // The placeholders are literal template markers; all occurrences are replaced.
            code = code.Replace("[!output SAFE_NAMESPACE_NAME]", nameSpace);
            code = code.Replace("[!output SAFE_CLASS_NAME]", className);

            FileStream fs = new FileStream(codeFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
            BinaryWriter bw = new BinaryWriter(fs, Encoding.UTF8);
            
            // BinaryWriter.Write(char[]) writes only the encoded characters, with no length
            // prefix, so the file holds plain text.
            bw.Write(code.ToCharArray());
            fs.Close();

            return codeFileName;
        }

        /// <summary>
        /// Returns the statements from the one that holds the first "+=" up to the next '}', taken
        /// after the nearest ';' before the "+=". For example, "{ this.a = 1; this.ReportStart +=
        /// h; }" gives " this.ReportStart += h; ". Returns empty when there is no "+=" or no
        /// closing brace, and throws if the backward scan reaches '{' first.
        /// </summary>
        private string FindEventsInOldCode(string oldCode, string lang)
        {
            string events = string.Empty;
            int eventStartIndex = oldCode.IndexOf("+=");
            if (eventStartIndex == -1)
            {
                return events;
            }

            int index = eventStartIndex;
            int semicolonIndex = -1;
            
            //now loop thru til we get to the stat brace, then give it a break
            //now we need to find the ";"
            do
            {
                // The index is decremented before the test, so the scan starts on the character
                // just before "+=".
                if (oldCode[--index] == ';')
                {
                    semicolonIndex = index;
                    break;
                }
                if (oldCode[index] == '{')
                {
                    throw new System.Exception(" reached the start of og InitializeReport");
                }
            } while (semicolonIndex == -1);

            int eventEndIndex = oldCode.IndexOf(endBrace, eventStartIndex);
            if (eventEndIndex == -1)
            {
                return events;
            }

            events = oldCode.Substring(semicolonIndex + 1, eventEndIndex - semicolonIndex - 1);

            return events;
        }

        /// <summary>
        /// Swaps the project's old report references for new ones from the install folder recorded
        /// under HKEY_LOCAL_MACHINE. It quietly does nothing when that key or its InstallPath value
        /// is missing, or when the project exposes no VSProject or references.
        /// </summary>
        private void ChangeReferences()
        {
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Data Dynamics\\ActiveReports for .Net 3.0");
            if (regKey == null)
            {
                return;
            }
            string installPath = regKey.GetValue("InstallPath") as string;
            regKey.Close();
            if (installPath == null)
            {
                return;
            }
            VSLangProj.VSProject VsProject = project.Object as VSLangProj.VSProject;
            if (VsProject == null)
            {
                return;
            }

            VSLangProj.References projReferences = VsProject.References;
            if (projReferences == null)
            {
                return;
            }

            string dllName;
            
            // The two lists stay parallel: entry i of dllList is the file that replaces reference
            // i.
            System.Collections.ArrayList references = new System.Collections.ArrayList();
            System.Collections.ArrayList dllList = new System.Collections.ArrayList();

            foreach (object r in projReferences)
            {
                VSLangProj.Reference reference = r as Reference;
                if (reference != null)
                {
                    // Names are matched exactly, and each matching name maps to one replacement
                    // file.
                    if (reference.Name.CompareTo("ActiveReports") == 0)
                    {
                        references.Add(reference);
                        dllList.Add("ActiveReports3.dll");
                    }
                    
                    if (reference.Name.CompareTo("ActiveReports.Viewer") == 0)
                    {
                        references.Add(reference);
                        dllList.Add("ActiveReports.Viewer3.dll");
                    }
                    
                    if (reference.Name.CompareTo("ActiveReports.Chart") == 0)
                    {
                        references.Add(reference);
                        dllList.Add("ActiveReports.Chart.dll");
                    }
                    
                    if (reference.Name.CompareTo("ActiveReports.Interop") == 0)
                    {
                        references.Add(reference);
                        dllList.Add("ActiveReports.Interop.dll");
                    }
                }
            }
            
            int refCount = references.Count;
            VSLangProj.Reference reference1;
            
            // The counts are only ever assigned equal values, so the matched references are always
            // removed before the new ones are added.
            if (rpxSelectedCount == rpxCount)
            {
                for (int i = 0; i < refCount; i++)
                {
                    reference1 = references[i] as Reference;
                    reference1.Remove();
                }
            }
            for (int i = 0; i < refCount; i++)
            {
                dllName = dllList[i] as string;
                // The path is the install folder joined with the file name, for example
                // InstallPath + separator + "ActiveReports3.dll".
                reference1 = projReferences.Add(installPath + Path.DirectorySeparatorChar + dllName);
            }
            
            references.Clear();
            dllList.Clear();
        }

        /// <summary>
        /// Returns true when InitializeReport exists and its body holds fewer than three "this."
        /// (VB "Me.") prefixes, from the first '{' to the first '}' in C# or to the next "End Sub"
        /// in VB. Returns false when the method is missing, when there are three or more prefixes,
        /// or when any search throws. For example, "{ this.a(); this.b(); }" holds two and yields
        /// true. Each search range extends one character past endIndex.
        /// </summary>
        private bool IsBaseReport(string code, string language)
        {
            try
            {
                int index = -1;
                int endIndex = -1;

                switch (language)
                {
                    case CSHARP_LANG:
                        index = code.IndexOf(INITIALIZEREPORT_CSHARP1);
                        if (index == -1)
                        {
                            index = code.IndexOf(INITIALIZEREPORT_CSHARP2);
                        }
                        if (index != -1)
                        {
                            index = code.IndexOf(startBrace, index);
                        }
                        if (index == -1)
                            break;
                        endIndex = code.IndexOf(endBrace, index);
                        break;

                    case VB_LANG:
                        index = code.IndexOf(INITIALIZEREPORT_VB1);
                        if(index == -1)
                        {
                            index = code.IndexOf(INITIALIZEREPORT_VB2);
                        }
                        if (index != -1)
                        {
                            endIndex = code.IndexOf(ENDCOMPONENT_VB, index);
                        }
                        break;
                }

                // Both markers are -1 only when no InitializeReport method was found, and such
                // code is not a base report.
                if (index == -1 && endIndex == -1)
                {
                    return false;
                }

                switch (language)
                {
                    case CSHARP_LANG:
                    {
                        int firstThisStatement = code.IndexOf(THISDOT, index, endIndex - index + 1);
                        int secondThisStatement = -1;
                        if (firstThisStatement != -1)
                            secondThisStatement = code.IndexOf(THISDOT, firstThisStatement + 1, endIndex - firstThisStatement + 1);
                        if (firstThisStatement != -1 && secondThisStatement != -1)
                        {
                            // The second variable is reused for the third occurrence; it stays
                            // non-null-like (not -1) only when at least three prefixes exist.
                            secondThisStatement = code.IndexOf(THISDOT, secondThisStatement + 1, endIndex - secondThisStatement + 1);
                        }

                        if (secondThisStatement != -1)
                            return false;
                        return true;
                    }
                    case VB_LANG:
                    {
                        int firstMeStatement = code.IndexOf(MEDOT, index, endIndex - index + 1);
                        int secondMeStatement = -1;
                        if (firstMeStatement != -1)
                            secondMeStatement = code.IndexOf(MEDOT, firstMeStatement + 1, endIndex - firstMeStatement + 1);
                        if (firstMeStatement != -1 && secondMeStatement != -1)
                        {
                            secondMeStatement = code.IndexOf(MEDOT, secondMeStatement + 1, endIndex - secondMeStatement + 1);
                        }

                        if (secondMeStatement != -1)
                            return false;
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Rewrites the first resource-manager construction so that its type argument names
        /// className; every occurrence of that exact original text is replaced. The pattern is
        /// chosen by whether version is "8.0", and the code comes back unchanged when the pattern
        /// or its terminator is missing.
        /// </summary>
        private string ReplaceClassName(string code, string className, string language)
        {
            int index = 0;
            int endindex = 0;
            switch (language)
            {
                case CSHARP_LANG:
                {
                    // 2005!
                    if (version == "8.0")
                    {
                        index = code.IndexOf(RESOURCE_CS_2005);
                        if (index == -1)
                            return code; // no resource here..just exit, nothing will be done
                    }
                    else
                    {
                        index = code.IndexOf(RESOURCE_CS);
                        if (index == -1)
                            return code; // no resource here..just exit, nothing will be done
                    }
                    // In C# the replaced text runs from the constructor call through the first ';'
                    // after it, for example "new System.Resources.ResourceManager(typeof(Old));".
                    endindex = code.IndexOf(";", index);
                    if (endindex == -1)
                        return code;
                    break;
                }
                case VB_LANG:
                {
                    // 2005!
                    if (version == "8.0")
                    {
                        index = code.IndexOf(RESOURCE_VB_2005);
                        if (index == -1)
                            return code; // no resource here..just exit, nothing will be done
                    }
                    else
                    {
                        index = code.IndexOf(RESOURCE_VB);
                        if (index == -1)
                            return code; // no resource here..just exit, nothing will be done
                    }
                    // In VB the replaced text ends at the first ')' after the call, so "New
                    // System.Resources.ResourceManager(GetType(Old))" loses "New ...GetType(Old)"
                    // and keeps its final ')'.
                    endindex = code.IndexOf(')', index);
                    if (endindex == -1)
                    {
                        return code;
                    }
                    endindex = code.IndexOf(')', endindex);
                    if (endindex == -1)
                    {
                        return code;
                    }
                    break;
                }
            }

            string replaceText = string.Empty;
            if (index == -1 && endindex == -1)
            {
                return code;
            }
            string originalText = string.Empty;
            switch (language)
            {
                case CSHARP_LANG:
                {
                    if (version == "8.0")
                    {
                        // Example: with className "Rep" the C# text becomes "new
                        // System.Resources.ResourceManager(typeof(Rep));".
                        replaceText = RESOURCE_CS_2005 + className + "));";
                        originalText = code.Substring(index, endindex - index + 1);
                    }
                    else
                    {
                        replaceText = RESOURCE_CS + className + "));";
                        originalText = code.Substring(index, endindex - index + 1);
                    }
                    break;
                }
                case VB_LANG:
                {
                    if (version == "8.0")
                    {
                        // Only one ')' is appended, matching the span that ends at the first ')'
                        // and leaving the original closing ')' after it.
                        replaceText = RESOURCE_VB_2005 + className + ")";
                        originalText = code.Substring(index, endindex - index + 1);
                    }
                    else
                    {
                        replaceText = RESOURCE_VB + className + ")";
                        originalText = code.Substring(index, endindex - index + 1);
                    }
                    break;
                }
            }
            if ((originalText != string.Empty) && (originalText != null))
            {
                code = code.Replace(originalText, replaceText);
            }

            return code;
        }

        /// <summary>
        /// Returns the class name only when a resource-manager call of the active pattern exists,
        /// else empty. C# takes the text between the first "class" and the next ':', VB between the
        /// first "Class" and the next "Inherits", skipping the five letters of the keyword and
        /// trimming. For example, "public class Rep : X" gives "Rep". The first occurrence of the
        /// keyword anywhere in the file is used.
        /// </summary>
        private string FindClassName(string code, string language)
        {
            switch (language)
            {
                case CSHARP_LANG:
                {
                    if (version == "8.0")
                    {
                        if (code.IndexOf(RESOURCE_CS_2005) == -1)
                        {
                            return string.Empty;
                        }
                    }
                    else
                    {
                        if (code.IndexOf(RESOURCE_CS) == -1)
                        {
                            return string.Empty;
                        }
                    }

                    break;
                }
                case VB_LANG:
                {
                    if (version == "8.0")
                    {
                        if (code.IndexOf(RESOURCE_VB_2005) == -1)
                        {
                            return string.Empty;
                        }
                    }
                    else
                    {
                        if (code.IndexOf(RESOURCE_VB) == -1)
                        {
                            return string.Empty;
                        }
                    }
                    
                    break;
                }
            }

            int startIndex = 0;
            int endindex = 0;

            switch (language)
            {
                case CSHARP_LANG:
                    startIndex = code.IndexOf("class");
                    if (startIndex == -1)
                        break;
                    endindex = code.IndexOf(COLON, startIndex);
                    break;

                case VB_LANG:
                    startIndex = code.IndexOf("Class");
                    if (startIndex != -1)
                    {
                        endindex = code.IndexOf(INHERITS, startIndex);
                    }
                    break;
            }
            if (startIndex == -1 && endindex == -1)
            {
                return string.Empty;
            }
            // A colon or Inherits before the keyword would give a negative length, so an empty
            // name is returned instead.
            if (endindex < startIndex)
            {
                return string.Empty;
            }
            string className = string.Empty;

            switch (language)
            {
                case CSHARP_LANG:
                    className = code.Substring(startIndex + 5, endindex - startIndex - 5);
                    break;
                case VB_LANG:
                    className = code.Substring(startIndex + 5, endindex - startIndex - 5);
                    break;
            }

            if (className == null)
            {
                return string.Empty;
            }
            className = className.Trim();
            return className;
        }

        /// <summary>
        /// Writes the generated resources next to the code file, with the extension replaced. For
        /// example, "C:\r\Rep.cs" becomes "C:\r\Rep.resx". Returns an empty string when the name
        /// has no '.', when there are no resources, or when writing fails, so the caller then adds
        /// no resource item.
        /// </summary>
        private string GetResourceFile(string codeFileName,MemoryStream mms)
        {
            string resourceFile = string.Empty;
            if (mms == null)
            {
                return resourceFile;
            }

            int index = codeFileName.LastIndexOf(".");
            if (index == -1)
            {
                return resourceFile;
            }

            resourceFile = codeFileName.Substring(0,index);
            resourceFile += ".resx";

            // ToArray returns the stream's contents, without the unused capacity of its buffer.
            byte[] b = mms.ToArray();
            if (b.Length == 0)
            {
                return string.Empty;
            }

            try
            {
                // FileMode.Create overwrites a .resx of the same name.
                FileStream fs = new FileStream(resourceFile, FileMode.Create, FileAccess.Write, FileShare.None);
                fs.Write(b,0,b.Length);
                fs.Flush();
                fs.Close();
            }
            catch (Exception e)
            {
                resourceFile = string.Empty;
            }

            return resourceFile;
        }


        /// <summary>
        /// Updates the given rpx files and their code files in place.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="language"></param>
        private void MisterDModifyRpX(System.Collections.ArrayList list, string language)
        {
            string tempCodeFile = null;
            string tempRpxFile = null;

            string codeFileName = string.Empty;
            try
            {
                foreach (MisterDRPX rpxInfo in list)
                {
                    // compute some stuff regarding the rpx and its associated code files
                    string rpxFolder = Path.GetDirectoryName(rpxInfo.rpxFileName);
                    codeFileName = rpxInfo.codeFileName;
                    string code = string.Empty;
                    bool generateCode = true;

                    //now make sure that the cs file exists; if not there is no point in continuing with this one

                    if (codeFileName == null)
                    {
                        continue;
                    }
                    else
                    {
                        // this is when the report has a code file, now we need to open the code file
                        // so the InitializeReports method can be updated with the correct resources.
                        StreamReader stream = new StreamReader(rpxInfo.codeFileName, Encoding.UTF8);
                        code = stream.ReadToEnd();
                        stream.Close();
                    }

                    // create a backup code and rpx files
                    // name of files will be same but in new folder
                    tempCodeFile = string.Format("{0}\\{1}", rpxFolder, "tempCode");
                    tempRpxFile = string.Format("{0}\\{1}", rpxFolder, "tempRpx");

                    // create .old versions of the rpx file and its associated code file
                    File.Copy(codeFileName, tempCodeFile, true);
                    File.Copy(rpxInfo.rpxFileName, tempRpxFile, true);
                    File.Copy(tempCodeFile, codeFileName + ".old", true);
                    File.Copy(tempRpxFile, rpxInfo.rpxFileName + ".old", true);
                    File.Delete(tempCodeFile);
                    File.Delete(tempRpxFile);

                    string InitializeComponentText = string.Empty;
                    string resourceFile = string.Empty;
                    if (generateCode == true)
                    {
                        // Unlike ModifyRpX, a base report is decided only from the code, since
                        // every entry that reaches this point has a code file.
                        bool isBaseReport = IsBaseReport(code, language);
                        InitializeComponentText = GetInitializedComponentText(rpxInfo.rpxFileName, language, isBaseReport, codeFileName, out resourceFile);
                        code = ReplaceText(code, InitializeComponentText, language, isBaseReport);
                        string className = FindClassName(code, language);
                        if (className != string.Empty)
                        {
                            code = ReplaceClassName(code, className, language);
                        }
                    }

                    // create the code file
                    FileStream fs = new FileStream(codeFileName, FileMode.Create, FileAccess.Write, FileShare.None);
                    TextWriter tw = new StreamWriter(fs, Encoding.UTF8);

                    // write the new code that is in the streamreader to the new cs file(doesnt have designer generated code in it)
                    tw.Write(code);
                    tw.Flush();
                    fs.Close();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Exception thrown while converting project: " + e.Message, "ActiveReports Report Converter");
            }
        }
        #endregion
    }
}
