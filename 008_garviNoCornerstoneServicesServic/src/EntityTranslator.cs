using System;
using System.Collections.Generic;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    /// <summary>
    /// Base for all translators: T is the entity, U its repository and V the DTO. Subclasses
    /// override AssignValuesFromEntity and AssignValuesToEntity and call the base versions first.
    /// </summary>
    public abstract class EntityTranslator<T, U, V> : IEntityTranslator<T, V> where T : class, IEntity where U : IRepository<T> where V : IDTO, new()
    {
        #region Private Members
        private U entityRepository;
        private object lockObject = new object(); 
        #endregion

        #region Protected Members
        protected EntityTranslator()
        {
            // Modified time is carried only on the client side. Created time stays off unless a
            // subclass sets ShouldIncludeCreatedTime.
            ShouldIncludeModifiedTime = ApplicationContainer.Instance.IsClient;
        }
        #endregion

        #region Properties
        protected U Repository
        {
            get
            {
                // The repository is resolved lazily, once per translator, under a lock so
                // concurrent callers share a single instance.
                lock (lockObject)
                {
                    if (entityRepository == null)
                        entityRepository = ApplicationContainer.Instance.ResolveConcrete<U>();
                    return entityRepository;
                }
            }
        }
        #endregion

        #region Methods (Public)

        /// <summary>
        /// Returns no match by default, so a new DTO always creates a new entity unless a subclass
        /// can find a local one.
        /// </summary>
        public virtual Guid FindLocalIdentity(V dto)
        {
            return Guid.Empty;
        }

        /// <summary>
        /// A null entity still yields a default DTO rather than null.
        /// </summary>
        public virtual V StoreEntity(T entity)
        {
            V dto;
            CreateDTO(out dto);
            if (entity != null)
            {
                AssignValuesFromEntity(entity, dto);
            }
            return dto;
        }
        #endregion

        protected virtual void CreateDTO(out V dto)
        {
            dto = new V();
        }

        /// <summary>
        /// A non-empty Id means the DTO updates an existing entity. If that entity is missing, it
        /// is recreated with the same id when PreserveIds is on; otherwise an exception is thrown.
        /// An empty Id means a new entity is created.
        /// </summary>
        public virtual T RestoreEntity(V dto)
        {

            T entity = null;
            Guid entityId = dto.Id;

            // This is an item that already exists, we need to edit the existing copy

            if (!entityId.Equals(Guid.Empty))
            {
                //look to see if we can find the entity locally, that would indicate that we are performing an update
                entity = Repository.GetById(dto.Id);


                //didn't find an entity, but received an id, that should not happen unless we created a ghost of that entity, in that case, we need to save it again
                if (entity == null)
                {
                    if (PreserveIds)
                    {
                        entity = Repository.Create();
                        Entity.SetPredeterminedId(entity, dto.Id);
                        AssignValuesToEntity(dto, entity);
                        Repository.Save(entity);
                    }
                    else
                    {
                        // Ghost detected!  Gotta panic
                        throw new InvalidOperationException("One of the objects that you are attempting to edit has been deleted or removed, possibly by another Cornerstone user. You may want to reload data before continuing to make changes.");
                    }

                }
                else
                {
                    if (!dto.IsReferenceOnly) // if its not reference only, then we should assign it, we don't need to perform processing if it is only a reference
                    {
                        AssignValuesToEntity(dto, entity);
                    }
                }
            }
            else // this is a new item we need to create a new entity
            {
                //one scenario when this would happen would be when we are syncing and the target entity hasn't been created on the client yet
                if (IsUpdatingFromExternalSystem)
                {
                    Guid existingId = FindLocalIdentity(dto);

                    if (existingId != Guid.Empty)
                    {
                        //assign the found id and try to restore it again
                        dto.Id = existingId;
                        // Recurses with the matched id, so the update path runs; the found id is
                        // written back into the caller's DTO.
                        return RestoreEntity(dto);
                    }
                }
                entity = Repository.Create();
                AssignValuesToEntity(dto, entity);

                // dto.Id is always empty at this point, so new entities are saved only during an
                // external sync. Otherwise saving is left to the caller.
                if (IsUpdatingFromExternalSystem && dto.Id == Guid.Empty)
                {
                    Repository.Save(entity);
                }
            }

            return entity;
        }

        #region Properties (Protected)

        protected virtual void AssignValuesFromEntity(T entity, V dto)
        {
            dto.Id = entity.Id;

            if (ShouldIncludeCreatedTime)
            {
                dto.CreatedTime = entity.CreatedTime;
            }


            if (ShouldIncludeModifiedTime)
            {
                dto.ModifiedTime = entity.ModifiedTime;
            }
        }

        protected virtual void AssignValuesToEntity(V dto, T entity)
        {
            // With PreserveIds on, the id is set through SetPredeterminedId instead, so it is not
            // overwritten here.
            if (dto.Id != Guid.Empty && !PreserveIds)
            {
                entity.Id = dto.Id;
            }

            if (ShouldIncludeCreatedTime)
            {
                entity.CreatedTime = dto.CreatedTime;
            }

            if (ShouldIncludeModifiedTime)
            {
                entity.ModifiedTime = dto.ModifiedTime;
            }
        }

        protected virtual Boolean ShouldIncludeCreatedTime { get; set; }
        
        public virtual Boolean ShouldIncludeModifiedTime { get; set; }

        /// <summary>
        /// Stored in ContextDataManager rather than on the instance, so it is shared by every
        /// translator that sees the same context.
        /// </summary>
        public virtual Boolean PreserveIds
        {
            get
            {
                return ContextDataManager.Get(ContextDataManager.ContextDataName.IsPreservingIds) != null;
            }
            set
            {
                if (value)
                    ContextDataManager.Put(ContextDataManager.ContextDataName.IsPreservingIds, new Object());
                else
                    ContextDataManager.Put(ContextDataManager.ContextDataName.IsPreservingIds, null);
            }
        }

        /// <summary>
        /// Also held in context data: when true, new DTOs are matched by FindLocalIdentity and
        /// saved straight away, and course students are not removed.
        /// </summary>
        public virtual Boolean IsUpdatingFromExternalSystem
        {
            get
            {
                return ContextDataManager.Get(ContextDataManager.ContextDataName.IsUpdatingFromExternalSource) != null;
            }
            set
            {
                if (value)
                    ContextDataManager.Put(ContextDataManager.ContextDataName.IsUpdatingFromExternalSource, new Object());
                else
                    ContextDataManager.Put(ContextDataManager.ContextDataName.IsUpdatingFromExternalSource, null);
            }
        }
        #endregion
    }
}
