/*
 * Code-behind that forwards window events to a MainWindowViewModel used as the data context. These
 * events cover the password text, encrypt or decrypt mode, grid selection, dropped files and
 * hyperlink clicks, and settings are saved when the window closes. The view model is created with
 * the window and lives as long as it does.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace GALVOTIX.App.Wpf.Encoding
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        private readonly MainWindowViewModel _viewModel = new MainWindowViewModel();

        public MainWindow()
        {
            InitializeComponent();
            DataContext = _viewModel;
            // Copies the view model's language into Statics and back; if SelectedLanguage is null,
            // Statics.Language reads as "English", so the view model then holds "English" too.
            Statics.Language = _viewModel.SelectedLanguage;
            _viewModel.SelectedLanguage = Statics.Language;
        }

        private void PbEncodingPassword_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            // PasswordBox.Password cannot be bound, so each change is copied by hand.
            _viewModel.Password = ((PasswordBox) sender).Password;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            _viewModel.SaveGalvotixAppSettings();
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var rb = sender as RadioButton;
            // The mode is chosen by the button's Name, and any other name leaves it unchanged.
            if (rb.Name == "EncryptMode")
            {
                _viewModel.EncodingMode = EncodingModes.EncryptMode;
            }
            else if (rb.Name == "DecryptMode")
            {
                _viewModel.EncodingMode = EncodingModes.DecryptMode;
            }
        }

        private void EncodeDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rebuilt from scratch on each change, so the list mirrors the grid's current
            // selection.
            _viewModel.ListOfSelectedFiles.Clear();
            var grid = (DataGrid) sender;
            foreach (var o in grid.SelectedItems)
            {
                // Exact type match, so items of any other type, subclasses included, are skipped.
                if (o.GetType().Equals(typeof (NcEncodingDataSet)))
                {
                    _viewModel.ListOfSelectedFiles.Add((NcEncodingDataSet) o);
                }
            }
        }

        private void DG_Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Opens the link's address with the shell's default handler.
            Process.Start(((Hyperlink) e.OriginalSource).NavigateUri.AbsoluteUri);
        }

        private void EncodeDataGrid_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Only file drops are accepted, shown with the link cursor.
                e.Effects = DragDropEffects.Link;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        private void EncodeDataGrid_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var files = (string[]) e.Data.GetData(DataFormats.FileDrop);
                _viewModel.DroppedFiles(files);
            }
        }

        private void PbEncodingPassword_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var shiftPressed = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            // The password is shown only when Ctrl and Shift are both held during the
            // double-click.
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && shiftPressed)
                MessageBox.Show(_viewModel.Password);
        }
    }
}
