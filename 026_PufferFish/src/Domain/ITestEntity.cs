/*
 * Defines SelfPacedTestType and the internal interface for a test's data: ID, type, score-sending
 * flag, join code, questions, number, started and navigation flags, content URL and description.
 * TestEntity implements it.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System;

using PufferFish.Core.DataModel.Entities;

namespace PufferFish.Domain {
	public enum SelfPacedTestType {
		AnswerKey,
		ExamView,
		Verbal
	}

	internal interface ITestEntity {
		Guid? TestId { get; set; }
		SelfPacedTestType? TestType { get; set; }
		bool? SendScoresAtTestEnd { get; set; }
		string JoinCode { get; set; }
		List<QuestionEntity> Questions { get; set; }
		int? TestNumber { get; set; }
		bool? TestStarted { get; set; }
		bool? AllowQuestionNavigation { get; set; }
		string ContentURL { get; set; }
		string TestDescription { get; set; }
	}
}
