using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities
{
    /// <summary>
    /// A demographic value of a kind the school defined itself, recorded for a student.
    /// </summary>
    public class CustomDemographic : Entity
    {
        private Student student;
        private string name;
        private string value;

        virtual public Student Student
        {
            get { return student; }
            set { this.SetProperty("Student", ref student, value); }
        }
        virtual public string Name
        {
            get { return name; }
            set { this.SetProperty("Name", ref name, value); }
        }
        virtual public string Value
        {
            get { return this.value; }
            set { this.SetProperty("Value", ref this.value, value); }
        }
    }
}
