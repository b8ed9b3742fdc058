/*
 * Declares a Clone contract in this namespace, separate from System.ICloneable.
 */
using System;

namespace garviNo.Cornerstone.Utility
{
    public interface ICloneable
    {
        object Clone();
    }
}
