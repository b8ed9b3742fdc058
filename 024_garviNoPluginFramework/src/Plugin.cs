using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using System.Xml.Serialization;
using System.Resources;
using garviNo.Starfish.UsageReporting;
using garviNo.Cornerstone.DomainLibrary;
using SteamPunkMessaging;

namespace garviNo.PluginFramework
{
	/// <summary>
	/// This is the Plugin base class.  It provides default implementation of a plugin, so that only
	/// what is needed to communicate with the plugin web service needs to be implemented.
	/// </summary>
	public abstract class Plugin : IPlugin
	{
		#region IPlugin Members

		/// <summary>
		/// Should return the plugin's configuration manifest
		/// </summary>
		/// <value>The manifest.</value>
		public abstract PluginManifest Manifest { get; }

		/// <summary>
		/// Should return this plugin class' id
		/// </summary>
		/// <value>The id.</value>
		public abstract Guid Id { get; }

		/// <summary>
		/// Delegates implementation of this property to derived class
		/// </summary>
		/// <value>The user settings.</value>
		public abstract PluginUserSettings UserSettings { get; set; }

		/// <summary>
		/// Delegates implementation of this property to derived class
		/// </summary>
		public abstract PluginImportRosterOptions ImportRosterOptions { get; set; }

		/// <summary>
		/// Validates the settings.
		/// </summary>
		public abstract void ValidateSettings();

		/// <summary>
		/// Syncs the roster.
		/// </summary>
		/// <param name="course">The course.</param>
		public abstract void SyncRoster( ICourse course );

		/// <summary>
		/// Gets all capabilities of this plugin.
		/// </summary>
		/// <value>The capabilities.</value>
		public abstract PluginCapability[] Capabilities { get; }

		/// <summary>
		/// Gets or sets the test options.
		/// </summary>
		/// <value>The test options.</value>
		public abstract PluginImportTestOptions ImportTestOptions { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="Plugin"/> class.
		/// </summary>
		public Plugin() {
			// Every instance subscribes to state messages, and the handler filters on Id, because
			// the router delivers them to all plugins.
			ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<PluginStateMessage>( HandlePluginStateMessage );

			// Id is called here from the base constructor, so a derived Id must not depend on
			// derived fields set in its own constructor. Braces and dashes are stripped from the
			// Guid, giving a 32-hex-digit name such as "<32 hex digits>-Small.png" under the data
			// path.
			smallLogoUri = "file:///" + Path.Combine( ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().DefaultDataPath, Id.ToString().Replace( "{", "" ).Replace( "}", "" ).Replace( "-", "" ) + "-Small.png" );
			// Backslashes become forward slashes so the Windows path forms a usable file URI.
			smallLogoUri = smallLogoUri.Replace( "\\", "/" );
		}
		private String smallLogoUri;

		/// <summary>
		/// Logs the specified message, and displays the status message.
		/// </summary>
		/// <param name="status">The status.</param>
		public virtual void ShowStatus( string status ) {
			ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage( new PluginWorkingStatusMessage { Status = status } );
		}

		/// <summary>
		/// These are static and resolved once, when the type is first used, so the container must
		/// be set up before any plugin type is touched.
		/// </summary>
		private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger( typeof( Plugin ) );
		private static IUsageLog usageLog = ApplicationContainer.Instance.ResolveConcrete<IUsageLog>();
		private static IUsageRepository usageRepository = ApplicationContainer.Instance.ResolveConcrete<IUsageRepository>();

		/// <summary>
		/// Handles the plugin state message.
		/// </summary>
		/// <param name="stateMsg">The state MSG.</param>
		private void HandlePluginStateMessage( PluginStateMessage stateMsg ) {
			// Messages for other plugins are ignored.
			if (stateMsg.PluginId == Id) {
				bool success = false;

				// Roster import only runs if the plugin declares ImportRoster; other states are
				// ignored here.
				if ((stateMsg.State == PluginStateMessage.PluginState.ImportRoster)
						&& (Capabilities.Contains(PluginCapability.ImportRoster))) {
					try {
						// call user's implementation of Sync Roster

						ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, delegate(IPersistenceSession session) {
							// The course is passed as null, so SyncRoster implementations must
							// cope without one here.
							SyncRoster( null );
							// Set inside the transaction so that success means the work ran
							// without throwing; test sync below only runs then.
							success = true;
						});

						// Sent after DoTransactedWork returns, so a failure in the transaction
						// goes to the catch blocks instead of reporting success.
						ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new PluginImportRosterResultMessage { Success = true, Text = DomainStrings.PluginRosterImportSuccess } );
					} catch ( PresentableError pe ) {
						// A PresentableError message is shown to the user as is; other exceptions
						// are logged and replaced with a generic text.
						ShowStatus( pe.Message );
						ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new PluginImportRosterResultMessage { Text = pe.Message } );
					} catch ( Exception ex ) {
						log.Error( "Error importing roster", ex );
						ShowStatus( DomainStrings.PluginRosterImportGenericError );
						ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new PluginImportRosterResultMessage { Text = DomainStrings.PluginRosterImportGenericError } );
					}

