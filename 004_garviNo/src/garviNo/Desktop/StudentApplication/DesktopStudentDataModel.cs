/*
 * Tracks every student device known to the desktop application and keeps those devices, and a
 * registered teacher device, in step with the running class session. Init must run before anything
 * else: it creates the entity factory, the client context manager and the active class, then
 * subscribes handlers on the message router. After that, router messages drive the work. Session
 * start and end, verbal questions, self-paced (SMA) tests, constructed response (CR) sessions,
 * votes and disconnects each update the shared fields here. The changes go out as
 * DataUpdateDeviceMessage deltas, or as BulkDataDeviceMessage file transfers, to roster students
 * that are connected, have confirmed their identity and have a client.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using PufferFish.Core.DataModel;
using PufferFish.Core.DataModel.Entities;
using PufferFish.Domain;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Messaging;
using SteamPunkMessaging.ExamViewReaderMessages;
using garviNo.Cornerstone.Utility;
using garviNo.Device;
using garviNo.Device.DeviceMessages;
using garviNo.ExamViewContent;
using QuestionType = garviNo.Cornerstone.Domain.Entities.QuestionType;
using garviNo.ExamViewHTMLConverter;
using Srs.Core;
using garviNo.Starfish.UsageReporting;
using garviNo.Desktop.Annotation;
using SteamPunkMessaging;
using garviNo.Desktop.SRS;

namespace garviNo.Desktop.StudentApplication
{
    /// <summary>
    /// Data model that represents the student devices connected to the desktop application
    /// and keeps them in sync with the current class session.
    /// </summary>
    public class DesktopStudentDataModel : IDesktopStudentDataModel, IStudentDataModelBase
    {
        #region Private Member Variables
        //private static fields
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(DesktopStudentDataModel));
        /// <summary>
        /// These statics are resolved once, when the type is first used, so the container must
        /// already hold the log manager, usage log and usage repository by then. The usage pair is
        /// written only when a CR session starts or ends.
        /// </summary>
        private static IUsageLog usageLog = ApplicationContainer.Instance.ResolveConcrete<IUsageLog>();
        private static IUsageRepository usageRepository = ApplicationContainer.Instance.ResolveConcrete<IUsageRepository>();

        //private instance fields
        private MobileDataFactory mobileDataFactory;
        /// <summary>
        /// Owns the roster, the desktop-connected student lists and their lookup tables, the
        /// registered teacher and the default student application state. It is created in
        /// InitializeData, so every method that uses it needs Init to have run.
        /// </summary>
        private ClientContextManager clientContextManager;
        /// <summary>
        /// Created empty in InitializeData; its Classroom is filled lazily by the ActiveClass
        /// getter or replaced by GetActiveClassSession. Some methods read the field directly rather
        /// than through the property, which skips the lazy creation.
        /// </summary>
        private ActiveClassEntity activeClass;

        /// <summary>
        /// The two session flags. IsAnyTestRunning is their OR. GetCurrentTeachingSession checks
        /// the SMA flag first, so when both are set the self-paced session is the one returned.
        /// </summary>
        private bool isSmaSessionStarted = false;
        private bool isVerbalSessionStarted = false;

        /// <summary>
        /// Set by StartSelfPacedSession and cleared by EndSelfPacedSession. The verbal test below
        /// is set by StartVerbalQuestion and cleared by EndVerbalSession. Each student context
        /// holds its own copies of these for delta tracking.
        /// </summary>
        private TestEntity currentSelfPacedTest;
        private TestEntity currentVerbalTest;
        /// <summary>
        /// Non-null only while a CR session runs. Annotation data that arrives while it is null is
        /// dropped, and EndConstructedResponseSession does nothing without it.
        /// </summary>
        private ActiveConstructedResponseSession currentConstructedResponseSession;
        private IConstructedResponseSharedDisplay sharedDisplay;
        /// <summary>
        /// Set true by InitializeClassSession and reset by EndVerbalSession and
        /// EndSelfPacedSession. While it is true, GetActiveClassSession builds the classroom even
        /// when the SRS controller state is not StartClass.
        /// </summary>
        private bool startClassCalledFirstTime = false;
        /// <summary>
        /// The persisted question created when a CR session starts. When the session ends, each
        /// student's constructed response is attached to it; it is then set back to null.
        /// </summary>
        private ITeachingSessionQuestion currentConstructedResponseSessionQuestion;

        //private static readonly fields
        private static readonly Guid VerbalQuestionKey = Guid.NewGuid();
        /// <summary>
        /// These keys are generated once per process. Every factory lookup of the verbal test, CR
        /// session, teacher or classroom in this class uses the same key for the rest of the run.
        /// EndConstructedResponseSession removes the entity stored under the CR key.
        /// </summary>
        private static readonly Guid VerbalTestKey = Guid.NewGuid();
        private static readonly Guid ConstructedResponseSessionKey = Guid.NewGuid();
        private static readonly Guid TeacherKey = Guid.NewGuid();
        private static readonly Guid ClassroomKey = Guid.NewGuid();

        //constants
        private const string NoContent = "about:blank";
		/// <summary>
		/// Name of the archive built next to ExamViewTempContentFilename from the converted
		/// ExamView HTML. It is the content sent to students for ExamView self-paced tests, both at
		/// test start and to students who confirm later.
		/// </summary>
		private const string ExamViewZippedContentFilename = "content.war";
		#endregion

		#region Constructors
		/// <summary>
		/// Default public constructor.
		/// </summary>
		public DesktopStudentDataModel()
        {
            // nothing so far
        }
        #endregion

        #region Public Methods

        #region IStudentDataModel Interface
        /// <summary>
        /// This is called after construction is completed and object initialization is to take place.
        /// </summary>
        public void Init()
        {
            // The order matters: the handlers registered next use the factory and context manager,
            // so those must exist before the first routed message can arrive.
            InitializeData();
            AddMessageHandlers();
        }
		#endregion

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the active class. The classroom of the active class is created on first use.
        /// </summary>
        public ActiveClassEntity ActiveClass
        {
            get
            {
                // The getter dereferences activeClass, so it needs Init to have run. The first
                // read after the classroom is cleared fetches the classroom entity stored under
                // ClassroomKey.
                if (this.activeClass.Classroom == null)
                {
                    this.activeClass.Classroom = this.mobileDataFactory.GetClassroomEntity(ClassroomKey);
                }
                return this.activeClass;
            }
            set
            {
                // Replacing the active class also drops its classroom reference. If the new value
                // has no Classroom, the next get fills it from the factory.
                this.activeClass = value;
            }
        }

        /// <summary>
        /// Gets whether a class or a test is currently running.
        /// </summary>
        public bool IsClassOrTestRunning
        {
            get
            {
                // This reports only the two session flags. A class whose session has started but
                // has neither a verbal session nor an SMA test flagged counts as not running.
                return IsAnyTestRunning();
            }
        }

        /// <summary>
        /// Gets whether the current class session is an anonymous (guest only) session.
        /// </summary>
        public bool IsClassSessionGuestOnly
        {
            get
            {
                // A null IsAnonymous counts as a named session. Reading through the property
                // ensures a classroom exists before the flag is read.
                bool? isAnonymous = this.ActiveClass.Classroom.IsAnonymous;
                return isAnonymous.HasValue && isAnonymous.Value;
            }
        }
        #endregion

		#region Private Methods

		#region Initialization
		/// <summary>
		/// Does basic property initialization.
		/// </summary>
		private void InitializeData()
        {
            // Creates fresh instances each time it is called, so any roster, teacher registration
            // or classroom held before is discarded.
            this.mobileDataFactory = new MobileDataFactory();
            this.clientContextManager = new ClientContextManager();
            this.activeClass = new ActiveClassEntity();
            // The shared display is resolved once here and used by the CR and sharing handlers to
            // draw student annotations on the desktop.
            this.sharedDisplay = ApplicationContainer.Instance.ResolveConcrete<IConstructedResponseSharedDisplay>();
        }

        /// <summary>
        /// Adds message handlers to the Message Router.
        /// </summary>
        private void AddMessageHandlers()
        {
            // Each AddHandler ties one message type to a method of this instance. Handlers run
            // whenever the router dispatches that type, including messages this class posts
            // itself.
            IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();

            // add handler for Starting a Self-Paced Session (or Done Reviewing a Self-Paced Session).
            messageRouter.AddHandler<StartSelfPacedTestResultMessage>(HandleStartSelfPacedTestResultMessage);

            // add handler for Session State change (i.e. Starting and Ending Sessions)
            messageRouter.AddHandler<SessionStateChangeMessage>(HandleSessionStateChangeMessage);

            // add handler for start/stop of test or teacher session timer
            messageRouter.AddHandler<TimerUpdateMessage>(HandleTimerUpdateMessage);

            // add handlers for starting, ending and resuming verbal questions
            messageRouter.AddHandler<StartVerbalQuestionMessage>(HandleStartVerbalQuestionMessage);
            messageRouter.AddHandler<EndVerbalQuestionMessage>(HandleEndVerbalQuestionMessage);
            messageRouter.AddHandler<ResumeVerbalQuestionMessage>(HandleResumeVerbalQuestionMessage);

            // add handler for a completed device connection
            messageRouter.AddHandler<SoftMobiLearnerDeviceConnectCompleteMessage>(HandleStudentConnectionCompleteMessage);

            // add handler for Vote Validation
            messageRouter.AddHandler<VoteValidatedMessage>(HandleAnswerReceived);

            // add handlers for constructed response sessions
            messageRouter.AddHandler<StartConstructedResponseDeviceMessage>(StartConstructedResponseSession);
            messageRouter.AddHandler<EndConstructedResponseDeviceMessage>(HandleEndConstructedResponseDeviceMessage);
            // The lambda unpacks the device message into the public method, which can also be
            // called directly with a database ID and a command list.
            messageRouter.AddHandler<MobileApplicationAnnotationDataDeviceMessage>(m => HandleIncommingAnnotationData(m.StudentDatabaseID, m.AnnotationCommands));

            // add handler for ExamView state changes
            messageRouter.AddHandler<ExamViewStateMessage>(HandleExamViewStateChanged);

            // add handlers for constructed response requests from the devices
            messageRouter.AddHandler<ConstructedResponseClearAllAnnotationsDeviceMessage>(HandleConstructedResponseClearAllAnnotationsMessage);
            // Screen capture, lock, lock-all and share requests come from the teacher device. Each
            // one reaches a private handler further down that updates state and echoes deltas.
            messageRouter.AddHandler<ConstructedResponseTeacherAppRequestDesktopScreenCapture>(HandleConstructedResponseTeacherAppRequestDesktopScreenCapture);
            messageRouter.AddHandler<LockStudentDeviceMessage>(HandleLockStudentMessage);
            messageRouter.AddHandler<LockAllStudentsDeviceMessage>(HandleLockAllStudentsDeviceMessage);
            messageRouter.AddHandler<ShareStudentContentDeviceMessage>(HandleShareStudentDeviceMessage);

            // vote received from device
            messageRouter.AddHandler<SoftVoteMessage>(HandleSoftVoteMessage);

            // add handler for shared display updates
            messageRouter.AddHandler<UpdateSharedDisplayMessage>(HandleUpdateSharedDisplayMessage);

            // add handlers for student disconnects
            messageRouter.AddHandler<StudentDisconnectDeviceMessage>(HandleStudentDisconnectDeviceMessage);
            // HandleNoniPadDisconnectRequest posts this same message type with the
            // RequestipadDisconnect state. The handler here reacts only to
            // StudentDeviceDisconnected, so that posted request is not handled a second time by
            // this class.
            messageRouter.AddHandler<StudentDisconnectMessage>(HandleStudentNoniPadDisconnectMessage);

            // add handler for play / pause of the self-paced test
            messageRouter.AddHandler<SelfPacedTestStateChangeMessage>(HandleSelfPacedTestStateChangeMessage);

            // add handler for new student joins
            messageRouter.AddHandler<ViewUpdateMessage>(HandleViewUpdateMessage);
        }
        #endregion

		#region Querying and Validation

		/// <summary>
		/// This method returns the max number of students that can join the session.
		/// </summary>
		private int GetMaxAllowableJoins()
		{
			// A new LicenseManager is built on each call. The result caps valid sticker IDs in
			// StudentConfirmedIdentity: a sticker must be between 1 and this value inclusive.
			LicenseManager licenseManager = new LicenseManager();
			return licenseManager.MaxConnectedSrsDevicesPerSession;
		}

		/// <summary>
		/// This method retrieves the current teaching session depending on whether or not an S.M.A or verbal session is running.
		/// </summary>
		private ITeachingSession GetCurrentTeachingSession()
        {
            // Stays null when neither flag is set. The lookup runs inside a read-only transaction,
            // and the captured local carries the result out of the lambda.
            ITeachingSession entity = null;

            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, session =>
            {
                if (this.isSmaSessionStarted)
                {
                    entity = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>().GetCurrentSelfPacedSession();
                }
                else if (this.isVerbalSessionStarted)
                {
                    entity = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>().GetCurrentTeachingSession();
                }
            });

            return entity;
        }

        /// <summary>
        /// Gets the current active class session information
        /// </summary>
        /// <returns>The class session information in a Classroom entity instance or null if there is no class</returns>
        public ClassroomEntity GetActiveClassSession()
        {
            // Returns null when there is no current teaching session. It also returns null when
            // the class was never started here and the SRS controller is not in StartClass; in
            // both cases ActiveClass.Classroom is left untouched.
            ClassroomEntity classroom = null;

            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, session =>
			{
				ITeachingSession entity = this.GetCurrentTeachingSession();
                SrsSessionState sessionState = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().State;

                if (entity != null)
				{
					// For example, after StartVerbalSession calls InitializeClassSession the flag
					// is true, so the classroom is rebuilt on every later call even if the
					// controller state has moved past StartClass.
					if (this.startClassCalledFirstTime || sessionState == SrsSessionState.StartClass)
					{
						// The same factory classroom and teacher entities are reused and
						// overwritten on each call, so a previous session's values are replaced
						// rather than kept alongside.
						classroom = mobileDataFactory.GetClassroomEntity(ClassroomKey);
						classroom.Teacher = mobileDataFactory.GetTeacherEntity(TeacherKey);
						classroom.SessionId = entity.Id;
                        classroom.IsSelfPaced = entity.IsSelfPaced;
						classroom.StartTime = entity.StartTime;
						classroom.ClassName = entity.SessionName;
						classroom.IsAnonymous = entity.IsAnonymousSession;
						// classroom entity fields that are only valid if we are in a non-anonymous session
						if (classroom.IsAnonymous.HasValue && classroom.IsAnonymous.Value)
						{
                            classroom.Teacher.TeacherName = DomainStrings.AnonymousTeacher;
							classroom.ClassName = DomainStrings.AnonymousClass;
						}
						else
						{
							// live session fields
							classroom.ClassIdentifier = entity.Course.CourseId;
							classroom.ClassIdGuid = entity.Course.Id;
							// The teacher name shown to devices is the computer name from mobile
							// settings, or an empty string when no settings are available.
							classroom.Teacher.TeacherName = GetDesktopName();
							classroom.ClassName = entity.Course.Name;
						}
						// Writing through the property may first create a classroom on the getter
						// side; that object is then replaced by the one built above.
						this.ActiveClass.Classroom = classroom;
					}
                }
			});

			return classroom;
        }

		private string GetDesktopName()
		{
			// Never returns null. Missing settings and any exception while reading them both give
			// an empty string and an error log entry.
			string className = string.Empty;

			try
			{
				// Only the first mobile settings record is consulted; any further records are
				// ignored.
				IMobileSettings ms = ApplicationContainer.Instance.ResolveConcrete<IMobileSettingsRepository>().GetAll().FirstOrDefault();
				if (ms != null)
				{
					className = ms.ComputerName;
				}
				else
				{
					log.Error("No mobile settings found, using empty string for class name.");
				}
			}
			catch (Exception ex)
			{
				log.Error("Error getting mobile settings, using empty string for class name.", ex);
			}
			return className;
		}

		#region Class Session
		/// <summary>
		/// Creates the new class session information.
		/// </summary>
		private void InitializeClassSession(bool resetJoinCount)
        {
			// Setting the flag before calling GetActiveClassSession makes that call build and
			// store the classroom, whatever state the SRS controller reports.
			this.startClassCalledFirstTime = true;

            // This will initialize the active class from the database.
            GetActiveClassSession();

			// A second read-only transaction fetches the teaching session again, this time to
			// rebuild the roster from it.
			ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, session =>
			{
				ITeachingSession entity = this.GetCurrentTeachingSession();

				if (entity != null)
                {
                    // The roster is cleared before it is rebuilt, so students from an earlier
                    // session drop out unless they are added again by the two passes below.
                    log.Info("New active class session set: " + entity.SessionName);

                    // add any of the students in the session that are connected to the desktop app.
                    this.clientContextManager.ClearCurrentStudentRoster();

					// First pass, named sessions only: every teaching session student from the
					// controller gets a context on the roster, whether or not a device is
					// connected.
					if (!entity.IsAnonymousSession)
					{
						foreach (ITeachingSessionStudent student in ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().TeachingSessionStudents)
						{
							StudentContext sc = this.mobileDataFactory.GetStudentContext(student.Id);

							// resetJoinCount is true when StartVerbalSession calls this, and false
							// from StartSelfPacedSession and the verbal re-initialisation in
							// EndSelfPacedSession.
							if (resetJoinCount)
							{
								sc.StudentDataEntity.JoinCount = 0;
							}

							// A student with no desktop connection is filled in from the session
							// data and marked Registered. A student already connected keeps its
							// identity fields, and its application state is recomputed unless it
							// is still only Registered.
							if (!clientContextManager.DesktopStudentContextByDatabaseIDLUT.ContainsKey(student.Id))
							{
								sc.Student = student;
								sc.StudentDataEntity.StudentId = student.Student.StudentId;
								sc.StudentDataEntity.StudentDatabaseID = student.Id;
								sc.StudentDataEntity.StudentName = student.Student.FullName;
								sc.StudentDataEntity.ConnectionState = StudentConnectionState.Registered;
							}
							else
							{
								if (sc.StudentDataEntity.ConnectionState != StudentConnectionState.Registered)
								{
									this.InitializeStudentBasedOnJoinCount(sc);
								}
							}

							// The sticker comes from the session student's PadId.
							// JoinWithDesktopSession only joins students that are Connected and
							// identity-confirmed, so registered-only entries are placed on the
							// roster without joining the SRS session.
							sc.StickerId = student.PadId;
                            clientContextManager.AddStudentContextToRoster(sc);

                            this.JoinWithDesktopSession(sc);
                        }
					}
					// Second pass, over every desktop-connected device. The max-devices check runs
					// on each iteration; once it reports true, every remaining desktop student is
					// asked to disconnect, including ones the first pass just put on the roster.
					foreach (StudentContext sc in this.clientContextManager.DesktopStudents)
					{
						// If we have reached the max connected devices allowed and we try to re-connect,
						// then request a disconnect for the newly connected students.
						//
						if (ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().IsMaxConnectedDevicesReached())
						{
							// RequestStudentDisconnect finds this student in the desktop lookup
							// first, so the device-side disconnect path is the one taken.
							this.RequestStudentDisconnect(sc.Student.Id, StudentDisconnectReason.Unspecified);
						}
						// After removing the student we need to re-initialize the student state based on join counts
						else if (!clientContextManager.StudentRosterLUT.ContainsKey(sc.StudentDataEntity.StudentDatabaseID.Value))
						{
							if (sc.StudentDataEntity.Guest.HasValue && sc.StudentDataEntity.Guest.Value)
							{
                                // A negative sticker means no pad ID is assigned;
                                // CleanupAfterClassSessionEnds sets -1. Such a guest can stay only
                                // if the session still has a free pad ID; otherwise it is
                                // disconnected and the loop moves on.
                                if (sc.StickerId < 0 && !this.AreAnySessionPadIDsAvailable())
                                {
                                    RequestStudentDisconnect(sc.Student.Id, StudentDisconnectReason.Unspecified);
                                    continue;
                                }
                                else if (sc.StickerId < 0)
								{
									// Only a guest without a sticker draws a new one. A guest that
									// already holds a non-negative sticker keeps it.
									sc.StickerId = this.GetNextAvailableStickerIDForCurrentSession();
								}

								if (resetJoinCount)
								{
									sc.StudentDataEntity.JoinCount = 0;
								}

								// A Registered guest keeps its application state. Others get a
								// state from InitializeStudentBasedOnJoinCount before being added
								// to the roster and joined.
								if (sc.StudentDataEntity.ConnectionState != StudentConnectionState.Registered)
								{
									this.InitializeStudentBasedOnJoinCount(sc);
								}

								clientContextManager.AddStudentContextToRoster(sc);

								this.JoinWithDesktopSession(sc);
							}
							else
							{
								this.RequestStudentDisconnect(sc.Student.Id, StudentDisconnectReason.Unspecified);
							}
						}
					}
				}
			});
        }

		/// <summary>
		/// <para>This method decides the application state of the student upon joining the live session</para>
		/// <para>If a student has already joined before, prompt the teacher to request rejoining.</para>
		/// <para>If using an S.M.A. session all guests should be prompted to submit their answers</para>
		/// </summary>
		/// <param asp-param="sc">StudentContext being tested</param>
		private void InitializeStudentBasedOnJoinCount(StudentContext sc)
		{
			// if the feature is disabled the student should not be prompted to re-submit
			if (!this.IsPromptTeacherOnStudentRejoinEnabled() || this.isSmaSessionStarted)
			{
				// With the rejoin prompt turned off, or during an SMA test, the student takes the
				// manager's current application state and the join count is not touched.
				log.Debug("Prompt Teacher for rejoin disable.");

				sc.StudentDataEntity.ApplicationState = this.clientContextManager.CurrentStudentApplicationState;
			}
			else
			{
				log.Debug("Prompt Teacher for rejoin enabled.");

				// In a verbal session the count goes up before the check. For example, 0 becomes 1
				// and takes the current state, while 1 becomes 2 and gets Wait. A null count stays
				// null through the lifted addition, so it never triggers Wait. In an unchecked
				// context, 65535 wraps to 0 through the ushort cast.
				if (isVerbalSessionStarted)
				{
					sc.StudentDataEntity.JoinCount = ((ushort?)(sc.StudentDataEntity.JoinCount + 1));
				}

				// Student is already joined before.
				sc.StudentDataEntity.ApplicationState = (this.isVerbalSessionStarted && sc.StudentDataEntity.JoinCount > 1) ? StudentApplicationState.Wait : this.clientContextManager.CurrentStudentApplicationState;
			}
		}

		/// <summary>
		/// Validates that a student can join the class
		/// </summary>
		/// <param asp-param="student"></param>
		/// <returns>a unique device id</returns>
		public Guid ValidateStudent(StudentEntity student)
		{
			// Guid.Empty is the result for every rejection: a wrong join code, a guest whose ID is
			// already in use, or a non-guest not found in the session or already on the desktop.
			Guid databaseId = Guid.Empty;

			// Note - that checking verbal on non-guests is checked later due to the fact that a 
			// new verbal question could be available for a student since the desktop relies on
			// join IDs for non-guest students (and those join IDs may be repeatable, e.g. based on
			// class roster).

			// check if the student is a guest
			if (this.ValidateJoinCode(student))
			{
				// A null Guest flag is treated as a non-guest.
				if (student.Guest.HasValue && student.Guest.Value)
				{
                    databaseId = this.ValidateGuest(student);   // Adds the student to the regular and anonymous list
				}
				else
				{
                    databaseId = this.ValidateNonGuest(student); // Adds the student to the regular
				}
			}
			return databaseId;
		}

		/// <summary>
		/// Validates a guest student.
		/// </summary>
		/// <param asp-param="student">The student entity.</param>
		/// <returns>a unique device id</returns>
		private Guid ValidateGuest(StudentEntity student)
		{
			Guid databaseId = Guid.Empty;
			string studentId = string.Empty;

			// A guest's student ID is the entered name followed by the device ID's string form.
			// The same name on the same device therefore maps back to the same context, and a
			// repeat validation returns the existing database ID.
			studentId = student.StudentName + student.UniqueDeviceID.ToString();

            StudentContext studentContext = null;
            this.clientContextManager.DesktopStudentContextByStudentIDLUT.TryGetValue(studentId, out studentContext);

            if (studentContext == null)
            {
                // When no context matches but the ID is still counted as in use on the desktop,
                // the guest is rejected and Guid.Empty is returned.
                if (!this.clientContextManager.IsStudentIdAlreadyInUseWithDesktop(studentId))
                {
                    // Each new guest gets a random database ID. The teaching session student and
                    // student objects come from repository Create calls; nothing is saved in this
                    // method.
                    databaseId = Guid.NewGuid();
                    StudentContext sc = this.mobileDataFactory.GetStudentContext(databaseId);

                    ITeachingSessionStudent tss = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionStudentRepository>().Create();

                    tss.Student = ApplicationContainer.Instance.ResolveConcrete<IStudentRepository>().Create();
                    tss.Student.FirstName = student.StudentName;
                    // The last name is the literal "(Guest)"; the first name is whatever name the
                    // device sent.
                    tss.Student.LastName = "(Guest)";
                    tss.Id = databaseId;
                    tss.Student.StudentId = studentId;

					// Move guest into desktop list of current students if a test is already running
					if (IsAnyTestRunning())
					{						
						// A sticker can only be drawn while a test runs, because
						// GetNextAvailableStickerIDForCurrentSession throws otherwise. Without a
						// test, the guest stays off the roster until InitializeClassSession's
						// second pass handles it.
						sc.StickerId = this.GetNextAvailableStickerIDForCurrentSession();
						this.clientContextManager.AddStudentContextToRoster(sc);
                    }

                    sc.Student = tss;
                    sc.StudentDataEntity.StudentId = tss.Student.StudentId;
                    sc.StudentDataEntity.StudentDatabaseID = databaseId;
                    sc.StudentDataEntity.StudentName = tss.Student.FullName;
                    sc.StudentDataEntity.ConnectionState = StudentConnectionState.Registered;
                    sc.StudentDataEntity.Guest = student.Guest;

                    // Adding the guest to the desktop list makes it findable by database ID and
                    // student ID. A later identity confirmation or disconnect depends on that
                    // lookup.
                    this.clientContextManager.AddStudentContextToDesktop(sc);
                }
            }
            else
            {
				// A guest that is already known returns its existing database ID, so a
				// reconnecting device keeps its identity.
				databaseId = studentContext.Student.Id;
            }

			return databaseId;
		}

		/// <summary>
		/// Validates a non-guest student.
		/// </summary>
		/// <param asp-param="student">The student entity.</param>
		/// <returns>a unique device id</returns>
		private Guid ValidateNonGuest(StudentEntity student)
		{
			string studentID = string.Empty;
			Guid unique = Guid.Empty;

			// When there is no test it does not matter what the avialable sticker ID is because no one
			// is connected, and the students are not added to the roster list until the teacher connects
			// to the session.
			//
			if (IsAnyTestRunning() && IsStickerIDRequired())
			{
      StudentContext studentContext;
      this.clientContextManager.StudentRosterByStickerIDLUT.TryGetValue(student.StickerId.Value, out studentContext);

                if (studentContext != null)
                {
          studentID = studentContext.Student.Student.StudentId;
                }
            }
			else
			{
				// Without a running test, or when joins do not use stickers, the ID the device
				// sent is used directly.
				studentID = student.StudentId;
			}

			// The student must be among the controller's teaching session students and must not
			// already be in use on the desktop; otherwise the result stays Guid.Empty.
			ITeachingSessionStudent tss = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().TeachingSessionStudents.FirstOrDefault(x => x.Student.StudentId == studentID);

			if(tss != null && !this.clientContextManager.IsStudentIdAlreadyInUseWithDesktop(tss.Student.StudentId))
			{
				StudentContext sc = this.mobileDataFactory.GetStudentContext(tss.Id);
				sc.Student = tss;

                // Update the sticker ID of the student.
                if (IsAnyTestRunning()) {
                    // During a test, the desktop context copies the sticker of the matching roster
                    // entry, so votes and SRS joins use the pad the roster already assigned.
                    StudentContext scSticker;
                    this.clientContextManager.StudentRosterLUT.TryGetValue(tss.Id, out scSticker);
                    if (scSticker != null)
                    {
                        sc.StickerId = scSticker.StickerId;
                    }
				}

                sc.StudentDataEntity.StudentId = tss.Student.StudentId;
				sc.StudentDataEntity.StudentDatabaseID = tss.Id;
				sc.StudentDataEntity.StudentName = tss.Student.FullName;
				sc.StudentDataEntity.ConnectionState = StudentConnectionState.Registered;
				sc.StudentDataEntity.Guest = student.Guest;
                this.clientContextManager.AddStudentContextToDesktop(sc);
				// The database ID returned is the teaching session student's ID.
				// FinalizeStudentConnectionWithDesktop later uses that ID to find this context.
				unique = sc.Student.Id;
			}

			return unique;
		}

		/// <summary>
		/// Retrieves the Student entity given by the student ID
		/// </summary>
		/// <param asp-param="studentID">The database ID of the student</param>
		/// <returns>The student entity</returns>
		private IStudent RetrieveStudentFromDBByStudentID(string studentID)
		{
			// The student is looked up inside a read-only transaction; the captured local carries
			// the result out of the lambda.
			IStudent student = null;
			ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, session =>
			{
				student = ApplicationContainer.Instance.ResolveConcrete<IStudentRepository>().GetByStudentId(studentID);
			});
			return student;
		}

		/// <summary>
		/// Validates that the given join code is correct
		/// </summary>
		/// <param asp-param="code">The join code</param>
		/// <returns>True if the code is the same as the join code in the preferences.  False otherwise</returns>
		private bool ValidateJoinCode(StudentEntity student)
		{
			// Validation passes unless a code is required and the configured code is non-empty and
			// differs. For example, with "4321" configured, "4320" fails; with no configured code
			// every student passes. The comparison is ordinal and case-sensitive.
			bool retVal = true;

			if (this.IsJoinCodeRequired())
			{
				string code = this.GetJoinCode();

				if (!string.IsNullOrEmpty(code))
				{
					if (!student.JoinCode.Equals(code))
					{
						retVal = false;
					}
				}
			}

			return retVal;
		}
		#endregion

		#endregion

		public void FinalizeStudentConnectionWithDesktop(IMobileStudentDataModelClient student, ref string firstNameRef, ref string lastNameRef)
        {
            Guid uniqueID = Guid.Empty;
            string first = string.Empty;
            string last = string.Empty;

            // A device without a database ID is looked up under Guid.Empty, which finds a context
            // only if one was stored under that key.
            uniqueID = student.StudentData.StudentDatabaseID == null ? Guid.Empty : student.StudentData.StudentDatabaseID.Value;

			// note: We add students in live session when they validate themselves
            StudentContext sc;
            this.clientContextManager.DesktopStudentContextByDatabaseIDLUT.TryGetValue(uniqueID, out sc);

            // When no context is found, both names come back as empty strings and no state
            // changes.
            if (sc != null)
            {
                first = sc.Student.Student.FirstName;
                last = sc.Student.Student.LastName;
                // The client is attached and the state set to Connected and Validated, but
                // IsIdentityConfirmed is reset. Joining the SRS session and sending content
                // therefore wait for StudentConfirmedIdentity.
                sc.StudentClient = student;
                sc.StudentDataEntity.ConnectionState = StudentConnectionState.Connected;
                sc.StudentDataEntity.ApplicationState = StudentApplicationState.Validated;
                sc.StudentDataEntity.UniqueDeviceID = student.StudentData.UniqueDeviceID;
                // Require re-confirming identity after new connections - the student needs to be re-verified with the main device.
                sc.IsIdentityConfirmed = false;
            }

            firstNameRef = first;
            lastNameRef = last;
        }
  
        public void StudentConfirmedIdentity(Guid studentDatabaseID)
        {
            StudentContext student;
            this.clientContextManager.DesktopStudentContextByDatabaseIDLUT.TryGetValue(studentDatabaseID, out student);
            
            // Unknown IDs are ignored. For a known student the confirmation flag is set before
            // anything else, so the later JoinWithDesktopSession call can succeed.
            if(student != null)
            {
                student.IsIdentityConfirmed = true;

                // Students that are not Connected only get the flag set; nothing is sent to them.
                if(student.StudentDataEntity.ConnectionState == StudentConnectionState.Connected)
                {
                    if(IsAnyTestRunning())
                    {
                        // All four must hold: the student is on the roster, the device limit is
                        // not reached, and the sticker lies between 1 and the licence maximum. For
                        // example, with a maximum of 32, sticker 0 or 33 leads to a disconnect
                        // request.
                        if (this.clientContextManager.StudentRosterLUT.ContainsKey(studentDatabaseID) && !ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().IsMaxConnectedDevicesReached() && student.StickerId >= 1 && student.StickerId <= GetMaxAllowableJoins())
                        {
                            InitializeStudentBasedOnJoinCount(student);
                            // The student's delta is the first entry. This message object goes to
                            // the teacher before the classroom, test and CR entries are appended
                            // below for the student.
                            DataUpdateDeviceMessage deviceMessage = new DataUpdateDeviceMessage()
                            {
                                DeltaEntityList = new List<MobileEntityBase>() { student.StudentDataEntity.GetDeltaEntity() }
                            };

                            // The student is now Connected and confirmed, so this joins the SRS
                            // session with the sticker or student ID, depending on the join style.
                            JoinWithDesktopSession(student);

                            // Send teachers the initial classroom entity now that a student is connected.  This will update the teacher
                            // app with the Connected student.
                            if (this.clientContextManager.RegisteredTeacher != null)
                            {
                                this.clientContextManager.RegisteredTeacher.SendMessage(deviceMessage);
                            }


                            #region SEND TESTS
                            QuestionEntity currentQuestion = null;
                            // The copy has its Students list nulled, so the student receives the
                            // classroom state without the roster.
                            ClassroomEntity classroomEntityCopy = ClassroomEntity.Copy(this.ActiveClass.Classroom);
                            classroomEntityCopy.Students = null;

                            deviceMessage.DeltaEntityList.Add(classroomEntityCopy);

                            // StartVerbalQuestion keeps exactly one question in the verbal test,
                            // so First is the current question.
                            if (this.currentVerbalTest != null && currentVerbalTest.Questions.Count > 0)
                            {
                                currentQuestion = this.currentVerbalTest.Questions.First();
                            }

                            if (this.isVerbalSessionStarted && this.currentVerbalTest != null && currentQuestion != null && this.currentVerbalTest.TestStarted.Value)
                            {
                                // Each student gets a lazily created copy with delta collection
                                // on, so per-student changes such as answers are tracked apart
                                // from the shared test.
                                if (student.CurrentVerbalTest == null)
                                {
                                    student.CurrentVerbalTest = TestEntity.Copy(this.currentVerbalTest);
                                    student.CurrentVerbalTest.CollectDeltas = true;
                                }

                                deviceMessage.DeltaEntityList.Add(student.CurrentVerbalTest);

                            }
                            else if (this.isSmaSessionStarted && this.currentSelfPacedTest != null)
                            {
                                // As for the verbal test, the self-paced test copy is created once
                                // per student and reused afterwards.
                                if (student.CurrentSelfPacedTest == null)
                                {
                                    student.CurrentSelfPacedTest = TestEntity.Copy(this.currentSelfPacedTest);
                                    student.CurrentSelfPacedTest.CollectDeltas = true;
                                }

                                deviceMessage.DeltaEntityList.Add(student.CurrentSelfPacedTest);
                            }
                            #endregion

                            #region SEND CR SESSION
                            // An active CR session entity is appended so a late student enters the
                            // same CR session.
                            if (this.currentConstructedResponseSession != null && this.currentConstructedResponseSession.ConstructedResponseSession != null)
                            {
                                deviceMessage.DeltaEntityList.Add(this.currentConstructedResponseSession.ConstructedResponseSession);
                            }
                            #endregion

                            #region SEND SMA CONTENT
                            if (student.StudentClient != null)
                            {
                                // Sent only after the message holds everything for this student:
                                // the student delta, the classroom copy, any test and any CR
                                // session.
                                student.StudentClient.SendMessage(deviceMessage);
                            }

                            // The verbal question screenshot goes only to this student, through a
                            // one-element client list.
                            if (this.isVerbalSessionStarted && this.currentVerbalTest != null && currentQuestion != null && student.StudentClient != null && currentVerbalTest.TestStarted.Value)
                            {
                                // send question screenshot
                                if (!String.IsNullOrWhiteSpace(currentQuestion.ScreenshotPath))
                                {
                                    List<IMobileStudentDataModelClient> connectedClientList = new List<IMobileStudentDataModelClient>();
                                    connectedClientList.Add(student.StudentClient);
                                    SendQuestionScreenshot(currentQuestion.ScreenshotPath, currentQuestion.ScreenshotId.Value, connectedClientList);
                                }
                            }
                            else if (isSmaSessionStarted && currentSelfPacedTest != null && student.StudentClient != null)
                            {
                                // Mirrors the file transfer in StartSelfPacedSession. An
                                // answer-key path that is a directory is sent as files; an
                                // openable file is sent alone. ExamView tests send the zipped
                                // content instead, but only if it exists.
                                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, a =>
                                {
                                    ITeachingSession session = GetCurrentTeachingSession();
                                    if (currentSelfPacedTest.TestType == PufferFish.Domain.SelfPacedTestType.AnswerKey ||
                                        currentSelfPacedTest.TestType == PufferFish.Domain.SelfPacedTestType.Verbal)
                                    {
                                        if (BulkDataDeviceMessage.IsPathDirectory(session.AnswerKey.TestFilename))
                                        {
                                            BulkDataDeviceMessage.TransferFiles(BulkDataDeviceMessage.ContentBelongsTo.ActiveTest, session.Id, session.AnswerKey.TestFilename, student.StudentClient);
                                        }
                                        else if (BulkDataDeviceMessage.CanOpenFile(session.AnswerKey.TestFilename))
                                        {
                                            BulkDataDeviceMessage.TransferFile(BulkDataDeviceMessage.ContentBelongsTo.ActiveTest, session.Id, session.AnswerKey.TestFilename, student.StudentClient);
                                        }
                                    }
                                    else
                                    {
                                        var fullFileName = Path.Combine(Path.GetDirectoryName(ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().ExamViewTempContentFilename), ExamViewZippedContentFilename);

                                        if (File.Exists(fullFileName))
                                        {
                                            BulkDataDeviceMessage.TransferFile(BulkDataDeviceMessage.ContentBelongsTo.ActiveTest, session.Id, fullFileName, student.StudentClient);
                                        }
                                    }
                                });
                            }

                            if (this.currentConstructedResponseSession != null && this.currentConstructedResponseSession.ConstructedResponseSession != null && student.StudentClient != null &&
                                this.currentConstructedResponseSession.Content != null && this.currentConstructedResponseSession.Content.Count > 0)
                            {
                                // Students get the CR background as a 1024 by 768 JPEG built from
                                // the stored content; nothing is sent when decoding yields no
                                // image.
                                List<byte> dataBuffer = this.GetContentForStudent(this.currentConstructedResponseSession.Content);
                                if (dataBuffer != null)
                                {
                                    BulkDataDeviceMessage.TransferFile(BulkDataDeviceMessage.ContentBelongsTo.ActiveConstructedResponseSession, this.currentConstructedResponseSession.FileID, this.currentConstructedResponseSession.FileName, dataBuffer, student.StudentClient);
                                }
                            }
                            #endregion
                        }
                        // Request Disconnect if the student is not in the roster or the new connection would exceed max connections.
                        else
                        {
                            // Failing any roster, limit or sticker check ends with a disconnect
                            // request for this student.
                            this.RequestStudentDisconnect(studentDatabaseID, StudentDisconnectReason.Unspecified);
                        }
                    }
                    else
                    {
                        DataUpdateDeviceMessage deviceMessage = new DataUpdateDeviceMessage();

                        // With no test running, the student only learns to wait. The teacher is
                        // not sent anything on this path.
                        student.StudentDataEntity.ApplicationState = StudentApplicationState.Wait;
                        deviceMessage.DeltaEntityList.Add(student.StudentDataEntity.GetDeltaEntity());

                        if(student.StudentClient != null)
                        {
                            student.StudentClient.SendMessage(deviceMessage);
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Resets the student as if they were just getting back into sync with the desktop session.
		/// </summary>
		private void ResetStudentToCleanSessionState(StudentContext student)
		{
			// only collect deltas of current verbal test
			student.StudentDataEntity.ClearAllAnnotationMetaCommands();
			// The student's stored annotation commands are cleared, and its test and CR copies are
			// replaced with fresh copies of the shared ones, so nothing from before the reconnect
			// carries over.
			if (this.currentVerbalTest != null)
			{
				student.CurrentVerbalTest = TestEntity.Copy(currentVerbalTest);
				student.CurrentVerbalTest.CollectDeltas = true;
			}

			// handle after student gets sync with exming view content
			if (this.currentSelfPacedTest != null)
			{
				student.CurrentSelfPacedTest = TestEntity.Copy(this.currentSelfPacedTest);
				student.CurrentSelfPacedTest.CollectDeltas = true;
			}
			// handle CR.
			if(this.currentConstructedResponseSession != null)
			{
				student.CurrentConstructedResponseSession = ActiveConstructedResponseSession.Copy(this.currentConstructedResponseSession);
			}
		}
		
        /// <summary>
        /// Handles a disconnect request from a client student.
        /// This is a result of a student navigating away from the student application / closing the app
        /// This is different than an explicit disconnect request from the teacher through the PC/Mac application / disconnecting from the SMA player
        /// This commonly occurs due to connectivity.
        /// The student state is changed and the teacher is notified.
        /// </summary>
        /// <param asp-param="studentDatabaseID"></param>
        public void StudentInitiatedDisconnect(Guid studentDatabaseID)
        {
			StudentContext student;
			this.clientContextManager.DesktopStudentContextByDatabaseIDLUT.TryGetValue(studentDatabaseID, out student);

			// synced is true only when the student was already Disconnected, for example after
			// HandleStudentiPadDisconnectRequest. In that case the student is fully taken off the
			// desktop below.
			bool synced = false;

			if (student != null)
			{
				if (student.StudentDataEntity.ConnectionState == StudentConnectionState.Disconnected)
				{
					synced = true;
				}

				// Whether or not it was synced, the student falls back to Registered. A Connected
				// student that drops out unexpectedly stays on the desktop list in that state.
				student.StudentDataEntity.ConnectionState = StudentConnectionState.Registered;
			
				if (synced)
				{
					ResetStudentToCleanSessionState(student);

					clientContextManager.RemoveStudentFromDesktop(student);
                    // Guests are also taken off the roster and marked AllowedToJoin. Named
                    // students stay on the roster as Registered.
                    if (student.StudentDataEntity.Guest.HasValue && student.StudentDataEntity.Guest.Value)
                    {
                        clientContextManager.RemoveStudentFromRoster(student);
						student.StudentDataEntity.ConnectionState = StudentConnectionState.AllowedToJoin;
                    }
                    // The factory entity and context for this ID are removed only when the whole
                    // roster is empty, not merely when this student has left it.
                    if (clientContextManager.StudentRoster.Count == 0)
					{
						mobileDataFactory.RemoveEntity(studentDatabaseID);
						mobileDataFactory.RemoveStudentContext(studentDatabaseID);
					}
				}

				// notify teacher of student state change
				DataUpdateDeviceMessage deviceMessage = new DataUpdateDeviceMessage();
                // The teacher receives the student's delta in every case, including the plain
                // fallback to Registered.
                deviceMessage.DeltaEntityList.Add(student.StudentDataEntity.GetDeltaEntity());

				if (this.clientContextManager.RegisteredTeacher != null)
				{
					this.clientContextManager.RegisteredTeacher.SendMessage(deviceMessage);
				}

				log.Info("Notify Teacher, student initiated disconnect with Unique Device ID: " + studentDatabaseID);

				// disconnect with session manager
				this.DisconnectWithSrsSessionManager(student);
			}
		}

        /// <summary>
        /// <para>This method is called by the SrsSessionController when an explicit Disconnect is required.</para>
        /// <para>This happens when the desktop session ends, and a handheld needs to decouple from the session.</para>
        /// <para>This also occurs when a student intentionally disconnects from a desktop session by clicking the
        /// Disconnect button on the device or by discontinueSession.</para>
        /// </summary>
        /// <param asp-param="studentDatabaseID">student ID</param>
        public void RequestStudentDisconnect(Guid studentDatabaseID, StudentDisconnectReason reasonCode)
        {
            StudentContext student;
            // A student on the desktop list has a device connected through this model and takes
            // the device path. Otherwise a roster student is handled through the SRS side, and an
            // unknown ID does nothing.
            this.clientContextManager.DesktopStudentContextByDatabaseIDLUT.TryGetValue(studentDatabaseID, out student);
            if (student != null)
            {
                HandleStudentiPadDisconnectRequest(student, reasonCode);
            }
            else
            {
                this.clientContextManager.StudentRosterLUT.TryGetValue(studentDatabaseID, out student);
                if (student != null)
                {
                    HandleNoniPadDisconnectRequest(student, reasonCode);
                }
            }
        }

		/// <summary>
		/// Handles the iPad disconnect request. The server issues a disconnect request when a student is not found in the pending list
		/// or if a student chooses not to disconnect, and is instead prompted for confirmation of their identity.
		/// 
		/// When the disconnect request is not issued because the student chooses to identify themselves then a different message is used 
        /// to authenticate the student
		/// </summary>
		/// <param asp-param="student">Student that is disconnecting</param>
		/// <param asp-param="reasonCode">Reason why the student is disconnecting</param>
		private void HandleStudentiPadDisconnectRequest(StudentContext student, StudentDisconnectReason reasonCode)
        {
            // Do not send a disconnect to a student that did not confirm their identity.
            if (reasonCode == StudentDisconnectReason.StudentDeclinedToConfirmIdentity)
            {
                // A declined confirmation only marks the student Disconnected and sends nothing to
                // the device.
                student.StudentDataEntity.ConnectionState = StudentConnectionState.Disconnected;
                log.Info("Student did not confirm their identity.");
                return;
            }

            // The Disconnected state is sent to the student's own device, and logged, only when a
            // client is attached. StudentInitiatedDisconnect later treats this state as synced.
            student.StudentDataEntity.ConnectionState = StudentConnectionState.Disconnected;

            DataUpdateDeviceMessage deviceMessage = new DataUpdateDeviceMessage();
            deviceMessage.DeltaEntityList.Add(student.StudentDataEntity.GetDeltaEntity());
            if (student.StudentClient != null)
            {
                student.StudentClient.SendMessage(deviceMessage);
                log.Info(string.Format("Disconnecting student with Unique Device ID [{0}] with Reason Code [{1}]", student.StudentDataEntity.StudentDatabaseID, reasonCode));
            }
        }

		private void HandleNoniPadDisconnectRequest(StudentContext student, StudentDisconnectReason reasonCode)
        {
            // Only students the SRS controller lists as joined are affected. For them a
            // StudentDisconnectMessage asking for the device disconnect is posted through the
            // router, which may in turn call other registered handlers.
            ITeachingSessionStudent joinedStudent = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().JoinedStudents.FirstOrDefault(x => x.Student.Id == student.Student.Id);
            if (joinedStudent != null)
            {
                var messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
                StudentDisconnectMessage msg = new StudentDisconnectMessage();
                msg.TeachingSessionStudentId = joinedStudent.Id;
                msg.State = DisconnectionState.RequestipadDisconnect;

                messageRouter.HandleMessage(msg);
            }
        }
        
		private void UpdateTeacheriPadRosterForDisconnectedNoniPadDevice(StudentContext student)
        {
            // Follows the synced branch of StudentInitiatedDisconnect but does not reset or remove
            // a desktop connection. Guests leave the roster as AllowedToJoin, and the factory
            // entries go once the roster is empty.
            student.StudentDataEntity.ConnectionState = StudentConnectionState.Registered;

            if (student.StudentDataEntity.Guest.HasValue && student.StudentDataEntity.Guest.Value)
            {
                clientContextManager.RemoveStudentFromRoster(student);
                student.StudentDataEntity.ConnectionState = StudentConnectionState.AllowedToJoin;
            }

            if (clientContextManager.StudentRoster.Count == 0 && student.StudentDataEntity.StudentDatabaseID != null) 
            {
                mobileDataFactory.RemoveEntity(student.StudentDataEntity.StudentDatabaseID.Value);
                mobileDataFactory.RemoveStudentContext(student.StudentDataEntity.StudentDatabaseID.Value);
            }

            DataUpdateDeviceMessage deviceMessage = new DataUpdateDeviceMessage();
            deviceMessage.DeltaEntityList.Add(student.StudentDataEntity.GetDeltaEntity());

            if (this.clientContextManager.RegisteredTeacher != null)
            {
                this.clientContextManager.RegisteredTeacher.SendMessage(deviceMessage);
            }

            log.Info("Notify Teacher, student initiated disconnect with Unique Device ID: " + student.StudentDataEntity.StudentDatabaseID.Value);
        }
        #region DesktopSessionState

        /// <summary>
        /// Stores a reference to the registered teacher
        /// </summary>
        /// <param asp-param="student">Teacher object</param>
        public void RegisterTeacher(IDeviceTransceiver teacher)
        {
            // A null teacher is ignored, and any previously registered teacher stays in place.
            if(teacher != null)
            {
                this.clientContextManager.RegisteredTeacher = teacher;
                this.clientContextManager.CurrentTeacherApplicationState = TeacherApplicationState.Connected;

                // The classroom is pushed to a newly registered teacher only while a verbal
                // session runs after the class was started here.
                if (this.startClassCalledFirstTime && this.isVerbalSessionStarted)
                {
                    SendInitialClassroomEntityToTeacher();
                }

				// handle inform the late teacher of SC/CR state
				if (this.currentConstructedResponseSession != null && this.currentConstructedResponseSession.ConstructedResponseSession != null)
				{
					// build message
					DataUpdateDeviceMessage deviceMessage = new DataUpdateDeviceMessage();
					deviceMessage.DeltaEntityList.Add(this.currentConstructedResponseSession.ConstructedResponseSession);
					this.clientContextManager.RegisteredTeacher.SendMessage(deviceMessage);

					if (this.currentConstructedResponseSession.Content != null && this.currentConstructedResponseSession.Content.Count > 0)
					{	// send the bg content
						// Unlike students, the teacher receives the stored content bytes unscaled,
						// under a fixed file name.
						BulkDataDeviceMessage.TransferFile(BulkDataDeviceMessage.ContentBelongsTo.ActiveConstructedResponseSession, this.currentConstructedResponseSession.FileID, "crsessionscreenshot.png", this.currentConstructedResponseSession.Content, this.clientContextManager.RegisteredTeacher);
					}
				}
			}
		}

        /// <summary>
        /// Handles the disconnection of a teacher device from the student
        /// </summary>
        /// <param asp-param="teacher">Teacher Object</param>
        public void UnRegisterTeacher(IDeviceTransceiver teacher)
        {
            // The argument is not checked; whichever teacher is registered is cleared.
            this.clientContextManager.RegisteredTeacher = null;
        }

		/// <summary>
		/// As the result of the teacher acknowledging the rejoin prompt, increment the JoinCount for the corresponding student
		/// </summary>
		/// <param asp-param="studentDatabaseID"></param>
		public void TeacherConfirmedStudentRejoin(Guid studentDatabaseID)
		{
			StudentContext student;
			this.clientContextManager.DesktopStudentContextByDatabaseIDLUT.TryGetValue(studentDatabaseID, out student);
			if (student != null)
			{
                // Only the application state changes here; the join count is left as it is. The
                // full student entity, not a delta, is sent to the device.
                student.StudentDataEntity.ApplicationState = this.clientContextManager.CurrentStudentApplicationState;
				DataUpdateDeviceMessage deviceMessage = new DataUpdateDeviceMessage()
				{
					DeltaEntityList = new List<MobileEntityBase>() { student.StudentDataEntity }
				};

				if (student.StudentClient != null)
				{	// the event is fired general to all student contexts because of the AllowedToJoin cases
					student.StudentClient.SendMessage(deviceMessage);
				}
			}
		}
		#endregion

        #region Desktop Settings
        /// <summary>
        /// Determine if the setting to prompt the teacher when a student attempts to rejoin has been enabled
        /// </summary>
        /// <returns>True if the option is active, false if not</returns>
        private bool IsPromptTeacherOnStudentRejoinEnabled()
		{
			// Only the first preferences record counts. With no records the prompt is treated as
			// disabled.
			bool rejoinActive = false;

			ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, a =>
				{
					IEnumerable<IPreferences> prefs = ApplicationContainer.Instance.ResolveConcrete<IPreferencesRepository>().GetAll();
					foreach (IPreferences pref in prefs)
					{
						rejoinActive = pref.PromptTeacherOnStudentRejoin;
						break;
					}
				}
			);

			return rejoinActive;
		}


        /// <summary>
        /// Determine if the setting to show in the handheld whether a response is correct or incorrect has been enabled.
        /// </summary>
        /// <returns>True if the option is active, false if not</returns>
        private bool IsShowCorrectIncorrectEnabled()
        {
            // Read from the SRS controller's loaded preferences rather than the repository used by
            // the other settings helpers.
            return ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().Preferences.ShowCorrectIncorrectOnHandset;
        }

        /// <summary>
        /// Gets the Join Code.
        /// </summary>
        /// <returns>The join code from the mobile settings</returns>
        private string GetJoinCode()
        {
            // Returns an empty string when no mobile settings exist. ValidateJoinCode then accepts
            // any code.
            string sessionCode = string.Empty;

            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, a =>
                {
                    IEnumerable<IMobileSettings> prefs = ApplicationContainer.Instance.ResolveConcrete<IMobileSettingsRepository>().GetAll();
                    foreach (IMobileSettings pref in prefs)
                    {
                        sessionCode = pref.SessionCode;
                        break;
                    }
                }
            );

            return sessionCode;
        }

		/// <summary>
		/// Determines if the Join Code is required.
		/// </summary>
		/// <returns>True if the join code is required</returns>
		public bool IsJoinCodeRequired()
		{
			// Only the first mobile settings record counts; with none, no join code is required.
			bool useSessionCode = false;

			ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, a =>
					{
						IEnumerable<IMobileSettings> prefs = ApplicationContainer.Instance.ResolveConcrete<IMobileSettingsRepository>().GetAll();
						foreach (IMobileSettings pref in prefs)
						{
							useSessionCode = pref.RequireSessionCode;
							break;
						}
					}
				);

			return useSessionCode;
		}

		/// <summary>
		/// Determines if the Sticker ID is required.
		/// </summary>
		/// <returns>True if the sticker ID is required</returns>
		public bool IsStickerIDRequired()
		{
			// True only when the first preferences record uses the StickerId join style; with no
			// records it is false.
			bool useStickerID = false;

			ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, a =>
				{
					IEnumerable<IPreferences> prefs = ApplicationContainer.Instance.ResolveConcrete<IPreferencesRepository>().GetAll();
					foreach (IPreferences pref in prefs)
					{
						useStickerID = pref.JoinStyle == JoinStyle.StickerId;
						break;
					}
				}
			);

			return useStickerID;
		}

		/// <summary>
		/// Gets the Next available sticker id for the current session.
		/// </summary>
		/// <returns>The next available sticker ID</returns>
		private int GetNextAvailableStickerIDForCurrentSession()
		{
            // Throws unless a session flag is set. ValidateGuest checks IsAnyTestRunning first,
            // and InitializeClassSession is only called after a flag has been set.
            if (!this.IsAnyTestRunning())
            {
                throw new Exception("A class must be running in order to calculate the next available sticker id.");
            }
            return ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().GetNextAvailableAnonymousPadID();
        }

		/// <summary>
		/// Checks to see if any Pad ID's are open for the current session
		/// </summary>
		/// <returns>True if any pad ID's are open in the session</returns>
		private bool AreAnySessionPadIDsAvailable()
		{
            // Asks the SRS controller whether the session still has an unassigned pad ID.
            // InitializeClassSession uses this before giving a sticker to a guest that has none.
            return ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().AreAnyPadIDsAvailable();
        }

		#endregion

		#region Student Session Management
		/// <summary>
		/// Joins a client student with its corresponding particpant entity in the desktop app
		/// </summary>
		/// <param asp-param="student"></param>
		private void JoinWithDesktopSession(StudentContext student)
        {
            // Only a Connected device whose identity is confirmed joins. Other callers' students
            // are left for a later call, such as the one in StudentConfirmedIdentity.
            if (student.StudentDataEntity.ConnectionState == StudentConnectionState.Connected && student.IsIdentityConfirmed)
            {
                ISrsSessionController controller = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();
                Srs.Core.Join join = new Srs.Core.Join();
                // With sticker joins the join ID is the sticker number as text, for example 7
                // becomes "7"; otherwise it is the student ID string.
                if (controller.Preferences.JoinStyle == JoinStyle.StickerId)
                {
                    join.JoinId = student.StickerId.ToString();
                }
                else
                {
                    join.JoinId = student.StudentDataEntity.StudentId;
                }
                // The SRS participant name is the first and last name joined by one space. For a
                // guest, the last name is "(Guest)".
                join.Name = string.Format("{0} {1}", student.Student.Student.FirstName, student.Student.Student.LastName);
                ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().JoinSession(join);
            }
        }

		/// <summary>
		/// Disconnects a client student with its corresponding particpant entity in the desktop app
		/// </summary>
		/// <param asp-param="student"></param>
		private void DisconnectWithSrsSessionManager(StudentContext student)
        {
            // Only students that are expected or allowed to join are handled
            if (student.StudentDataEntity.ConnectionState == StudentConnectionState.Registered || student.StudentDataEntity.ConnectionState == StudentConnectionState.AllowedToJoin)
            {
                // Only those that confirmed their identity can be disconnected.
                if (student.IsIdentityConfirmed)
                {
                    List<String> studentsToDisconnect = new List<String>(1);
                    studentsToDisconnect.Add(student.StudentDataEntity.UniqueDeviceID.Value.ToString());
                }
            }
        }
		#endregion

		#region Convenience Methods
		/// <summary>
        /// Determines whether or not an SMA or Verbal test is currently running.
        /// </summary>
        /// <returns>True if an SMA or Verbal test is currently running, False otherwise.</returns>
        private bool IsAnyTestRunning()
        {
            // True while either a verbal session or an SMA test is running.
            return this.isVerbalSessionStarted || this.isSmaSessionStarted;
        }

		private void SendInitialClassroomEntityToTeacher()
        {
            // Nothing is sent when GetActiveClassSession returns null, that is when there is no
            // current session or the class has not started.
            ClassroomEntity classroom = GetActiveClassSession();
            if(classroom != null)
            {
                this.clientContextManager.SendInitialClassroomEntityToTeacher(classroom);
            }
		}

		/// <summary>
        /// Gets the screenshot path given the lesson screenshot.
        /// </summary>
        /// <param asp-param="lessonScreenshot">The lesson Screenshot</param>
        /// <returns>The full screenshot path</returns>
        private string GetScreenshotPath(ILessonScreenshot lessonScreenshot)
        {
            // The result is DefaultDataPath/ImageRefs/ followed by the image ID with its hyphens
            // removed and ".png" appended. A Guid in its default form loses four hyphens and
            // leaves 32 hex digits. A null screenshot gives an empty string.
            string screenshotPath = string.Empty;

            if (lessonScreenshot != null)
            {
                screenshotPath = ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().DefaultDataPath;
                screenshotPath = Path.Combine(screenshotPath, "ImageRefs");
                screenshotPath = Path.Combine(screenshotPath, lessonScreenshot.FullImageId.ToString().Replace("-", "") + ".png");
            }

            return screenshotPath;
        }

        /// <summary>
        /// Translates SRS_Desktop QuestionType to SRS.iOS MobileQuestionType.
        /// </summary>
        /// <param asp-param="questionType">The SRS_Desktop QuestionType</param>
        /// <returns>The SRS.iOS MobileQuestionType</returns>
        private MobileQuestionType? TranslateQuestionType(QuestionType questionType)
        {
            // Any type not listed, including ConstructedResponse, maps to Unknown. The nullable
            // return therefore always has a value.
            MobileQuestionType retType = MobileQuestionType.Unknown;

            switch (questionType)
            {
                case QuestionType.TrueFalse:
                    retType = MobileQuestionType.TrueFalse;
                    break;
                case QuestionType.YesNo:
                    retType = MobileQuestionType.YesNo;
                    break;
                case QuestionType.AgreeDisagree:
                    retType = MobileQuestionType.AgreeOrDisagree;
                    break;
                case QuestionType.Numeric:
                    retType = MobileQuestionType.Numeric;
                    break;
                case QuestionType.MultipleChoice:
                    retType = MobileQuestionType.MultipleChoice;
                    break;
                case QuestionType.Scaled1:
                    retType = MobileQuestionType.Scaled1;
                    break;
                case QuestionType.Scaled2:
                    retType = MobileQuestionType.Scaled2;
                    break;
                case QuestionType.Rating:
                    retType = MobileQuestionType.Rating;
                    break;
                case QuestionType.Multipart:
                    retType = MobileQuestionType.MultiPart;
                    break;
            }

            return retType;
        }

        /// <summary>
        /// Translates SRS_Desktop QuestionKind to SRS.iOS MobileQuestionKind.
        /// </summary>
        /// <param asp-param="questionKind">The SRS_Desktop QuestionKind</param>
        /// <returns>The SRS.iOS MobileQuestionKind</returns>
        private MobileQuestionKind? TranslateQuestionKind(QuestionKind questionKind)
        {
            // Only HandHelds maps to ExamView; every other kind, ConstructedResponse included,
            // becomes Unknown.
            MobileQuestionKind retType = MobileQuestionKind.Unknown;

            if (questionKind == QuestionKind.HandHelds)
            {
                retType = MobileQuestionKind.ExamView;
            }

            return retType;
        }

        /// <summary>
        /// Translates SRS_Desktop AnswerFormat to SRS.iOS MobileAnswerFormat.
        /// </summary>
        /// <param asp-param="answerFormat">The SRS_Desktop AnswerFormat</param>
        /// <returns>The SRS.iOS MobileAnswerFormat</returns>
        private MobileAnswerFormat? TranslateAnswerFormat(AnswerFormat answerFormat)
        {
            // Unlisted formats fall back to LET_USER_CHOOSE_KEY_TYPE. Note that Fractions maps to
            // the singular Fraction.
            MobileAnswerFormat retType = MobileAnswerFormat.LET_USER_CHOOSE_KEY_TYPE;

            switch (answerFormat)
            {
                case AnswerFormat.Fractions:
                    retType = MobileAnswerFormat.Fraction;
                    break;
                case AnswerFormat.NUMERIC:
                    retType = MobileAnswerFormat.NUMERIC;
                    break;
                case AnswerFormat.ALPHA:
                    retType = MobileAnswerFormat.ALPHA;
                    break;
            }

            return retType;
        }
		#endregion

		#region Class, Verbal, and SMA Methods

		#region Class Session
		/// <summary>
		/// Cleans up the student roster after the class session ends.
		/// </summary>
		private void CleanupAfterClassSessionEnds()
		{
			// go through the remaining students in the roster and clean up 
			foreach (StudentContext sc in clientContextManager.StudentRoster)
			{
				// Roster students without a desktop connection lose their factory entity and
				// context. Connected ones keep theirs, with the sticker reset to -1 so the next
				// session's InitializeClassSession assigns a new pad ID.
				if (!clientContextManager.DesktopStudentContextByDatabaseIDLUT.ContainsKey(sc.StudentDataEntity.StudentDatabaseID.Value))
				{
					this.mobileDataFactory.RemoveEntity(sc.StudentDataEntity.StudentDatabaseID.Value);
					this.mobileDataFactory.RemoveStudentContext(sc.StudentDataEntity.StudentDatabaseID.Value);
				}
				else
				{
					sc.StickerId = -1;
				}
			}
			// clear the roster list
			clientContextManager.StudentRoster.Clear();
			this.DisconnectAllGuestsFromDesktop();
		}

        /// <summary>
        /// DesktopStudentContext is a collection that contains all the students that are connected to the desktop app. When a session end, all student connections need to be closed
        /// Managed students are not affected since they are already joined and connected.
        /// </summary>
		private void DisconnectAllGuestsFromDesktop()
		{
			// Only guests are asked to disconnect; named students keep their desktop connection
			// for the next session.
			foreach (StudentContext sc in this.clientContextManager.DesktopStudents)
			{
				if (sc.StudentDataEntity.Guest.HasValue && sc.StudentDataEntity.Guest.Value)
				{
					this.RequestStudentDisconnect(sc.StudentDataEntity.StudentDatabaseID.Value, StudentDisconnectReason.Unspecified);
				}
			}
		}
		#endregion

		#region Verbal Methods

		#region Session
		/// <summary>
		/// Handler for starting a verbal session.
		/// </summary>
		public void StartVerbalSession()
        {
            // The flag is set first so InitializeClassSession sees a running test:
            // GetCurrentTeachingSession returns the teaching session and guests can be given
            // stickers. The true argument resets every join count.
            this.isVerbalSessionStarted = true;
            this.InitializeClassSession(true);

            // send initial class to students in roster.
            MobileEntityBase classroomDeltaEntity = this.ActiveClass.Classroom.GetDeltaEntity();

            // Only roster students that are Connected, confirmed and have a client receive the
            // classroom delta.
            foreach (StudentContext student in this.clientContextManager.StudentRoster)
            {
                if (student.StudentDataEntity.ConnectionState == StudentConnectionState.Connected && student.IsIdentityConfirmed && student.StudentClient != null)
                {
                    DataUpdateDeviceMessage deviceMessageToStudent = new DataUpdateDeviceMessage();
                    deviceMessageToStudent.DeltaEntityList.Add(classroomDeltaEntity);
                    student.StudentClient.SendMessage(deviceMessageToStudent);
                }
            }

            // send initial class to teacher
            this.SendInitialClassroomEntityToTeacher();
        }


        /// <summary>
        /// <para>Handler for ending a verbal session.</para>
        /// <para>CR Support:</para>
        /// <para>Handling the case where CR is joining late.</para>
        /// </summary>
        /// <param asp-param="endedSessionId">The ID of the ended teaching session</param>
        private void EndVerbalSession(Guid endedSessionId)
        {
            // The flags are reset first. If an SMA test is still running, only the verbal and CR
            // fields at the end are cleared; the classroom and roster are left for
            // EndSelfPacedSession.
            this.startClassCalledFirstTime = false;
            this.isVerbalSessionStarted = false;
            this.ActiveClass.Classroom.IsAnonymous = false;
            if (!this.IsAnyTestRunning())
            {
                if (this.currentConstructedResponseSession != null)
                {
                    // The CR session ends here, with the ended session's ID, before the classroom
                    // is cleared. Its responses are saved against that session.
                    this.EndConstructedResponseSession(endedSessionId);
                }
                this.ActiveClass.Classroom.ClassName = String.Empty;
                this.ActiveClass.Classroom.ClearAllStudents();

                DataUpdateDeviceMessage deviceMessage;

                // One classroom delta is built and shared by every student message and the teacher
                // message.
                MobileEntityBase classroomDeltaEntity = this.ActiveClass.Classroom.GetDeltaEntity();

                foreach (StudentContext sc in this.clientContextManager.StudentRoster)
                {
                    if (sc.StudentDataEntity.ConnectionState == StudentConnectionState.Connected && sc.IsIdentityConfirmed && sc.StudentClient != null)
                    {
                        deviceMessage = new DataUpdateDeviceMessage();

                        deviceMessage.DeltaEntityList.Add(classroomDeltaEntity);
                        sc.StudentClient.SendMessage(deviceMessage);
                    }
                }

                if (this.clientContextManager.RegisteredTeacher != null)
                {
                    deviceMessage = new DataUpdateDeviceMessage();
                    deviceMessage.DeltaEntityList.Add(classroomDeltaEntity);

                    this.clientContextManager.RegisteredTeacher.SendMessage(deviceMessage);
                }
                // The roster cleanup runs only when no test remains, after students and the
                // teacher have received the cleared classroom.
                this.CleanupAfterClassSessionEnds();
            }

            // Both fields are cleared in every case. When an SMA test is running, the CR field is
            // cleared without calling EndConstructedResponseSession.
            this.currentVerbalTest = null;
            this.currentConstructedResponseSession = null;
        }
		#endregion

		#region Question Methods

		/// <summary>
		/// The entry point for when a teacher pushes a question.
		/// Question start message are forwared from TeacherController to the DesktopStudentDataModel.
		/// </summary>
		/// <param asp-param="currentQuestion">The Question, Question Screenshot objects are necessities for the current implementation.</param>
		public void StartVerbalQuestion(ITeachingSessionQuestion currentQuestion)
        {
			// set default application state back to Active for the question
			this.clientContextManager.ChangeStudentApplicationState(StudentApplicationState.VerbalQuestion);

			// The same factory test and question are reused for every verbal question. Delta
			// collection is off while they are refilled and is switched back on after the test has
			// been handed to the student contexts.
			TestEntity test = this.mobileDataFactory.GetTestEntity(VerbalTestKey);
            QuestionEntity question = this.mobileDataFactory.GetQuestionEntity(VerbalQuestionKey);

            test.CollectDeltas = false;
            question.CollectDeltas = false;

            question.QuestionDescription = currentQuestion.Question.Description;
            question.QuestionType = this.TranslateQuestionType(currentQuestion.Question.QuestionType);

            // EV 10.2 uses this for BetterThan queston beahvior
            question.QuestionKind = this.TranslateQuestionKind(currentQuestion.Question.QuestionKind);
            question.AnswerFormat = this.TranslateAnswerFormat(currentQuestion.Question.AnswerFormat);
            // The number of choices is the count of the question's response choices.
            question.NumChoices = currentQuestion.Question.ResponseChoices.Count;
			question.QuestionStarted = true;
            question.ScreenshotPath = this.GetScreenshotPath(currentQuestion.Screenshot);
            // The screenshot is dereferenced here, so a verbal question must come with a
            // screenshot.
            question.ScreenshotId = currentQuestion.Screenshot.Id;
            question.IsOmitted = currentQuestion.IsOmitted;
            question.Answer = null;
            question.Answered = null;
            question.HasCorrectAnswer = currentQuestion.Question.HasCorrectAnswer;
            
            // ExamView questions carry the reader's current question index; other kinds send none.
            if (question.QuestionKind == MobileQuestionKind.ExamView)
            {
                question.EvQuestionIndex = ApplicationContainer.Instance.ResolveConcrete<IExamViewReaderManager>().CurrentQuestionIndex;
            }
            else
            {
                question.EvQuestionIndex = null;
            }
			test.TestStarted = true;
            test.TestType = PufferFish.Domain.SelfPacedTestType.Verbal;
            test.SendScoresAtTestEnd = this.IsShowCorrectIncorrectEnabled();
            test.ContentURL = string.Empty;

            // The list is cleared and refilled, so the verbal test always holds exactly this one
            // question.
            if (test.Questions == null)
            {
                test.Questions = new List<QuestionEntity>(1);
            }

            test.Questions.Clear();
            test.Questions.Add(question);

			this.currentVerbalTest = test;

			// The manager gets the new test before delta collection resumes, so it can attach it
			// to each student context.
			this.clientContextManager.AddVerbalTestToStudentContext(this.currentVerbalTest);

            test.CollectDeltas = true;
            question.CollectDeltas = true;

            if (this.ActiveClass == null || this.ActiveClass.Classroom == null)
            {
                GetActiveClassSession();
            }
            this.ActiveClass.Classroom.State = ClassroomState.VerbalStarted;

            MobileEntityBase activeClassDeltaEntity = this.ActiveClass.Classroom.GetDeltaEntity();
            List<IMobileStudentDataModelClient> connectedClientList = new List<IMobileStudentDataModelClient>();

            // A message is built for every roster student, but only Connected, confirmed students
            // with a client receive it. Their clients are also collected as the screenshot
            // recipients.
            foreach (StudentContext student in this.clientContextManager.StudentRoster)
            {
                DataUpdateDeviceMessage deviceMessage = new DataUpdateDeviceMessage();

                deviceMessage.DeltaEntityList.Add(this.currentVerbalTest);
                deviceMessage.DeltaEntityList.Add(activeClassDeltaEntity);
                deviceMessage.DeltaEntityList.Add(student.StudentDataEntity.GetDeltaEntity());

                if (student.StudentDataEntity.ConnectionState == StudentConnectionState.Connected && student.IsIdentityConfirmed && student.StudentClient != null)
                {
                    connectedClientList.Add(student.StudentClient);
                    student.StudentClient.SendMessage(deviceMessage);
                }
            }

            // send question screenshot
            string screenshotPath = this.GetScreenshotPath(currentQuestion.Screenshot);
            // The path is rebuilt from the screenshot rather than read from
            // question.ScreenshotPath; both come from GetScreenshotPath.
            if (!String.IsNullOrWhiteSpace(screenshotPath))
            {
                SendQuestionScreenshot(screenshotPath, currentQuestion.Screenshot.Id, connectedClientList);
            }
        }

        private void SendQuestionScreenshot(string filePath, Guid fileId, List<IMobileStudentDataModelClient> connectedClientList)
        {
            List<byte> content = null;
            using (Image image = Image.FromFile(filePath))
            {
                // The width is fixed at 1024 and the height keeps the aspect ratio with integer
                // division. For example, 1600×1200 gives 1024*1200/1600 = 768.
                using (Bitmap bitmap = new Bitmap(image, 1024, 1024 * image.Height / image.Width))
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        bitmap.Save(ms, ImageFormat.Jpeg);
                        content = new List<byte>(ms.ToArray());
                    }
                }
            }

            // The scaled image is sent once, as "question.jpg" under the screenshot's ID, to all
            // the listed clients.
            BulkDataDeviceMessage.TransferFile(BulkDataDeviceMessage.ContentBelongsTo.VerbalSession, fileId, "question.jpg", content, connectedClientList.ToArray());
        }

        /// <summary>
        /// End the verbal question.
        /// </summary>
        public void EndVerbalQuestion()
        {
            // Relies on a verbal test already having been started; its single question is taken
            // with First.
            QuestionEntity question = this.currentVerbalTest.Questions.First();
            if (question != null)
            {
                // With a CR session still open, students return to ConstructedTeaching instead of
                // Wait.
                if (this.currentConstructedResponseSession != null)
                {
                    this.clientContextManager.ChangeStudentApplicationState(StudentApplicationState.ConstructedTeaching);
                }
                else
                {
                    this.clientContextManager.ChangeStudentApplicationState(StudentApplicationState.Wait);
                }
                question.QuestionStarted = false;
                this.currentVerbalTest.TestStarted = false;
                this.currentVerbalTest.ContentURL = "123";
                this.currentVerbalTest.ContentURL = string.Empty;

                MobileEntityBase testDeltaEntity = this.currentVerbalTest.GetDeltaEntity();
                MobileEntityBase questionDeltaEntity = question.GetDeltaEntity();

                // The classroom moves to VerbalEnded. That state, together with the test and
                // question deltas, goes to every connected and confirmed student.
                this.ActiveClass.Classroom.State = ClassroomState.VerbalEnded;
                MobileEntityBase activeClassDeltaEntity = this.ActiveClass.Classroom.GetDeltaEntity();

                foreach (StudentContext student in this.clientContextManager.StudentRoster)
                {
                    if (student.StudentDataEntity.ConnectionState == StudentConnectionState.Connected && student.IsIdentityConfirmed && student.StudentClient != null)
                    {
                        DataUpdateDeviceMessage deviceMessage = new DataUpdateDeviceMessage();

                        deviceMessage.DeltaEntityList.Add(testDeltaEntity);
                        deviceMessage.DeltaEntityList.Add(questionDeltaEntity);
                        deviceMessage.DeltaEntityList.Add(activeClassDeltaEntity);

                        // In ConstructedTeaching the full student entity is sent instead of a
                        // delta, so the device receives its complete state when returning to the
                        // CR session.
                        if (this.clientContextManager.CurrentStudentApplicationState == StudentApplicationState.ConstructedTeaching)
                        {
                            deviceMessage.DeltaEntityList.Add(student.StudentDataEntity);
                        }
                        else
                        {
                            deviceMessage.DeltaEntityList.Add(student.StudentDataEntity.GetDeltaEntity());
                        }

                        student.StudentClient.SendMessage(deviceMessage);
                    }
                }
            }
        }

        /// <summary>
        /// Resumes the current verbal question.
        /// </summary>
        public void ResumeVerbalQuestion()
        {
            // Like EndVerbalQuestion, this relies on an existing verbal test and resumes the
            // question stored in it.
            QuestionEntity question = this.currentVerbalTest.Questions.First();
            if (question != null)
            {
                this.clientContextManager.ChangeStudentApplicationState(StudentApplicationState.VerbalQuestion);

                List<IMobileStudentDataModelClient> connectedClientList = new List<IMobileStudentDataModelClient>();

                this.currentVerbalTest.TestStarted = true;
                question.QuestionStarted = true;

                question.GetDeltaEntity();
                this.currentVerbalTest.GetDeltaEntity();

                if (this.ActiveClass == null || this.ActiveClass.Classroom == null)
                {
                    GetActiveClassSession();
                }
                this.ActiveClass.Classroom.State = ClassroomState.VerbalStarted;

                MobileEntityBase activeClassDeltaEntity = this.ActiveClass.Classroom.GetDeltaEntity();

                foreach (StudentContext student in this.clientContextManager.StudentRoster)
                {
                    DataUpdateDeviceMessage deviceMessage = new DataUpdateDeviceMessage();

                    // Students without a copy get one here. Each message carries the student's own
                    // copy of the test rather than the shared entity sent by StartVerbalQuestion.
                    if (student.CurrentVerbalTest == null)
                    {
                        student.CurrentVerbalTest = TestEntity.Copy(this.currentVerbalTest);
                        student.CurrentVerbalTest.CollectDeltas = true;
                    }

                    deviceMessage.DeltaEntityList.Add(student.CurrentVerbalTest);
                    deviceMessage.DeltaEntityList.Add(activeClassDeltaEntity);
                    deviceMessage.DeltaEntityList.Add(student.StudentDataEntity.GetDeltaEntity());

                    if (student.StudentDataEntity.ConnectionState == StudentConnectionState.Connected && student.IsIdentityConfirmed && student.StudentClient != null)
                    {
                        connectedClientList.Add(student.StudentClient);
                        student.StudentClient.SendMessage(deviceMessage);
                    }
                }

                // send question screenshot
                if (!String.IsNullOrWhiteSpace(question.ScreenshotPath))
                {
                    // The stored screenshot path and ID are reused, so the image is scaled and
                    // sent again to the connected clients.
                    SendQuestionScreenshot(question.ScreenshotPath, question.ScreenshotId.Value, connectedClientList);
                }
            }
        }
        #endregion

        #endregion

        #region CR Methods

        /// <summary>
        /// Gets the annotations of a student in the roster.
        /// </summary>
        /// <param asp-param="studentId">The database ID of the student</param>
        /// <returns>The annotation meta commands of the student</returns>
        public IEnumerable<IAnnotationMetaCommand> GetStudentAnnotations(Guid studentId)
        {
            StudentContext context;
            // As an iterator, the roster lookup happens only when the result is enumerated. An ID
            // not on the roster, or a student with no command list, gives an empty sequence.
            if (this.clientContextManager.StudentRosterLUT.TryGetValue(studentId, out context) && context.StudentDataEntity.AnnotationData.AnnotationMetaCommands != null)
            {
                foreach (IAnnotationMetaCommand meta in context.StudentDataEntity.AnnotationData.AnnotationMetaCommands)
                {
                    yield return meta;
                }
            }
        }

        /// <summary>
        /// Starts a constructed response session and sends it to the teacher and the connected students.
        /// </summary>
        /// <param asp-param="message">Start Constructed Response Device Message</param>
        private void StartConstructedResponseSession(StartConstructedResponseDeviceMessage message)
        {
            List<IMobileStudentDataModelClient> connectedClientList = new List<IMobileStudentDataModelClient>();

            // Annotations are cleared and students switch to ConstructedTeaching before the new
            // session exists, so nothing from an earlier CR session carries over.
            this.clientContextManager.ClearAllStudentAnnotationDataAndNotifyStudentsAndTeacher();
            this.clientContextManager.ChangeStudentApplicationState(StudentApplicationState.ConstructedTeaching);

            this.currentConstructedResponseSession = new ActiveConstructedResponseSession();

            // The factory's CR entity is reused and refilled with delta collection off. Collection
            // is switched on only after the first broadcast below.
            ConstructedResponseSessionEntity crSession = this.mobileDataFactory.GetConstructedResponseSessionEntity(ConstructedResponseSessionKey);
            crSession.CollectDeltas = false;
            crSession.TemplateType = message.TemplateType;
            crSession.AnnotationMetaCommands = new List<IAnnotationMetaCommand>(message.AnnotationMetaCommands);
            crSession.ConstructedResponseStarted = true;
            crSession.AreStudentsLocked = false;

            bool hasImageContent = false;

            // image based templates carry their content in the message
            if (crSession.TemplateType == ConstructedResponseBackgroundTemplateType.DesktopScreenShot ||
                crSession.TemplateType == ConstructedResponseBackgroundTemplateType.Gallery ||
                crSession.TemplateType == ConstructedResponseBackgroundTemplateType.Slide)
            {
                // DesktopScreenShot, Gallery and Slide templates must carry image bytes; a missing
                // buffer throws ArgumentException before any state is broadcast.
                if (message.DataBuffer != null)
                {
                    this.currentConstructedResponseSession.Content = new List<byte>(message.DataBuffer);
                    this.currentConstructedResponseSession.FileID = message.DataID;
                    this.currentConstructedResponseSession.FileName = message.Name;
                    hasImageContent = true;
                }
                else
                {
                    throw new ArgumentException("This should never happen.  StartConstructedResponseDeviceMessage.TemplateType indicates image content which means that the DataBuffer property of the message cannot be Null.");
                }
            }

            this.currentConstructedResponseSession.ConstructedResponseSession = crSession;

            // The background comes from the message bytes, or for other templates from a bundled
            // resource image. It is needed for the screenshot captured after the database work.
            Bitmap backgroundImage = this.CreateConstructedResponseBackgroundImage(this.currentConstructedResponseSession);

            // In a read-write transaction, a CR question is created and ordered with the
            // controller's incremented question count. It is marked omitted, added to the current
            // teaching session and saved, along with its session question.
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, a =>
            {
                ITeachingSession session = this.GetCurrentTeachingSession();
                IQuestion question = ApplicationContainer.Instance.ResolveConcrete<IQuestionRepository>().Create();
                this.currentConstructedResponseSessionQuestion = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionQuestionRepository>().Create();

                question.QuestionKind = QuestionKind.ConstructedResponse;
                question.QuestionType = QuestionType.ConstructedResponse;
                question.Description = DomainStrings.ConstructedResponse;
                question.Order = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().IncrementQuestionCount();
                Question.CreateConstructedResponseResponseChoices(question, true);

                this.currentConstructedResponseSessionQuestion.Question = question;
                this.currentConstructedResponseSessionQuestion.IsOmitted = true;
                this.currentConstructedResponseSessionQuestion.TeachingSession = session;
                this.currentConstructedResponseSessionQuestion.UseCorrectAnswer = false;
                session.AddQuestion(this.currentConstructedResponseSessionQuestion);

                ApplicationContainer.Instance.ResolveConcrete<IQuestionRepository>().Save(question);
                ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionQuestionRepository>().Save(this.currentConstructedResponseSessionQuestion);
            });

            // The screenshot manager records the background plus the teacher's annotation commands
            // against the new session question.
            if (backgroundImage != null && this.currentConstructedResponseSessionQuestion != null)
            {
                ApplicationContainer.Instance.ResolveConcrete<IScreenshotManager>().CaptureConstructedResponse(backgroundImage, message.AnnotationMetaCommands, this.currentConstructedResponseSessionQuestion);
            }
            backgroundImage.Dispose();

            this.clientContextManager.AddActiveConstructedResponseSessionToStudentContext(this.currentConstructedResponseSession);

            if (this.activeClass == null || this.activeClass.Classroom == null)
            {
                GetActiveClassSession();
            }
            this.activeClass.Classroom.State = ClassroomState.ConstructedResponseStarted;
            MobileEntityBase activeClassDeltaEntity = this.activeClass.Classroom.GetDeltaEntity();

            foreach (StudentContext student in this.clientContextManager.StudentRoster)
            {
                DataUpdateDeviceMessage deviceMessage = new DataUpdateDeviceMessage();

                // Every roster student gets annotation data and is unlocked, even if not
                // connected. This way a later HandleShareStudentDeviceMessage and the
                // end-of-session save find data to read.
                if (student.StudentDataEntity.AnnotationData == null)
                {
                    student.StudentDataEntity.AnnotationData = new AnnotationDataEntity();
                }
                student.StudentDataEntity.AnnotationsLocked = false;

                deviceMessage.DeltaEntityList.Add(crSession);
                deviceMessage.DeltaEntityList.Add(activeClassDeltaEntity);
                deviceMessage.DeltaEntityList.Add(student.StudentDataEntity.GetDeltaEntity());

                if (student.StudentDataEntity.ConnectionState == StudentConnectionState.Connected && student.IsIdentityConfirmed && student.StudentClient != null)
                {
                    student.StudentClient.SendMessage(deviceMessage);
                    connectedClientList.Add(student.StudentClient);
                }
            }

            // The teacher receives the CR entity and classroom delta, but not the student deltas.
            if (this.clientContextManager.RegisteredTeacher != null)
            {
                DataUpdateDeviceMessage deviceMessage = new DataUpdateDeviceMessage();
                deviceMessage.DeltaEntityList.Add(crSession);
                deviceMessage.DeltaEntityList.Add(activeClassDeltaEntity);
                this.clientContextManager.RegisteredTeacher.SendMessage(deviceMessage);
            }

            crSession.CollectDeltas = true;

            // send the background content to the students
            if (hasImageContent)
            {
                // Image content goes to students as a 1024×768 JPEG, and only to the clients that
                // received the start message.
                List<byte> dataBuffer = this.GetContentForStudent(this.currentConstructedResponseSession.Content);
                if (dataBuffer != null)
                {
                    BulkDataDeviceMessage.TransferFile(BulkDataDeviceMessage.ContentBelongsTo.ActiveConstructedResponseSession, this.currentConstructedResponseSession.FileID, this.currentConstructedResponseSession.FileName, dataBuffer, connectedClientList.ToArray());
                }
            }

            this.sharedDisplay.HandleConstructedResponseStarted(this.currentConstructedResponseSession);

            // The usage entry records the current session ID, the CR session ID, the template
            // type, and whether the start included annotations.
            usageLog.Add(usageRepository.Create("SESSIONID", ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().CurrentTeachingSession.Id.ToString(), "CONSTRUCTED_RESPONSE_SESSION_START",
                string.Format("{0}, {1}, {2}", this.currentConstructedResponseSession.ConstructedResponseSession.ConstructedResponseSessionID, this.currentConstructedResponseSession.ConstructedResponseSession.TemplateType,
                    this.currentConstructedResponseSession.ConstructedResponseSession.AnnotationMetaCommands.Count <= 0 ? "No Annotations" : "Includes Annotations")));
        }

        /// <summary>
        /// Gets the content for a student, down-scaeld jpeg format.
        /// </summary>
        /// <param asp-param="sourceContent"></param>
        /// <returns></returns>
        private List<byte> GetContentForStudent(IList<byte> sourceContent)
        {
            List<byte> destContent = null;

            // The bytes are decoded with ImageConverter. A null result makes the method return
            // null, and callers then skip the transfer.
            ImageConverter converter = new ImageConverter();
            Image image = (Image)converter.ConvertFrom(sourceContent.ToArray());
            if (image != null)
            {
                // The size is fixed at 1024×768 regardless of the source aspect ratio, so other
                // shapes are stretched. For example, 1920×1080 content is squeezed to 4:3.
                Bitmap resizedImage = new Bitmap(image, 1024, 768);
                image.Dispose();

                using (MemoryStream ms = new MemoryStream())
                {
                    resizedImage.Save(ms, ImageFormat.Jpeg);
                    destContent = new List<byte>(ms.ToArray());
                }

                resizedImage.Dispose();
            }
            return destContent;
        }

        /// <summary>
        /// Use the background content info to create the background image.
        /// </summary>
        /// <param asp-param="activeConstructedResponseSession"></param>
        /// <returns></returns>
        private Bitmap CreateConstructedResponseBackgroundImage(ActiveConstructedResponseSession activeConstructedResponseSession)
        {
            Bitmap backgroundBitmap = null;

            // No stored content means a drawn template. The template type picks a bundled file
            // under ResourcesPath/ConstructedResponse, and any unlisted type uses
            // BlankBackground.png.
            if (activeConstructedResponseSession.Content == null)
            {
                string backgroundFileName = null;
                if (activeConstructedResponseSession.ConstructedResponseSession.TemplateType == ConstructedResponseBackgroundTemplateType.Graph)
                {
                    backgroundFileName = "GraphBackground.png";
                }
                else if (activeConstructedResponseSession.ConstructedResponseSession.TemplateType == ConstructedResponseBackgroundTemplateType.Handwriting)
                {
                    backgroundFileName = "HandwritingBackground.png";
                }
                else if (activeConstructedResponseSession.ConstructedResponseSession.TemplateType == ConstructedResponseBackgroundTemplateType.Lined)
                {
                    backgroundFileName = "LinedBackground.png";
                }
                else if (activeConstructedResponseSession.ConstructedResponseSession.TemplateType == ConstructedResponseBackgroundTemplateType.VennDiagram)
                {
                    backgroundFileName = "VennDiagramBackground.png";
                }
                else if (activeConstructedResponseSession.ConstructedResponseSession.TemplateType == ConstructedResponseBackgroundTemplateType.XYCoordinates)
                {
                    backgroundFileName = "XYCoordinatesBackground.png";
                }
                else
                {
                    backgroundFileName = "BlankBackground.png";
                }
				using (System.Drawing.Image image = Image.FromFile(Path.Combine(ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().ResourcesPath, "ConstructedResponse" + Path.DirectorySeparatorChar + backgroundFileName)))
				{
					// Copying into a new Bitmap detaches the result from the loaded file or
					// stream, so the source image can be disposed by the using block.
					backgroundBitmap = new Bitmap(image);
				}
            }
			else
			{
				MemoryStream memory = new MemoryStream(activeConstructedResponseSession.Content.ToArray());
				using (System.Drawing.Image image = Image.FromStream(memory))
				{
					backgroundBitmap = new Bitmap(image);
				}
			}

			return backgroundBitmap;
        }

        /// <summary>
        /// Induces the end of the CR session when the desktop SessionControllerNeeds to end the teaching session entirely.
        /// </summary>
        /// <param asp-param="teachingSessionId"></param>
        private void EndConstructedResponseSession(Guid teachingSessionId)
        {
            // Does nothing when no CR session is active, so repeated end requests are harmless.
            if (this.currentConstructedResponseSession != null)
            {
                // override default state set by StopVerbal() call before this method is called.
                if (this.currentVerbalTest != null && this.currentVerbalTest.TestStarted.Value)
                {
                    clientContextManager.ChangeStudentApplicationState(StudentApplicationState.VerbalQuestion);
                }
                else
                {
                    clientContextManager.ChangeStudentApplicationState(StudentApplicationState.Wait);
                }

                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, a =>
                {
                    ITeachingSession session = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>().GetById(teachingSessionId);

                    // Only desktop students with at least one annotation command get a stored
                    // response. The commands are saved to a file and linked by Guid.
                    foreach (StudentContext studentContext in this.clientContextManager.DesktopStudents)
                    {
                        if (studentContext.StudentDataEntity.AnnotationData != null && studentContext.StudentDataEntity.AnnotationData.AnnotationMetaCommands.Count > 0)
                        {
                            ITeachingSessionConstructedResponse entity = null;

													// check to see that the question is not ended
													// EV 10.2: cr-question-end-fix: we mark the question as ended then iterate through students to set their responses
													if (session.IsEnded)
													{
														// When the teaching session has already ended, the
														// student's existing response on this CR question is
														// reused. A match is found by comparing the session
														// student's input ID with the student ID.
														ITeachingSessionQuestion ended = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionQuestionRepository>().GetById(this.currentConstructedResponseSessionQuestion.Id);

														if (ended != null)
														{
															foreach (ITeachingSessionResponse response in ended.StudentResponses)
															{
                                if (response.TeachingSessionStudent.StudentIdInputForSession.Equals(studentContext.StudentDataEntity.StudentId))
																{
                                    entity = (ITeachingSessionConstructedResponse)response;
                                    break;
                                }
															}
														}
													}

                            // Otherwise a new constructed response is created and attached to the
                            // session student with the matching input ID, then saved. If no
                            // session student matches, the entity is never attached.
                            if (entity == null)
                            {
                                entity = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionConstructedResponseRepository>().Create();
														entity.IncludeInResponse(ResponseFixedChoice.ConstructedResponse);
														// find the right tss
														foreach (TeachingSessionStudent student in session.Students)
														{
											if (student.StudentIdInputForSession.Equals(studentContext.StudentDataEntity.StudentId))
															{
																entity.TeachingSessionStudent = student;
																this.currentConstructedResponseSessionQuestion.AddStudentResponse(entity);
																ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionConstructedResponseRepository>().Save(entity);
																break;
															}
														}
                            }
                                
                            // Every call writes a new serialized file, and the response stores
                            // that file's Guid.
                            entity.AnnotationMetaDataGuid = this.SaveMetaCommands(studentContext.StudentDataEntity.AnnotationData.AnnotationMetaCommands);
                        }
                    }
                });

                // The session is marked stopped and its command list emptied before the delta is
                // taken, so devices see both changes.
                this.currentConstructedResponseSession.ConstructedResponseSession.ConstructedResponseStarted = false;
                this.currentConstructedResponseSession.ConstructedResponseSession.AnnotationMetaCommands = new List<IAnnotationMetaCommand>(0);

                MobileEntityBase crsMe = this.currentConstructedResponseSession.ConstructedResponseSession.GetDeltaEntity();

                if (this.activeClass == null || this.activeClass.Classroom == null)
                {
                    GetActiveClassSession();
                }
                this.activeClass.Classroom.State = ClassroomState.CornerstoneRunningTestAnnotation;
                MobileEntityBase activeClassDeltaEntity = this.activeClass.Classroom.GetDeltaEntity();

                if (this.clientContextManager.RegisteredTeacher != null)
                {
                    DataUpdateDeviceMessage deviceMessage = new DataUpdateDeviceMessage();
                    deviceMessage.DeltaEntityList.Add(crsMe);
                    deviceMessage.DeltaEntityList.Add(activeClassDeltaEntity);
                    this.clientContextManager.RegisteredTeacher.SendMessage(deviceMessage);
                }

                foreach (StudentContext student in this.clientContextManager.StudentRoster)
                {
                    // Every roster student's shared region is reset to None. The teacher receives
                    // each student's delta, even for students not currently connected.
                    student.StudentDataEntity.Region = SharedRegion.None;

                    MobileEntityBase studentMe = student.StudentDataEntity.GetDeltaEntity();

                    DataUpdateDeviceMessage deviceMessage = new DataUpdateDeviceMessage();

                    deviceMessage.DeltaEntityList.Add(crsMe);
                    deviceMessage.DeltaEntityList.Add(activeClassDeltaEntity);
                    deviceMessage.DeltaEntityList.Add(studentMe);

                    if (student.StudentDataEntity.ConnectionState == StudentConnectionState.Connected && student.IsIdentityConfirmed && student.StudentClient != null)
                    {
                        student.StudentClient.SendMessage(deviceMessage);
                    }

                    if (this.clientContextManager.RegisteredTeacher != null)
                    {
                        DataUpdateDeviceMessage deviceMessage2 = new DataUpdateDeviceMessage();
                        deviceMessage2.DeltaEntityList.Add(studentMe);
                        this.clientContextManager.RegisteredTeacher.SendMessage(deviceMessage2);
                    }
                }

                // Sharing stops and both CR fields are cleared before the usage entry is written.
                // The factory entity is removed so the stored CR entity does not outlive the
                // session.
                this.sharedDisplay.StopAllSharing();
                this.currentConstructedResponseSession = null;
                this.currentConstructedResponseSessionQuestion = null;

                usageLog.Add(usageRepository.Create("SESSIONID", teachingSessionId.ToString(), "CONSTRUCTED_RESPONSE_SESSION_END", DateTime.Now.ToString()));

                // remove sessions control entity on app / state end
                this.mobileDataFactory.RemoveEntity(ConstructedResponseSessionKey);
            }
        }

        /// <summary>
        /// This saves the metacommands after binary serialization.
        /// </summary>
        /// <param asp-param="metasToSave"></param>
        /// <returns></returns>
        private Guid SaveMetaCommands(IList<IAnnotationMetaCommand> metasToSave)
        {
            // Each save uses a new Guid for both the file name and the returned link.
            // FileMode.Create would overwrite an existing file of that name.
            Guid metaCommandsDataGuid = Guid.NewGuid();

            // save file data.
            using (FileStream metaCommandsOutputStream = new FileStream(ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().GetMetaCommandsFilename(metaCommandsDataGuid), FileMode.Create, FileAccess.ReadWrite))
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(metaCommandsOutputStream, metasToSave);
            }
            return metaCommandsDataGuid;
        }

		/// <summary>
		/// Use the data exchange (message) between the teacher and handheld to get information as for how the session is configured
		/// </summary> 
		/// <param asp-param="message"></param>
		private void StartSelfPacedSession(StartSelfPacedTestResultMessage message)
        {
            // Unsuccessful starts, or a licence without student tablets enabled, leave all state
            // unchanged.
            if (!message.Success || !ApplicationContainer.Instance.ResolveConcrete<ILicenseManager>().EnableStudentTablet)
            {
                return;
            }

            // handle case where the SMA is started while CR is running.
            if (this.currentConstructedResponseSession != null)
            {
                // The session ID is looked up before the SMA flag is set, so
                // GetCurrentTeachingSession answers from its verbal branch here.
                var teachingSessionId = this.GetCurrentTeachingSession().Id;
                this.EndConstructedResponseSession(teachingSessionId);
            }

            // The flag is set before InitializeClassSession and the session lookup, so both work
            // with the self-paced session. The false argument keeps join counts.
            this.isSmaSessionStarted = true;
            this.InitializeClassSession(false);

            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, a =>
            {
                ITeachingSession session = GetCurrentTeachingSession();

                // The test entity is keyed by the teaching session's ID, not by a fixed key like
                // the verbal test.
                TestEntity test = this.mobileDataFactory.GetTestEntity(session.Id);
                test.CollectDeltas = false;
                test.TestStarted = true;
                test.JoinCode = message.JoinCode;
                test.SendScoresAtTestEnd = message.SendScoresAtTestEnd;
                test.TestDescription = message.SessionName;
                this.ActiveClass.Classroom.IsTimerOn = message.UseTimer;
                this.ActiveClass.Classroom.IsTimerRunning = false;
                this.ActiveClass.Classroom.MinutesRemaining = message.TestTime;
                this.ActiveClass.Classroom.State = ClassroomState.SMAStarted; 

                MobileEntityBase activeClassDeltaEntity = this.ActiveClass.Classroom.GetDeltaEntity();
                // set teaching session s.m.a test properties

                if (message.TestType == SteamPunkMessaging.SelfPacedTestType.Attended || message.TestType == SteamPunkMessaging.SelfPacedTestType.Scroll)
                {
                    log.Info("StartSelfPacedSession: setting content url");

                    test.TestType = PufferFish.Domain.SelfPacedTestType.AnswerKey;

                    log.Debug("StartSelfPacedSession: The test file name specifed was: " + session.AnswerKey.TestFilename);

                    // only transport file if it exists
                    if (string.IsNullOrWhiteSpace(session.AnswerKey.TestFilename) || (!BulkDataDeviceMessage.IsPathDirectory(session.AnswerKey.TestFilename) && !BulkDataDeviceMessage.CanOpenFile(session.AnswerKey.TestFilename)))
                    {
                        test.ContentURL = NoContent;
                        log.Warn("Setting the content URL to NoContent because the content file name is not valid, or the file is missing");
                    }
                    else
                    {
                        test.ContentURL = string.Empty;
                    }
                }
                else if (message.TestType == SteamPunkMessaging.SelfPacedTestType.Autonomous)
                {
                    string fullFileName = ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().ExamViewTempContentFilename;
                    if (!string.IsNullOrWhiteSpace(fullFileName))
                    {
                        // The temp content directory is emptied, the ExamView file is converted to
                        // HTML there, and then every file in it is zipped into content.war in the
                        // same directory. The file list is read before the archive exists, so the
                        // archive is not included in itself.
                        string path = System.IO.Path.GetDirectoryName(fullFileName);

                        // clean the directory before beginning
                        if (path != null)
                            Directory.GetFiles(path).ToList().ForEach(File.Delete);
                    }

                    ExamViewContentContainer examViewFileContents = ExamViewFile.Load(message.ExamViewFilePath);

                    EVHTMLConverter converter = new EVHTMLConverter();

                    converter.Convert(examViewFileContents, fullFileName, false);

                    var directory = Path.GetDirectoryName(fullFileName);

                    // create ZipFile
                    BulkDataDeviceMessage.ZipFiles(Directory.GetFiles(directory),Path.Combine(directory, ExamViewZippedContentFilename));

                    test.TestType = PufferFish.Domain.SelfPacedTestType.ExamView;
                }
                else
                {
                    log.Error("Cannot start selfpaced session.  Unknown session type.");
                    // This return leaves only the lambda passed to DoTransactedWork. The SMA flag
                    // and the class initialisation done above stay in place.
                    return;
                }

                // The question list is rebuilt from the session's questions on each start.
                // Autonomous tests use each question's Order as its ExamView index.
                test.Questions = new List<QuestionEntity>();
                List<ITeachingSessionQuestion> teachingSessionQuestions = new List<ITeachingSessionQuestion>(session.Questions);
                foreach (ITeachingSessionQuestion teachingSessionQuestion in teachingSessionQuestions)
                {
                    QuestionEntity question = this.mobileDataFactory.GetQuestionEntity(teachingSessionQuestion.Id);
                    question.CollectDeltas = false;
                    question.QuestionID = teachingSessionQuestion.Id;
                    question.QuestionKind = this.TranslateQuestionKind(teachingSessionQuestion.Question.QuestionKind);
                    question.QuestionType = this.TranslateQuestionType(teachingSessionQuestion.Question.QuestionType);
                    question.AnswerFormat = this.TranslateAnswerFormat(teachingSessionQuestion.Question.AnswerFormat);
                    question.NumChoices = teachingSessionQuestion.Question.ResponseChoices.Count;
                    question.QuestionDescription = teachingSessionQuestion.Question.Description;
																			question.Order = teachingSessionQuestion.Question.Order;
                    question.IsOmitted = teachingSessionQuestion.IsOmitted;

                    question.HasCorrectAnswer = teachingSessionQuestion.Question.HasCorrectAnswer;

                    if (message.TestType == SteamPunkMessaging.SelfPacedTestType.Autonomous)
                    {
                        question.EvQuestionIndex = teachingSessionQuestion.Question.Order;
                    }
                    else
                    {
                        question.EvQuestionIndex = null;
                    }
                    question.CollectDeltas = true;
                    test.Questions.Add(question);
                }

                test.CollectDeltas = true;

                this.currentSelfPacedTest = test;

                // The manager gets the finished test before it is broadcast, so each student
                // context can hold its own copy.
                this.clientContextManager.AddSmaTestToStudentContext(test);

                List<IMobileStudentDataModelClient> connectedClientList = new List<IMobileStudentDataModelClient>();

                foreach (StudentContext student in this.clientContextManager.StudentRoster)
                {
                    DataUpdateDeviceMessage deviceMessageToStudent = new DataUpdateDeviceMessage();
                    deviceMessageToStudent.DeltaEntityList.Add(this.currentSelfPacedTest);
                    deviceMessageToStudent.DeltaEntityList.Add(activeClassDeltaEntity);
                    deviceMessageToStudent.DeltaEntityList.Add(student.StudentDataEntity.GetDeltaEntity());

                    if (student.StudentDataEntity.ConnectionState == StudentConnectionState.Connected && student.IsIdentityConfirmed && student.StudentClient != null)
                    {
                        connectedClientList.Add(student.StudentClient);
                        student.StudentClient.SendMessage(deviceMessageToStudent);
                    }
                }

                #region FILE TRANSFER TO STUDENTS.

                // Answer-key content goes out as a directory or a single file; ExamView content
                // goes out as the zipped archive, but only if it exists. The recipients are the
                // clients collected in the loop above.
                if (this.currentSelfPacedTest.TestType == PufferFish.Domain.SelfPacedTestType.AnswerKey || this.currentSelfPacedTest.TestType == PufferFish.Domain.SelfPacedTestType.Verbal)
                {
                    if (BulkDataDeviceMessage.IsPathDirectory(session.AnswerKey.TestFilename))
                    {
                        BulkDataDeviceMessage.TransferFiles(BulkDataDeviceMessage.ContentBelongsTo.ActiveTest, session.Id, session.AnswerKey.TestFilename, connectedClientList.ToArray());
                    }
                    else if (BulkDataDeviceMessage.CanOpenFile(session.AnswerKey.TestFilename))
                    {
                        BulkDataDeviceMessage.TransferFile(BulkDataDeviceMessage.ContentBelongsTo.ActiveTest, session.Id, session.AnswerKey.TestFilename, connectedClientList.ToArray());
                    }
                }
                else
                {
                    var fullFileName = Path.Combine(Path.GetDirectoryName(ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().ExamViewTempContentFilename), ExamViewZippedContentFilename);

                    if (File.Exists(fullFileName))
                    {
                        BulkDataDeviceMessage.TransferFile(BulkDataDeviceMessage.ContentBelongsTo.ActiveTest, session.Id, fullFileName, connectedClientList.ToArray());
                    }
                }
                #endregion
            });
        }

		/// <summary>
		/// Ends the S.M.A. session and sends the result to the desktop
		/// </summary>
		/// <param asp-param="sessionId">the ID of the current teaching session</param>
		private void EndSelfPacedSession(Guid sessionId)
        {
            // Nothing happens unless a self-paced test exists and the ended session, reloaded by
            // ID, is self-paced.
            if (this.currentSelfPacedTest != null)
            {
                ITeachingSession session = null;

                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, persistenceSession =>
                {
                    session = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>().GetById(sessionId);
                    if (session != null && session.IsSelfPaced)
                    {
                        this.clientContextManager.ChangeStudentApplicationState(StudentApplicationState.Wait);

                        // session printing
                        this.clientContextManager.UpdateStudentContextTestScores(session);

                        this.currentSelfPacedTest.TestStarted = false;
                        this.currentSelfPacedTest.Questions = new List<QuestionEntity>();
                        this.currentSelfPacedTest.ContentURL = NoContent;

                        this.ActiveClass.Classroom.State = ClassroomState.SMAEnded;
                        this.ActiveClass.Classroom.IsSelfPaced = false;

                        this.isSmaSessionStarted = false;

						// The class name is cleared only when no verbal session is still running.
						if(!IsAnyTestRunning())
						{
							this.ActiveClass.Classroom.ClassName = string.Empty;
						}

						MobileEntityBase activeClassDeltaEntity = this.ActiveClass.Classroom.GetDeltaEntity();
                        MobileEntityBase testDeltaEntity = this.currentSelfPacedTest.GetDeltaEntity();

                        foreach (StudentContext student in this.clientContextManager.StudentRoster)
                        {
                            if (student.StudentDataEntity.ConnectionState == StudentConnectionState.Connected && student.IsIdentityConfirmed && student.StudentClient != null)
                            {
                                DataUpdateDeviceMessage deviceMessage = new DataUpdateDeviceMessage();

                                deviceMessage.DeltaEntityList.Add(testDeltaEntity);
                                deviceMessage.DeltaEntityList.Add(activeClassDeltaEntity);
                                deviceMessage.DeltaEntityList.Add(student.StudentDataEntity.GetDeltaEntity());

                                student.StudentClient.SendMessage(deviceMessage);
                            }
                        }

                        // wind down session.

                        this.startClassCalledFirstTime = false;
                        // With no test left, the roster is cleaned up. With a verbal session still
                        // running, the class is initialised again without resetting join counts,
                        // which sets startClassCalledFirstTime back to true.
                        this.currentSelfPacedTest = null;

                        // Clean up roster.
                        if (!this.IsAnyTestRunning())
                        {
                            this.CleanupAfterClassSessionEnds();
                        }
						// handle verbal current still running
						else if (isVerbalSessionStarted)
						{
							InitializeClassSession(false);
						}
                    }
					
                });
            }
        }

        /// <summary>
        /// Handles a request to play / pause the self-paced session.
        /// </summary>
        /// <param asp-param="play"></param>
        private void SMAPlayPauseNavigation(bool play)
        {
            // Does nothing without a self-paced test. Play allows question navigation and puts
            // students in the SMA state; pause disables navigation and makes them wait.
            log.Info("SMA Test Navigation changed to: " + play);

            // only perform test navigations if the test is running.
            if (currentSelfPacedTest != null)
            {
                // Set the student state.
                this.clientContextManager.ChangeStudentApplicationState(play ? StudentApplicationState.SMA : StudentApplicationState.Wait);

                this.currentSelfPacedTest.AllowQuestionNavigation = play;

                MobileEntityBase testDeltaEntity = this.currentSelfPacedTest.GetDeltaEntity();

                foreach (StudentContext student in this.clientContextManager.StudentRoster)
                {
                    DataUpdateDeviceMessage deviceMessageToStudent = new DataUpdateDeviceMessage();
                    deviceMessageToStudent.DeltaEntityList.Add(testDeltaEntity);
                    deviceMessageToStudent.DeltaEntityList.Add(student.StudentDataEntity.GetDeltaEntity());

                    if (student.StudentDataEntity.ConnectionState == StudentConnectionState.Connected && student.IsIdentityConfirmed && student.StudentClient != null)
                    {
                        student.StudentClient.SendMessage(deviceMessageToStudent);
                    }
                }
            }
        }

        /// <summary>
        /// A method for handling an incoming valid vote from the mediator.  The valid vote message is dispatched to the corresponding message recipient.
        /// </summary>
        /// <param asp-param="message">The valid vote message</param>
		/// Review: this allows the desktop to know which ipad received the vote.
        private void HandleAnswerReceived(VoteValidatedMessage message)
        {
            // The sticker ID identifies the student, and the SMA flag tells the manager which test
            // the answer belongs to.
            this.clientContextManager.HandleAnswerReceived(message.StickerID, message.QuestionNumber, true, message.Answer, this.isSmaSessionStarted, message.IsCorrect, message.HasCorrectAnswer);
        }
        #endregion

		#region Constructed Response Case
		/// <summary>
		/// Handles the incoming annotation data
		/// </summary>
		/// <param asp-param="studentDatabaseID">UID for iPad</param>
		/// <param asp-param="annotationCommands">List of annotation commands</param>
		public void HandleIncommingAnnotationData(Guid studentDatabaseID, IList<IAnnotationMetaCommand> annotationCommands)
        {
            // Annotation data that arrives after the CR session ended is logged and dropped.
            if(this.currentConstructedResponseSession == null)
            {
                log.Debug("Ignoring annotation data received after CR ended");
                return;
            }

            this.clientContextManager.HandleAnnotationDataCommandReceived(studentDatabaseID, annotationCommands);

            StudentContext sc;
            this.clientContextManager.StudentRosterLUT.TryGetValue(studentDatabaseID, out sc);
            // Students with a shared region also have their commands drawn on the desktop's shared
            // display.
            if (sc != null && sc.StudentDataEntity.Region.GetValueOrDefault() != SharedRegion.None)
            {
                this.sharedDisplay.UpdateRegion(sc.StudentDataEntity.Region.Value, annotationCommands);
            }
        }

		/// <summary>
		/// Handles the request for the desktop display.
		/// </summary>
		public void HandleTeacherScreenCaptureRequest()
        {
			using (System.Drawing.Bitmap bitmap = ApplicationContainer.Instance.ResolveConcrete<IScreenshotManager>().CaptureScreenBitmap())
			{
				// This must be swapped on Mac
				if (Platform.isMac)
				{
					// On Mac, the red and blue channels are swapped before the capture is
					// converted.
					AnnotationUtility.SwapRB(bitmap);
				}

				byte[] bitmap_bytes;
				ImageConverter ic = new ImageConverter();
				bitmap_bytes = (byte[])ic.ConvertTo(bitmap, typeof(byte[]));
				List<byte> dataBuffer = new List<byte>(bitmap_bytes);

				if (this.clientContextManager.RegisteredTeacher != null)
				{
					// The capture goes only to a registered teacher, each time under a new Guid
					// and a fixed file name; without a teacher it is discarded.
					BulkDataDeviceMessage.TransferFile(BulkDataDeviceMessage.ContentBelongsTo.ActiveConstructedResponseSession, Guid.NewGuid(), "crsessionscreenshot.png", dataBuffer, this.clientContextManager.RegisteredTeacher);
				}
			}
		}

        /// <summary>
        /// Handles the message for updating lock an individual students canvas.
        /// </summary>
        /// <param asp-param="message">Lock Student Device Message</param>
        private void HandleLockStudentMessage(LockStudentDeviceMessage message)
        {
            StudentContext student;
            // Only roster students are affected. The lock flag is stored either way, but the
            // student and teacher are told only if the student is Connected and confirmed.
            this.clientContextManager.StudentRosterLUT.TryGetValue(message.StudentDatabaseID, out student);
            if (student != null)
            {
                student.StudentDataEntity.AnnotationsLocked = message.IsLocked;

                DataUpdateDeviceMessage deviceMessage = new DataUpdateDeviceMessage();

                deviceMessage.DeltaEntityList.Add(student.StudentDataEntity.GetDeltaEntity());

                if (student.StudentClient != null)
                {
                    if (student.StudentDataEntity.ConnectionState == StudentConnectionState.Connected && student.IsIdentityConfirmed)
                    {
                        student.StudentClient.SendMessage(deviceMessage);

                        if (this.clientContextManager.RegisteredTeacher != null)
                        {
                            this.clientContextManager.RegisteredTeacher.SendMessage(deviceMessage);
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Handles the message for locking all student canvases.
		/// </summary>
		/// <param asp-param="isLocked">The indication of whether or not to lock all the canvases.</param>
		private void HandleLockAllStudentsMessage(bool isLocked)
        {
            // update state for newly joined students.
            this.currentConstructedResponseSession.ConstructedResponseSession.AreStudentsLocked = isLocked;
            // The flag is stored on the CR entity so later joiners receive it, and the manager
            // applies it to every student. Only the teacher gets the session delta here.
            this.clientContextManager.LockAllStudents(isLocked);

            // update all students.
            DataUpdateDeviceMessage deviceMessage = new DataUpdateDeviceMessage();
            deviceMessage.DeltaEntityList.Add(this.currentConstructedResponseSession.ConstructedResponseSession.GetDeltaEntity());

            if (this.clientContextManager.RegisteredTeacher != null)
            {
                this.clientContextManager.RegisteredTeacher.SendMessage(deviceMessage);
            }
        }

        /// <summary>
        /// Handles the Student Device Message for Sharing student information.
        /// </summary>
        /// <param asp-param="message">Share Student Device Message</param>
        private void HandleShareStudentDeviceMessage(ShareStudentContentDeviceMessage message)
        {
            // A null or empty share list clears every roster student's region and stops all
            // sharing on the desktop.
            if(message.SharedStudents == null || message.SharedStudents.Count == 0)
            {
                foreach (StudentContext student in this.clientContextManager.StudentRoster)
                {
                    student.StudentDataEntity.Region = SharedRegion.None;

                    DataUpdateDeviceMessage deviceMessage = new DataUpdateDeviceMessage();
                    deviceMessage.DeltaEntityList.Add(student.StudentDataEntity.GetDeltaEntity());

                    if (student.StudentClient != null)
                    {
                        if (student.StudentDataEntity.ConnectionState == StudentConnectionState.Connected && student.IsIdentityConfirmed)
                        {
                            student.StudentClient.SendMessage(deviceMessage);

                            if (this.clientContextManager.RegisteredTeacher != null)
                            {
                                this.clientContextManager.RegisteredTeacher.SendMessage(deviceMessage);
                            }
                        }
                    }
                }
                this.sharedDisplay.StopAllSharing();
            }
            else
            {
                Dictionary<SharedRegion, IList<IAnnotationMetaCommand>> annotationsLUT = new Dictionary<SharedRegion, IList<IAnnotationMetaCommand>>();
                List<StudentContext> sharedStudents = new List<StudentContext>();

                foreach (ShareStudentContentDeviceMessage.ShareStudentContentInfo studentInfo in message.SharedStudents)
                {
                    StudentContext student;
                    this.clientContextManager.StudentRosterLUT.TryGetValue(studentInfo.StudentDatabaseId, out student);
                    
                    if (student != null)
                    {
                    	// Students not found on the roster are skipped without error.
                    	sharedStudents.Add(student);

                        student.StudentDataEntity.Region = studentInfo.Region;

                        // The student's annotation data must exist;
                        // StartConstructedResponseSession creates it for every roster student. The
                        // commands are copied into a new list.
                        List<IAnnotationMetaCommand> metasToSend = new List<IAnnotationMetaCommand>(student.StudentDataEntity.AnnotationData.GetAnnotationMetaCommands());
                                                
                        // Dictionary.Add throws ArgumentException if two shared students are given
                        // the same region.
                        annotationsLUT.Add(studentInfo.Region, metasToSend);

                        DataUpdateDeviceMessage deviceMessage = new DataUpdateDeviceMessage();
                        deviceMessage.DeltaEntityList.Add(student.StudentDataEntity.GetDeltaEntity());

                        if (student.StudentClient != null)
                        {
                            if (student.StudentDataEntity.ConnectionState == StudentConnectionState.Connected && student.IsIdentityConfirmed)
                            {
                                student.StudentClient.SendMessage(deviceMessage);

                                if (this.clientContextManager.RegisteredTeacher != null)
                                {
                                    this.clientContextManager.RegisteredTeacher.SendMessage(deviceMessage);
                                }
                            }
                        }
                    }
                }

				// Students left out of the share lose their region. Unlike the clear-all branch,
				// the teacher is told even when such a student is not connected.
				foreach (StudentContext student in clientContextManager.StudentRoster)
				{
					if(!sharedStudents.Contains(student))
					{
						student.StudentDataEntity.Region = SharedRegion.None;

						DataUpdateDeviceMessage deviceMessage = new DataUpdateDeviceMessage();
						deviceMessage.DeltaEntityList.Add(student.StudentDataEntity.GetDeltaEntity());

						if (student.StudentClient != null)
						{
							if (student.StudentDataEntity.ConnectionState == StudentConnectionState.Connected && student.IsIdentityConfirmed)
							{
								student.StudentClient.SendMessage(deviceMessage);
							}
						}

						if (this.clientContextManager.RegisteredTeacher != null)
						{
							this.clientContextManager.RegisteredTeacher.SendMessage(deviceMessage);
						}
					}
				}

                // The display is redrawn only for the regions in the map.
                this.sharedDisplay.Update(annotationsLUT);
            }

        }

        /// <summary>
        /// Handles the message for clearing all of a streamed students iPad Canvas Annotations.
        /// </summary>
        /// <param asp-param="clearAllMessage">Clear All Annotations Device Message</param>
        private void HandleConstructedResponseClearAllAnnotationsMessage(ConstructedResponseClearAllAnnotationsDeviceMessage clearAllMessage)
        {
            StudentContext student;
            this.clientContextManager.StudentRosterLUT.TryGetValue(clearAllMessage.StudentDatabaseID, out student);
            if (student != null)
            {
                // The student's region is cleared on the display only when the student is on the
                // roster. The manager clears the stored data and tells the teacher in every case.
                this.sharedDisplay.ClearAnnotations(student.StudentDataEntity.Region.GetValueOrDefault());
            }
            this.clientContextManager.ClearStudentAnnotationDataAndNotifyTeacher(clearAllMessage.StudentDatabaseID);
        }
        #endregion

        /// <summary>
        /// Handles the message from the device
        /// </summary>
        /// <param asp-param="svm">message</param>
        private void HandleSoftVoteMessage(SoftVoteMessage svm)
        {
            // create a vote object and add validation messages
            List<IVote> votes = new List<IVote>(1);

            StudentContext ctx;
            this.clientContextManager.StudentRosterLUT.TryGetValue(svm.StudentDatabaseID, out ctx);
            // A vote from a student not on the roster is dropped. Otherwise one vote, carrying the
            // roster sticker as its pad ID, is routed as a ValidVotesMessage.
            if (ctx != null)
            {
                Vote vote = new Vote();
                vote.Answer = svm.Answer;
                vote.QuestionNumber = svm.QuestionNumber;
                vote.PadId = ctx.StickerId;
                votes.Add(vote);
                IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
                ValidVotesMessage validatedMessage = new ValidVotesMessage();
                validatedMessage.ValidVotes = votes;
                messageRouter.HandleMessage(validatedMessage);
            }
        }
		#endregion

		#region Message Handlers
		#region Session State Messages
		/// <summary>
		/// Handles a Start Self-Paced Test Result Message.
		/// </summary>
		/// <param asp-param="msg">The message</param>
		private void HandleStartSelfPacedTestResultMessage(StartSelfPacedTestResultMessage msg)
        {
            this.StartSelfPacedSession(msg);
        }

		/// <summary>
		/// Handles a Session State Change Message.
		/// </summary>
		/// <param asp-param="msg">The message</param>
		private void HandleSessionStateChangeMessage(SessionStateChangeMessage msg)
		{
			// For self-paced sessions only the end is handled here; their start arrives as a
			// StartSelfPacedTestResultMessage. Verbal sessions handle both start and end here.
			if (msg.TeachingSession.IsSelfPaced)
			{
				if (msg.State == SessionStateChangeMessage.SessionState.Ended)
				{
					this.EndSelfPacedSession(msg.TeachingSession.Id);
				}
            }
			else
			{
				if (msg.State == SessionStateChangeMessage.SessionState.Started)
				{
					this.StartVerbalSession();
				}
				else if (msg.State == SessionStateChangeMessage.SessionState.Ended)
				{
					this.EndVerbalSession(msg.TeachingSession.Id);
				}
			}
		}

		/// <summary>
		/// Handles message for Verbal Question.
		/// </summary>
		/// <param asp-param="msg"></param>
		private void HandleStartVerbalQuestionMessage(StartVerbalQuestionMessage msg)
        {
            this.StartVerbalQuestion(msg.CurrentVerbalQuestion);
        }

		/// <summary>
		/// Handles the end question message for verbal session
		/// </summary>
		/// <param asp-param="msg"></param>
		private void HandleEndVerbalQuestionMessage(EndVerbalQuestionMessage msg)
        {
            this.EndVerbalQuestion();
        }

		/// <summary>
		/// Handles the resume question message for verbal session
		/// </summary>
		/// <param asp-param="msg"></param>
		private void HandleResumeVerbalQuestionMessage(ResumeVerbalQuestionMessage msg)
        {
            this.ResumeVerbalQuestion();
        }

		/// <summary>
		/// Handles the Self-Paced Test State Change Message.
		/// </summary>
		/// <param asp-param="msg">Self Paced Test State Change Messge</param>
		private void HandleSelfPacedTestStateChangeMessage(SelfPacedTestStateChangeMessage msg)
        {
            // Only the two resumed states count as play; every other state pauses navigation.
            bool play = (msg.State == SelfPacedTestStateChangeMessage.SessionState.ResumedAutonomous || msg.State == SelfPacedTestStateChangeMessage.SessionState.ResumedAttended);
            this.SMAPlayPauseNavigation(play);
        }

		/// <summary>
		/// Handles the message controller need to endConstructedResponse
		/// </summary>
		/// <param asp-param="msg"></param>
		private void HandleEndConstructedResponseDeviceMessage(EndConstructedResponseDeviceMessage msg)
        {
            // The ID of the current teaching session is used to store the CR responses.
            this.EndConstructedResponseSession(this.GetCurrentTeachingSession().Id);
        }
        #endregion

        #region Constructed Response Messages
        /// <summary>
        /// Handles request for Desktop Screen shot.
        /// </summary>
        /// <param asp-param="screenCaptureRequest">Screen Capture Request Device Message</param>
        private void HandleConstructedResponseTeacherAppRequestDesktopScreenCapture(ConstructedResponseTeacherAppRequestDesktopScreenCapture screenCaptureRequest)
        {
            this.HandleTeacherScreenCaptureRequest();
        }

        /// <summary>
        /// Handles the Lock All Students Device Message.
        /// </summary>
        /// <param asp-param="msg">Lock All Students Device Message</param>
        private void HandleLockAllStudentsDeviceMessage(LockAllStudentsDeviceMessage msg)
        {
            this.HandleLockAllStudentsMessage(msg.IsLocked);
        }
        #endregion

        #region Student State Handling Messages
        /// <summary>
        /// Handles the message for Disconnected Non-ipad device
        /// </summary>
        /// <param asp-param="msg">disconnect message</param>
        private void HandleStudentNoniPadDisconnectMessage(StudentDisconnectMessage studentDisconnectMessage)
        {
            // Status messages
            if (studentDisconnectMessage.State == DisconnectionState.StudentDeviceDisconnected)
            {
                StudentContext student;
                this.clientContextManager.StudentRosterLUT.TryGetValue(studentDisconnectMessage.TeachingSessionStudentId, out student);
                if (student != null)
                {
                    UpdateTeacheriPadRosterForDisconnectedNoniPadDevice(student);
                }
            }
        }

        /// <summary>
        /// Handle a disconnect from the student.
        /// </summary>
        /// <param asp-param="message"></param>
        private void HandleStudentDisconnectDeviceMessage(StudentDisconnectDeviceMessage message)
        {
            if (message != null)
            {
                // A null message is ignored. Otherwise the device's reason code is passed on, so a
                // declined identity confirmation sends nothing back to the device.
                this.RequestStudentDisconnect(message.StudentDatabaseID, message.DisconnectReason);
            }
        }
        #endregion

        #region Desktop Session Messages
        /// <summary>
        /// Handles the incoming udate shared display message.
        /// </summary>
        /// <param asp-param="message">The shared display message.</param>
        private void HandleUpdateSharedDisplayMessage(UpdateSharedDisplayMessage message)
        {
            if (message.RedrawDisplay)
            {
                // For each desktop student, that student's region is cleared, every background is
                // re-rendered, and the student's commands are drawn again. Each student must have
                // annotation data.
                foreach (StudentContext sc in this.clientContextManager.DesktopStudents)
                {
                    SharedRegion sr = sc.StudentDataEntity.Region.GetValueOrDefault();
                    IList<IAnnotationMetaCommand> metaCommands = sc.StudentDataEntity.AnnotationData.GetAnnotationMetaCommands().ToList();
                    this.sharedDisplay.ClearAnnotations(sr);
                    this.sharedDisplay.RenderAllBackgrounds();
                    this.sharedDisplay.UpdateRegion(sr, metaCommands);
                }
            }
        }

        /// <summary>
        /// Sends the classroom and the student state to a student whose device connection is complete.
        /// </summary>
        /// <param asp-param="message"></param>
        private void HandleStudentConnectionCompleteMessage(SteamPunkMessaging.SoftMobiLearnerDeviceConnectCompleteMessage message)
        {
            StudentContext sc;
            this.clientContextManager.DesktopStudentContextByDatabaseIDLUT.TryGetValue(message.StudentDatabaseID, out sc);

            // Only a desktop student with an attached client receives anything: the classroom copy
            // without its roster, and the full student entity.
            if (sc != null && sc.StudentClient != null)
            {
                DataUpdateDeviceMessage deviceMessage = new DataUpdateDeviceMessage();

                ClassroomEntity classroomEntityCopy = ClassroomEntity.Copy(this.ActiveClass.Classroom);
                classroomEntityCopy.Students = null;

                deviceMessage.DeltaEntityList.Add(classroomEntityCopy);
                deviceMessage.DeltaEntityList.Add(sc.StudentDataEntity);

                sc.StudentClient.SendMessage(deviceMessage);
            }
        }

		/// <summary>
		/// Handles an Exam View State Change Message.
		/// </summary>
		/// <param asp-param="message"></param>
		private void HandleExamViewStateChanged(ExamViewStateMessage message)
		{
			// When ExamView stops while a verbal question is running, the question is ended as if
			// the teacher had ended it.
			if (message.State == ExamViewState.Stopped && this.currentVerbalTest != null)
			{
				if (this.currentVerbalTest.TestStarted.HasValue && this.currentVerbalTest.TestStarted.Value &&
					this.currentVerbalTest.Questions != null && this.currentVerbalTest.Questions.First().QuestionStarted.HasValue && this.currentVerbalTest.Questions.First().QuestionStarted.Value)
				{
					this.EndVerbalQuestion();
				}
			}
		}

		/// <summary>
		/// Handles start and stop of test or teacher session timer.
		/// </summary>
		/// <param asp-param="timerUpdateMessage"></param>
		private void HandleTimerUpdateMessage(TimerUpdateMessage timerUpdateMessage)
        {
            // GetActiveClassSession may still leave the classroom unset, so the timer update is
            // applied only once a classroom exists.
            if (this.activeClass == null || this.activeClass.Classroom == null)
            {
                GetActiveClassSession();
            }

			if (this.activeClass != null && this.activeClass.Classroom != null)
			{
				this.activeClass.Classroom.MinutesRemaining = timerUpdateMessage.MinutesRemaining;
				this.activeClass.Classroom.SecondsRemaining = timerUpdateMessage.SecondsRemaining;
				this.activeClass.Classroom.IsTimerOn = timerUpdateMessage.IsTimerOn;
				this.activeClass.Classroom.IsTimerRunning = timerUpdateMessage.IsTimerRunning;
                // turn state into delta
                MobileEntityBase activeClassDeltaEntity = this.activeClass.Classroom.GetDeltaEntity();

                foreach (StudentContext studentContext in this.clientContextManager.StudentRoster)
                {
                    if (studentContext.StudentDataEntity.ConnectionState == StudentConnectionState.Connected && studentContext.IsIdentityConfirmed)
                    {
                        DataUpdateDeviceMessage deviceMessage = new DataUpdateDeviceMessage();

                        deviceMessage.DeltaEntityList.Add(activeClassDeltaEntity);

                        // When the timer reaches 0:00 with the timer on during an SMA test, the
                        // join count of each connected, confirmed student is reset to 0.
                        if (this.activeClass.Classroom.MinutesRemaining == 0 && this.activeClass.Classroom.SecondsRemaining == 0 && this.activeClass.Classroom.IsTimerOn.Value && this.isSmaSessionStarted)
                        {
                            studentContext.StudentDataEntity.JoinCount = 0;
                        }

                        if (studentContext.StudentClient != null)
                        {
                            studentContext.StudentClient.SendMessage(deviceMessage);
                        }
                    }
                }
            }
		}
		#endregion

		/// <summary>
		/// Adds newly joined students to the roster and notifies the teacher.
		/// </summary>
		/// <param asp-param="viewUpdateMsg"></param>
		private void HandleViewUpdateMessage(ViewUpdateMessage viewUpdateMsg)
		{
			if (viewUpdateMsg != null)
			{
				// find any new students
				foreach (ITeachingSessionStudent newstudent in viewUpdateMsg.LatestStudentJoins)
				{
					StudentContext student = null;
                    clientContextManager.StudentRosterLUT.TryGetValue(newstudent.Id, out student);
					// New joins not already on the roster get a context marked as guest, with the
					// pad ID as their sticker.
					if (student == null)
					{
						student = this.mobileDataFactory.GetStudentContext(newstudent.Id);
						student.StickerId = newstudent.PadId;
						student.Student = newstudent;
						student.StudentDataEntity.StudentId = newstudent.Student.StudentId;
						student.StudentDataEntity.StudentDatabaseID = newstudent.Id;
						student.StudentDataEntity.StudentName = newstudent.Student.FullName;
						student.StudentDataEntity.Guest = true;
						clientContextManager.AddStudentContextToRoster(student);
					}

					// if student isn't connected, connect him, they are only added to list if they join within question timer
					if(student != null && student.StudentClient == null)
					{
						student.StudentDataEntity.ConnectionState = StudentConnectionState.Connected;
						student.IsIdentityConfirmed = true;

                        // The join count is zeroed when the rejoin prompt is off or an SMA test
                        // runs. In a verbal session it goes up by one instead.
                        if (!this.IsPromptTeacherOnStudentRejoinEnabled() || this.isSmaSessionStarted)
                        {
							log.Debug("Prompt Teacher for rejoin disable.");
							student.StudentDataEntity.JoinCount = 0;
                        }
                        else
                        {
                            log.Debug("Prompt Teacher for rejoin enabled.");
                            if (this.isVerbalSessionStarted)
                            {
                                student.StudentDataEntity.JoinCount = ((ushort?)(student.StudentDataEntity.JoinCount + 1));
                            }
                        }
                        DataUpdateDeviceMessage deviceMessage = new DataUpdateDeviceMessage()
						{
							DeltaEntityList = new List<MobileEntityBase>() { student.StudentDataEntity }
						};

						// Only the teacher is notified; it receives the full student entity rather
						// than a delta.
						if (this.clientContextManager.RegisteredTeacher != null)
						{
							this.clientContextManager.RegisteredTeacher.SendMessage(deviceMessage);
						}
					}
				}
			}
		}
		#endregion

		#endregion

	}
}
