using System;
using Telerik.Windows.Controls;

namespace MyoDAQ.Views
{
    /// <summary>
    /// Interaction logic for ExceptionViewer.xaml: shows an exception's message and stack trace.
    /// </summary>
    public partial class ExceptionViewer : RadWindow
    {
        public ExceptionViewer(Exception exception)
        {
            DataContext = exception;
            InitializeComponent();
        }
    }
}
