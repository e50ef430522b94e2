Namespace [!output SAFE_NAMESPACE_NAME]
    Public Class [!output SAFE_CLASS_NAME]
        Inherits DataDynamics.ActiveReports.ActiveReport3

        Public Sub New()
            MyBase.New()
            InitializeComponent()
        End Sub

#Region "ActiveReports Designer generated code"
        Private Sub InitializeComponent()
        End Sub
#End Region

    End Class
End Namespace
