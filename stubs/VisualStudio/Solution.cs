// Stand-in for the IDE's solution and project model (EnvDTE, VSLangProj), which only the IDE makes:
// old-style .csproj/.vbproj files opened as the projects of one solution, given to the package
// through the automation interfaces it calls.

#region Using directives

using System;
using System.Collections;
using System.IO;
using System.Xml;

using DataDynamics.ActiveReports.Converter;

#endregion

namespace VisualStudio
{
    #region Dte

    /// <summary>
    /// The IDE (EnvDTE.DTE) with one solution.
    /// </summary>
    public class Dte : Automation
    {
        private Solution solution = new Solution();

        /// <summary>
        /// Opens the project files as the projects of one solution.
        /// </summary>
        public Dte(string[] projectFiles) : base(typeof(EnvDTE.DTE))
        {
            foreach (string projectFile in projectFiles)
            {
                solution.List.Add(new Project(Path.GetFullPath(projectFile)));
            }
        }

        public string Version
        {
            // A fixed version string here, while the IDE's DTE.Version gives the version of the
            // IDE that is running.
            get { return "8.0"; }
        }

        public EnvDTE.Solution Solution
        {
            get { return (EnvDTE.Solution)solution.GetTransparentProxy(); }
        }

        public ArrayList Projects
        {
            get { return solution.List; }
        }
    }

    #endregion

    #region Collections

    /// <summary>
    /// A collection of automation objects: Projects, ProjectItems, References.
    /// </summary>
    public class Collection : Automation
    {
        private ArrayList list = new ArrayList();

        public Collection(Type automationInterface) : base(automationInterface)
        {
        }

        public ArrayList List
        {
            get { return list; }
        }

        public int Count
        {
            get { return list.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            ArrayList proxies = new ArrayList();
            foreach (Automation member in list)
            {
                proxies.Add(member.GetTransparentProxy());
            }
            return proxies.GetEnumerator();
        }
    }

    /// <summary>
    /// The solution (EnvDTE.Solution): its projects.
    /// </summary>
    public class Solution : Automation
    {
        private Collection projects = new Collection(typeof(EnvDTE.Projects));

        public Solution() : base(typeof(EnvDTE.Solution))
        {
        }

        public ArrayList List
        {
            get { return projects.List; }
        }

        public EnvDTE.Projects Projects
        {
            get { return (EnvDTE.Projects)projects.GetTransparentProxy(); }
        }
    }

    /// <summary>
    /// The items of a project or of an item (EnvDTE.ProjectItems).
    /// </summary>
    public class ProjectItems : Collection
    {
        private Project project;

        public ProjectItems(Project project) : base(typeof(EnvDTE.ProjectItems))
        {
            this.project = project;
        }

        public EnvDTE.Project ContainingProject
        {
            get { return (EnvDTE.Project)project.GetTransparentProxy(); }
        }

        /// <summary>
        /// Adds a file or folder item here.
        /// </summary>
        public ProjectItem Add(string fileName, bool folder)
        {
            ProjectItem item = new ProjectItem(project, this, fileName, folder);
            List.Add(item);
            return item;
        }

        public EnvDTE.ProjectItem AddFromFile(string fileName)
        {
            return (EnvDTE.ProjectItem)Add(Path.GetFullPath(fileName), false).GetTransparentProxy();
        }
    }

    /// <summary>
    /// The references of a project (VSLangProj.References).
    /// </summary>
    public class References : Collection
    {
        public References() : base(typeof(VSLangProj.References))
        {
        }

        /// <summary>
        /// Adds a reference to the assembly file, named after the file.
        /// </summary>
        public VSLangProj.Reference Add(string bstrPath)
        {
            Reference reference = new Reference(this, Path.GetFileNameWithoutExtension(bstrPath), bstrPath);
            List.Add(reference);
            return (VSLangProj.Reference)reference.GetTransparentProxy();
        }
    }

    #endregion

    #region Project

    /// <summary>
    /// A project (EnvDTE.Project) read from an old-style project file.
    /// </summary>
    public class Project : Automation
    {
        private static readonly string[] ItemKinds = { "Compile", "None", "EmbeddedResource", "Content" };

        private string fileName;
        private ProjectItems items;
        private Properties properties = new Properties();
        private References references = new References();
        private CodeModel codeModel;

