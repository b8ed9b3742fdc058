/*
 * Plain data holders: AnswerChartSelected groups four wrappers, each exposing one list named in,
 * holding strings for Category and integers for Value, Lower and Upper.
 */
using System.Collections.Generic;

namespace garviNo.Flow.ViewModels
{
    public class Category
    {
        public Category()
        {
        }

        /// <summary>
        /// The @ prefix lets the keyword in serve as a property name; the list stays null until
        /// assigned.
        /// </summary>
        public List<string> @in { get; set; }
    }

    public class Value
    {
        public Value()
        {
        }

        public List<int> @in { get; set; }
    }

    public class Lower
    {
        public Lower()
        {
        }

        public List<int> @in { get; set; }
    }

    public class Upper
    {
        public Upper()
        {
        }

        public List<int> @in { get; set; }
    }

    public class AnswerChartSelected
    {
        public AnswerChartSelected()
        {
        }

        /// <summary>
        /// All four parts start null, so set each before reading its list.
        /// </summary>
        public Category category { get; set; }

        public Value value { get; set; }

        public Lower lower { get; set; }

        public Upper upper { get; set; }
    }
}
