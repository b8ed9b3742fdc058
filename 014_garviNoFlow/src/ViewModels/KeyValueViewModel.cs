/*
 * Holds a key string and a value string for binding. The constructor assigns the fields directly
 * without raising notifications, while later changes through the setters notify bound views.
 */
using Spinnaker.Core;

namespace garviNo.Flow.ViewModels
{
    public class KeyValueViewModel : ViewModel
    {
        private string _key;
        private string _value;

        public KeyValueViewModel(string key, string value)
        {
            _key = key;
            _value = value;
        }

        public string Key
        {
            get { return _key; }
            set { SetProperty("Key", ref _key, value); }
        }

        public string Value
        {
            get { return _value; }
            set { SetProperty("Value", ref _value, value); }
        }
    }
}
