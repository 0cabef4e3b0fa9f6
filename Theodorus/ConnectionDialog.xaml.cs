/*
 * Edits a SQLite connection string in a modal window whose controls bind to a connection string
 * builder. Callers may set ConnectionString before showing it and read it back once DialogResult
 * is true. OK and Cancel close the window with true or false. OK is enabled only while
 * ValidateAllBindings reports true. Browse puts a chosen path into the Filename box.
 */
using System.Data.SQLite;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;

namespace Theodorus
{
	/// <summary>
	/// Interaction logic for ConnectionDialog.xaml
	/// </summary>
	public partial class ConnectionDialog : Window
	{
		private readonly SQLiteConnectionStringBuilder _builder = new SQLiteConnectionStringBuilder();

		public ConnectionDialog()
		{
			InitializeComponent();

			// Makes the builder the binding source, so the XAML controls edit its keys directly.
			DataContext = _builder;
		}

		public string ConnectionString
		{
			get { return _builder.ConnectionString; }
			// Setting this parses the whole string and replaces the builder's keys.
			set { _builder.ConnectionString = value; }
		}

		private void ExecuteOk(object sender, ExecutedRoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		private void CanExecuteOk(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.ValidateAllBindings();
		}

		private void ExecuteCancel(object sender, ExecutedRoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}

		private void ExecuteBrowse(object sender, ExecutedRoutedEventArgs e)
		{
			var dialog = new OpenFileDialog
			{
				AddExtension = true,
				CheckFileExists = false,
				CheckPathExists = true,
				DefaultExt = ".sqlite",
				Filter = "Database Files (*.sqlite)|*.sqlite|Database Files (*.db)|*.db|All Files (*.*)|*.*",
				FilterIndex = 0,
				RestoreDirectory = true,
				Multiselect = false,
				DereferenceLinks = true,
				ValidateNames = true
			};
			var result = dialog.ShowDialog();

			// ShowDialog returns a nullable bool, so both cancel and null leave the box unchanged.
			if (result == true)
			{
				Filename.Text = dialog.FileName;
			}
		}
	}
}
