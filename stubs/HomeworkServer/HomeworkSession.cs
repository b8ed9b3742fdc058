// Part of the stand-in for the homework web server: the homework as Flow downloads it, a Flow
// session (the XML of 015 FlowSessionDTO) holding the test's questions as the TestBuilder uploaded
// them, the students who handed the homework in, and their answers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace HomeworkServer
{
    public static class HomeworkSession
    {
        public static XDocument Build(string homeworkId, XElement homework, XElement test, List<XElement> submissions)
        {
            List<XElement> questions = test.Element("QuestionDefinitions") == null ? new List<XElement>() : test.Element("QuestionDefinitions").Elements("Question").ToList();
            XElement participants = new XElement("Participants");
            for (int i = 0; i < submissions.Count; i++)
            {
                XElement s = submissions[i];
                participants.Add(new XElement("FlowParticipantDTO",
                    new XElement("InternalId", i + 1),
                    new XElement("IsAnonymous", "true"),
                    new XElement("IsVisible", "true"),
                    new XElement("StudentId", (string)s.Attribute("studentId")),
                    new XElement("FirstName", (string)s.Attribute("firstName")),
                    new XElement("LastName", (string)s.Attribute("lastName")),
                    new XElement("DeviceId", (string)s.Attribute("studentId")),
                    new XElement("DeviceType", "Other")));
            }
            XElement sessionQuestions = new XElement("Questions");
            for (int q = 0; q < questions.Count; q++)
            {
                XElement responses = new XElement("Responses");
                for (int i = 0; i < submissions.Count; i++)
                {
                    string answer = submissions[i].Elements("Answer").Select(a => a.Value).ElementAtOrDefault(q);
                    if (!string.IsNullOrEmpty(answer))
                    {
                        responses.Add(new XElement("FlowResponseDTO",
                            new XElement("ParticipantInternalId", i + 1),
                            new XElement("Response", answer),
                            new XElement("ResponseDate", (string)submissions[i].Attribute("time"))));
                    }
                }
                sessionQuestions.Add(new XElement("FlowSessionQuestionDTO",
                    new XElement("QuestionNumber", q + 1),
                    new XElement("QuestionSource", "Test"),
                    new XElement("TestId", (string)test.Element("TestId")),
                    new XElement("QuestionDefinition", questions[q].Elements()),
                    responses));
            }
            return new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement("FlowSessionDTO",
                new XElement("SessionId", homeworkId),
                new XElement("SessionName", (string)test.Element("Title")),
                new XElement("SessionDescription", (string)homework.Element("Description")),
                new XElement("CreatedTime", DateTime.UtcNow.ToString("o")),
                participants,
                sessionQuestions));
        }
    }
}
