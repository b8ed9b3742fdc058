namespace Lightwave.Core
{
    /// <summary>
    /// A region of the multi-user presenter screen
    /// </summary>
    public enum MultiUserRegion
    {
        /// <summary>
        /// The entire screen
        /// </summary>
        Sandbox,
        /// <summary>
        /// The screen split into left and right sections
        /// </summary>
        DualSplitLeft,
        /// <summary>
        /// The screen split into left and right sections
        /// </summary>
        DualSplitRight,
        /// <summary>
        /// The screen split into four sections
        /// </summary>
        QuadSplitUpperLeft,
        /// <summary>
        /// The screen split into four sections
        /// </summary>
        QuadSplitUpperRight,
        /// <summary>
        /// The screen split into four sections
        /// </summary>
        QuadSplitLowerRight,
        /// <summary>
        /// The screen split into four sections
        /// </summary>
        QuadSplitLowerLeft,
        /// <summary>
        /// An inactive, dummy region, where no students should be assigned
        /// </summary>
        Inactive,
        // Names used by the pointer messages and the annotation manager.
        AllUsersCanWrite = Sandbox,
        FullScreen = Sandbox,
        MiddleLeft = DualSplitLeft,
        MiddleRight = DualSplitRight,
        TopLeft = QuadSplitUpperLeft,
        TopRight = QuadSplitUpperRight,
        BottomLeft = QuadSplitLowerLeft,
        BottomRight = QuadSplitLowerRight,
        Unassigned = Inactive
    }

    /// <summary>
    /// Used for multi-user API calls, to affect a combined set of regions
    /// </summary>
    public enum MultiUserRegions
    {
        /// <summary>
        /// No active regions
        /// </summary>
        None,
        /// <summary>
        /// The left or top active region
        /// </summary>
        One,
        /// <summary>
        /// A combined set of two regions
        /// </summary>
        Two,
        /// <summary>
        /// A combined set of three regions
        /// </summary>
        Three,
        /// <summary>
        /// A combined set of four regions
        /// </summary>
        Four,
        /// <summary>
        /// The entire screen
        /// </summary>
        All
    }

    /// <summary>
    /// Question kinds
    /// </summary>
    public enum QuestionKinds
    {
        /// <summary>
        /// Values carry no explicit numbers, so inserting a member before ExamView shifts its
        /// underlying value and breaks anything that stored or sent the number.
        /// </summary>
        Unknown,
        ExamView
    }

    /// <summary>
    /// States of  question mode
    /// </summary>
    public enum QuestionMode
    {
        /// <summary>
        /// Declaration order fixes the numeric values; Verbal is 0 and is what a default
        /// QuestionMode holds.
        /// </summary>
        Verbal,
        Tagged,
        ExamView,
        SelfPacedTest,
        // Names used by the desktop presenters.
        Voted = Verbal,
        ExamViewClient = ExamView,
        SelfPaced = SelfPacedTest
    };

    /// <summary>
    /// States of question zone: Not active, Ignore tags,ready to publish, poll, prepare
    /// </summary>
    public enum QuestionState
    {
        /// <summary>
        /// Ignore is 0, so an uninitialised QuestionState reads as Ignore rather than Ready.
        /// </summary>
        Ignore,
        FileOrTagNotFoundOrSelfPacedMessage,
        Ready,
        CollectingAnswers,
        Stopped,
        MultipleTagFound,
        /// <summary>
        /// A started question on hold.
        /// </summary>
        Paused,
        // Names used by the desktop presenters.
        NotReady = Ignore,
        Invalid = FileOrTagNotFoundOrSelfPacedMessage,
        Started = CollectingAnswers,
        EndQuestion = Stopped
    }

    /// <summary>
    /// Values for question types
    /// </summary>
    public enum QuestionTypes
    {
        /// <summary>
        /// Numbering starts at 1, so 0 is not a defined question type; ShortAnswer is 9 by counting
        /// on from TrueFalse.
        /// </summary>
        TrueFalse = 1,
        YesNo,
        Numeric,
        MultipleChoice2,
        MultipleChoice3,
        MultipleChoice4,
        MultipleChoice5,
        MultipleChoice6,
        ShortAnswer,
        /// <summary>
        /// No question type chosen.
        /// </summary>
        None = 0,
        // Names used by the desktop presenters.
        TF = TrueFalse,
        MC2 = MultipleChoice2,
        MC3 = MultipleChoice3,
        MC4 = MultipleChoice4,
        MC5 = MultipleChoice5,
        MC6 = MultipleChoice6,
        TwoAnswers = MultipleChoice2,
        ThreeAnswers = MultipleChoice3,
        FourAnswers = MultipleChoice4,
        FiveAnswers = MultipleChoice5,
        SixAnswers = MultipleChoice6,
        FreeText = ShortAnswer
    }

    /// <summary>
    /// Response Block states
    /// </summary>
    public enum ResponseBlockState
    {
        /// <summary>
        /// Values are written out explicitly, so these numbers stay fixed when members are
        /// reordered.
        /// </summary>
        Hide = 0,
        Joined = 1,
        Unjoined = 2,
        Vote = 3,
        Correct = 4,
        Incorrect = 5,
        Disconnect = 6,
        /// <summary>
        /// A joined student whose answering is paused.
        /// </summary>
        Paused = 7,
        /// <summary>
        /// A student who did not answer the question that ended.
        /// </summary>
        Missing = 8,
        // Names used by the response grid report.
        ResponseGreen = Joined,
        Voted = Vote,
        Unknown = Unjoined
    };

    /// <summary>
    /// Rectangle starts at 1 and None is 0xff, so a zero Shapes value matches no named member.
    /// </summary>
    public enum Shapes
    {
        Rectangle = 1,
        Oval,
        Triangle,
        RightTriangle,
        None = 0xff
    }

    /// <summary>
    /// Small is 1, Medium 2, Large 3; None is 0xff, kept far from the real sizes.
    /// </summary>
    public enum Sizes
    {
        Small = 1,
        Medium,
        Large,
        None = 0xff,
        // Names used by the desktop notes and web clicker.
        Thin = Small,
        N1000_Medium = Medium,
        Thick = Large
    }

    /// <summary>
    /// Sorting options
    /// </summary>

    public enum SortOptions
    {
        /// <summary>
        /// Explicit values keep each sort option's number stable if members are reordered.
        /// </summary>
        Incorrect = 0,
        Correct = 1,
        PadId = 2,
        LowestScore = 3,
        HighestScore = 4,
        /// <summary>
        /// By name, A to Z.
        /// </summary>
        NameUp = 5,
        /// <summary>
        /// By name, Z to A.
        /// </summary>
        NameDown = 6,
        // Names used by the desktop reports and the results presenter.
        ID = PadId,
        Number = PadId,
        SerialNumber = PadId,
        Name = NameUp,
        LastName = NameUp,
        CrfLastName = NameUp,
        AlphabeticallyAscending = NameUp,
        Status = HighestScore,
        TotalScore = HighestScore,
        CrfTotalScore = HighestScore
    };

    /// <summary>
    /// Color of the connectivity status bar
    /// </summary>
    public enum StatusColor
    {
        /// <summary>
        /// Normal is 0, so a default StatusColor is Normal.
        /// </summary>
        Normal = 0,
        Orange = 1,
        /// <summary>
        /// A question is running.
        /// </summary>
        GreenReady = 2,
        GrayIdle = Normal
    }

    /// <summary>
    /// Specific type on tags. Users cannot set these directly
    /// </summary>
    public enum TagType
    {
        /// <summary>
        /// Outline is 0, so a default TagType is Outline.
        /// </summary>
        Outline = 0,
        Solid = 1,
        /// <summary>
        /// A tag found on screen that waits for the teacher to confirm it.
        /// </summary>
        ConfirmPostPotential = 2
    }

    /// <summary>
    /// Color ids used by the various drawing tools (pen, shape, etc.)
    /// </summary>
    public enum ToolColor
    {
        /// <summary>
        /// Ids start at 1 and count up in declaration order, so Black is 19 and WhiteOutline 35;
        /// insert new colours only before None to keep existing ids.
        /// </summary>
        Gray25 = 1,
        DarkRed,
        Red,
        Orange,
        Yellow,
        Green,
        Turquoise,
        Indigo,
        Purple,
        Gray50,
        Brown,
        Rose,
        Gold,
        LightYellow,
        Lime,
        LightTurquoise,
        BlueGray,
        Lavender,
        Black,
        White,
        HighlighterYellow,
        HighlighterLavender,
        HighlighterSkyBlue,
        HighlighterGreen,
        HighlighterOrange,
        Gray50Outline,
        BrownOutline,
        RedOutline,
        OrangeOutline,
        YellowOutline,
        GreenOutline,
        IndigoOutline,
        PurpleOutline,
        BlackOutline,
        WhiteOutline,
        /// <summary>
        /// None sits at 0xFF, apart from the sequential colour ids.
        /// </summary>
        None = 0xFF,
        Blue
    };
}
