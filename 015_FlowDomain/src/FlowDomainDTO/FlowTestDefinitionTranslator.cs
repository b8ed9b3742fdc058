/*
 * Copies a test definition, with its questions, answers and test models, into
 * FlowTestDefinitionDTO and back, field by field. StoreQuestion and RestoreQuestion are internal
 * and are also used by FlowSessionTranslator, so a question is written the same way in test files
 * and session files. Ids come back unless they are empty. Times travel as seconds, and versions
 * and dates travel as text. ParseDate reads the round-trip format these methods write, and also
 * text in the local format.
 */
namespace FlowDomainDTO
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using FlowDomain;

    /// <summary>
    /// Turns a test definition into the DTO written to .fll files and back. An image shown with a
    /// question is carried inside the DTO, so the file opens on another computer too.
    /// </summary>
    public class FlowTestDefinitionTranslator
    {
        /// <summary>
        /// A null entity gives an empty DTO. The entity is not changed.
        /// </summary>
        public FlowTestDefinitionDTO StoreEntity(FlowTestDefinition entity)
        {
            FlowTestDefinitionDTO dto = new FlowTestDefinitionDTO();
            if (entity == null)
            {
                return dto;
            }

            dto.Id = entity.Id;
            dto.Source = entity.Source;
            // A test without a version stores null.
            dto.TestVersion = entity.TestVersion == null ? null : entity.TestVersion.ToString();
            dto.TestId = entity.TestId;
            dto.ExternalTestId = entity.ExternalTestId;
            dto.Title = entity.Title;
            dto.Description = entity.Description;
            dto.Author = entity.Author;
            // The cast truncates to whole seconds, so a time of 90.7 s is stored as 90.
            dto.Time = (int)entity.Time.TotalSeconds;
            dto.ShuffleQuestions = entity.ShuffleQuestions;
            // Round-trip format, which ParseDate reads back.
            dto.CreationDate = entity.CreationDate.ToString("o", CultureInfo.InvariantCulture);

            foreach (FlowQuestionDefinition question in entity.QuestionDefinitions)
            {
                dto.QuestionDefinitions.Add(StoreQuestion<FlowQuestionDefinitionDTO>(question));
            }
            foreach (FlowTestModel model in entity.TestModels)
            {
                FlowTestModelDTO modelDto = new FlowTestModelDTO();
                modelDto.Id = model.Id;
                modelDto.TestName = model.TestName;
                // A new list, so the DTO and the entity do not share one order list.
                modelDto.QuestionOrder = new List<int>(model.QuestionOrder);
                dto.TestModels.Add(modelDto);
            }
            return dto;
        }

        /// <summary>
        /// Ids are kept from the DTO; a CreationDate that is no date text gives DateTime.MinValue.
        /// </summary>
        public FlowTestDefinition RestoreEntity(FlowTestDefinitionDTO dto)
        {
            FlowTestDefinition entity = new FlowTestDefinition();
            // An empty Guid leaves the Id the new entity already has.
            if (dto.Id != Guid.Empty)
            {
                entity.Id = dto.Id;
            }
            entity.Source = dto.Source;
            Version version;
            // A missing or malformed version gives null.
            entity.TestVersion = Version.TryParse(dto.TestVersion ?? string.Empty, out version) ? version : null;
            entity.TestId = dto.TestId;
            entity.ExternalTestId = dto.ExternalTestId;
            entity.Title = dto.Title;
            entity.Description = dto.Description;
            entity.Author = dto.Author;
            entity.Time = TimeSpan.FromSeconds(dto.Time);
            entity.ShuffleQuestions = dto.ShuffleQuestions;
            entity.CreationDate = ParseDate(dto.CreationDate);

            foreach (FlowQuestionDefinitionDTO questionDto in dto.QuestionDefinitions)
            {
                entity.QuestionDefinitions.Add(RestoreQuestion(questionDto));
            }
            foreach (FlowTestModelDTO modelDto in dto.TestModels)
            {
                FlowTestModel model = new FlowTestModel();
                if (modelDto.Id != Guid.Empty)
                {
                    model.Id = modelDto.Id;
                }
                model.TestName = modelDto.TestName;
                // Copied into a new list again, so the entity owns its own order list.
                model.QuestionOrder = new List<int>(modelDto.QuestionOrder);
                entity.TestModels.Add(model);
            }
            return entity;
        }

        /// <summary>
        /// Generic so that a caller can have a type derived from FlowQuestionDefinitionDTO filled,
        /// with new() letting the method create it; both translators here call it with the base
        /// type.
        /// </summary>
        internal static T StoreQuestion<T>(FlowQuestionDefinition question) where T : FlowQuestionDefinitionDTO, new()
        {
            T dto = new T();
            dto.Id = question.Id;
            dto.InternalId = question.InternalId;
            dto.ExternalId = question.ExternalId;
            dto.QuestionOrder = question.QuestionOrder;
            dto.QuestionType = question.QuestionType;
            dto.Stem = question.Stem;
            dto.Description = question.Description;
            dto.QuestionContentType = question.QuestionContentType;
            dto.QuestionContent = question.QuestionContent;
            dto.QuestionExtContentType = question.QuestionExtContentType;
            dto.QuestionExtContent = question.QuestionExtContent;
            // The entity's embedded data is kept when there is no readable image file, for example
            // when the path points to another computer.
            dto.QuestionEmbedded = question.questionEmbedded;
            // An image file that can be read is embedded, replacing older embedded data.
            if (question.QuestionExtContentType == FlowContentType.Image && !string.IsNullOrEmpty(question.QuestionExtContent) && File.Exists(question.QuestionExtContent))
            {
                dto.QuestionEmbedded = Convert.ToBase64String(File.ReadAllBytes(question.QuestionExtContent));
            }
            dto.FlowScreenShotType = question.FlowScreenShotType;
            // TotalSeconds keeps fractions: a minute and a half gives 90.
            dto.MaxTime = question.MaxTime.TotalSeconds;
            dto.Value = question.Value;
            dto.Penalty = question.Penalty;
            dto.ErrorMargin = question.ErrorMargin;
            dto.AllowChangeAnswer = question.AllowChangeAnswer;
            dto.AllowPartialCredit = question.AllowPartialCredit;
            dto.AdvancedMode = question.AdvancedMode;
            dto.UseLetters = question.UseLetters;
            dto.AutoStart = question.AutoStart;
            dto.AutoAdvance = question.AutoAdvance;
            dto.AutoFinish = question.AutoFinish;
            dto.IsConfigured = question.isConfigured;

            foreach (FlowAnswer answer in question.Answers)
            {
                // Each answer gets a new DTO object, so the entity and the DTO share no answer
                // instance.
                FlowAnswerDTO answerDto = new FlowAnswerDTO();
                answerDto.Id = answer.Id;
                answerDto.InternalId = answer.InternalId;
                answerDto.Answer = answer.Answer;
                answerDto.DisplayValue = answer.DisplayValue;
                answerDto.IsCorrect = answer.IsCorrect;
                answerDto.PercentValue = answer.PercentValue;
                dto.Answers.Add(answerDto);
            }
            return dto;
        }

        internal static FlowQuestionDefinition RestoreQuestion(FlowQuestionDefinitionDTO dto)
        {
            FlowQuestionDefinition question = new FlowQuestionDefinition();
            // An empty Guid keeps the new question's own Id, and the answers below follow the same
            // rule.
            if (dto.Id != Guid.Empty)
            {
                question.Id = dto.Id;
            }
            question.InternalId = dto.InternalId;
            question.ExternalId = dto.ExternalId;
            question.QuestionOrder = dto.QuestionOrder;
            question.QuestionType = dto.QuestionType;
            question.Stem = dto.Stem;
            question.Description = dto.Description;
            question.QuestionContentType = dto.QuestionContentType;
            question.QuestionContent = dto.QuestionContent;
            question.QuestionExtContentType = dto.QuestionExtContentType;
            // The path comes back as it was stored; the image from the file stays in
            // questionEmbedded whether or not that path exists on this machine.
            question.QuestionExtContent = dto.QuestionExtContent;
            question.questionEmbedded = dto.QuestionEmbedded;
            question.FlowScreenShotType = dto.FlowScreenShotType;
            question.MaxTime = TimeSpan.FromSeconds(dto.MaxTime);
            question.Value = dto.Value;
            question.Penalty = dto.Penalty;
            question.ErrorMargin = dto.ErrorMargin;
            question.AllowChangeAnswer = dto.AllowChangeAnswer;
            question.AllowPartialCredit = dto.AllowPartialCredit;
            question.AdvancedMode = dto.AdvancedMode;
            question.UseLetters = dto.UseLetters;
            question.AutoStart = dto.AutoStart;
            question.AutoAdvance = dto.AutoAdvance;
            question.AutoFinish = dto.AutoFinish;
            question.isConfigured = dto.IsConfigured;

            foreach (FlowAnswerDTO answerDto in dto.Answers)
            {
                FlowAnswer answer = new FlowAnswer();
                if (answerDto.Id != Guid.Empty)
                {
                    answer.Id = answerDto.Id;
                }
                answer.InternalId = answerDto.InternalId;
                answer.Answer = answerDto.Answer;
                answer.DisplayValue = answerDto.DisplayValue;
                answer.IsCorrect = answerDto.IsCorrect;
                answer.PercentValue = answerDto.PercentValue;
                question.Answers.Add(answer);
            }
            return question;
        }

        /// <summary>
        /// Reads every date in both translators.
        /// </summary>
        internal static DateTime ParseDate(string text)
        {
            DateTime date;
            // First tries the invariant round-trip reading, which matches what ToString("o")
            // writes and keeps the date's Kind; then tries the current culture, for text in a
            // local format.
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date)
                || DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
            {
                return date;
            }
            // Null, empty or unreadable text gives DateTime.MinValue instead of throwing.
            return DateTime.MinValue;
        }
    }
}
