/*
 * Base for bindable classes: subclasses call OnPropertyChanged with a property name, which raises
 * PropertyChanged to its subscribers and does nothing when there are none.
 */
using System.ComponentModel;

namespace SkinLib.Presentation
{   public abstract class NotifyPropertyChanged : INotifyPropertyChanged
    {   public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        { PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
          if (propertyChanged == null)
            return;
          propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
