using garviNo.Cornerstone.Utility;

namespace garviNo.Device
{
	/// <summary>
	/// This class is primarily used for strong-typed enums which represent 
	///     the embedded widgets in the iDevice flash's pages
	/// </summary>
	public class ControlMap
	{
        /// <summary>
        /// identifiers for embedded controls in Answer Distribution Report Filter page
        /// </summary>
        public enum AnswerDistributionDisplayOptionsButtonId
        {
            /// <summary>
            /// These values are the ids the device page uses for its controls, so changing a number
            /// breaks the match with that page.
            /// </summary>
            ShowChart = 10,
            ShowCorrectAnswer = 11
        }

        /// <summary>
        /// identifiers for embedded controls in Class page
        /// </summary>
        public enum ClassButtonId
        {
            /// <summary>
            /// Ids here need not be consecutive; 13 to 15 are unused on this page by this enum.
            /// </summary>
            EndClass = 12,
            ToggleSessionControl = 16
        }

        /// <summary>
        /// identifiers for embedded controls in Class page
        /// </summary>
        public enum ClassTextId
        {
            /// <summary>
            /// Text ids live in a separate space from button ids on the same page, so ClassTextId
            /// values may overlap ClassButtonId values.
            /// </summary>
            ClassName = 10,
            Time = 11,
            ChangeClass = 12,
            Anonymous = 13,
            Cancel = 14,
            StartClass = 15,
            AssignPads = 16,
            Period = 17
        }

        /// <summary>
        /// identifiers for embedded controls in Confirm Exit Multi User page
        /// </summary>
        public enum ConfirmExitMultiUserButtonId
        {
            /// <summary>
            /// Each page numbers its own controls, so the same value (10 here) appears in many
            /// enums and only has meaning together with its page.
            /// </summary>
            Yes = 10,
            No = 11
        }

        /// <summary>
        /// identifiers for embedded controls in Eraser Width page
        /// </summary>
        public enum EraserWidthButtonId
        {
            Small = 10,
            Medium = 11,
            Large = 12
        }

        /// <summary>
        /// identifiers for embedded controls in Favorites page
        /// </summary>
        public enum FavoritesButtonId
        {
            /// <summary>
            /// NoFavorites sits below the paging controls; 12 is skipped in this enum and is used
            /// by FavoritesTextId.Pages.
            /// </summary>
            NoFavorites = 9,
            PageUp = 10,
            PageDown = 11,
            PageUpDownBox = 13,

            /// <summary>
            /// Favorite slots run 201 to 216, so slot n has id 200 + n; for example slot 7 is 207.
            /// </summary>
            Favorite1 = 201,
            Favorite2 = 202,
            Favorite3 = 203,
            Favorite4 = 204,
            Favorite5 = 205,
            Favorite6 = 206,
            Favorite7 = 207,
            Favorite8 = 208,
            Favorite9 = 209,
            Favorite10 = 210,
            Favorite11 = 211,
            Favorite12 = 212,
            Favorite13 = 213,
            Favorite14 = 214,
            Favorite15 = 215,
            Favorite16 = 216,
            Favorites1 = Favorite1,
            Favorites2 = Favorite2,
            Favorites3 = Favorite3,
            Favorites4 = Favorite4,
            Favorites5 = Favorite5,
            Favorites6 = Favorite6,
            Favorites7 = Favorite7,
            Favorites8 = Favorite8
        }

        /// <summary>
        /// identifiers for embedded controls in Favorites page
        /// </summary>
        public enum FavoritesIconId
        {
            /// <summary>
            /// Icon ids are in the 420s and 430s and are listed out of numeric order, so look
            /// values up by name rather than by position.
            /// </summary>
            Text = 429,
            Presentation = 426,
            WebLink = 428,
            Spreadsheet = 427,
            Image = 422,
            Video = 423,
            Application = 420,
            ExamView = 421,
            WorkSpace = 430,
            OtherFiles = 424,
            BrokenLink = 437
        }

        /// <summary>
        /// identifiers for embedded controls in Favorites page
        /// </summary>
        public enum FavoritesTextId
        {
            Pages = 12
        }

        /// <summary>
        /// identifiers for embedded controls in General Purpose Error page
        /// </summary>
        public enum GeneralPurposeErrorButtonId
        {
            /// <summary>
            /// Back is 1 while the other buttons start at 15, so the ids are not a contiguous
            /// range.
            /// </summary>
            SmallLeft = 15,
            SmallRight = 16,
            Large = 18,
            Back = 1
        }

        /// <summary>
        /// identifiers for embedded controls in General Purpose Error page
        /// </summary>
        public enum GeneralPurposeErrorTextId
        {
            Message = 10,
            /// <summary>
            /// Title uses a much larger id than Message, so code that assumes small ids will not
            /// cover it.
            /// </summary>
            Title = 10002
        }

        /// <summary>
        /// identifiers for embedded controls in Help page
        /// </summary>
        public enum HelpButtonId
        {
            HelpCenter = 11
        }

