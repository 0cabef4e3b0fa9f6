// Stand-in for the ScintillaNET editor control, which no package registry here serves: a plain
// WinForms RichTextBox with only the members that Theodorus's main window calls. It has no syntax
// styling, so the configuration it is given is kept and not applied.
using System.Windows.Forms;

namespace ScintillaNet
{
    /// <summary>
    /// The query editor. Text, TextLength and SelectionChanged come from the RichTextBox.
    /// </summary>
    public class Scintilla : RichTextBox
    {
        public Scintilla()
        {
            Selection = new Selection(this);
            Clipboard = new Clipboard(this);
            UndoRedo = new UndoRedo(this);
            ConfigurationManager = new ConfigurationManager();
        }

        public Selection Selection { get; private set; }
        public Clipboard Clipboard { get; private set; }
        public UndoRedo UndoRedo { get; private set; }
        public ConfigurationManager ConfigurationManager { get; private set; }
    }

    public class Selection
    {
        private readonly RichTextBox _editor;

        public Selection(RichTextBox editor)
        {
            _editor = editor;
        }

        public string Text
        {
            get { return _editor.SelectedText; }
        }

        public int Length
        {
            get { return _editor.SelectionLength; }
        }
    }

    /// <summary>
    /// Clipboard commands on the editor. Paste takes plain text only.
    /// </summary>
    public class Clipboard
    {
        private static readonly DataFormats.Format PlainText = DataFormats.GetFormat(DataFormats.UnicodeText);
        private readonly RichTextBox _editor;

        public Clipboard(RichTextBox editor)
        {
            _editor = editor;
        }

        public bool CanPaste
        {
            get { return _editor.CanPaste(PlainText); }
        }

        public void Copy()
        {
            _editor.Copy();
        }

        public void Cut()
        {
            _editor.Cut();
        }

        public void Paste()
        {
            _editor.Paste(PlainText);
        }
    }

    public class UndoRedo
    {
        private readonly RichTextBox _editor;

        public UndoRedo(RichTextBox editor)
        {
            _editor = editor;
        }

        public bool CanUndo
        {
            get { return _editor.CanUndo; }
        }

        public bool CanRedo
        {
            get { return _editor.CanRedo; }
        }

        public void Undo()
        {
            _editor.Undo();
        }

        public void Redo()
        {
            _editor.Redo();
        }
    }

    /// <summary>
    /// Holds the style file and language that the editor is given.
    /// </summary>
    public class ConfigurationManager
    {
        public string CustomLocation { get; set; }
        public string Language { get; set; }
    }
}
