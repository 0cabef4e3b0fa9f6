/*
 * Declares the Ok, Cancel and Browse routed UI commands, each with matching text and name and
 * DialogCommands as owner, created once by the static constructor before first use.
 */
using System.Windows.Input;

namespace Theodorus
{
    public class DialogCommands
    {
        public static RoutedUICommand Ok;
        public static RoutedUICommand Cancel;
        public static RoutedUICommand Browse;

        static DialogCommands()
        {
            Ok = new RoutedUICommand("Ok", "Ok", typeof(DialogCommands));
            Cancel = new RoutedUICommand("Cancel", "Cancel", typeof(DialogCommands));
            Browse = new RoutedUICommand("Browse", "Browse", typeof(DialogCommands));
        }
    }
}