        /// <summary>
        /// identifiers for embedded controls in Highlighter Color page
        /// </summary>
        public enum HighlighterColorButtonId
        {
            HighlighterYellow = 10,
            HighlighterLavender = 11,
            HighlighterSkyBlue = 12,
            HighlighterGreen = 13,
            HighlighterOrange = 14,
            // Short names used by the annotation tool mapping.
            Yellow = HighlighterYellow,
            Lavender = HighlighterLavender,
            SkyBlue = HighlighterSkyBlue,
            Green = HighlighterGreen,
            Orange = HighlighterOrange
        }

        /// <summary>
        /// identifiers for embedded controls in Highlighter Width page
        /// </summary>
        public enum HighlighterWidthButtonId
        {
            /// <summary>
            /// Highlighter widths start at 1, while PenWidthButtonId starts at 10, so the two width
            /// enums cannot be swapped for each other.
            /// </summary>
            Small = 1,
            Medium = 2,
            Large = 3
        }

        /// <summary>
        /// identifiers for embedded controls in Home page
        /// </summary>
        public enum HomeButtonId
        {
            TeachClass = 11,
            Settings = 12
        }

        /// <summary>
        /// identifiers for embedded controls in Item Summary Report page
        /// </summary>
        public enum ItemSummaryReportFilterOptionsButtonId
        {
            ExamView = 10,
            Tagged = 11,
            Verbal = 12
        }

        /// <summary>
        /// identifiers for embedded controls in Keyboard International Characters page
        /// </summary>
        public enum KeyboardInternationalCharactersButtonId
        {
            /// <summary>
            /// Enter and Space match the values in KeyboardUSEnglishButtonId.
            /// </summary>
            Enter = 39,
            Space = 52
        }

        /// <summary>
        /// identifiers for embedded controls in Keyboard Numeric page
        /// </summary>
        public enum KeyboardNumericButtonId
        {
            /// <summary>
            /// Numeric keypad ids are not in keypad order; for example NumPad7 is 25 and NumPad1 is
            /// 47, and the arrows at the end are 13 and 15.
            /// </summary>
            Clear = 5,
            Plus = 19,
            Minus = 20,
            Slash = 21,
            Multiply = 22,
            Equals = 23,
            GraveAccent = 24,
            NumPad7 = 25,
            NumPad8 = 26,
            NumPad9 = 27,
            Backspace = 29,
            Comma = 30,
            Point = 31,
            Percent = 32,
            Dollar = 33,
            Tilde = 34,
            NumPad4 = 36,
            NumPad5 = 37,
            NumPad6 = 38,
            LeftParen = 41,
            RightParen = 42,
            Caret = 43,
            LessThan = 44,
            GreaterThan = 45,
            NumPad1 = 47,
            NumPad2 = 48,
            NumPad3 = 49,
            /// <summary>
            /// Radical is 52 here, which is the same number Space has on the other keyboards; in
            /// this enum Space is 55.
            /// </summary>
            Radical = 52,
            Epsilon = 53,
            Pound = 54,
            Space = 55,
            NumPad0 = 58,
            NumPadEnter = 59,
            ArrowRight = 13,
            ArrowLeft = 15
        }

        /// <summary>
        /// identifiers for embedded controls in Keyboard Symbols page
        /// </summary>
        public enum KeyboardSymbolsButtonId
        {
            /// <summary>
            /// Symbol ids run from 19 upward, apart from CapitalAWithMacron, which is set to 99.
            /// </summary>
            BackTick = 19,
            Tilde = 20,
            ExclamationMark = 21,
            At = 22,
            Hash = 23,
            Dollar = 24,
            Percent = 25,
            Caret = 26,
            Ampersand = 27,
            Asterisk = 28,
            Backspace = 29,
            LeftParen = 30,
            RightParen = 31,
            Underscore = 32,
            Dash = 33,
            Plus = 34,
            Equals = 35,
            Pipe = 36,
            Colon = 37,
            Semicolon = 38,
            Apostrophe = 39,
            Quote = 40,
            LessThan = 41,
            GreaterThan = 42,
            Period = 43,
            Comma = 44,
            QuestionMark = 45,
            Slash = 46,
            BackSlash = 47,
            Epsilon = 48,
            Pound = 49,
            SpanishQuestionMark = 50,
            SpanishExclamationMark = 51,
            InternationalOpenQuote = 52,
            InternationalCloseQuote = 53,
            GreaterThanOrEqual = 54,
            LessThanOrEqual = 55,
            /// <summary>
            /// This member breaks the sequence, so code that loops over a numeric range will not
            /// reach it.
            /// </summary>
            CapitalAWithMacron = 99,
            Sigma = 56,
            NotEqual = 58,
            UpperRightBox = 59
        }