        public Project(string fileName) : base(typeof(EnvDTE.Project))
        {
            this.fileName = fileName;
            items = new ProjectItems(this);
            codeModel = new CodeModel(fileName.EndsWith(".vbproj") ? ARReportConverter.VB_LANG : ARReportConverter.CSHARP_LANG);

            XmlDocument document = new XmlDocument();
            document.Load(fileName);

            foreach (XmlElement element in document.GetElementsByTagName("RootNamespace"))
            {
                properties.Add("DefaultNamespace", element.InnerText);
            }

            foreach (XmlElement element in document.GetElementsByTagName("Reference"))
            {
                string hintPath = ChildText(element, "HintPath");
                references.List.Add(new Reference(references, element.GetAttribute("Include").Split(',')[0].Trim(), hintPath == null ? null : FullPath(hintPath)));
            }

            // Files first, then the files that depend upon them, under them.
            Hashtable files = new Hashtable();
            ArrayList dependents = new ArrayList();
            foreach (string kind in ItemKinds)
            {
                foreach (XmlElement element in document.GetElementsByTagName(kind))
                {
                    if (ChildText(element, "DependentUpon") != null)
                        dependents.Add(element);
                    else
                        files[element.GetAttribute("Include")] = AddFile(element.GetAttribute("Include"));
                }
            }
            foreach (XmlElement element in dependents)
            {
                string include = element.GetAttribute("Include");
                ProjectItem parent = (ProjectItem)files[include.Substring(0, include.LastIndexOf('\\') + 1) + ChildText(element, "DependentUpon")];
                if (parent == null)
                    AddFile(include);
                else
                    parent.Items.Add(FullPath(include), false);
            }
        }

        /// <summary>
        /// Adds the file of the project relative path under the folder items of its path.
        /// </summary>
        private ProjectItem AddFile(string include)
        {
            ProjectItems parent = items;
            string[] parts = include.Split('\\');
            string path = Path.GetDirectoryName(fileName);
            for (int i = 0; i < parts.Length - 1; i++)
            {
                path = Path.Combine(path, parts[i]);
                ProjectItem folder = null;
                foreach (ProjectItem item in parent.List)
                {
                    if (item.FileName == path)
                        folder = item;
                }
                if (folder == null)
                    folder = parent.Add(path, true);
                parent = folder.Items;
            }
            return parent.Add(FullPath(include), false);
        }

