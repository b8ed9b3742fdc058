/*
 * Carries a privilege and its nested children and dependencies across the service boundary, along
 * with a helper that sorts the children by name. Every member is marked required in the data
 * contract, so a message that leaves one out fails to deserialize.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class PrivilegeDTO : CornerstoneDTO, IDTO
    {
        public PrivilegeDTO()
        {
            Name = string.Empty;
            DisplayName = string.Empty;
            // Both lists start empty rather than null, so SortChildrenByName can run on a fresh
            // instance without a null check.
            Children = new List<PrivilegeDTO>();
            Dependencies = new List<PrivilegeDTO>();
        }

        [DataMember(IsRequired = true)]
        public string Name { get; set; }

        [DataMember(IsRequired = true)]
        public List<PrivilegeDTO> Children { get; set; }

        [DataMember(IsRequired = true)]
        public List<PrivilegeDTO> Dependencies { get; set; }

        [DataMember(IsRequired = true)]
        public string DisplayName { get; set; }

        public void SortChildrenByName()
        {
            this.Children.Sort(ComparePrivilegesByName);
        }

        /// <summary>
        /// Null entries sort before non-null ones, and two nulls compare as equal. Non-null entries
        /// are ordered by string.CompareTo on Name, which uses the current culture. A non-null
        /// entry whose Name is null throws when compared with another non-null entry.
        /// </summary>
        static int ComparePrivilegesByName(PrivilegeDTO x, PrivilegeDTO y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }

            if (y == null)
            {
                return 1;
            }

            int retVal = x.Name.CompareTo(y.Name);
            if (retVal != 0)
            {
                return retVal;
            }

            return x.Name.CompareTo(y.Name);
        }
    }
}
