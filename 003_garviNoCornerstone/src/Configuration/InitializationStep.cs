/*
 * Names the stages reported to IPlatformHost.HandleInitializationStepComplete.
 */
namespace garviNo.Cornerstone.Configuration
{
	public enum InitializationStep
	{
		AnnotationReady,
		AllComplete
	}
}
