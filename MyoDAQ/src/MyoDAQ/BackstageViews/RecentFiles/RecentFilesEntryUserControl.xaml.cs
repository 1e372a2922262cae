/*
 * Opens a recent-file entry when its control is double-clicked: the handler takes the entry model
 * from the control's DataContext and runs the entry's open command only when the entry reports
 * itself available.
 */
namespace MyoDAQ.BackstageViews.RecentFiles
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class RecentFilesEntryUserControl : UserControl
    {
        public RecentFilesEntryUserControl()
        {
            InitializeComponent();
        }

        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var entry = this.DataContext as RecentFilesEntryModel;
            if (entry.IsAvailable)
            {
                entry.OpenFileCommand.Execute(null);
            }
        }
    }
}
