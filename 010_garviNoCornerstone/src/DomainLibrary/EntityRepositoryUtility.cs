/*
 * Base for per-entity helpers that pair a translator of type T with a repository of type R. Both
 * are resolved from the application container when a subclass is constructed, and subclasses
 * decide how unique entities and DTO values are produced.
 */
using System;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Services.ServiceModel;

namespace garviNo.Cornerstone.DomainLibrary
{
	public abstract class EntityRepositoryUtility<E, D, R, T> : IEntityRepositoryUtility<E, D> 
		where E : IEntity
		where D : IDTO, new()
		where R : IRepository<E>
		where T : IEntityTranslator<E, D>
	{
		private IEntityTranslator<E, D> translator;
		protected IRepository<E> repository;

		public abstract E CreateUniqueEntity(Boolean save);
		public abstract void SetNextUniqueValues(D dto);


		public EntityRepositoryUtility()
		{
			translator = ApplicationContainer.Instance.ResolveConcrete<T>();
			repository = ApplicationContainer.Instance.ResolveConcrete<R>();
		}

		public IEntityTranslator<E, D> Translator
		{
			get { return translator; }
		}

		public IRepository<E> Repository
		{
			get { return repository; }
		}

		/// <summary>
		/// Creates a unique entity without saving it by passing false to the abstract overload.
		/// </summary>
		public E CreateUniqueEntity()
		{
			return CreateUniqueEntity(false);
		}
	}
}
