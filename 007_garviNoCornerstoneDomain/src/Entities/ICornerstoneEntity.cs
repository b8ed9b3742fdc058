using System;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface ICornerstoneEntity : IEntity
    {
        /// <summary>
        /// Creates a new instance of the same type as this instance of all properties but a new id value.
        /// </summary>
        /// <param name="newId"></param>
        /// <returns></returns>
        ICornerstoneEntity ShallowClone(Guid newId);

        /// <summary>
        /// Both return an int result of copying values from the source; what that count means
        /// depends on the implementation.
        /// </summary>
        int Update(ICornerstoneEntity source);
        int Merge(ICornerstoneEntity source);
    }
}
