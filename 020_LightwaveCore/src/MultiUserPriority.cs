namespace Lightwave.Core
{
    /// <summary>
    /// MUL students can have a priority when added to a group, based on device type.
    /// Lower numbers have higher priority.  If a device type is not listed here, then
    /// it gets a default priority of 0.  
    /// 
    /// A student at the default priority of 0 will be placed in whatever region has
    /// the fewest non-presenters, and then be added to the beginning of their multi
    /// user stack, which will make it the first student to be asked to answer a question.
    /// </summary>
    public static class MultiUserPriority
    {
        /// <summary>
        /// Lower numbers rank ahead of higher ones. The fields are public and not readonly, so any
        /// code can change a priority at run time.
        /// </summary>
        public static int MobiFishPriority = 1;
        public static int MobiViewPriority = 2;
        public static int MobiKwikPriority = 3;
        public static int MobiLearnerPriority = 4; 
        public static int DualBoardPriority = 5;
        public static int DualBoardSecondaryPriority = 6;
    }
}
