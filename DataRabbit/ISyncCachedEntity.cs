using System;

namespace DataRabbit
{
    /// <summary>
    /// An entity held by a SyncEntityCache (either set): keyed by GetID and handed out as clones.
    /// </summary>
    public interface ISyncCachedEntity<TPKey> : ICloneable
    {
        TPKey GetID();
    }
}
