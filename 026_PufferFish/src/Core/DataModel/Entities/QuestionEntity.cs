using System;

namespace PufferFish.Core.DataModel.Entities {
	/// <summary>
	/// One question of a test as a mobile device shows it, with the student's answer. Like the
	/// other entities, every setter that really changes a value records it on a lazily created
	/// delta entity while CollectDeltas is on, so GetDeltaEntity returns only the changed fields.
	/// </summary>
	public class QuestionEntity : MobileEntityBase, IQuestionEntity {
		#region member fields

		private QuestionEntity deltaEntity = null;
		private Guid? questionID = null;
		private bool? questionReceived = null;
		private MobileQuestionType? questionType = null;
		private MobileQuestionKind? questionKind = null;
		private MobileAnswerFormat? answerFormat = null;
		private int? numChoices = null;
		private bool? questionStarted = null;
		private int? order = null;
		private string questionDescription = null;
		private string screenshotPath = null;
		private Guid? screenshotId = null;
		private bool? isOmitted = null;
		private string answer = null;
		private bool? answered = null;
		private bool? isCorrect = null;
		private bool? hasCorrectAnswer = null;
		private int? evQuestionIndex = null;

		#endregion

		/// <summary>
		/// Only this constructor turns on delta collection; copies and delta entities keep the
		/// base default.
		/// </summary>
		public QuestionEntity()
			: base() {
			CollectDeltas = true;
			this.deltaEntity = null;
		}

		public QuestionEntity(UInt64 instanceId) : base(instanceId) { }

		#region Object Properties

		public Guid? QuestionID {
			get {
				lock (syncMutex) {
					return questionID;
				}
			}
			set {
				lock (syncMutex) {
					if (questionID != value) {
						questionID = value;
						if (CollectDeltas) {
							if (deltaEntity == null)
								InitializeDelta();
							deltaEntity.QuestionID = value;
						}
						OnPropertyChanged("QuestionID");
					}
				}
			}
		}

		public bool? QuestionReceived {
			get {
				lock (syncMutex) {
					return questionReceived;
				}
			}
			set {
				lock (syncMutex) {
					if (questionReceived != value) {
						questionReceived = value;
						if (CollectDeltas) {
							if (deltaEntity == null)
								InitializeDelta();
							deltaEntity.QuestionReceived = value;
						}
						OnPropertyChanged("QuestionReceived");
					}
				}
			}
		}

		public MobileQuestionType? QuestionType {
			get {
				lock (syncMutex) {
					return questionType;
				}
			}
			set {
				lock (syncMutex) {
					if (questionType != value) {
						questionType = value;
						if (CollectDeltas) {
							if (deltaEntity == null)
								InitializeDelta();
							deltaEntity.QuestionType = value;
						}
						OnPropertyChanged("QuestionType");
					}
				}
			}
		}

		public MobileQuestionKind? QuestionKind {
			get {
				lock (syncMutex) {
					return questionKind;
				}
			}
			set {
				lock (syncMutex) {
					if (questionKind != value) {
						questionKind = value;
						if (CollectDeltas) {
							if (deltaEntity == null)
								InitializeDelta();
							deltaEntity.QuestionKind = value;
						}
						OnPropertyChanged("QuestionKind");
					}
				}
			}
		}

		public MobileAnswerFormat? AnswerFormat {
			get {
				lock (syncMutex) {
					return answerFormat;
				}
			}
			set {
				lock (syncMutex) {
					if (answerFormat != value) {
						answerFormat = value;
						if (CollectDeltas) {
							if (deltaEntity == null)
								InitializeDelta();
							deltaEntity.AnswerFormat = value;
						}
						OnPropertyChanged("AnswerFormat");
					}
				}
			}
		}

		public int? NumChoices {
			get {
				lock (syncMutex) {
					return numChoices;
				}
			}
			set {
				lock (syncMutex) {
					if (numChoices != value) {
						numChoices = value;
						if (CollectDeltas) {
							if (deltaEntity == null)
								InitializeDelta();
							deltaEntity.NumChoices = value;
						}
						OnPropertyChanged("NumChoices");
					}
				}
			}
		}

		public bool? QuestionStarted {
			get {
				lock (syncMutex) {
					return questionStarted;
				}
			}
			set {
				lock (syncMutex) {
					if (questionStarted != value) {
						questionStarted = value;
						if (CollectDeltas) {
							if (deltaEntity == null)
								InitializeDelta();
							deltaEntity.QuestionStarted = value;
						}
						OnPropertyChanged("QuestionStarted");
					}
				}
			}
		}

		public int? Order {
			get {
				lock (syncMutex) {
					return order;
				}
			}
			set {
				lock (syncMutex) {
					if (order != value) {
						order = value;
						if (CollectDeltas) {
							if (deltaEntity == null)
								InitializeDelta();
							deltaEntity.Order = value;
						}
						OnPropertyChanged("Order");
					}
				}
			}
		}

		public string QuestionDescription {
			get {
				lock (syncMutex) {
					return questionDescription;
				}
			}
			set {
				lock (syncMutex) {
					if (questionDescription != value) {
						questionDescription = value;
						if (CollectDeltas) {
							if (deltaEntity == null)
								InitializeDelta();
							deltaEntity.QuestionDescription = value;
						}
						OnPropertyChanged("QuestionDescription");
					}
				}
			}
		}

