/*
 * Holds one key and value pair for binding, and each setter goes through SetProperty with its
 * property name so bound views are told of changes.
 */
using Spinnaker.Core;

namespace garviNo.TestBuilder.ViewModels
{
    public class KeyValueViewModel :ViewModel
    {
        private string _key;
        private string _value;

        public KeyValueViewModel(string key, string value)
        {
            _key = key;
            _value = value;
        }

        public string Key { get { return _key; } set { SetProperty("Key", ref _key, value); } }
        public string Value { get { return _value; } set { SetProperty("Value", ref _value, value); } }
    }
}
