/*
 * Describes a US state, territory or armed-forces region by name, abbreviation and identifier,
 * raising change notifications through SetProperty, and supplies a fixed list of them.
 * CreateStates builds a new ObservableCollection on each call, so a caller can add to, remove from
 * or reorder its copy without changing the list other callers receive.
 */
using System.Collections.ObjectModel;

namespace garviNo.Cornerstone.Domain.Entities
{
    public class State : NotifyObject
    {
        /// <summary>
        /// The values pass through the same setters used for later edits rather than being written
        /// straight to the fields.
        /// </summary>
        public State(string name, string abbreviation, string ncesIdentifier)
        {
            Name = name;
            Abbreviation = abbreviation;
            NcesIdentifier = ncesIdentifier;
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { SetProperty("Name", ref _name, value); }
        }

        private string _abbreviation;
        public string Abbreviation
        {
            get { return _abbreviation; }
            set { SetProperty("Abbreviation", ref _abbreviation, value); }
        }

        private string _ncesIdentifier;
        public string NcesIdentifier
        {
            get { return _ncesIdentifier; }
            set { SetProperty("NcesIdentifier", ref _ncesIdentifier, value); }
        }

        /// <summary>
        /// Returns 59 entries: the 50 states, District of Columbia, five territories and three
        /// armed-forces regions. In every entry the abbreviation and the identifier arguments are
        /// the same two-letter code, and no code appears twice.
        /// </summary>
        public static ObservableCollection<State> CreateStates()
        {
            // The collection is filled before it is returned, so the change events from these adds
            // reach no subscriber.
            ObservableCollection<State> states = new ObservableCollection<State>();
            states.Add(new State("Alabama", "AL", "AL"));
            states.Add(new State("Alaska", "AK", "AK"));
            states.Add(new State("American Samoa", "AS", "AS"));
            states.Add(new State("Arizona", "AZ", "AZ"));
            states.Add(new State("Arkansas", "AR", "AR"));
            states.Add(new State("Armed Forces Americas", "AA", "AA"));
            states.Add(new State("Armed Forces Europe", "AE", "AE"));
            states.Add(new State("Armed Forces Pacific", "AP", "AP"));
            states.Add(new State("California", "CA", "CA"));
            states.Add(new State("Colorado", "CO", "CO"));
            states.Add(new State("Connecticut", "CT", "CT"));
            states.Add(new State("Delaware", "DE", "DE"));
            states.Add(new State("District of Columbia", "DC", "DC"));
            states.Add(new State("Florida", "FL", "FL"));
            states.Add(new State("Georgia", "GA", "GA"));
            states.Add(new State("Guam", "GU", "GU"));
            states.Add(new State("Hawaii", "HI", "HI"));
            states.Add(new State("Idaho", "ID", "ID"));
            states.Add(new State("Illinois", "IL", "IL"));
            states.Add(new State("Indiana", "IN", "IN"));
            states.Add(new State("Iowa", "IA", "IA"));
            states.Add(new State("Kansas", "KS", "KS"));
            states.Add(new State("Kentucky", "KY", "KY"));
            states.Add(new State("Louisiana", "LA", "LA"));
            states.Add(new State("Maine", "ME", "ME"));
            states.Add(new State("Maryland", "MD", "MD"));
            states.Add(new State("Massachusetts", "MA", "MA"));
            states.Add(new State("Michigan", "MI", "MI"));
            states.Add(new State("Minnesota", "MN", "MN"));
            states.Add(new State("Mississippi", "MS", "MS"));
            states.Add(new State("Missouri", "MO", "MO"));
            states.Add(new State("Montana", "MT", "MT"));
            states.Add(new State("Nebraska", "NE", "NE"));
            states.Add(new State("Nevada", "NV", "NV"));
            states.Add(new State("New Hampshire", "NH", "NH"));
            states.Add(new State("New Jersey", "NJ", "NJ"));
            states.Add(new State("New Mexico", "NM", "NM"));
            states.Add(new State("New York", "NY", "NY"));
            states.Add(new State("North Carolina", "NC", "NC"));
            states.Add(new State("North Dakota", "ND", "ND"));
            states.Add(new State("Northern Mariana Islands", "MP", "MP"));
            states.Add(new State("Ohio", "OH", "OH"));
            states.Add(new State("Oklahoma", "OK", "OK"));
            states.Add(new State("Oregon", "OR", "OR"));
            states.Add(new State("Pennsylvania", "PA", "PA"));
            states.Add(new State("Puerto Rico", "PR", "PR"));
            states.Add(new State("Rhode Island", "RI", "RI"));
            states.Add(new State("South Carolina", "SC", "SC"));
            states.Add(new State("South Dakota", "SD", "SD"));
            states.Add(new State("Tennessee", "TN", "TN"));
            states.Add(new State("Texas", "TX", "TX"));
            states.Add(new State("Utah", "UT", "UT"));
            states.Add(new State("Vermont", "VT", "VT"));
            states.Add(new State("Virginia", "VA", "VA"));
            // This entry is placed after Virginia rather than under U, so the list is not strictly
            // alphabetical by Name; a view that shows the collection unsorted keeps this position.
            states.Add(new State("US Virgin Islands", "VI", "VI"));
            states.Add(new State("Washington", "WA", "WA"));
            states.Add(new State("West Virginia", "WV", "WV"));
            states.Add(new State("Wisconsin", "WI", "WI"));
            states.Add(new State("Wyoming", "WY", "WY"));
            return states;
        }
    }
}