        /// <summary>
        /// identifiers for embedded controls in Keyboard US English page
        /// </summary>
        public enum KeyboardUSEnglishButtonId
        {
            /// <summary>
            /// Letter ids follow keyboard row order (Q=19 to P=28, A=30 to L=38, Z=41 to M=47), not
            /// alphabetical order.
            /// </summary>
            Clear = 5,
            Tab = 10,
            Home = 11,
            End = 12,
            ArrowRight = 13,
            ArrowUp = 14,
            ArrowLeft = 15,
            ArrowDown = 16,
            PageUp = 17,
            PageDown = 18,
            Q = 19,
            W = 20,
            E = 21,
            R = 22,
            T = 23,
            Y = 24,
            U = 25,
            I = 26,
            O = 27,
            P = 28,
            Backspace = 29,
            A = 30,
            S = 31,
            D = 32,
            F = 33,
            G = 34,
            H = 35,
            J = 36,
            K = 37,
            L = 38,
            Enter = 39,
            Z = 41,
            X = 42,
            C = 43,
            V = 44,
            B = 45,
            N = 46,
            M = 47,
            Period = 48,
            Slash = 49,
            DotCom = 50,
            DotEdu = 51,
            Space = 52,
            DotOrg = 54,
            At = 55
        }

        /// <summary>
        /// identifiers for embedded controls in Lesson page
        /// </summary>
        public enum LessonButtonId
        {
            /// <summary>
            /// Members are grouped by tool rather than by id, so the values are not sorted.
            /// </summary>
            PointerTool = 20,
            PenTool = 21,
            EraserTool = 32,
            ClearAll = 43,
            HighlighterTool = 22,
            LineTool = 31,
            ShapeTool = 30,
            ToggleCurtain = 34,
            ToggleHide = 42,
            Undo = 40,
            Redo = 41,
            DesktopView = 10,
            WhiteboardView = 11,
            ScreenshotView = 12,
            PreviousScreenshot = 15,
            NextScreenshot = 16,
            ToggleScreenSorter = 18,
            CaptureScreenshot = 13,
            MultiUser = 19,
            // Names used by the lesson zone presenters and the annotation manager.
            AnnotationPointerOn = PointerTool,
            FreehandPenOn = PenTool,
            HighlighterOn = HighlighterTool,
            LineDrawingOn = LineTool,
            ShapesOn = ShapeTool,
            EraserModeOn = EraserTool,
            Clear = ClearAll,
            Annotate = ToggleHide,
            LessonCurtain = ToggleCurtain,
            LessonDesktop = DesktopView,
            LessonWhiteboard = WhiteboardView,
            LessonScreenshot = ScreenshotView,
            LessonSorter = ToggleScreenSorter,
            LessonNextScreenshot = NextScreenshot,
            LessonPreviousScreenshot = PreviousScreenshot,
            /// <summary>
            /// End class sits on the lesson manage view page; no id above stands for it.
            /// </summary>
            LessonEndClass = 44
        }

        /// <summary>
        /// identifiers for embedded controls in Lesson page
        /// </summary>
        public enum LessonTextId
        {
            ScreenshotNumber = 19
        }

        /// <summary>
        /// identifiers for embedded controls in Line Color page
        /// </summary>
        public enum LineColorButtonId
        {
            /// <summary>
            /// Line colors start at 1, while PenColorButtonId uses the same color order starting at
            /// 10.
            /// </summary>
            Gray25 = 1,
            DarkRed = 2,
            Red = 3,
            Orange = 4,
            Yellow = 5,
            Green = 6,
            Turquoise = 7,
            Indigo = 8,
            Purple = 9,
            Gray50 = 10,
            Brown = 11,
            Rose = 12,
            Gold = 13,
            LightYellow = 14,
            Lime = 15,
            LightTurquoise = 16,
            BlueGray = 17,
            Lavender = 18,
            Black = 19,
            White = 20
        }

        /// <summary>
        /// identifiers for embedded controls in Line Width page
        /// </summary>
        public enum LineWidthButtonId
        {
            Small = 1,
            Medium = 2,
            Large = 3
        }


        /// <summary>
        /// These icon ids are in the 790s, while MobiViewStudentDisplayStateIconId uses 91 to 94
        /// for the same four states.
        /// </summary>
        public enum MobiFishStudentDisplayStateIconId
		{
			StudentViewShowIcon		= 794,
			StudentViewHideIcon		= 795,
			StudentViewUnlock		= 796,
			StudentViewLock			= 797
		}

        public enum MobiViewStudentDisplayStateIconId
		{
			StudentViewShowIcon		= 91,
			StudentViewHideIcon		= 92,
			StudentViewUnlock		= 93,
			StudentViewLock			= 94
		}

        /// <summary>
        /// identifiers for embedded controls in MultiUserLocks page
        /// </summary>
        public enum MultiUserLockButtonId
        {
            One = 10,
            Two = 11,
            Three = 12,
            Four = 13,
            All = 14,
            None = 15,
            Student1Lock = One,
            Student2Lock = Two,
            Student3Lock = Three,
            Student4Lock = Four,
            StudentAllLock = All
        }

		/// <summary>
		/// identifiers for embedded DirectorControl widgets in MultiUserPage
		/// </summary>
		public enum MultiUserPageObjectId
		{
			TextLine1 = 1,
			StartButton = 3,

