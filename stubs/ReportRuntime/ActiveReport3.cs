// Stand-in for the report runtime library's ActiveReport3 class (DataDynamics.ActiveReports),
// which no package registry serves. It holds only what the converter uses: the section list, the
// data source and the loading of the sections of an .rpx layout file.

#region Using directives

using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Xml;

#endregion

namespace DataDynamics.ActiveReports
{
    /// <summary>
    /// A report: a component whose sections are designed and serialized as its content.
    /// </summary>
    public class ActiveReport3 : Component
    {
        private SectionCollection sections = new SectionCollection();
        private object dataSource = null;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SectionCollection Sections
        {
            get { return sections; }
        }

        [DefaultValue(null)]
        public object DataSource
        {
            get { return dataSource; }
            set { dataSource = value; }
        }

        /// <summary>
        /// Reads the sections of an .rpx layout file. Each Section element of the Sections list
        /// becomes a component of the matching section class (a plain Section for other kinds),
        /// created through the designer host of the report's site, named by its Name attribute,
        /// with its Height turned from twips into inches. Controls inside sections are not read.
        /// </summary>
        public void LoadLayout(string fileName)
        {
            IDesignerHost host = (IDesignerHost)Site.GetService(typeof(IDesignerHost));

            XmlDocument layout = new XmlDocument();
            layout.Load(fileName);

            foreach (XmlElement element in layout.SelectNodes("//Sections/Section"))
            {
                Type sectionType;
                switch (element.GetAttribute("Type"))
                {
                    case "ReportHeader":
                        sectionType = typeof(ReportHeader);
                        break;
                    case "Detail":
                        sectionType = typeof(Detail);
                        break;
                    case "ReportFooter":
                        sectionType = typeof(ReportFooter);
                        break;
                    default:
                        sectionType = typeof(Section);
                        break;
                }

                Section section = (Section)host.CreateComponent(sectionType, element.GetAttribute("Name"));
                string height = element.GetAttribute("Height");
                if (height.Length != 0)
                {
                    section.Height = float.Parse(height, CultureInfo.InvariantCulture) / 1440f;
                }
                sections.Add(section);
            }
        }
    }

    /// <summary>
    /// The sections of a report, in their order.
    /// </summary>
    public class SectionCollection : CollectionBase
    {
        public void Add(Section section)
        {
            List.Add(section);
        }
    }
}