					if (success && (Capabilities.Contains(PluginCapability.SyncTest))) {
						try {
							// Unsupported-question messages are muted while tests re-sync in bulk;
							// the finally block always turns them back on.
							showUnsupportedStatus = false;
							ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, delegate(IPersistenceSession session) {
								IEnumerable<IAnswerKey> answerKeys = ApplicationContainer.Instance.ResolveConcrete<IAnswerKeyRepository>().GetAll();

								foreach (IAnswerKey answerKeyTest in answerKeys) {
									// Only answer keys linked to this plugin are re-imported; keys
									// with an empty plugin id are skipped.
									if ((answerKeyTest.PluginId != Guid.Empty) && (answerKeyTest.PluginId == stateMsg.PluginId)) {
										// call user's implementation of ImportTest
										ImportSelectedTest( answerKeyTest );
									}
								}
							});
						} catch ( PresentableError pe ) {
							// Test sync errors are only logged; the roster result has already been
							// reported to the user.
							log.Error( "", pe );
						} catch ( Exception ex ) {
							log.Error( "Error importing roster", ex );
						} finally {
							showUnsupportedStatus = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Send a message with the given states
		/// </summary>
		/// <param name="show"></param>
		/// <param name="busyMessage"></param>
		public void ShowBusyRetrievingInfoMessage(bool show, string busyMessage) {
			// Hiding the busy indicator always clears its text, whatever busyMessage was passed.
			string busyText = string.Empty;
			if (show) {
				busyText = busyMessage;
			}

			ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage( new BusyMessage { IsBusy = show, BusyText = busyText } );
		}

		/// <summary>
		/// Sends the student edit message.
		/// </summary>
		/// <param name="text">The text.</param>
		public void SendStudentEditMessage( String text ) {
			PluginStudentEditMessage msg = new PluginStudentEditMessage();
			msg.PluginId = Id;
			msg.Text = text;
			ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage( msg );
		}

		/// <summary>
		/// Static, so the mute applies to every plugin instance in the process, not just the one
		/// syncing.
		/// </summary>
		private static Boolean showUnsupportedStatus = true;

		/// <summary>
		/// Shows the unsupported question message.
		/// </summary>
		/// <param name="text">The text.</param>
		public void ShowUnsupportedQuestionMessage(String text) {
			if (showUnsupportedStatus) {
				PluginUnsupportedQuestionInTestMessage msg = new PluginUnsupportedQuestionInTestMessage();
				msg.Text = text;
				ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(msg);
			}
		}

		/// <summary>
		/// Gets the name of the test settings filename.
		/// </summary>
		/// <param name="answerKey">The answer key.</param>
		/// <returns></returns>
		private String GetTestSettingsFilename( IAnswerKey answerKey ) {
			// filename is [Test ID].TestSettings
			String filename = answerKey.Id.ToString().Replace( "{", "" ).Replace( "}", "" ).Replace( "-", "" ) + ".TestSettings";

			// The settings folder is created on demand, so callers need not check that it exists.
			String dataPath = Path.Combine( ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().DefaultDataPath, "PluginTestSettings");
			if (!Directory.Exists(dataPath)) {
				Directory.CreateDirectory(dataPath);
			}

			return Path.Combine(dataPath, filename);
		}

		/// <summary>
		/// Saves the test settings.
		/// </summary>
		/// <param name="answerKey">The answer key.</param>
		/// <param name="settings">The settings.</param>
		protected void SaveTestSettings( IAnswerKey answerKey, Object settings ) {
			// find test settings filename
			String filename = GetTestSettingsFilename(answerKey);

			// FileMode.Create truncates an existing file, so each save fully replaces the earlier
			// settings for that test.
			using (FileStream fileStream = new FileStream(filename, FileMode.Create)) {
				BinaryFormatter binaryFormatter = new BinaryFormatter();
				// Settings must be serializable by BinaryFormatter, and the type must stay
				// loadable for LoadTestSettings to read the file back.
				binaryFormatter.Serialize( fileStream, settings );
			}
		}

		/// <summary>
		/// Loads the test settings.
		/// </summary>
		/// <param name="answerKey">The answer key.</param>
		/// <returns></returns>
		protected Object LoadTestSettings( IAnswerKey answerKey ) {
			// Stays null when no settings file exists for this answer key.
			Object settings = null;

			// find test settings filename
			String filename = GetTestSettingsFilename(answerKey);

			if (File.Exists(filename)) {
				using ( FileStream fileStream = new FileStream( filename, FileMode.Open, FileAccess.Read ) ) {
					BinaryFormatter binaryFormatter = new BinaryFormatter();
					settings = binaryFormatter.Deserialize( fileStream );
				}
			}

			return settings;
		}


		/// <summary>
		/// Gets the name of the test settings filename.
		/// </summary>
		/// <param name="session">The session.</param>
		/// <returns></returns>
		private String GetTestSettingsFilename(ITeachingSession session) {
			// filename is [Test ID].TestSettings
			String filename = session.Id.ToString().Replace("{", "").Replace("}", "").Replace("-", "") + ".TestSettings";

			// Uses the same folder and naming as answer keys, so a session and an answer key
			// sharing an Id share one file.
			String dataPath = Path.Combine(ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().DefaultDataPath, "PluginTestSettings");
			if (!Directory.Exists(dataPath)) {
				Directory.CreateDirectory(dataPath);
			}

			return Path.Combine(dataPath, filename);
		}

		/// <summary>
		/// Saves the test settings.
		/// </summary>
		/// <param name="session">The session.</param>
		/// <param name="settings">The settings.</param>
		protected void SaveTestSettings(ITeachingSession session, Object settings) {
			// find test settings filename
			String filename = GetTestSettingsFilename(session);

			using (FileStream fileStream = new FileStream(filename, FileMode.Create)) {
				BinaryFormatter binaryFormatter = new BinaryFormatter();
				binaryFormatter.Serialize(fileStream, settings);
			}
		}

		/// <summary>
		/// Loads the test settings.
		/// </summary>
		/// <param name="session">The session.</param>
		/// <returns></returns>
		protected Object LoadTestSettings(ITeachingSession session) {
			// Stays null when no settings file exists for this session.
			Object settings = null;

			// find test settings filename
			String filename = GetTestSettingsFilename(session);

			if (File.Exists(filename)) {
				using (FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read)) {
					BinaryFormatter binaryFormatter = new BinaryFormatter();
					settings = binaryFormatter.Deserialize(fileStream);
				}
			}

			return settings;
		}