        /// <summary>
        /// The full path of a path relative to the project, written with backslashes as in the
        /// project file.
        /// </summary>
        private string FullPath(string relativePath)
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(fileName), relativePath.Replace('\\', Path.DirectorySeparatorChar)));
        }

        private static string ChildText(XmlElement element, string name)
        {
            foreach (XmlNode child in element.ChildNodes)
            {
                if (child.LocalName == name)
                    return child.InnerText;
            }
            return null;
        }

        public string FileName
        {
            get { return fileName; }
        }

        public ProjectItems Items
        {
            get { return items; }
        }

        public References ReferenceList
        {
            get { return references; }
        }

        public EnvDTE.ProjectItems ProjectItems
        {
            get { return (EnvDTE.ProjectItems)items.GetTransparentProxy(); }
        }

        public EnvDTE.Properties Properties
        {
            get { return (EnvDTE.Properties)properties.GetTransparentProxy(); }
        }

        public EnvDTE.CodeModel CodeModel
        {
            get { return (EnvDTE.CodeModel)codeModel.GetTransparentProxy(); }
        }

        /// <summary>
        /// The project's language specific object (VSLangProj.VSProject).
        /// </summary>
        public object Object
        {
            get { return new VSProject(references).GetTransparentProxy(); }
        }
    }

    /// <summary>
    /// The code model of a project (EnvDTE.CodeModel): its language.
    /// </summary>
    public class CodeModel : Automation
    {
        private string language;

        public CodeModel(string language) : base(typeof(EnvDTE.CodeModel))
        {
            this.language = language;
        }

        public string Language
        {
            get { return language; }
        }
    }

    /// <summary>
    /// A project's language specific object (VSLangProj.VSProject): its references.
    /// </summary>
    public class VSProject : Automation
    {
        private References references;

        public VSProject(References references) : base(typeof(VSLangProj.VSProject))
        {
            this.references = references;
        }

        public VSLangProj.References References
        {
            get { return (VSLangProj.References)references.GetTransparentProxy(); }
        }
    }

    #endregion

    #region ProjectItem

    /// <summary>
    /// A file or folder of a project (EnvDTE.ProjectItem).
    /// </summary>
    public class ProjectItem : Automation
    {
        // As in the IDE, a folder item has seven properties and a file item another count.
        private static readonly string[] FolderProperties = { "FileName", "FullPath", "LocalPath", "URL", "Extender", "ExtenderNames", "ExtenderCATID" };
        private static readonly string[] FileProperties = { "FileName", "FullPath", "LocalPath", "URL", "BuildAction", "CustomTool", "CustomToolNamespace", "Extender", "ExtenderNames", "ExtenderCATID" };

        private Project project;
        private ProjectItems parent;
        private ProjectItems items;
        private Properties properties = new Properties();
        private string fileName;

        public ProjectItem(Project project, ProjectItems parent, string fileName, bool folder) : base(typeof(EnvDTE.ProjectItem))
        {
            this.project = project;
            this.parent = parent;
            this.fileName = fileName;
            items = new ProjectItems(project);
            foreach (string name in folder ? FolderProperties : FileProperties)
            {
                // Only FileName and the properties whose names end in Path get values here:
                // FileName gets the bare file name and the paths get the full path. The rest, URL
                // and BuildAction among them, stay null, unlike the IDE, which fills them for a
                // real file.
                properties.Add(name, name == "FileName" ? Path.GetFileName(fileName) : (name.EndsWith("Path") ? fileName : null));
            }
        }

        public string FileName
        {
            get { return fileName; }
        }

        public ProjectItems Items
        {
            get { return items; }
        }

        /// <summary>
        /// The index is ignored and the item's one file name comes back for any index, while
        /// EnvDTE's FileNames takes a one-based index into the item's files.
        /// </summary>
        public string get_FileNames(short index)
        {
            return fileName;
        }

        public EnvDTE.Properties Properties
        {
            get { return (EnvDTE.Properties)properties.GetTransparentProxy(); }
        }

        public EnvDTE.ProjectItems ProjectItems
        {
            get { return (EnvDTE.ProjectItems)items.GetTransparentProxy(); }
        }

        public EnvDTE.Project ContainingProject
        {
            get { return (EnvDTE.Project)project.GetTransparentProxy(); }
        }

        /// <summary>
        /// Removes the item from the project and deletes its file.
        /// </summary>
        public void Delete()
        {
            parent.List.Remove(this);
            File.Delete(fileName);
        }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Named properties (EnvDTE.Properties).
    /// </summary>
    public class Properties : Automation
    {
        private Hashtable properties = new Hashtable();

        public Properties() : base(typeof(EnvDTE.Properties))
        {
        }

        public void Add(string name, object value)
        {
            properties[name] = new Property(value);
        }

        public int Count
        {
            get { return properties.Count; }
        }

        public EnvDTE.Property Item(object index)
        {
            // Properties are found only by name here, so a numeric index finds none and throws
            // ArgumentException, while EnvDTE's Properties.Item also takes a one-based index.
            Property property = (Property)properties[index];
            if (property == null)
                throw new ArgumentException("No property " + index);
            return (EnvDTE.Property)property.GetTransparentProxy();
        }
    }

    /// <summary>
    /// A property's value (EnvDTE.Property).
    /// </summary>
    public class Property : Automation
    {
        private object value;

        public Property(object value) : base(typeof(EnvDTE.Property))
        {
            this.value = value;
        }

        /// <summary>
        /// Value is read only here: setting it through EnvDTE.Property finds no set_Value member,
        /// so Automation.Invoke answers with NotImplementedException. The IDE's Property.Value can
        /// be set.
        /// </summary>
        public object Value
        {
            get { return value; }
        }
    }

    #endregion

    #region Reference

    /// <summary>
    /// A reference of a project (VSLangProj.Reference).
    /// </summary>
    public class Reference : Automation
    {
        private References references;
        private string name;
        private string path;

        public Reference(References references, string name, string path) : base(typeof(VSLangProj.Reference))
        {
            this.references = references;
            this.name = name;
            this.path = path;
        }

        public string Name
        {
            get { return name; }
        }

        public string Path
        {
            get { return path; }
        }

        public void Remove()
        {
            references.List.Remove(this);
        }
    }

    #endregion
}
