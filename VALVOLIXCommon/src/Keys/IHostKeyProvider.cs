/*
 * Declares lookup of a host's key string by Guid, with a needCrypt flag.
 */
using System;

namespace VALVOLIX.Common.Keys
{
    public interface IHostKeyProvider
    {
        string GetById(Guid id, bool needCrypt);
    }
}
