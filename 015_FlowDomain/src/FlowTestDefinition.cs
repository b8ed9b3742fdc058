/*
 * Describes a test: its metadata, its question definitions in order, and any number of randomized
 * test models. AddNewTestModel takes a shuffled permutation of the question numbers from
 * GenerateRandomOrder and stores it as a new, sequentially named model. GetTotalTime sums the
 * MaxTime of every question. All shuffles on one instance draw from the same Random, so successive
 * calls continue one sequence instead of starting a new one.
 */
namespace FlowDomain
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using garviNo.Cornerstone.DomainLibrary;

    public class FlowTestDefinition : Entity
    {
        /// <summary>
        /// One generator per test definition; every GenerateRandomOrder call on this instance draws
        /// from it.
        /// </summary>
        private Random randomGenerator = new Random();

        public FlowTestDefinition()
        {
            Id = Guid.NewGuid();
            QuestionDefinitions = new List<FlowQuestionDefinition>();
            TestModels = new List<FlowTestModel>();
        }

        public FlowTestSource Source { get; set; }

        public Version TestVersion { get; set; }

        public string TestId { get; set; }

        public string ExternalTestId { get; set; }

        public string Description { get; set; }

        public string Title { get; set; }

        public string Author { get; set; }

        public TimeSpan Time { get; set; }

        public bool ShuffleQuestions { get; set; }

        public DateTime CreationDate { get; set; }

        public List<FlowQuestionDefinition> QuestionDefinitions { get; set; }

        public List<FlowTestModel> TestModels { get; set; }

        /// <summary>
        /// Adds each question's MaxTime in seconds, then truncates to whole seconds, e.g. 30.5 s +
        /// 45.7 s = 76.2 s gives 00:01:16; an empty question list gives zero.
        /// </summary>
        public TimeSpan GetTotalTime()
        {
            TimeSpan totalTime;
            double insseconds = 0.0;
            foreach (FlowQuestionDefinition q in QuestionDefinitions)
            {
                insseconds = insseconds + q.MaxTime.TotalSeconds;
            }

            totalTime = new TimeSpan(0, 0, (int)insseconds);
            return totalTime;
        }

        /// <summary>
        /// Question numbers start at 1, not 0, so with three questions the order could be [2, 3,
        /// 1]; the name follows the list size, so the first model is TM-1 and the next TM-2. With
        /// no questions the order is empty.
        /// </summary>
        public void AddNewTestModel()
        {
            IEnumerable<int> order = GenerateRandomOrder(1, QuestionDefinitions.Count);
            FlowTestModel testModel = new FlowTestModel();
            testModel.QuestionOrder = order.ToList();
            testModel.TestName = "TM-" + (TestModels.Count + 1);

            TestModels.Add(testModel);
        }

        /// <summary>
        /// Builds a random permutation of minInclusive..maxInclusive by repeatedly picking a random
        /// remaining candidate. It is an iterator, so nothing is drawn until enumerated and each
        /// enumeration is a separate draw; AddNewTestModel calls ToList to fix one. If minInclusive
        /// exceeds maxInclusive the sequence is empty.
        /// </summary>
        public IEnumerable<int> GenerateRandomOrder(int minInclusive, int maxInclusive)
        {
            List<int> candidates = new List<int>();
            for (int i = minInclusive; i <= maxInclusive; ++i)
                candidates.Add(i);
            while (candidates.Count > 0)
            {
                int index = randomGenerator.Next(candidates.Count);
                yield return candidates[index];
                // Removing the yielded value keeps any number from being returned twice.
                candidates.RemoveAt(index);
            }
        }

        /// <summary>
        /// Appends the question at the end of the test.
        /// </summary>
        public void addQuestion(FlowQuestionDefinition questionDefinition)
        {
            QuestionDefinitions.Add(questionDefinition);
        }

        public bool HasAnyConstructed()
        {
            return this.QuestionDefinitions.Any(qdef => qdef.QuestionType == garviNo.Cornerstone.Domain.Entities.QuestionType.ConstructedResponse);
        }
    }
}
