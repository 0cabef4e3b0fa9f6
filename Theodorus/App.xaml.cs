/*
 * On startup, finds each file named like *Plugin.dll in the entry assembly's own folder, not its
 * subfolders, and loads it into the process by full path. The loaded assemblies are not stored or
 * inspected here, and exit does nothing.
 */
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Theodorus
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            var currentLocation = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            var directory = new DirectoryInfo(currentLocation);
            var files = directory.GetFiles("*Plugin.dll", SearchOption.TopDirectoryOnly);
            foreach (var fileInfo in files)
            {
                Assembly.LoadFile(fileInfo.FullName);
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            
        }    
    }
}
