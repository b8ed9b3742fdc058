/*
 * Gives each entity a lock object, a numeric InstanceId, the CollectDeltas switch and a
 * PropertyChanged event. GetDeltaEntity and GetEntityType throw NotImplementedException unless a
 * derived class overrides them.
 */
using System;
using System.ComponentModel;
namespace PufferFish.Core.DataModel.Entities
{

    /// <summary>
    /// Base class for all Mobile Entities.
    /// </summary>
    public class MobileEntityBase : IMobileEntityBase, INotifyPropertyChanged
    {
        /// <summary>
        /// ClassroomEntity locks on this object around each of its field reads and writes.
        /// </summary>
        protected Object syncMutex = new Object();

        private static UInt64 totalInstanceCount = 0;

        /// <summary>
        /// Create an instance of the MobileEntityBase.
        /// </summary>
        public MobileEntityBase()
        {
            // Increment the total instance count.
            if (totalInstanceCount == UInt64.MaxValue)
            {
                // At UInt64.MaxValue the counter resets to 0 before the increment, so the next id
                // is 1 and this constructor never hands out 0.
                totalInstanceCount = 0;
            }

            totalInstanceCount++;

            InstanceId = totalInstanceCount;
        }

        /// <summary>
        /// Takes the id as given and leaves the counter untouched, so several objects can share one
        /// id.
        /// </summary>
        public MobileEntityBase(UInt64 instanceId)
        {
            InstanceId = instanceId;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region IMobileEntityBase Members

        public UInt64 InstanceId
        { get; set; }

        public bool CollectDeltas
        { get; set; }
        #endregion

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public virtual MobileEntityBase GetDeltaEntity()
        {
            throw new NotImplementedException("GetEntityType not overridden.");
        }

        public virtual MobileEntityType GetEntityType()
        {
            throw new NotImplementedException("GetEntityType not overridden.");
        }
    }
}
