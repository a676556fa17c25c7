/*
 * Model classes derive from this to get a display name that raises PropertyChanged when it is set.
 */
namespace Dradatix.Core.Util
{
    using System.ComponentModel;

    /// <summary>
    /// Base of the model classes: a display name and property change notification.
    /// </summary>
    public abstract class ModelBase : INotifyPropertyChanged
    {
        private string displayName;

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual string DisplayName
        {
            get { return displayName; }
            // Only subclasses can set it, and every set raises the event, even when the value is
            // unchanged.
            protected set
            {
                displayName = value;
                OnPropertyChanged("DisplayName");
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps the null check and the call on the same delegate if a handler
            // unsubscribes between them.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
