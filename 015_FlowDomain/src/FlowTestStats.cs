using System;
using System.Collections.Generic;

namespace FlowDomain
{
    /// <summary>
    /// Running answer counts for one test, keyed by student id and by question id; counts only
    /// grow.
    /// </summary>
    public class FlowTestStats
    {
        private int totalQuestions;
        private int totalAnswers;
        private Dictionary<string, int> studentAnswers;
        private Dictionary<string, int> questionAnswers;
        private int finishedStudents;
        private int finishedQuestions;

        /// <summary>
        /// totalQuestions is the count that marks a student finished; with zero no student is ever
        /// counted finished.
        /// </summary>
        public FlowTestStats(int totalQuestions)
        {
            this.totalQuestions = totalQuestions;
            this.studentAnswers = new Dictionary<String, int>();
            this.questionAnswers = new Dictionary<String, int>();
        }

        /// <summary>
        /// Add student-question answer
        /// </summary>
        /// <param name="questionId">questionId of the answered question</param>
        /// <param name="studentId">studentId of the student who answered the question</param>
        public void addStudentAnswer(String questionId, String studentId)
        {
            //we will add the student total answers
            int value = 0;
            if (studentAnswers.ContainsKey(studentId))
                value = studentAnswers[studentId];
            value++;
            studentAnswers[studentId] = value;

            //then, we check if student answered all the questions
            if (value == totalQuestions)
                finishedStudents++;

            //we add to the total answers
            totalAnswers++;

            //the we will add the question total answers
            value = 0;
            if (questionAnswers.ContainsKey(questionId))
                value = questionAnswers[questionId];
            value++;
            questionAnswers[questionId] = value;
        }

        /// <summary>
        /// Add finished question
        /// </summary>
        public void addFinishedQuestion()
        {
            finishedQuestions++;
        }

        /// <summary>
        /// Get the number of sent answers by student
        /// </summary>
        /// <param name="studentId"></param>
        /// <returns></returns>
        public int getAnswersByStudent(String studentId)
        {
            if (studentAnswers.ContainsKey(studentId))
                return studentAnswers[studentId];
            return 0;
        }

        /// <summary>
        /// Get the number of sent answer to one question
        /// </summary>
        /// <param name="questionId"></param>
        /// <returns></returns>
        public int getAnswersByQuestion(String questionId)
        {
            if (this.questionAnswers.ContainsKey(questionId))
                return this.questionAnswers[questionId];
            return 0;
        }

        /// <summary>
        /// Get the total number of answers
        /// </summary>
        /// <returns></returns>
        public int getTotalAnswers()
        {
            return this.totalAnswers;
        }

        /// <summary>
        /// Get the number of finished questions
        /// </summary>
        /// <returns></returns>
        public int getFinishedQuestions()
        {
            return this.finishedQuestions;
        }

        /// <summary>
        /// Get the number of finished students
        /// </summary>
        /// <returns></returns>
        public int getFinishedStudents()
        {
            return this.finishedStudents;
        }

        /// <summary>
        /// Get the number of questions
        /// </summary>
        /// <returns></returns>
        public int getTotalQuestions()
        {
            return this.totalQuestions;
        }
    }
}
