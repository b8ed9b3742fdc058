/*
 * Empty marker attribute whose AttributeUsage allows it only on assemblies.
 */
using System;

namespace garviNo.Flow.DomainLibrary
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class FlowEntityAssembly : Attribute 
    {
    }
}
