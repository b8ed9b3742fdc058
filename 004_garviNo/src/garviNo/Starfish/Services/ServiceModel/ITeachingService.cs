/*
 * Declares the teaching service contract: favorite pages, live and self-paced teaching sessions,
 * standards tree browsing, answer keys, and adding questions, students and responses to a session.
 * Questions come singly, from an answer key or from ExamView content; students come from a course
 * or from anonymous joins.
 */
using System;
using System.Collections.Generic;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Desktop.SRS;

namespace garviNo.Starfish.Services.ServiceModel
{
	public interface ITeachingService
    {
        #region FavoritePage

        /// <summary>
        /// Looks a favorite up by its position in the sequence rather than by id.
        /// </summary>
        IFavorite GetFavoriteBySequenceOrder(int sequenceOrder);

        FavoritePageListServiceResult GetFavoritePages();

        FavoriteDTO GetFavoriteById(Guid favoriteId);

        List<FavoritePageDTO> MoveFavoriteToNewPage(Guid favoriteId, Guid newPageId);

        #endregion

        #region TeachingSession

        TeachingSessionListServiceResult GetCurrentTeachingSession();

        /// <summary>
        /// Starting a session, like fetching the current one, returns a list result rather than a
        /// single session.
        /// </summary>
        TeachingSessionListServiceResult StartTeachingSession( string sessionName );

        bool EndTeachingSession();

        /// <summary>
        /// A self-paced session is tied to an answer key id and has its own end method returning a
        /// bool.
        /// </summary>
        TeachingSessionListServiceResult StartSelfPacedSession( Guid answerKeyId, string sessionName );

        bool EndSelfPacedSession();
        
        TeachingSessionListServiceResult UpdateTeachingSession(Guid authId, TeachingSessionDTO dto);

        #endregion


        #region StandardTree

        /// <summary>
        /// Children are selected by both tree level and parent standard id.
        /// </summary>
        IEnumerable<IStandard> GetChildNodes( int treeLevel , Guid standardId );

        #endregion

        #region AnswerKey
        
        IAnswerKey GetAnswerKeyById(Guid answerKeyById);

        #endregion

        #region SesionQuestion
        
        /// <summary>
        /// marginOfError is a decimal here, while
        /// ISrsSessionController.UpdateSessionQuestionCorrectAnswer takes it as a string.
        /// </summary>
        ITeachingSessionQuestion AddSessionQuestion(Guid teachingSessionId, QuestionType type, int choiceCount,
            AnswerFormat format, int questionOrder, string description, string answer, decimal marginOfError,
            bool gradeFormat, Guid standardId, QuestionKind kind, string topic, string difficulty, string learningObjective,
            string multiMediaLink);

        List<ITeachingSessionQuestion> AddSessionQuestionsFromAnswerKey(Guid teachingSessionId, Guid answerKeyId);

        List<ITeachingSessionQuestion> AddSessionQuestionsFromExamViewFile( Guid teachingSessionId, ExamViewContent.ExamViewContentContainer examViewContent );

        #endregion

        #region Student

        List<ITeachingSessionStudent> AddSessionStudentsFromCourse(Guid teachingSessionId, Guid courseId);

        #endregion

        #region SessionQuestionResponse

            // Update the current live question response object from the handsets.
        bool UpdateSessionQuestionCorrectAnswer(ITeachingSessionQuestion sessionQuestion, string answer,
            decimal marginOfError, bool gradeFormat);

        List<ITeachingSessionStudent> AddAnonymousSessionStudents(
            Guid teachingSessionId, List<ITeachingSessionStudent> joins );


        /// <summary>
        /// Responses are added or updated together from one list of SessionResponseArgs.
        /// </summary>
        List<ITeachingSessionResponse> AddUpdateSessionResponse(List<SessionResponseArgs> sessionResponseArgs);
        #endregion
    }
}
