#region Using directives

using System;
using System.Windows.Forms.Design;

using DataDynamics.ActiveReports.Converter;

#endregion

namespace DataDynamics.ActiveReports.Package
{
    /// <summary>
    /// The package the IDE starts. It is made with the IDE's services; its menu command converts
    /// the reports of the open solution.
    /// </summary>
    public class ARVSPackage
    {
        private IServiceProvider serviceProvider;

        public ARVSPackage(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Handler of the "convert reports" menu command.
        /// </summary>
        public void OnConvertReports(object sender, EventArgs e)
        {
            EnvDTE.DTE dte = serviceProvider.GetService(typeof(EnvDTE.DTE)) as EnvDTE.DTE;
            IUIService uiService = serviceProvider.GetService(typeof(IUIService)) as IUIService;

            new ARReportConverter(dte, uiService).RunConverter();
        }
    }
}
