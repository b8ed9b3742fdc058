/*
 * Declares a memberless marker attribute that may only be applied to assemblies, as in [assembly:
 * TestBuilderEntityAssembly].
 */
using System;

namespace garviNo.TestBuilder.DomainLibrary
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class TestBuilderEntityAssembly : Attribute
    {
    }
}
