/*
 * Holds the descriptive fields of a standard record as a change-notifying entity, with every
 * setter routed through SetProperty under its own property name. Identity depends only on ABId
 * together with Level: two instances with the same pair are equal and hash alike even when every
 * other field differs, and this decides how they behave in sets and dictionaries.
 */
using System.ComponentModel;

using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Configuration;

namespace garviNo.Cornerstone.Domain.Entities
{
	#region IStandard implementation
	public class Standard : Entity, IStandard
	{
		#region fields
		private uint simpleId;
		private bool isOfInterest;
        private bool isStandard;
		private bool isActive;
		private string nodeLabel;
		private string state;
		private string document;
		private string subject;
		private string year;
		private string grade;
		private int level;
		private string label;
		private string number;
		private string title;
		private string description;
		private string abId;
        private string levelParentId;

        #endregion

        #region constructor
        /// <summary>
        /// Sets nothing, so strings start null, Level starts at 0 and flags start false; two fresh
        /// instances therefore compare equal, since null equals null and 0 equals 0.
        /// </summary>
        public Standard()
        {
		}
        #endregion

        #region IStandard implementation

        /// <summary>
        /// The name given to SetProperty must match the property name; if one is renamed without
        /// the other, notifications go out under the old name.
        /// </summary>
        public virtual uint SimpleId
		{
			get
			{
				return simpleId;
			}
			set
			{
				this.SetProperty("SimpleId", ref simpleId, value);
			}
		}

		public virtual bool IsOfInterest
		{
			get
			{
				return isOfInterest;
			}
			set
			{
				this.SetProperty("IsOfInterest", ref isOfInterest, value);
			}
		}

		public virtual bool IsActive
		{
			get
			{
				return isActive;
			}
			set
			{
				this.SetProperty("IsActive", ref isActive, value);
			}
		}

        public virtual string NodeLabel
        {
            get
            {
                return nodeLabel;
            }
            set
            {
                this.SetProperty("NodeLabel", ref nodeLabel, value);
            }
        }

		public virtual bool IsStandard
		{
			get
			{
				return isStandard;
			}
			set
			{
				this.SetProperty("IsStandard", ref isStandard, value);
			}
		}

		public virtual string State
		{
			get
			{
				return state;
			}
			set
			{
				this.SetProperty("State", ref state, value);
			}
		}

		public virtual string Document
		{
			get
			{
				return document;
			}
			set
			{
				this.SetProperty("Document", ref document, value);
			}
		}

		public virtual string Subject
		{
			get
			{
				return subject;
			}
			set
			{
				this.SetProperty("Subject", ref subject, value);
			}
		}

		public virtual string Year
		{
			get
			{
				return year;
			}
			set
			{
				this.SetProperty("Year", ref year, value);
			}
		}

		public virtual string Grade
		{
			get
			{
				return grade;
			}
			set
			{
				this.SetProperty("Grade", ref grade, value);
			}
		}

		public virtual int Level
		{
			get
			{
				return level;
			}
			set
			{
				this.SetProperty("Level", ref level, value);
			}
		}

        public virtual string Label
        {
            get
            {
                return label;
            }
            set
            {
                this.SetProperty("Label", ref label, value);
            }
        }

        public virtual string Number
        {
            get
            {
                return number;
            }
            set
            {
                this.SetProperty("Number", ref number, value);
            }
        }

        public virtual string Title
		{
			get
			{
				return title;
			}
			set
			{
				this.SetProperty("Title", ref title, value);
			}
		}

		public virtual string Description
		{
			get
			{
				return description;
			}
			set
			{
				this.SetProperty("Description", ref description, value);
			}
		}

		public virtual string ABId
		{
			get
			{
				return abId;
			}
			set
			{
				this.SetProperty("ABId", ref abId, value);
			}
		}

        public virtual string LevelParentId
        {
            get
            {
                return levelParentId;
            }
            set
            {
                this.SetProperty("LevelParentId", ref levelParentId, value);
            }
        }

        /// <summary>
        /// Hashes the concatenation of ABId and Level: ABId "X1" with Level 2 hashes "X12", as does
        /// ABId "X" with Level 12, and Equals still tells these apart. A null ABId concatenates as
        /// empty, so null with Level 3 hashes "3". ABId and Level must not change while the object
        /// is a key in a hashed collection, or lookups will miss it.
        /// </summary>
        public override int GetHashCode()
		{
			return (ABId + level).GetHashCode();
		}

		public override bool Equals(object obj)
		{
			// Only Standard instances, including subclasses, can be equal; null and other types
			// return false. ABId is compared with ordinal, case-sensitive string equality.
			Standard compObj = obj as Standard;
			if (compObj != null)
			{
				return (ABId == compObj.ABId && Level == compObj.Level);
			}
			return false;
		}
		#endregion
	}
	#endregion
}
