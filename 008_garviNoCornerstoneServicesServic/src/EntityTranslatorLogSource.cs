/*
 * Declares an empty class with no members, so it carries no state and no behavior of its own.
 */
using System.Collections.Generic;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class EntityTranslatorLogSource
    {
    }
}
