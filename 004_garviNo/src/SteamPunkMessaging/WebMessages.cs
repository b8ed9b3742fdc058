/*
 * Message types that the host serializes to JSON for student browsers. One carries a newly issued
 * connection id. One points students at exam content. One carries a lock flag.
 */
namespace SteamPunkMessaging
{
    public class GuidWebMessage : WebMessage
    {
        public GuidWebMessage()
            : base()
        {
        }

        public string NakedGuid
        {
            get;
            set;
        }
    }

    public class ExamViewContentWebMessage : WebMessage
    {
        public ExamViewContentWebMessage()
        {
            // Every instance of this type and of LockStudentWebMessage is created with
            // IsPersistentState set; how the flag is used lies with WebMessage.
            IsPersistentState = true;
        }

        public string Url
        {
            get;
            set;
        }
    }

    public class LockStudentWebMessage : WebMessage
    {
        public LockStudentWebMessage()
        {
            IsPersistentState = true;
        }

        public bool IsLocked
        {
            get;
            set;
        }
    }
}
