/*
 * Contract for a factory that reports the type name it builds and creates a PersistableObject for
 * a given Guid.
 */
using System;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Saving
{
    internal interface ICreator
    {
        string TypeName { get;}

        PersistableObject Create(Guid id);
    }
}
