/*
 * Copies a live session into a serializable FlowSessionDTO and rebuilds a session from one.
 * Storing turns each participant into its student and device fields, and each question into its
 * number, sources, definition and answers keyed by the participant's InternalId. Restoring adds
 * all participants before any question, because each answer finds its participant by that id. Each
 * answer is then added through its question, and the saved teacher fields are copied over it.
 * Dates are written in round-trip format and read with FlowTestDefinitionTranslator.ParseDate.
 */
namespace FlowDomainDTO
{
    using System;
    using System.Globalization;
    using System.Linq;
    using FlowDomain;
    using garviNo.Cornerstone.Domain.Entities;

    /// <summary>
    /// Turns a session into the DTO written to session files and back. Answers are tied to their
    /// participants by InternalId, and are graded again when the session is restored.
    /// </summary>
    public class FlowSessionTranslator
    {
        public FlowSessionDTO StoreEntity(FlowSession entity)
        {
            FlowSessionDTO dto = new FlowSessionDTO();
            dto.Id = entity.Id;
            dto.SessionId = entity.SessionId;
            dto.SessionName = entity.SessionName;
            dto.SessionDescription = entity.SessionDescription;
            // A session without a version stores null, and restore turns null back into no
            // version.
            dto.SessionVersion = entity.SessionVersion == null ? null : entity.SessionVersion.ToString();
            dto.Status = entity.Status;
            dto.Channel = entity.Channel;
            dto.EnableAutoRegistry = entity.EnableAutoRegistry;
            // The "o" round-trip format with the invariant culture, which ParseDate reads back on
            // any machine.
            dto.CreatedTime = entity.CreatedTime.ToString("o", CultureInfo.InvariantCulture);

            foreach (FlowParticipant participant in entity.Participants)
            {
                FlowStudent student = participant.getStudent();
                FlowParticipantDTO participantDto = new FlowParticipantDTO();
                participantDto.InternalId = participant.InternalId;
                participantDto.IsAnonymous = participant.IsAnonymous;
                participantDto.IsMatched = participant.IsMatched;
                participantDto.IsVisible = participant.IsVisible;
                participantDto.StudentId = student.StudentId;
                participantDto.FirstName = student.FirstName;
                participantDto.LastName = student.LastName;
                participantDto.LmsUserId = student.LmsUserId;
                participantDto.DeviceId = participant.FlowDevice.DeviceId;
                // A device without DeviceInfo is stored as Unknown.
                participantDto.DeviceType = participant.FlowDevice.DeviceInfo == null ? FlowDeviceType.Unknown : participant.FlowDevice.DeviceInfo.Type;
                dto.Participants.Add(participantDto);
            }

            // OfType skips list entries that are not FlowQuestion, and questions are stored in
            // number order.
            foreach (FlowQuestion question in entity.Questions.OfType<FlowQuestion>().OrderBy(q => q.QuestionNumber))
            {
                FlowSessionQuestionDTO questionDto = new FlowSessionQuestionDTO();
                questionDto.QuestionNumber = question.QuestionNumber;
                questionDto.QuestionSource = question.QuestionSource;
                questionDto.TestId = question.TestId;
                questionDto.HomeworkId = question.HomeworkId;
                // Uses the same writer as test files, so a readable image file is embedded here as
                // well.
                questionDto.QuestionDefinition = FlowTestDefinitionTranslator.StoreQuestion<FlowQuestionDefinitionDTO>(question.getQuestionDefinition());
                // The same lock ExportManager takes when it copies answers.
                lock (question.StudentResponses)
                {
                    foreach (FlowResponse response in question.StudentResponses)
                    {
                        FlowResponseDTO responseDto = new FlowResponseDTO();
                        // The answer's participant is cast to FlowParticipant; its InternalId is
                        // the key that restore uses to find the participant again.
                        responseDto.ParticipantInternalId = ((FlowParticipant)response.TeachingSessionStudent).InternalId;
                        responseDto.Response = response.Response;
                        responseDto.Comment = response.Comment;
                        responseDto.TeacherComment = response.TeacherComment;
                        responseDto.TeacherValue = response.TeacherValue;
                        responseDto.CorrectResponseByTeacher = response.CorrectResponseByTeacher;
                        responseDto.ResponseDate = response.ResponseDate.ToString("o", CultureInfo.InvariantCulture);
                        // Stored as seconds: an answer given after a minute and a half gives 90.
                        responseDto.TimeToResponse = response.TimeToResponse.TotalSeconds;
                        responseDto.ConstructedResponse = response.ConstructedResponse;
                        questionDto.Responses.Add(responseDto);
                    }
                }
                dto.Questions.Add(questionDto);
            }
            return dto;
        }