		/// <summary>
		/// Creates the student.
		/// </summary>
		/// <param name="studentRepository">The student repository.</param>
		/// <returns></returns>
		public IStudent CreateStudent( IStudentRepository studentRepository ) {
			IStudent student = studentRepository.Create();
			// Imported students get the plugin's small logo as their icon.
			student.StudentIconUri = smallLogoUri;
			return student;
		}

		/// <summary>
		/// Creates the course.
		/// </summary>
		/// <param name="courseRepository">The course repository.</param>
		/// <returns></returns>
		public ICourse CreateCourse( ICourseRepository courseRepository, String className) {
			// The import is logged for usage reporting before the course is created.
			usageLog.Add(usageRepository.Create("PLUGIN", Id.ToString(), "PLUGIN_COURSE_IMPORTED", className));
			ICourse course = courseRepository.Create();
			course.Name = className;
			course.StartDate = DateTime.Today;
			// 280 days is 40 weeks of 7 days.
			course.EndDate = DateTime.Today.AddDays( 280 ); // 40 school weeks
			course.Period = String.Empty;
			course.CourseIconUri = smallLogoUri;
			course.PluginId = Id;

			ICourseRecurrence courseRecurrence = ApplicationContainer.Instance.ResolveConcrete<ICourseRecurrenceRepository>().Create();
			courseRecurrence.StartTime = DateTime.Now.TimeOfDay;
			// The default meeting runs one hour from now, Monday to Friday. After 23:00 the end
			// time passes 24:00, since TimeOfDay.Add does not wrap.
			courseRecurrence.EndTime = DateTime.Now.TimeOfDay.Add(new TimeSpan(1, 0, 0));
			courseRecurrence.MeetsMonday = true;
			courseRecurrence.MeetsTuesday = true;
			courseRecurrence.MeetsWednesday = true;
			courseRecurrence.MeetsThursday = true;
			courseRecurrence.MeetsFriday = true;

			course.AddRecurrence(courseRecurrence);

			courseRepository.Save( course );
			return course;
		}

