/*
 * Base for objects that raise PropertyChanged only when a property's value actually changes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace garviNo.Cornerstone.Domain.Entities {
	[Serializable]
	public abstract class NotifyObject : INotifyPropertyChanged {
		/// <summary>
		/// The event field is excluded from serialization, so subscribers are not serialized with
		/// the object.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2235:MarkAllNonSerializableFields")]
	  [field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		protected bool SetProperty<T>(String propertyName, ref T propertyField, T newValue) {
			// Object.Equals handles null on either side; an equal value leaves the field alone,
			// raises nothing and returns false.
			if (Object.Equals(propertyField, newValue)) {
				return false;
			}
			propertyField = newValue;
			this.RaisePropertyChanged( propertyName );
			return true;
		}

		protected void RaisePropertyChanged(String propertyName ) {
			var handler = this.PropertyChanged;
			if (handler != null) {
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		protected void RaiseAllPropertiesChanged() {
			this.RaisePropertyChanged( string.Empty );
		}
	}
}
