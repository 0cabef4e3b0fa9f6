/*
 * Main query window. The user sets a connection string through a dialog, which stores it on the
 * model, then types SQL in a Scintilla editor and runs either the selected text or the whole text.
 * ExecuteCommand opens one SQLite connection per run and splits the text into statements. It runs
 * each statement through a data adapter and feeds every table, "Ok" response or error to both
 * renderers in step. The HTML page appears in the Output browser, and Save Results writes either
 * renderer's output. The other handlers bind routed commands to editor clipboard, undo and file
 * actions and decide when commands are enabled.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using ScintillaNet;

namespace Theodorus
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// _model is the DataContext. It holds the connection string that ExecuteCommand uses and
        /// IsConnected, which enables Open Query.
        /// </summary>
        private readonly TheodorusModel _model = new TheodorusModel();
        /// <summary>
        /// Both renderers get the same calls on every run, so the shown HTML and the saved text
        /// describe the same results.
        /// </summary>
        private readonly IResultsRenderer _htmlRenderer = new HtmlResultsRenderer();
        private readonly IResultsRenderer _textRenderer = new TextResultsRenderer();

        public MainWindow()
        {
            InitializeComponent();
            DataContext = _model;
        }

        private void ExecuteOpen(object sender, ExecutedRoutedEventArgs e)
        {
            // The dialog starts from the default connection string in settings, not from the
            // current one. ShowDialog returns a nullable bool, and only true changes the model;
            // false or null leave it unchanged.
            var dlg = new ConnectionDialog {
                Owner = this,
                ConnectionString = Properties.Settings.Default.DefaultConnectionString
            };

            if (dlg.ShowDialog() ?? false)
            {
                _model.ConnectionString = dlg.ConnectionString;
            }
        }

        private void ExecuteExit(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void CanExecuteOptions(object sender, CanExecuteRoutedEventArgs e)
        {
            // Options is always disabled, so its empty handler is never reached through the
            // command.
            e.CanExecute = false;
        }

        private void ExecuteOptions(object sender, ExecutedRoutedEventArgs e)
        {
            
        }

        private void ExecuteAbout(object sender, ExecutedRoutedEventArgs e)
        {
            var about = new About {Owner = this};
            about.ShowDialog();
        }

        private void CanExecuteQuery(object sender, CanExecuteRoutedEventArgs e)
        {
            // While QueryText is null, CanExecute keeps its default false and Execute stays
            // disabled.
            if(QueryText != null)
                e.CanExecute = !String.IsNullOrEmpty(QueryText.Text);
        }

        private void ExecuteQuery(object sender, ExecutedRoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(QueryText.Text))
            {
                // A non-empty selection runs on its own, so highlighting one statement out of
                // several runs just that statement.
                if(!String.IsNullOrEmpty(QueryText.Selection.Text))
                    ExecuteCommand(QueryText.Selection.Text);
                else
                    ExecuteCommand(QueryText.Text);
            }
        }

        /// <summary>
        /// Runs a batch and shows the HTML result. No exception leaves this method. A failed open
        /// is reported once against the whole text. A failed statement is reported against that
        /// statement only, and the run continues.
        /// </summary>
        private void ExecuteCommand(string queryString)
        {
            // Both renderers are cleared first, so each run's output replaces the previous run's
            // instead of adding to it.
            _textRenderer.Reset();
            _htmlRenderer.Reset();

            using (var connection = new SQLiteConnection(_model.ConnectionString))
            {
                try
                {
                    connection.Open();

                    // Statements are split at each ';' that ends one. "select 1; select 2;" gives
                    // two statements and one blank trailing piece, which is skipped below.
                    var commands = SqlStatements.Split(queryString);
                    foreach (var commandText in commands)
                    {
                        if (commandText.Trim().Length == 0)
                            continue;
                        // Every statement gets a new command on the same open connection, so
                        // temporary tables or settings made by one statement are seen by later
                        // ones.
                        using (var command = new SQLiteCommand(connection))
                        {
                            // This catch records the failing statement and goes on with the next.
                            // For "bad; select 1;" the output is one error followed by one table.
                            try
                            {
                                command.CommandType = CommandType.Text;
                                command.CommandText = commandText;

                                var set = new DataSet();
                                var adapter = new SQLiteDataAdapter(command);
                                // Fill adds one DataTable per result set. A statement with no
                                // result set, such as an insert, leaves the set empty and is
                                // reported as "Ok".
                                adapter.Fill(set);

                                if (set.Tables.Count == 0)
                                {
                                    _textRenderer.AddResponse(commandText, "Ok");
                                    _htmlRenderer.AddResponse(commandText, "Ok");
                                }
                                else
                                {
                                    // One statement can yield several tables, and each is rendered
                                    // under the same statement text.
                                    foreach (DataTable table in set.Tables)
                                    {
                                        _textRenderer.AddTable(commandText, table);
                                        _htmlRenderer.AddTable(commandText, table);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                _htmlRenderer.AddError(commandText, e.Message);
                                _textRenderer.AddError(commandText, e.Message);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Open failed (no Data Source, or a folder that does not exist). The failure is
                    // reported as an error for the whole query, which did not run.
                    _htmlRenderer.AddError(queryString, e.Message);
                    _textRenderer.AddError(queryString, e.Message);
                }
                finally
                {
                    // Close runs after success and failure alike, and the using block then
                    // disposes the connection.
                    connection.Close();
                }
            }
            // The page is built only after the connection is disposed. When the Open call itself
            // failed, it shows that failure as its one error.
            Output.NavigateToString(_htmlRenderer.GetResults());
        }

        private void WindowsFormsHost_Loaded(object sender, RoutedEventArgs e)
        {
            // Styles are read from EditorStyles.xml for the "sqlite" language. The handler asks
            // WPF to requery commands on every selection change, so Cut, Copy and Execute follow
            // the selection at once.
            QueryText.ConfigurationManager.CustomLocation = "EditorStyles.xml";
            QueryText.ConfigurationManager.Language = "sqlite";
            QueryText.SelectionChanged += (sd, ex) => CommandManager.InvalidateRequerySuggested();
        }

        private void ScintillaCanCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            // Copy, and Cut below, are enabled only while some text is selected.
            e.CanExecute = QueryText.Selection.Length > 0;
        }

        private void ScintillaCopy(object sender, ExecutedRoutedEventArgs e)
        {
            QueryText.Clipboard.Copy();
        }

        private void ScintillaCut(object sender, ExecutedRoutedEventArgs e)
        {
            QueryText.Clipboard.Cut();
        }

        private void ScintillaCanCut(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = QueryText.Selection.Length > 0;
        }

        private void ScintillaCanPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = QueryText.Clipboard.CanPaste;
        }

        private void ScintillaPaste(object sender, ExecutedRoutedEventArgs e)
        {
            QueryText.Clipboard.Paste();
        }

        private void ScintillaCanUndo(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = QueryText.UndoRedo.CanUndo;
        }

        private void ScintillaUndo(object sender, ExecutedRoutedEventArgs e)
        {
            QueryText.UndoRedo.Undo();
        }

        private void ScintillaCanRedo(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = QueryText.UndoRedo.CanRedo;
        }

        private void ScintillaRedo(object sender, ExecutedRoutedEventArgs e)
        {
            QueryText.UndoRedo.Redo();
        }

        private void SaveQuery(object sender, ExecutedRoutedEventArgs e)
        {
            var dlg = new SaveFileDialog
            {
                AddExtension = true,
                DefaultExt = ".sql",
                DereferenceLinks = true,
                OverwritePrompt = true,
                RestoreDirectory = true,
                ValidateNames = true,
                Filter = "SQL Files (*.sql)|*.sql|Text Files (*.txt)|*.txt|All Files (*.*)|*.*",
                FilterIndex = 0
            };

            // Only a true result saves; false or null count as a cancel. WriteAllText replaces any
            // existing file of that name with the whole editor text.
            var result = dlg.ShowDialog(this);
            if(result ?? false)
            {
                File.WriteAllText(dlg.FileName, QueryText.Text);
            }
        }

        private void CanSaveQuery(object sender, CanExecuteRoutedEventArgs e)
        {
            // Save Query depends only on the editor having text, not on a connection.
            e.CanExecute = QueryText.TextLength > 0;
        }

        private void CanSaveResults(object sender, CanExecuteRoutedEventArgs e)
        {
            // Both renderers receive entries together, so checking the text renderer tells whether
            // a run left any output.
            e.CanExecute = _textRenderer.HasResults();
        }

        private void SaveResults(object sender, ExecutedRoutedEventArgs e)
        {
            var dlg = new SaveFileDialog
            {
                AddExtension = true,
                DefaultExt = ".html",
                DereferenceLinks = true,
                OverwritePrompt = true,
                RestoreDirectory = true,
                ValidateNames = true,
                Filter = "HTML Files (*.html)|*.html|Text Files (*.txt)|*.txt|All Files (*.*)|*.*",
                FilterIndex = 0
            };

            var result = dlg.ShowDialog(this);
            if (result ?? false)
            {
                // The format depends on the file name, not on the chosen filter. "out.html" gets
                // the HTML page, while "out.txt" or "out.HTML" get the comma-separated text,
                // because EndsWith is case-sensitive here.
                if(dlg.FileName.EndsWith("html"))
                    File.WriteAllText(dlg.FileName, _htmlRenderer.GetResults());
                else
                    File.WriteAllText(dlg.FileName, _textRenderer.GetResults());
            }
        }

        private void OpenQuery(object sender, ExecutedRoutedEventArgs e)
        {

            var dlg = new OpenFileDialog
            {
                AddExtension = true,
                CheckFileExists = true,
                CheckPathExists = true,
                DefaultExt = ".sql",
                Filter = "SQL Files (*.sql)|*.sql|Text Files (*.txt)|*.txt|All Files (*.*)|*.*",
                FilterIndex = 0,
                RestoreDirectory = true,
                Multiselect = false,
                DereferenceLinks = true,
                ValidateNames = true
            };

            var result = dlg.ShowDialog();
            if (result ?? false)
            {
                // The file's contents replace the whole editor text, including unsaved edits.
                QueryText.Text = File.ReadAllText(dlg.FileName);
            }
        }

        private void CanOpenQuery(object sender, CanExecuteRoutedEventArgs e)
        {
            // Open Query is enabled only while the model reports a connection.
            e.CanExecute = _model.IsConnected;
        }
    }
}
