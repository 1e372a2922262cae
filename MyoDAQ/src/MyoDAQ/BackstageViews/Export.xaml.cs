/*
 * Builds the export view's view model, gives it a browse command that opens a save-file dialog for
 * a CSV target and stores the chosen path in the model's FileName, and makes it the DataContext.
 * Each time the view turns visible it asks the model to update its models.
 */
using System.Windows;
using System.Windows.Controls;
using MyoDAQ.BackstageViews.ExportData;
using Telerik.Windows.Controls;

namespace MyoDAQ.BackstageViews
{
  /// <summary>
  /// Interaction logic for Export.xaml
  /// </summary>
  public partial class Export : UserControl
  {
    public Export()
    {
      {
        MainViewModel vm = new MainViewModel();
        vm.BrowseFile = new DelegateCommand((object o) =>
        {
          Microsoft.Win32.SaveFileDialog dlg = new()
          {
            // Set filter for file extension and default file extension
            Filter = "CSV Files (*.csv)|*.csv|All Files (*.*)|*.*",
            DefaultExt = ".csv",
            AddExtension = true,
            CheckFileExists = false,
            CheckPathExists = true,
            Title = "Select a file to export to",
            ValidateNames = true,
            InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal)
          };

          bool? result = dlg.ShowDialog();
          // ShowDialog returns false or null when the user cancels, so only a confirmed choice
          // replaces FileName.
          if (result == true)
            vm.FileName = dlg.FileName;
        });
        // The view model is set before InitializeComponent builds the XAML tree.
        DataContext = vm;
      }
      InitializeComponent();
    }

    public void OnIsEnabled()
    {
    }

    private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // NewValue arrives boxed, so it is type-checked before the cast; a change to hidden does
      // nothing.
      if (e.NewValue is bool && (bool)e.NewValue == true)
      {
        (DataContext as MainViewModel).UpdateModels();
      }
    }
  }
}
