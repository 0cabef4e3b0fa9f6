/*
 * Declares the main window's routed UI commands. The static constructor creates each one once,
 * with display text, a name and TheodorusCommands as owner. The first argument is the menu text,
 * for example "Save Results...", and the second is the command name, for example "SaveResults".
 * MainWindow's handlers decide what each command does and when it is enabled.
 */
using System.Windows.Input;

namespace Theodorus
{
    public class TheodorusCommands
    {
        public static RoutedUICommand Exit;
        public static RoutedUICommand Options;
        public static RoutedUICommand About;
        public static RoutedUICommand Execute;
        public static RoutedUICommand Goto;
        public static RoutedUICommand SaveQuery;
        public static RoutedUICommand SaveResults;
        public static RoutedUICommand OpenQuery;

        static TheodorusCommands()
        {
            Exit = new RoutedUICommand("Exit", "Exit", typeof(TheodorusCommands));
            Options = new RoutedUICommand("Options...", "Options", typeof(TheodorusCommands));
            Goto = new RoutedUICommand("Goto...", "Goto", typeof(TheodorusCommands));
            About = new RoutedUICommand("About...", "About", typeof(TheodorusCommands));
            Execute = new RoutedUICommand("Execute", "Execute", typeof(TheodorusCommands));
            SaveQuery = new RoutedUICommand("Save Query...", "SaveQuery", typeof(TheodorusCommands));
            SaveResults = new RoutedUICommand("Save Results...", "SaveResults", typeof(TheodorusCommands));
            OpenQuery = new RoutedUICommand("Open Query...", "OpenQuery", typeof(TheodorusCommands));
        }
    }
}
