/*
 * Names the scalar value kinds: string, integer, single, double and Guid.
 */
using System;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Saving
{
    internal enum ScalarType
    {
        String,
        Integer,
        Single,
        Double,
        Guid
    }
}
