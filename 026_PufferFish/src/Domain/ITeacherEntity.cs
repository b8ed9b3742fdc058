/*
 * Declares a teacher's nullable ID and name, without extending IMobileEntityBase.
 */
using System;
using PufferFish.Core.DataModel.Entities;

namespace PufferFish.Domain {
    public interface ITeacherEntity {
       Guid? TeacherId {
           get;
           set;
       }
       String TeacherName {
           get;
           set;
       }
    }
}