            Sandbox = 10,
            Split = 11,
            Quad = 12,
            UseFixedBackground = 13
		}

        /// <summary>
        /// All and None both equal 15, so converting 15 back to a name cannot tell the two apart.
        /// </summary>
        public enum MultiUserVisibilityButtonId
		{
			One = 16,
			Two = 17,
			Three = 18,
			Four = 19,
			/// <summary>
			/// Here All is 15, but in the Locks and Zoom enums All is 14.
			/// </summary>
			All = 15,
            None = 15,
			Student1Show = One,
			Student2Show = Two,
			Student3Show = Three,
			Student4Show = Four,
			StudentAllShow = All
		}

        /// <summary>
        /// identifiers for embedded controls in MultiUserZoom page
        /// </summary>
		public enum MultiUserZoomButtonId
		{
			One = 10,
			Two = 11,
			Three = 12,
			Four = 13,
			All = 14,
            None = 15,
			Student1Zoom = One,
			Student2Zoom = Two,
			Student3Zoom = Three,
			Student4Zoom = Four,
			StudentAllZoom = All,
			StudentAllFit = None
        }

		/// <summary>
		/// identifiers for embedded controls in Multiple Choice Answer page
		/// </summary>
		public enum MultipleChoiceAnswerButtonId
		{
			A = 10,
			B = 11,
			C = 12,
			D = 13,
			E = 14,
            F = 15,
            /// <summary>
            /// Clear is 5, the same value as Clear on the keyboard and true/false pages.
            /// </summary>
            Clear = 5
		}

		/// <summary>
		/// button ids for Notes page
		/// </summary>
		public enum NotesButtonId
		{
			Previous = 2,
			Post = 3,
			Delete = 4,
			Next = 5,
			New = 6,
			Reset = 7,

			PenTool = 11,
			EraserTool = 15,
			HighlighterTool = 16,
			LineTool = 17,
			ShapeTool = 18,
			WhiteNoteStyle = 31,
			BlueNoteStyle = 32,
			GreenNoteStyle = 33,
			YellowNoteStyle = 34,
			PinkNoteStyle = 35,
			TransparentNoteStyle = 36,
			// Names used by the notes presenters.
			FreehandPen = PenTool,
			Highlighter = HighlighterTool,
			Line = LineTool,
			Shape = ShapeTool,
			Eraser = EraserTool,
			PreviousNote = Previous,
			PostNoteForViewing = Post,
			DeleteNote = Delete,
			NextNote = Next,
			NewNote = New,
			Style1Select = WhiteNoteStyle,
			Style2Select = BlueNoteStyle,
			Style3Select = GreenNoteStyle,
			Style4Select = YellowNoteStyle,
			Style5Select = PinkNoteStyle,
			Style6Select = TransparentNoteStyle
		}