        /// <summary>
        /// Answers whose participant is not in the DTO are dropped.
        /// </summary>
        public FlowSession RestoreEntity(FlowSessionDTO dto)
        {
            FlowSession session = new FlowSession();
            // An empty Guid keeps the Id the new session already has.
            if (dto.Id != Guid.Empty)
            {
                session.Id = dto.Id;
            }
            session.SessionId = dto.SessionId;
            session.SessionName = dto.SessionName;
            session.SessionDescription = dto.SessionDescription;
            Version version;
            // Null, empty or malformed version text gives no version, and "1.2" gives version 1.2.
            session.SessionVersion = Version.TryParse(dto.SessionVersion ?? string.Empty, out version) ? version : null;
            session.Status = dto.Status;
            session.Channel = dto.Channel;
            session.EnableAutoRegistry = dto.EnableAutoRegistry;
            session.CreatedTime = FlowTestDefinitionTranslator.ParseDate(dto.CreatedTime);

            foreach (FlowParticipantDTO participantDto in dto.Participants)
            {
                FlowParticipant participant = new FlowParticipant();
                participant.InternalId = participantDto.InternalId;
                participant.IsAnonymous = participantDto.IsAnonymous;
                participant.IsMatched = participantDto.IsMatched;
                participant.IsVisible = participantDto.IsVisible;
                FlowStudent student = participant.getStudent();
                student.StudentId = participantDto.StudentId;
                student.FirstName = participantDto.FirstName;
                student.LastName = participantDto.LastName;
                student.LmsUserId = participantDto.LmsUserId;
                student.DeviceId = participantDto.DeviceId;
                participant.FlowDevice.DeviceId = participantDto.DeviceId;
                participant.FlowDevice.DeviceInfo.Type = participantDto.DeviceType;
                // Every restored participant starts disconnected, whatever its state was when the
                // session was saved.
                participant.ChangeParticipantStatusToDisConnected();
                session.AddParticipant(participant);
            }

            foreach (FlowSessionQuestionDTO questionDto in dto.Questions)
            {
                FlowQuestion question = new FlowQuestion();
                question.QuestionNumber = questionDto.QuestionNumber;
                question.QuestionSource = questionDto.QuestionSource;
                question.TestId = questionDto.TestId;
                question.HomeworkId = questionDto.HomeworkId;
                // A question saved without a definition is restored with the defaults of an empty
                // DTO instead of null.
                question.setQuestionDefinition(FlowTestDefinitionTranslator.RestoreQuestion(questionDto.QuestionDefinition ?? new FlowQuestionDefinitionDTO()));
                question.TeachingSession = session;
                session.AddQuestion(question);
                foreach (FlowResponseDTO responseDto in questionDto.Responses)
                {
                    // This lookup works only because the participant loop above has already run.
                    FlowParticipant participant = session.GetParticipantByInternalId(responseDto.ParticipantInternalId);
                    if (participant == null)
                    {
                        continue;
                    }
                    bool wasNew = false;
                    // The time is turned back from seconds. The answer is added through the
                    // question rather than built directly, so the question's own handling of an
                    // answer applies to it.
                    FlowResponse response = question.AddOrUpdateResponseByStudent(participant, responseDto.Response, TimeSpan.FromSeconds(responseDto.TimeToResponse), true, ref wasNew);
                    response.Comment = responseDto.Comment;
                    response.TeacherComment = responseDto.TeacherComment;
                    // These fields are set after the add, so the values from the file replace
                    // whatever the add gave them.
                    response.TeacherValue = responseDto.TeacherValue;
                    response.CorrectResponseByTeacher = responseDto.CorrectResponseByTeacher;
                    // Unreadable date text gives DateTime.MinValue.
                    response.ResponseDate = FlowTestDefinitionTranslator.ParseDate(responseDto.ResponseDate);
                    response.ConstructedResponse = responseDto.ConstructedResponse;
                }
            }
            return session;
        }
    }
}
