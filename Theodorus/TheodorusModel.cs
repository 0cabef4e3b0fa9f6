/*
 * Holds the current connection string and exposes Filename and IsConnected, both derived from it,
 * to data binding. The setter raises change notifications for all three only when the value
 * differs, so bound views also refresh the derived ones.
 */
using System.ComponentModel;
using System.Data.SQLite;

namespace Theodorus
{
    internal class TheodorusModel : INotifyPropertyChanged
    {
        private string _connectionString;

        public string Filename
        {
            get
            {
                // Parsed again on every read, so "Data Source=a.db" yields "a.db".
                return new SQLiteConnectionStringBuilder(ConnectionString).DataSource;
            }
        }

        public bool IsConnected
        {
            get
            {
                // Only means a non-empty string is set; no connection is opened here.
                return !string.IsNullOrEmpty(ConnectionString);
            }
        }

        public string ConnectionString
        {
            get { return _connectionString; }
            set
            {
                if (value != _connectionString)
                {
                    _connectionString = value;
                    OnPropertyChanged("ConnectionString");
                    OnPropertyChanged("IsConnected");
                    OnPropertyChanged("Filename");
                }
            }
        }


        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copied to a local so an unsubscribe between the check and the call cannot leave a
            // null delegate.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