		/// <summary>
		/// Unique IDs for the Insight device UI pages.
		/// Used mostly for configuring runtime options that depend on what's 
		/// being displayed in the Insight iDevice UI
		/// </summary>
		public enum PageId
		{
			/// <summary>
			/// -1 marks an unknown page; every real page id is positive.
			/// </summary>
			None = -1,						//Unknown page id
			Lesson = 15,
			PenWidth = 23,
			EraserWidth = 26,      
			/// <summary>
			/// LineWidth and More both equal 17.
			/// </summary>
			LineWidth = 17,
			PenColor = 22,
			ShapeColor = 48,
			Settings = 7,
			/// <summary>
			/// ExamViewQuestion and MultiUserLayout both equal 9, so a raw 9 does not identify a
			/// single page.
			/// </summary>
			ExamViewQuestion = 9,
			HighlighterColor = 47,
			LineColor = 111,
			HighlighterWidth = 12,
			Shape = 28,
			SaveChanges = 14,
			Class = 16,
			Home = 1,
			Favorites = 4,
			Notes = 6,
			AnswerDistributionReport = 19,
			SteamPunkNotRunning = 32,
			KeyboardUSEnglish = 41,
			KeyboardInternationalCharacters = 42,
			KeyboardNumeric = 43,
			KeyboardSymbols = 44,
			NumericAnswer = 45,
			TeachClass = 8,
			Question = 18,
			Connecting = 30,
			ScreenshotCaptured = 51,
			QuestionType = 54,
			MultipleChoiceAnswer = 55,
			TrueFalseYesNoAnswer = 56,
			Timer = 57,
			MultiUser = 11,
			Message = 37,
			MultiUserLayout = 9,
			AnswerDistributionDisplayOptions = 59,
            ConfirmExitMultiUser = 53,
			MultiUserLocks = 38,
			MultiUserVisibility = 39,
			MultiUserZoom = 40,
			/// <summary>
			/// SelectClass shares 14 with SaveChanges.
			/// </summary>
			SelectClass = 14,
			GeneralPurposeError = 64,
			More = 17,
			ResponseGridReport = 21,
			StudentPerformanceReport = 29,
			StudentPerformanceReportSortOptions = 60,
			PerformanceSummaryReport = 46,
			ItemSummaryReport = 58,
			PerformanceSummaryReportSortOptions = 61,
			ItemSummaryReportFilterOptions = 62,
			Help = 36,
			ShortAnswerKeyboardUSEnglish = 71,
			ShortAnswerInternationalCharacters = 72,
			ShortAnswerKeyboardNumeric = 73,
			// Names used by the annotation tools and presenters.
			Unmapped = None,
			PenColorProperty = PenColor,
			PenWidthProperty = PenWidth,
			ShapeProperty = Shape,
			ShapeColorProperty = ShapeColor,
			LineColors = LineColor,
			Line_Widths = LineWidth,
			Highlighter = HighlighterColor,
			Highlighter_Widths = HighlighterWidth,
			Eraser_Widths = EraserWidth,
			SendingAnnotationLessonZone = Lesson,
			SendingAnnotationNotes = Notes,
			/// <summary>
			/// The lightwave keyboard pages read by KeyboardLayout; they have no id above.
			/// </summary>
			EnglishLowerLayout = 74,
			EnglishUpperLayout = 75,
			EnglishLowerNumbersLayout = 76,
			EnglishLowerSymbolsLayout = 77,
			// Names used by the desktop presenters for the pages above.
			LessonZonePage = Lesson,
			LessonNotes = Notes,
			LessonAnnotationColorsPage = PenColor,
			LessonAnnotationWidthsPage = PenWidth,
			LessonAnnotationFontColorsPageHighlighter = HighlighterColor,
			LessonAnnotationFontWidthsPageHighlighter = HighlighterWidth,
			LessonAnnotationFontColorsPageLine = LineColor,
			LessonAnnotationFontWidthsPageLine = LineWidth,
			LessonAnnotationShapeColorsPage = ShapeColor,
			LessonAnnotationShapesPage = Shape,
			LessonAnnotationSizesPageEraser = EraserWidth,
			ResultAnswerDistribution = AnswerDistributionReport,
			ResultAnswerDistributionOptions = AnswerDistributionDisplayOptions,
			ResultGrid = ResponseGridReport,
			ResultItemSummary = ItemSummaryReport,
			ResultItemSummaryOptions = ItemSummaryReportFilterOptions,
			ResultPerformanceSummary = PerformanceSummaryReport,
			ResultPerformanceSummaryOptions = PerformanceSummaryReportSortOptions,
			ResultStudentPerformance = StudentPerformanceReport,
			ResultStudentPerformanceOptions = StudentPerformanceReportSortOptions,
			SelectClasses = SelectClass,
			Classroom = Class,
			TeachSettings = TeachClass,
			QuestionZone = Question,
			QuestionTypeQZ = QuestionType,
			AnswerFormatQZ = MultipleChoiceAnswer,
			TrueFalseYesNoAnswerFormatQZ = TrueFalseYesNoAnswer,
			TimerSetHH = Timer,
			MonitorMonitorControl = MultiUserLocks,
			MonitorMonitorControlVisible = MultiUserVisibility,
			MonitorMonitorControlZoom = MultiUserZoom,
			StandardQwerty = ShortAnswerKeyboardUSEnglish,
			AccentedChars = ShortAnswerInternationalCharacters,
			ExtendedQwerty = ShortAnswerKeyboardNumeric,
			/// <summary>
			/// Pages the desktop presenters name that have no id above.
			/// </summary>
			ResultOverview = 80,
			ExamViewAnswerFormatQZ = 81,
			ExamViewTFYNAnswerFormat = 82,
			ShortAnswerA = 83,
			ShortAnswerB = 84,
			ShortAnswerC = 85,
			RosterManager = 86,
			END_CLASS_VIEW = 87,
			AdminPage = 88,
			LessonTools = 89,
			QuizBuilderQuiz = 90,
			LessonManageViewPage = 91,
			AttendanceAnywhereStatsPage = 92,
			AttendanceAnywhereQuestionScreenPage = 93,
			AttendanceAnywhereQuestionStatsPage = 94,
			AttendanceAnywhereQuestionScreenQuickPollPage = 95,
			AttendanceAnywhereQuestionStatsQuickPollPage = 96,
			AttendanceAnywhereQuestionScreenResultsPage = 97,
			StudentQuizAnswer = 98,
			StudentOversizedTestPage = 99,
			StudentTestPage = 100,
			StudentQuickPollAnswerPage = 101,
			StudentQuizLeaderboardPage = 102
		}

		/// <summary>
		/// identifiers for embedded controls in Pen Color page
		/// </summary>
		public enum PenColorButtonId
		{
			/// <summary>
			/// Same color order as LineColorButtonId, shifted up by 9; for example Red is 3 there
			/// and 12 here.
			/// </summary>
			Gray25 = 10,
			DarkRed = 11,
			Red = 12,
			Orange = 13,
			Yellow = 14,
			Green = 15,
			Turquoise = 16,
			Indigo = 17,
			Purple = 18,
			Gray50 = 19,
			Brown = 20,
			Rose = 21,
			Gold = 22,
			LightYellow = 23,
			Lime = 24,
			LightTurquoise = 25,
			BlueGray = 26,
			Lavender = 27,
			Black = 28,
			White = 29,
			/// <summary>
			/// No color button.
			/// </summary>
			Unmapped = 0
		}