		/// <summary>
		/// Gets the unique sticker ID.
		/// </summary>
		/// <param name="course">The course.</param>
		/// <returns></returns>
		public int GetUniqueStickerID(ICourse course) {
			// The students are copied into a new list so sorting does not reorder the course's own
			// collection.
			List<ICourseStudent> students = new List<ICourseStudent>( course.Students );
			students.Sort( delegate( ICourseStudent x, ICourseStudent y ) {
				return x.StickerId.CompareTo( y.StickerId );
			});

			int uniqueId = 1;
			foreach ( ICourseStudent student in students ) {
				// Returns the lowest free sticker id from 1 upward. For ids 1,2,4 it returns 3;
				// for an empty course it returns 1. Ids of 0 or below stop the scan at once and
				// give 1.
				if (uniqueId != student.StickerId) {
					break;
				} else {
					uniqueId++;
				}
			}

			return uniqueId;
		}

		/// <summary>
		/// Handles the field choices changed.
		/// </summary>
		/// <param name="fieldName">Name of the field.</param>
		/// <param name="context">The context.</param>
		/// <param name="optionsContainer">The options container.</param>
		/// <param name="uiType">Type of the UI.</param>
		public virtual void HandleFieldChoicesChanged( String fieldName, PluginOptionsContext context, PluginOptions optionsContainer, UIType uiType ) {
			List<String> choiceList = new List<String>( optionsContainer.GetFieldChoices( fieldName ) );

			// A single null entry marks "no choices" (see PluginOptions.GetFieldChoices); an empty
			// list still sends a message.
			if ((choiceList.Count != 1) || (choiceList[0] != null)) {
				PluginFieldChoicesMessage choicesMsg = new PluginFieldChoicesMessage { PluginId = Id, PropertyName = fieldName, Context = context, UIType = uiType };
				// Choices come as flat key/label pairs: [k1, l1, k2, l2]. An odd count reads past
				// the end and throws.
				for (int i = 0; i < choiceList.Count; i += 2) {
					choicesMsg.Keys.Add( choiceList[i] );
					choicesMsg.Choices.Add( choiceList[i + 1] );
				}
				choicesMsg.Selection = optionsContainer.GetFieldSelection( fieldName );

				ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage( choicesMsg, this );
			}
		}

		/// <summary>
		/// Imports the selected test.
		/// </summary>
		/// <param name="answerKeyTest">The answer key test.</param>
		public virtual void ImportSelectedTest( IAnswerKey answerKeyTest ) {
			// Plugins that support test import or export must override these; the base only
			// throws.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Exports the test.
		/// </summary>
		/// <param name="test">The test.</param>
		public virtual void ExportTest( ITeachingSession test ) {
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets the selected test identifier.
		/// </summary>
		/// <returns></returns>
		public virtual String GetSelectedTestIdentifier() {
			throw new NotSupportedException();
		} 
		#endregion
	}
}
