/*
 * Models an answer key: a named test file holding a set of questions, with validation on its name
 * and on deletion. When the container is not a client, QuestionCount and HasTeachingSessionData
 * are read again from the answer-key repository on each get and cached in their fields; a client
 * just gets the stored field values. Adding or removing a question resets QuestionCount to the
 * set's size, and a removal also renumbers the remaining questions from 1 upward. CreateCopy
 * builds a new key through the repository and copies the questions one by one. A singleton Rules
 * validator requires a non-empty, unique Name and refuses deletion while teaching sessions exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Domain.Entities
{
	public class AnswerKey : Entity, IAnswerKey
	{
		#region Private fields

		private string name;

		private string testFilename;

		private int questionCount;

		/// <summary>
		/// Cached result of the repository's teaching-session check; on a client it holds whatever
		/// was last set.
		/// </summary>
		private bool hasTeachingSessionData;

		private string externalId;
		private Guid pluginId;

		#endregion

		#region Constructors

		public AnswerKey()
		{
			Questions = new HashSet<IQuestion>();
		}

		#endregion

		#region Public Properties

		public virtual string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				SetProperty("Name", ref this.name, value);
			}
		}

		public virtual string ExternalId
		{
			get
			{
				return this.externalId;
			}
			set
			{
				SetProperty("ExternalId", ref this.externalId, value);
			}
		}

		public virtual Guid PluginId
		{
			get
			{
				return this.pluginId;
			}
			set
			{
				SetProperty("PluginId", ref this.pluginId, value);
			}
		}

		public virtual string TestFilename
		{
			get
			{
				return this.testFilename;
			}
			set
			{
				SetProperty("TestFilename", ref this.testFilename, value);
			}
		}

		public virtual string TestFilenameAsUri
		{
			get
			{
				string retVal = "file://" + this.testFilename;
				retVal = retVal.Replace("\\", "/");

				return retVal;
			}
		}

		public virtual ISet<IQuestion> Questions { get; set; }

		public virtual int QuestionCount
		{
			get
			{
				// On the server the count is queried inside a ReadAndWrite transacted session and
				// written straight to the field, bypassing SetProperty, so the refresh raises no
				// change notification.
				if (!ApplicationContainer.Instance.IsClient)
				{
					ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, session =>
					{
						this.questionCount = ApplicationContainer.Instance.ResolveConcrete<IAnswerKeyRepository>().GetQuestionCount(this);
					});					
				}

				return this.questionCount;
			}
			set
			{
				SetProperty("QuestionCount", ref this.questionCount, value);
			}
		}

		/// <summary>
		/// Gets the question with the given order number, or null if there is none.
		/// </summary>
		public virtual IQuestion GetQuestion(int questionNumber)
		{
			IQuestion retVal = null;

			// Linear scan that returns the first question met whose Order matches; the result is
			// null when nothing matches or the set is empty.
			foreach (IQuestion q in this.Questions)
			{
				if (q.Order == questionNumber)
				{
					retVal = q;
					break;
				}
			}

			return retVal;
		}

		/// <summary>
		/// Does this answer key have any teaching session data associated with it?
		/// </summary>
		public virtual bool HasTeachingSessionData
		{
			get
			{
				if (!ApplicationContainer.Instance.IsClient)
				{
					this.hasTeachingSessionData = ApplicationContainer.Instance.ResolveConcrete<IAnswerKeyRepository>().HasTeachingSessions(this);
				}

				return hasTeachingSessionData;
			}
			set
			{
				SetProperty("HasTeachingSessionData", ref this.hasTeachingSessionData, value);
			}
		}

		#endregion

		#region Public Methods

		public virtual void AddQuestion(IQuestion questionToAdd)
		{
			this.Questions.Add(questionToAdd);
			// Goes through the setter so a change is announced, although a server-side get queries
			// the repository again anyway.
			this.QuestionCount = this.Questions.Count;
		}

		public virtual void RemoveQuestion(IQuestion questionToRemove)
		{
			this.Questions.Remove(questionToRemove);
			this.QuestionCount = this.Questions.Count;

			// Closes the gap left by the removed question, for example orders 1, 2, 3 with 2
			// removed become 1, 2.
			this.RenumberQuestions();
		}

		public virtual IAnswerKey CreateCopy()
		{
			// The repository supplies the new entity; only Name, TestFilename and the questions
			// are carried over to it.
			IAnswerKey newAnswerKey = ApplicationContainer.Instance.ResolveConcrete<IAnswerKeyRepository>().Create();

			newAnswerKey.Name = this.Name;
			newAnswerKey.TestFilename = this.TestFilename;

			foreach (IQuestion q in this.Questions)
			{
				IQuestion qCopy = q.CreateCopy();
				// AddQuestion keeps the copy's QuestionCount equal to the number of questions
				// added so far.
				newAnswerKey.AddQuestion(qCopy);
			}

			return newAnswerKey;
		}

		#endregion

		#region Private methods

		private void RenumberQuestions()
		{
			// OrderBy is a stable sort, so questions sharing an Order keep their set enumeration
			// order relative to each other.
			List<IQuestion> sortedQuestions = this.Questions.ToList().OrderBy(q => q.Order).ToList();

			int lastUsedIndex = 0;
			foreach (IQuestion q in sortedQuestions)
			{
				// Pre-increment makes the first question 1, not 0.
				q.Order = ++lastUsedIndex;
			}
		}

		protected override IEntityValidator GetEntityValidator()
		{
			return Rules.Instance;
		}

		#endregion

		#region Inner Classes

		protected class Rules : EntityValidator
		{
			#region Constructors

			private Rules()
			{
				// This is a singleton, don't allow instantiation.
			}

			#endregion

			// This is the singleton instance of the validator.
			private static readonly Rules instance = new Rules();

			public static Rules Instance
			{
				get
				{
					return instance;
				}
			}

			#region Base Class Members

			public override Dictionary<string, IValidationRuleSet> GetPropertyRules()
			{
				Dictionary<string, IValidationRuleSet> rules = new Dictionary<string, IValidationRuleSet>();
				// Name is the only property with rules: it must be present and unique.
				rules.Add(
					"Name",
					CreateValidationRuleSet<IAnswerKey>(
						GetStringRequiredRule<IAnswerKey>("Name", DomainStrings.AnswerKeyEntityValidationRuleNameRequired),
						NameUniqueRule
					)
				);
				return rules;
			}

			public override IValidationRuleSet GetDeleteRules()
			{
				return CreateValidationRuleSet<IAnswerKey>(
					NoDeleteWithTeachingSessions
				);
			}

			#endregion

			#region Validation Rules

			public static IValidationRule<IAnswerKey> NameUniqueRule
			{
				get
				{
					return new ValidationRule<IAnswerKey>(
							"NameUniqueRule",
							DomainStrings.AnswerKeyEntityValidationRuleNameUnique,
							answerKey =>
							{
								bool retVal = true;
								// On a client this rule is not checked and always passes.
								if (!ApplicationContainer.Instance.IsClient)
								{
									foreach (IAnswerKey ak in ApplicationContainer.Instance.ResolveConcrete<IAnswerKeyRepository>().GetByProperty("Name", answerKey.Name))
									{
										// Another record with the same Name but a different Id
										// breaks uniqueness; the key's own stored record is
										// skipped by the Id match.
										if (ak.Id != answerKey.Id)
										{
											// Headless mode aborts with an exception rather than
											// reporting a failed rule.
											if (Entity.CurrentDataEntryMode == DataEntryMode.Headless)
											{
												throw new ValidationException(DomainStrings.AnswerKeyEntityValidationRuleNameUnique);
											}
											else
											{
												retVal = false;
											}
										}
									}
								}

								return retVal;
							});
				}
			}

			public static IValidationRule<IAnswerKey> NoDeleteWithTeachingSessions
			{
				get
				{
					return new ValidationRule<IAnswerKey>(
							"NoDeleteWithTeachingSession",
							DomainStrings.AnswerKeyEntityDeleteValidationRuleNoDeleteWithSessionData,
							answerKey =>
							{
								// Deletion is refused by throwing rather than by returning false;
								// on a client the check is skipped and the rule passes.
								if (!ApplicationContainer.Instance.IsClient && ApplicationContainer.Instance.ResolveConcrete<IAnswerKeyRepository>().HasTeachingSessions(answerKey))
								{
									throw new ValidationException(DomainStrings.AnswerKeyEntityDeleteValidationRuleNoDeleteWithSessionData);
								}

								return true;
							});
				}
			}

			#endregion
		}

		#endregion
	}
}
