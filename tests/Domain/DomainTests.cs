using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Cryptography;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Log4NetWrapper;
using garviNo.Cornerstone.Utility;
using Xunit;

namespace Tests.Domain
{
    public class DomainTests
    {
        public DomainTests()
        {
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(ILogManager), typeof(LogManagerWrapper));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IHasher), typeof(Hasher));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IPersistenceSessionManager), typeof(MemorySessionManager));
        }

        [Fact]
        public void CourseWithoutNameIsRejectedWithTheRuleMessageFromDomainStrings()
        {
            var course = new Course { Name = "" };

            List<string> errors;
            Assert.False(course.CanSave(out errors));
            Assert.Contains("Please enter a Course Name", errors);
            Assert.Equal(DomainStrings.CourseEntityValidationRuleNameRequired, errors[0]);

            Entity.BeginValidationMode(DataEntryMode.Off);
            try
            {
                Assert.True(course.CanSave(out errors));
            }
            finally
            {
                Entity.EndValidationMode();
            }
            Assert.False(course.CanSave(out errors));

            var fresh = new Course();
            fresh.AddError("EndDate", DomainStrings.CourseEntityValidationRuleEndDateCannotBeBeforeStartDate);
            Assert.Equal(DomainStrings.CourseEntityValidationRuleEndDateCannotBeBeforeStartDate, fresh["EndDate"]);

            var privilege = new Privilege { Name = "ReadStudent" };
            Assert.True(privilege.IsValid);
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, privilege);
                stream.Position = 0;
                privilege = (Privilege)new BinaryFormatter().Deserialize(stream);
            }
            Assert.True(privilege.IsValid);
            Assert.Null(privilege["Name"]);
        }

        [Fact]
        public void QuestionCopyOnTheClientKeepsTheStandardId()
        {
            ApplicationContainer c = ApplicationContainer.Instance;
            c.RegisterTypeAsSingleton(typeof(IQuestionRepository), typeof(QuestionMemoryRepository));
            IQuestion question = c.ResolveConcrete<IQuestionRepository>().Create();
            question.Stem = "2 + 2 = ?";
            question.StandardId = System.Guid.NewGuid();

            // On the client the standard is not loaded, so the question's Standard is null.
            c.IsClient = true;
            IQuestion copy;
            try
            {
                copy = question.CreateCopy();
            }
            finally
            {
                c.IsClient = false;
            }
            Assert.Equal(question.Stem, copy.Stem);
            Assert.Equal(question.StandardId, copy.StandardId);
        }

        [Fact]
        public void UserTakesOnlyHashedPasswordsAndTheHashChecksOut()
        {
            var hasher = ApplicationContainer.Instance.ResolveConcrete<IHasher>();
            var user = new User { Username = "teacher1", Role = new Role { Name = "Instructor" } };

            user.PasswordHash = "secret1";
            Assert.False(user.Validate());
            Assert.StartsWith("PasswordHash must be the hashed value", user["PasswordHash"]);

            user.PasswordHash = hasher.HashPassword("secret1");
            Assert.True(user.Validate());
            Assert.True(hasher.CheckPassword("secret1", user.PasswordHash));
            Assert.False(hasher.CheckPassword("secret2", user.PasswordHash));
        }
    }
}
