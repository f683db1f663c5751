using System.Runtime.CompilerServices;
using System.ComponentModel;
using Windows.Foundation.Metadata;

namespace eBay.Common.Shared.Models
{
        /// <summary>
        /// Implementation of <see cref="INotifyPropertyChanged"/> to simplify models.
        /// </summary>
        [WebHostHidden]
        public abstract class BindableBase : INotifyPropertyChanged
        {
                /// <summary>
                /// Multicast event for property change notifications.
                /// </summary>
                public event PropertyChangedEventHandler PropertyChanged;

                /// <summary>
                /// Checks if a property already matches a desired value.  Sets the property and
                /// notifies listeners only when necessary.
                /// </summary>
                /// <typeparam name="T">Type of the property.</typeparam>
                /// <param name="storage">Reference to a property with both getter and setter.</param>
                /// <param name="value">Desired value for the property.</param>
                /// <param name="propertyName">Name of the property used to notify listeners.  This
                /// value is optional and can be provided automatically when invoked from compilers that
                /// support CallerMemberName.</param>
                /// <returns>True if the value was changed, false if the existing value matched the
                /// desired value.</returns>
                protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
                {
                        // Uses object.Equals, so a reference type with its own Equals, such as
                        // AmountType, raises no notification when the new value is an equal but
                        // different instance.
                        if (object.Equals(storage, value)) return false;

                        storage = value;
                        this.OnPropertyChanged(propertyName);
                        return true;
                }

                /// <summary>
                /// Notifies listeners that a property value has changed.
                /// </summary>
                /// <param name="propertyName">Name of the property used to notify listeners.  This
                /// value is optional and can be provided automatically when invoked from compilers
                /// that support <see cref="CallerMemberNameAttribute"/>.</param>
                protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
                {
                        // Copying the handler to a local first avoids a race with a listener
                        // unsubscribing between the null check and the call.
                        var eventHandler = this.PropertyChanged;
                        if (eventHandler != null)
                        {
                                eventHandler(this, new PropertyChangedEventArgs(propertyName));
                        }
                }
        }
}