		public string ScreenshotPath {
			get {
				lock (syncMutex) {
					return screenshotPath;
				}
			}
			set {
				lock (syncMutex) {
					if (screenshotPath != value) {
						screenshotPath = value;
						if (CollectDeltas) {
							if (deltaEntity == null)
								InitializeDelta();
							deltaEntity.ScreenshotPath = value;
						}
						OnPropertyChanged("ScreenshotPath");
					}
				}
			}
		}

		public Guid? ScreenshotId {
			get {
				lock (syncMutex) {
					return screenshotId;
				}
			}
			set {
				lock (syncMutex) {
					if (screenshotId != value) {
						screenshotId = value;
						if (CollectDeltas) {
							if (deltaEntity == null)
								InitializeDelta();
							deltaEntity.ScreenshotId = value;
						}
						OnPropertyChanged("ScreenshotId");
					}
				}
			}
		}

		public bool? IsOmitted {
			get {
				lock (syncMutex) {
					return isOmitted;
				}
			}
			set {
				lock (syncMutex) {
					if (isOmitted != value) {
						isOmitted = value;
						if (CollectDeltas) {
							if (deltaEntity == null)
								InitializeDelta();
							deltaEntity.IsOmitted = value;
						}
						OnPropertyChanged("IsOmitted");
					}
				}
			}
		}

		public string Answer {
			get {
				lock (syncMutex) {
					return answer;
				}
			}
			set {
				lock (syncMutex) {
					if (answer != value) {
						answer = value;
						if (CollectDeltas) {
							if (deltaEntity == null)
								InitializeDelta();
							deltaEntity.Answer = value;
						}
						OnPropertyChanged("Answer");
					}
				}
			}
		}

		public bool? Answered {
			get {
				lock (syncMutex) {
					return answered;
				}
			}
			set {
				lock (syncMutex) {
					if (answered != value) {
						answered = value;
						if (CollectDeltas) {
							if (deltaEntity == null)
								InitializeDelta();
							deltaEntity.Answered = value;
						}
						OnPropertyChanged("Answered");
					}
				}
			}
		}

		public bool? IsCorrect {
			get {
				lock (syncMutex) {
					return isCorrect;
				}
			}
			set {
				lock (syncMutex) {
					if (isCorrect != value) {
						isCorrect = value;
						if (CollectDeltas) {
							if (deltaEntity == null)
								InitializeDelta();
							deltaEntity.IsCorrect = value;
						}
						OnPropertyChanged("IsCorrect");
					}
				}
			}
		}

		public bool? HasCorrectAnswer {
			get {
				lock (syncMutex) {
					return hasCorrectAnswer;
				}
			}
			set {
				lock (syncMutex) {
					if (hasCorrectAnswer != value) {
						hasCorrectAnswer = value;
						if (CollectDeltas) {
							if (deltaEntity == null)
								InitializeDelta();
							deltaEntity.HasCorrectAnswer = value;
						}
						OnPropertyChanged("HasCorrectAnswer");
					}
				}
			}
		}

		public int? EvQuestionIndex {
			get {
				lock (syncMutex) {
					return evQuestionIndex;
				}
			}
			set {
				lock (syncMutex) {
					if (evQuestionIndex != value) {
						evQuestionIndex = value;
						if (CollectDeltas) {
							if (deltaEntity == null)
								InitializeDelta();
							deltaEntity.EvQuestionIndex = value;
						}
						OnPropertyChanged("EvQuestionIndex");
					}
				}
			}
		}

		#endregion

		#region Delta Methods

		void InitializeDelta() {
			deltaEntity = new QuestionEntity(InstanceId);
		}

		/// <summary>
		/// Makes a copy with the same InstanceId and every property copied.
		/// </summary>
		public static QuestionEntity Copy(QuestionEntity question) {
			if (question == null)
				throw new ArgumentException("Copy parameter must not be null.");

			lock (question.syncMutex) {
				QuestionEntity copy = new QuestionEntity(question.InstanceId);
				copy.QuestionID = question.QuestionID;
				copy.QuestionReceived = question.QuestionReceived;
				copy.QuestionType = question.QuestionType;
				copy.QuestionKind = question.QuestionKind;
				copy.AnswerFormat = question.AnswerFormat;
				copy.NumChoices = question.NumChoices;
				copy.QuestionStarted = question.QuestionStarted;
				copy.Order = question.Order;
				copy.QuestionDescription = question.QuestionDescription;
				copy.ScreenshotPath = question.ScreenshotPath;
				copy.ScreenshotId = question.ScreenshotId;
				copy.IsOmitted = question.IsOmitted;
				copy.Answer = question.Answer;
				copy.Answered = question.Answered;
				copy.IsCorrect = question.IsCorrect;
				copy.HasCorrectAnswer = question.HasCorrectAnswer;
				copy.EvQuestionIndex = question.EvQuestionIndex;
				return copy;
			}
		}

		/// <summary>
		/// Returns a copy of the changes gathered so far and then clears them.
		/// </summary>
		public override MobileEntityBase GetDeltaEntity() {
			lock (syncMutex) {
				if (deltaEntity == null)
					InitializeDelta();
				QuestionEntity copy = Copy(deltaEntity);
				deltaEntity = null;
				return copy;
			}
		}

		#endregion

		#region IMobileEntityBase implementation

		public override MobileEntityType GetEntityType() {
			return MobileEntityType.QuestionEntityType;
		}

		#endregion
	}
}
