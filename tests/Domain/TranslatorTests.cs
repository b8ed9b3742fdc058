/*
 * Builds a question with two response choices from in-memory repositories and stores it as a
 * QuestionDTO through the container's IQuestionTranslator. The DTO goes through
 * DataContractSerializer and is restored with ids preserved. The test then checks that a separate
 * but equal question comes back, with matching response choices.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Cornerstone.Utility;
using Xunit;

namespace Tests.Domain
{
    public class TranslatorTests
    {
        [Fact]
        public void QuestionComesBackFromItsDtoThroughTheContainersTranslators()
        {
            ApplicationContainer c = ApplicationContainer.Instance;
            c.RegisterTypeAsSingleton(typeof(ILogManager), typeof(garviNo.Cornerstone.Log4NetWrapper.LogManagerWrapper));
            c.RegisterTypeAsSingleton(typeof(IPersistenceSessionManager), typeof(MemorySessionManager));
            // Memory repositories let Create work without a database, alongside the in-memory
            // session manager registered above.
            c.RegisterTypeAsSingleton(typeof(IQuestionRepository), typeof(QuestionMemoryRepository));
            c.RegisterTypeAsSingleton(typeof(IResponseChoiceRepository), typeof(ResponseChoiceMemoryRepository));

            IQuestion question = c.ResolveConcrete<IQuestionRepository>().Create();
            question.Id = Guid.NewGuid();
            question.Description = "Sums";
            question.Stem = "2 + 2 = ?";
            question.QuestionType = QuestionType.MultipleChoice;
            question.AnswerFormat = AnswerFormat.NUMERIC;
            question.Order = 3;
            foreach (string stem in new[] { "3", "4" })
            {
                IResponseChoice choice = c.ResolveConcrete<IResponseChoiceRepository>().Create();
                choice.Id = Guid.NewGuid();
                choice.Stem = stem;
                // Order is taken from the count before the add, so the choices get 0 and 1, and
                // only "4" carries credit 1.
                choice.Order = question.ResponseChoices.Count;
                choice.CreditValue = stem == "4" ? 1 : 0;
                choice.Question = question;
                question.ResponseChoices.Add(choice);
            }

            IQuestionTranslator translator = c.ResolveConcrete<IQuestionTranslator>();
            QuestionDTO dto = OverTheWire(translator.StoreEntity(question));
            IQuestion restored;
            // With PreserveIds on, RestoreEntity keeps the DTO's ids, so restored.Id can equal
            // question.Id.
            translator.PreserveIds = true;
            try
            {
                restored = translator.RestoreEntity(dto);
            }
            finally
            {
                // Turned off even when RestoreEntity throws, so the flag does not stay on for
                // later use of this translator.
                translator.PreserveIds = false;
            }

            Assert.NotSame(question, restored);
            Assert.Equal(question.Id, restored.Id);
            Assert.Equal(question.Description, restored.Description);
            Assert.Equal(question.Stem, restored.Stem);
            Assert.Equal(question.QuestionType, restored.QuestionType);
            Assert.Equal(question.AnswerFormat, restored.AnswerFormat);
            Assert.Equal(question.Order, restored.Order);
            // Choices are sorted by Order and projected to strings of id, stem, credit and
            // identifier, so both sequences compare by value in a fixed order.
            Assert.Equal(
                question.ResponseChoices.OrderBy(r => r.Order).Select(r => r.Id + " " + r.Stem + " " + r.CreditValue + " " + r.ResponseIdentifier),
                restored.ResponseChoices.OrderBy(r => r.Order).Select(r => r.Id + " " + r.Stem + " " + r.CreditValue + " " + r.ResponseIdentifier));
        }

        /// <summary>
        /// Writes the DTO with DataContractSerializer into memory and reads a new instance back, so
        /// only what the data contract carries survives.
        /// </summary>
        private static T OverTheWire<T>(T dto)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, dto);
                // Rewinds to the start; without it ReadObject would begin at the end of what was
                // written.
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }
    }
}