        /// <summary>
        /// identifiers for embedded controls in Pen Width page
        /// </summary>
        public enum PenWidthButtonId
        {
            Small = 10,
            Medium = 11,
            Large = 12,
            /// <summary>
            /// No width button.
            /// </summary>
            Unmapped = 0
		}

		/// <summary>
		/// Identifiers for embedded controls in Performance Summary Report Sort Options page
		/// </summary>
		public enum PerformanceSummaryReportSortOptionsButtonId
		{
			LowestScore = 10,
			HighestScore = 11,
			PadId = 12
		}

		/// <summary>
		/// identifiers for embedded controls in Question page
		/// </summary>
		public enum QuestionButtonId
		{
			VerbalQuestionTab = 10,
			TaggedQuestionTab = 11,
			ExamViewQuestionTab = 12,
			ShowChart = 13,
			OnScreenTimer = 14,
			OnScreenResponseGrid = 15,
			QuestionText = 16,
			Timer = 22,
			StartStopQuestion = 23,
			NewRedo = 24,
			BrowseForExamViewFile = 28,
			TimerMinus = 40,
			TimerPlus = 41,
			ShowCorrectAnswer = 43,
			ExamViewPreviousQuestion = 25,
			ExamViewNextQuestion = 26,
			ExamViewRecalc = 27,
			// Names used by the question zone presenter.
			VerbalTab = VerbalQuestionTab,
			TaggedTab = TaggedQuestionTab,
			ExamViewTab = ExamViewQuestionTab,
			ChartDisplayOnOff = ShowChart,
			TimerDisplayOnOff = OnScreenTimer,
			ResponseGridDisplayOnOff = OnScreenResponseGrid,
			TimerStartStop = Timer,
			StartStop = StartStopQuestion,
			Next = NewRedo,
			ExamViewBrowse = BrowseForExamViewFile,
			TimerSub = TimerMinus,
			TimerAdd = TimerPlus,
			CorrectAnswerDisplayOnOff = ShowCorrectAnswer,
			ExamViewPrevious = ExamViewPreviousQuestion,
			ExamViewNext = ExamViewNextQuestion,
			ExamViewRecalculate = ExamViewRecalc,
			/// <summary>
			/// Recalculate outside ExamView mode; no id above stands for it.
			/// </summary>
			Recalculate = 44
		}

		/// <summary>
		/// Identifiers for embedded controls in Question Type page
		/// </summary>
		public enum QuestionTypeButtonId
		{
			TF = 10,
			YN = 11,
			Numeric = 12,
			MC2 = 13,
			MC3 = 14,
			MC4 = 15,
			MC5 = 16,
			MC6 = 17,
			ShortAnswer = 18,
			Letter = 30,
			Number = 31,
			TrueFalse = TF,
			YesNo = YN,
			LetterOptionSelected = Letter,
			LetterOptionDeselected = Number
		}

		/// <summary>
		/// Identifiers for embedded controls in Answer Distribution Report and related Short Answer pages
		/// </summary>
		public enum ReportButtonId
		{
			PageText = 8,
			Title = 15,
			CorrectAnswer = 16,
			ScrollUp = 18,
			ScrollDown = 19,
			Name1 = 21,
			Answer1 = 22,
			QuestionNum1 = 26
		}

		/// <summary>
		/// identifiers for embedded controls in Save Changes page
		/// </summary>
		public enum SaveChangesButtonId
		{
			Yes = 1,
			No = 2,
			Cancel = 3
		}

        /// <summary>
        /// identifiers for embedded controls in Select Class page
        /// </summary>
        public enum SelectClassButtonId
        {
            Anonymous = 2,
            CreateAClass = 3,
            ScrollBarLabel = 6,
            PageUp = 7,
            PageDown = 8,
            /// <summary>
            /// Row ids step by 10 starting at 14, so row n is 14 + 10n; for example Row3 is 44.
            /// </summary>
            Row0 = 14,
            Row1 = 24,
            Row2 = 34,
            Row3 = 44,
            Row4 = 54,
            NoClassMessage = 60,
            CreateAClassBar = 61
        }

        /// <summary>
        /// identifiers for embedded controls in Settings page
        /// </summary>
        public enum SettingsButtonId
        {
            CalibrateDualBoard = 12
        }

        /// <summary>
        /// identifiers for embedded controls in Shape page
        /// </summary>
        public enum ShapeButtonId
        {
            Rectangle = 10,
            Oval = 11,
            Triangle = 12,
            RightTriangle = 13,
            Circle = Oval,
            Square = Rectangle,
            /// <summary>
            /// No shape button.
            /// </summary>
            Unmapped = 0
        }

