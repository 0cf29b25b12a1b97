using System;
using System.ComponentModel;

namespace DRABEVEL
{
    /// <summary>
    /// One event data folder as listed by ShosabiFileUploadSelectionDialog: its path, the event ID
    /// and date read from its name, the event name looked up from the service, and the number of
    /// measurement results it still holds. EventName is filled in later from a background lookup,
    /// so changes are announced to the grid.
    /// </summary>
    public class ShosabiEventDataDirectoryInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string path;
        private string eventStringId;
        private string eventName;
        private DateTime date;
        private int count;
        private bool loaded;

        public string Path { get { return path; } set { path = value; NotifyPropertyChanged("Path"); } }
        public string EventStringId { get { return eventStringId; } set { eventStringId = value; NotifyPropertyChanged("EventStringId"); } }
        public string EventName { get { return eventName; } set { eventName = value; NotifyPropertyChanged("EventName"); } }
        public DateTime Date { get { return date; } set { date = value; NotifyPropertyChanged("Date"); } }
        public int Count { get { return count; } set { count = value; NotifyPropertyChanged("Count"); } }
        /// <summary>
        /// True once the event name has been looked up (or set by an ID change).
        /// </summary>
        public bool Loaded { get { return loaded; } set { loaded = value; NotifyPropertyChanged("Loaded"); } }

        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
