using System;

namespace [!output SAFE_NAMESPACE_NAME]
{
    public class [!output SAFE_CLASS_NAME] : DataDynamics.ActiveReports.ActiveReport3
    {
        public [!output SAFE_CLASS_NAME]()
        {
            InitializeComponent();
        }

        #region ActiveReports Designer generated code
        private void InitializeComponent()
        {
        }
        #endregion
    }
}
