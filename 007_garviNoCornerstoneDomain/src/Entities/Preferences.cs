/*
 * Holds preference settings as an entity, with each setter passing the new value and the
 * property's name to the inherited SetProperty. It also picks the next free sticker id for a
 * course's students. A static schema-generation step, marked with order 27, creates and saves the
 * first preferences record through the preferences repository resolved from the application
 * container.
 */
using DomainLibrary = garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Configuration;

namespace garviNo.Cornerstone.Domain.Entities
{
    public class Preferences : Entity, IPreferences
    {
        #region private data members

        private JoinStyle joinStyle;
        private int startingStickerId;
        private bool showCorrectIncorrectOnHandset;
        private int remoteVideoQualityLevel;
        private bool promptTeacherOnStudentRejoin;
        #endregion

        #region constructors

        public Preferences()
        {
            // Only the join style gets an explicit default, so StartingStickerId stays 0 until it
            // is set, unlike the record seeded by CreatePreferences, which uses 1.
            joinStyle = Domain.JoinStyle.StickerId;
        }

        #endregion

        #region public members
        public virtual bool PromptTeacherOnStudentRejoin
        {
            get
            {
                return promptTeacherOnStudentRejoin;
            }
            set
            {
                SetProperty("PromptTeacherOnStudentRejoin", ref promptTeacherOnStudentRejoin, value);
            }
        }
        public virtual JoinStyle JoinStyle
        {
            get
            {
                return joinStyle;
            }
            set
            {
                SetProperty("JoinStyle", ref joinStyle, value);
            }
        }
        public virtual int StartingStickerId
        {
            get
            {
                return startingStickerId;
            }
            set
            {
                SetProperty("StartingStickerId", ref startingStickerId, value);
            }
        }
        /// <summary>
        /// Whether to display to remote user when they get the answer correct or incorrect.
        /// </summary>
        public virtual bool ShowCorrectIncorrectOnHandset
        {
            get { return showCorrectIncorrectOnHandset; }
            set { SetProperty("ShowCorrectIncorrectOnHandset", ref showCorrectIncorrectOnHandset, value); }
        }

        /// <summary>
        /// Quality setting for remote video streamed into the local application. 
        /// Higher setting will result in better quality but also use more upload 
        /// and download bandwidth. 
        /// </summary>
        public virtual int RemoteVideoQualityLevel
        {
            get { return remoteVideoQualityLevel; }
            set { SetProperty("RemoteVideoQualityLevel", ref remoteVideoQualityLevel, value); }
        }
        #endregion

        #region public helper methods

        /// <summary>
        /// Get the next sticker id that isn't already used.
        /// </summary>
        /// <returns></returns>
        public virtual int GetNextStickerIdForCourse(ICourse course)
        {
            // The search starts at StartingStickerId, scans every student for that StickerId and
            // moves up by one on each hit, wrapping from 101 back to 1. It stops at the first id
            // no student holds. For example, with start 99 and students holding 99 and 100, it
            // tries 99, then 100, then wraps and returns 1 if that id is free.
            bool loop = true;
            bool found = false;
            int currentUsedStickerId = StartingStickerId;

            // An empty course skips the search and returns the starting id unchanged.
            if (course.Students.Count == 0)
            {
                loop = false;
            }

            while (loop)
            {
                foreach (var item in course.Students)
                {
                    if (item.StickerId == currentUsedStickerId)
                    {
                        found = true;
                        break;
                    }
                }

                if (found)
                {
                    currentUsedStickerId++;
                    found = false;

                    // Ids above 100 wrap to 1, so once the search has stepped past the start it
                    // only lands on ids from 1 to 100.
                    if (currentUsedStickerId > 100)
                    {
                        currentUsedStickerId = 1;
                    }

                    // Coming back around to the starting id means every id was checked and none
                    // was free. The loop then ends and returns the starting id, even though a
                    // student already holds it.
                    if (currentUsedStickerId == StartingStickerId)
                    {
                        loop = false;
                    }
                }
                else
                {
                    loop = false;
                }
            }
            return currentUsedStickerId;
        }

        #endregion

        #region schema generation

        [DomainLibrary.SchemaGenerationMethod(Order = 27)]
        public static void CreatePreferences(DomainLibrary.IPersistenceSession session)
        {
            // The repository is resolved again for the save, and the record gets sticker ids
            // counting from 1 and the StickerId join style.
            IPreferences newPreference = ApplicationContainer.Instance.ResolveConcrete<IPreferencesRepository>().Create();
            newPreference.StartingStickerId = 1;
            newPreference.JoinStyle = JoinStyle.StickerId;
            ApplicationContainer.Instance.ResolveConcrete<IPreferencesRepository>().Save(newPreference);
        }

        #endregion
    }
}
