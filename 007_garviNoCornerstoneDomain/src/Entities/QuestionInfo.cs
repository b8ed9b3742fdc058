/*
 * Describes one question (answer format, choice count, type, all-correct flag, chances, correct
 * answer and a Guid id) with change notification from NotifyObject, and packs it into a compact
 * byte array. ToByteArray writes two header bytes, sixteen Guid bytes and one byte per answer
 * character, and FromByteArray reverses that layout. NumberOfChances is not part of the byte
 * format, so it comes back at its default of 3.
 */
using System;
using System.Linq;

namespace garviNo.Cornerstone.Domain.Entities {
	public class QuestionInfo : NotifyObject {
		#region Class Variables
		private Guid id;
		private AnswerFormat answerFormat;
		private string correctAnswer;
		private int numberOfChoices;
		private QuestionType questionType;
		private bool requiresAllCorrect;
		private int numberOfChances;
		#endregion

		#region Constructors
		/// <summary>
		///	Default constructor.
		/// </summary>
		public QuestionInfo()
			: base() {
			this.Id = System.Guid.NewGuid();
			this.AnswerFormat = AnswerFormat.ALPHA;
			// The defaults are a fresh Guid, alpha format, four choices, multiple choice, three
			// chances and an empty answer.
			this.CorrectAnswer = string.Empty;
			this.NumberOfChoices = 4;
			this.QuestionType = QuestionType.MultipleChoice;
			this.RequiresAllCorrect = false;
			this.NumberOfChances = 3;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="questionType">The question type.</param>
		/// <param name="numberOfChoices">The number of choices.</param>
		/// <param name="correctAnswer">The correct answer.</param>
		public QuestionInfo(QuestionType questionType, int numberOfChoices, string correctAnswer)
			: this() {
			this.QuestionType = questionType;
			this.NumberOfChoices = numberOfChoices;
			this.CorrectAnswer = correctAnswer;
		}
		#endregion

		#region Properties
		public Guid Id {
			get {
				return id;
			}
			private set {
				this.SetProperty("Id", ref id, value);
			}
		}
		public AnswerFormat AnswerFormat {
			get {
				return answerFormat;
			}
			set {
				this.SetProperty("AnswerFormat", ref answerFormat, value);
			}
		}
		public bool CorrectAnswerSpecified {
			get {
				return !string.IsNullOrEmpty(this.CorrectAnswer);
			}
		}
		public string CorrectAnswer {
			get { return correctAnswer; }
			set {
				// Null becomes empty, so ToByteArray and CorrectAnswerSpecified can read Length
				// and emptiness without a null check.
				if(value == null) {
					value = String.Empty;
				}
				// CorrectAnswerSpecified is computed, so its change is raised by hand, and only
				// when the answer actually changed.
				if (SetProperty("CorrectAnswer", ref correctAnswer, value)) {
					this.RaisePropertyChanged("CorrectAnswerSpecified");
				}
			}
		}
		public int NumberOfChoices {
			get {
				return numberOfChoices;
			}
			set {
				this.SetProperty("NumberOfChoices", ref numberOfChoices, value);
			}
		}
		public QuestionType QuestionType {
			get {
				return questionType;
			}
			set {
				this.SetProperty("QuestionType", ref questionType, value);
			}
		}
		public bool RequiresAllCorrect {
			get {
				return requiresAllCorrect;
			}
			set {
				this.SetProperty("RequiresAllCorrect", ref requiresAllCorrect, value);
			}
		}
		public int NumberOfChances {
			get {
				return numberOfChances;
			}
			set {
				this.SetProperty("NumberOfChances", ref numberOfChances, value);
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Create a new QuestionInfo from a byte array by reversing the bit mask.
		/// Byte 3-18 = GUID.
		/// </summary>
		/// <param name="bytes">The bytes.</param>
		/// <returns>The QuestionInfo.</returns>
		public static QuestionInfo FromByteArray(byte[] bytes) {
			QuestionInfo questionInfo = null;
			try {
				questionInfo = new QuestionInfo();

				// Bits 2–3 of byte 0 give the format and bits 4–7 give the choice count. Example:
				// byte 0x45 gives (0x45 & 12) >> 2 = 1, numeric, and (0x45 & 240) >> 4 = 4
				// choices.
				int ansFormat = (bytes[0] & 12) >> 2;
				if(ansFormat == 0) {
					questionInfo.AnswerFormat = AnswerFormat.ALPHA;
				} else if(ansFormat == 1) {
					questionInfo.AnswerFormat = AnswerFormat.NUMERIC;
				} else if(ansFormat == 2) {
					questionInfo.AnswerFormat = AnswerFormat.SMS_TEXT_MESSAGING;
				} else {
					throw new ArgumentException("Invalid question format");
				}

				questionInfo.NumberOfChoices = (bytes[0] & 240) >> 4;
				if(questionInfo.NumberOfChoices > 10) {
					throw new ArgumentException("Invalid question format");
				}

				// The low four bits of byte 1 select the type; codes 0 to 7 are mapped and any
				// other code throws.
				int q = bytes[1] & 15;
				if(q == 0) {
					questionInfo.QuestionType = QuestionType.MultipleChoice;
				} else if(q == 1) {
					questionInfo.QuestionType = QuestionType.MultipleSelect;
				} else if(q == 2) {
					questionInfo.QuestionType = QuestionType.Numeric;
				} else if(q == 4) {
					questionInfo.QuestionType = QuestionType.Sequence;
				} else if(q == 3) {
					questionInfo.QuestionType = QuestionType.ShortAnswer;
				} else if(q == 7) {
					questionInfo.QuestionType = QuestionType.Essay;
				} else if(q == 6) {
					questionInfo.QuestionType = QuestionType.Survey;
				} else if(q == 5) {
					questionInfo.QuestionType = QuestionType.TrueFalse;
				} else {
					throw new ArgumentException("Invalid question format");
				}
				// A numeric question always reports ten choices, whatever the header said.
				if(questionInfo.QuestionType == QuestionType.Numeric) {
					questionInfo.NumberOfChoices = 10;
				}

				questionInfo.RequiresAllCorrect = ((bytes[1] & 16) > 0);

				byte[] guidBytes = new byte[16];
				for(int i = 0; i < 16; i++) {
					guidBytes[i] = bytes[i + 2];
				}
				Guid id = new Guid(guidBytes);
				questionInfo.Id = id;

				string answer = string.Empty;
				// Each byte after the Guid becomes one character of the answer.
				for(int i = 18; i < bytes.Length; i++) {
					answer = answer + (char)bytes[i];
				}
				questionInfo.CorrectAnswer = answer;
			} catch {
			}
			// Any exception, including the format errors above or an index error on an array
			// shorter than 18 bytes, is caught, and the partly filled instance is returned instead
			// of null.
			return questionInfo;
		}

		/// <summary>
		/// Creates a byte array from the QuestionInfo by generating a bit mask, using the GUID as a byte array.  
		/// Byte 3-18 = GUID.
		/// </summary>
		/// <returns>The byte array.</returns>
		public byte[] ToByteArray() {
			byte[] bytes = new byte[(18 + CorrectAnswer.Length)];
			// Bit 0 of byte 0 is always set; FromByteArray does not read it.
			bytes[0] |= 1;
			if(AnswerFormat == AnswerFormat.NUMERIC) {
				bytes[0] |= 4;
			} else if(AnswerFormat == AnswerFormat.SMS_TEXT_MESSAGING) {
				bytes[0] |= 8;
			}
			// The choice count fills the high four bits, so counts up to 15 round-trip.
			bytes[0] |= (byte)(NumberOfChoices << 4);
			bytes[1] |= (byte)QuestionType;
			if(RequiresAllCorrect) {
				bytes[1] |= 16;
			}

			//Add the GUID
			byte[] id = this.Id.ToByteArray();
			for(int i = 0; i < 16; i++) {
				bytes[i + 2] = id[i];
			}
			for(int i = 0; i < CorrectAnswer.Length; i++) {
				// Each character is cast to a byte, keeping only its low eight bits.
				bytes[i + 18] = (byte)CorrectAnswer[i];
			}
			return bytes;
		}
		#endregion
	}
}