        /// <summary>
        /// identifiers for embedded controls in Shape Color page
        /// </summary>
        public enum ShapeColorButtonId
        {
            Gray50 = 10,
            Brown = 11,
            Red = 12,
            Orange = 13,
            Yellow = 14,
            Green = 15,
            Indigo = 16,
            Purple = 17,
            /// <summary>
            /// Outline variants run 19 to 26 in the same order as the solid colors 10 to 17, so
            /// each outline id is its solid id + 9; White and Black are outside this pattern.
            /// </summary>
            Gray50Outline = 19,
            BrownOutline = 20,
            RedOutline = 21,
            OrangeOutline = 22,
            YellowOutline = 23,
            GreenOutline = 24,
            IndigoOutline = 25,
            PurpleOutline = 26,
            Black = 28,
            BlackOutline = 29,
            WhiteOutline = 27,
            White = 18,
            /// <summary>
            /// No color button.
            /// </summary>
            Unmapped = 0
        }

        /// <summary>
        /// identifiers for embedded controls in Short Answer Keyboard Int'l page
        /// </summary>
        public enum ShortAnswerInternationalCharactersButtonId
        {
            Clear = 5,
            AWithAcute = 19,
            EWithAcute = 20,
            IWithAcute = 21,
            OWithAcute = 22,
            UWithAcute = 23,
            UWithDioreses = 24,
            NWithTilde = 26,
            Backspace = 29,
            Space = 52,
            ArrowRight = 13,
            ArrowLeft = 15
        }

        /// <summary>
        /// identifiers for embedded controls in StatusBar page
        /// </summary>
        public enum StatusBarButtonId
        {
            /// <summary>
            /// The status bar timer uses a four-digit id, unlike the other pages.
            /// </summary>
            Timer = 4107
        }

		public enum StudentDisplayMURegionIconId
		{
			/// <summary>
			/// The suffix is layout_zone; the 2-zone layout uses 300 and 301, and the 4-zone layout
			/// uses 302 to 305.
			/// </summary>
			MUZoneStudentDisplay2_1		= 300,
			MUZoneStudentDisplay2_2		= 301,
			MUZoneStudentDisplay4_1		= 302,
			MUZoneStudentDisplay4_2		= 303,
			MUZoneStudentDisplay4_3		= 304,
			MUZoneStudentDisplay4_4		= 305
		}

        /// <summary>
        /// identifiers for embedded DirectorControl widgets in StudentDisplayMultiUser page
        /// </summary>
        public enum StudentDisplayMultiUserPageObjectId
        {
            Settings = 10,
			StudentRegion = 11,
			HideUnhide = 12,
			LockUnlock = 13
        }

		/// <summary>
		/// Identifiers for embedded controls in Student Performance Report Sort Options page
		/// </summary>
		public enum StudentPerformanceReportSortOptionsButtonId
		{
			Incorrect = 10,
			Correct = 11,
			PadId = 12
		}

        /// <summary>
        /// identifiers for embedded controls in Teach Class page
        /// </summary>
        public enum TeachClassButtonId
        {
            Anonymous = 13,
            StartClass = 15,
            LogicalClassButton = Anonymous,
            EditRosterLogical = Anonymous
        }

        /// <summary>
        /// identifiers for embedded controls in True False Yes No page
        /// </summary>
        public enum TrueFalseYesNoAnswerButtonId
        {
            TrueYes = 10,
            FalseNo = 11,
            Clear = 5,
            Choice1 = TrueYes,
            Choice2 = FalseNo
        }

        /// <summary>
        /// identifiers for embedded controls in Admin page
        /// </summary>
        public enum AdminButtonId
        {
            EndClass = 10
        }

        /// <summary>
        /// identifiers for embedded controls in Lesson Tools page
        /// </summary>
        public enum LessonToolButtonId
        {
            EndClass = 10
        }

        /// <summary>
        /// identifiers for embedded controls in Quiz Builder Quiz page
        /// </summary>
        public static class QuizBuilderQuizButtonId
        {
            public const ushort End_Class = 10;
        }

        /// <summary>
        /// Button ids of the multi-user monitor pages as the presenters compare them with a
        /// ButtonClickDeviceMessage's ButtonId: the locks page (which also carries the show
        /// buttons), the visibility page and the zoom page.
        /// </summary>
        public static class MonitorControlButtonId
        {
            public const ushort Student1Lock = (ushort)MultiUserLockButtonId.Student1Lock;
            public const ushort Student2Lock = (ushort)MultiUserLockButtonId.Student2Lock;
            public const ushort Student3Lock = (ushort)MultiUserLockButtonId.Student3Lock;
            public const ushort Student4Lock = (ushort)MultiUserLockButtonId.Student4Lock;
            public const ushort StudentAllLock = (ushort)MultiUserLockButtonId.StudentAllLock;
            public const ushort Student1Show = (ushort)MultiUserVisibilityButtonId.Student1Show;
            public const ushort Student2Show = (ushort)MultiUserVisibilityButtonId.Student2Show;
            public const ushort Student3Show = (ushort)MultiUserVisibilityButtonId.Student3Show;
            public const ushort Student4Show = (ushort)MultiUserVisibilityButtonId.Student4Show;
            public const ushort StudentAllShow = (ushort)MultiUserVisibilityButtonId.StudentAllShow;
        }

