/*
 * Adds a subclass to its base class's discriminated hierarchy, so rows tagged ConstructedResponse
 * also carry an annotation metadata guid and a full image id.
 */
namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
	using garviNo.Cornerstone.Domain.Entities;

	using FluentNHibernate.Mapping;

	public class TeachingSessionConstructedResponseMap : SubclassMap<TeachingSessionConstructedResponse>
	{
		public TeachingSessionConstructedResponseMap()
		{
			this.DiscriminatorValue("ConstructedResponse");
			this.Map(x => x.AnnotationMetaDataGuid);
			this.Map(x => x.FullImageId);
		}
	}
}
