/*
 * Gives property setters change notification: SetProperty stores a new value and raises
 * PropertyChanged only when the value differs under Object.Equals, then returns whether it
 * changed.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace garviNo.Cornerstone.DomainLibrary
{
	public class Observable : INotifyPropertyChanged
	{
		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual bool SetProperty<T>(string propertyName, ref T propertyField, T newValue)
		{
			bool changed = false;
			// Object.Equals treats two nulls as equal, so setting null over null raises no event.
			if( !Object.Equals(newValue, propertyField) )
			{
				changed = true;
				propertyField = newValue;
				RaisePropertyChanged(propertyName);
			}
			return changed;
		}

		protected void RaisePropertyChanged(string propertyName)
		{
			if( PropertyChanged != null )
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion
	}
}