        public static class MonitorVisibleControlButtonId
        {
            public const ushort Student1Show = (ushort)MultiUserVisibilityButtonId.Student1Show;
            public const ushort Student2Show = (ushort)MultiUserVisibilityButtonId.Student2Show;
            public const ushort Student3Show = (ushort)MultiUserVisibilityButtonId.Student3Show;
            public const ushort Student4Show = (ushort)MultiUserVisibilityButtonId.Student4Show;
            public const ushort StudentAllShow = (ushort)MultiUserVisibilityButtonId.StudentAllShow;
        }

        public static class MonitorZoomControlButtonId
        {
            public const ushort Student1Zoom = (ushort)MultiUserZoomButtonId.Student1Zoom;
            public const ushort Student2Zoom = (ushort)MultiUserZoomButtonId.Student2Zoom;
            public const ushort Student3Zoom = (ushort)MultiUserZoomButtonId.Student3Zoom;
            public const ushort Student4Zoom = (ushort)MultiUserZoomButtonId.Student4Zoom;
            public const ushort StudentAllZoom = (ushort)MultiUserZoomButtonId.StudentAllZoom;
            public const ushort StudentAllFit = (ushort)MultiUserZoomButtonId.StudentAllFit;
        }

        /// <summary>
        /// Control ids of the select class page (and End Class on the class page) as the presenters
        /// compare them with a ButtonClickDeviceMessage's ButtonId.
        /// </summary>
        public static class ControlId
        {
            public const ushort OpenAdmin = (ushort)SelectClassButtonId.CreateAClass;
            public const ushort PageUp = (ushort)SelectClassButtonId.PageUp;
            public const ushort PageDown = (ushort)SelectClassButtonId.PageDown;
            public const ushort Anonymous = (ushort)SelectClassButtonId.Anonymous;
            public const ushort Select0 = (ushort)SelectClassButtonId.Row0;
            public const ushort Select1 = (ushort)SelectClassButtonId.Row1;
            public const ushort Select2 = (ushort)SelectClassButtonId.Row2;
            public const ushort Select3 = (ushort)SelectClassButtonId.Row3;
            public const ushort Select4 = (ushort)SelectClassButtonId.Row4;

            public static class Classroom
            {
                public const ushort EndClass = (ushort)ClassButtonId.EndClass;
            }
        }

        /// <summary>
        /// Keys of the three short answer keyboard pages (StandardQwerty, ExtendedQwerty,
        /// AccentedChars). The ids are those of KeyboardUSEnglishButtonId, KeyboardNumericButtonId
        /// and ShortAnswerInternationalCharactersButtonId; Backspace (29), Clear (5) and the arrows
        /// (13, 15) are the same on all three pages.
        /// </summary>
        public static class Buttons
        {
            public enum QwertyPage
            {
                Q = 19, W = 20, E = 21, R = 22, T = 23, Y = 24, U = 25, I = 26, O = 27, P = 28,
                A = 30, S = 31, D = 32, F = 33, G = 34, H = 35, J = 36, K = 37, L = 38,
                Z = 41, X = 42, C = 43, V = 44, B = 45, N = 46, M = 47,
                Period = 48,
                Slash = 49,
                Space = 52,
                /// <summary>
                /// The back quote key; KeyboardUSEnglishButtonId has no id for it, 53 is free there.
                /// </summary>
                Caret = 53
            }

            public enum MathPage
            {
                Plus = 19, Minus = 20, Slash = 21, Multiply = 22, Equals = 23, Number = 24,
                Num7 = 25, Num8 = 26, Num9 = 27, Comma = 30, Point = 31, Percent = 32, Money = 33,
                Tilde = 34, Num4 = 36, Num5 = 37, Num6 = 38, LeftParen = 41, RightParen = 42,
                Caret = 43, LessThan = 44, GreaterThan = 45, Num1 = 47, Num2 = 48, Num3 = 49,
                SquareRoot = 52, Epsilon = 53, Pound = 54, Space = 55, Num0 = 58
            }

            public enum LatinPage
            {
                Esc = 5,
                Right = 13,
                Left = 15,
                LowerA = 19, LowerE = 20, LowerI = 21, LowerO = 22, LowerU = 23, LowerUDieresis = 24,
                LowerNTilde = 26,
                Backspace = 29,
                Space = 52
            }
        }

        /// <summary>
        /// Pen colours of the notes sketch pad, as the annotation tool colour ids (Lightwave
        /// ToolColor) that annotation meta commands carry; Blue is ToolColor's Indigo.
        /// </summary>
        public enum AnnotationColor
        {
            Red = 3,
            Orange = 4,
            Yellow = 5,
            Green = 6,
            Blue = 8,
            Black = 19,
            White = 20
        }
	}
}
