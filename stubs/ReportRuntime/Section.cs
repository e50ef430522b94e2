// Stand-in for the report runtime library's section classes (DataDynamics.ActiveReports), which no
// package registry serves. A section holds only its height.

#region Using directives

using System.ComponentModel;

#endregion

namespace DataDynamics.ActiveReports
{
    /// <summary>
    /// A band of a report; its height is in inches.
    /// </summary>
    public class Section : Component
    {
        private float height = 0f;

        public float Height
        {
            get { return height; }
            set { height = value; }
        }
    }

    public class ReportHeader : Section
    {
    }

    public class Detail : Section
    {
    }

    public class ReportFooter : Section
    {
    }
}
