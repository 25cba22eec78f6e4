/*
 * Contract for an ID-keyed read cache: the factory it loads through is injected, and entities are
 * read singly by ID or as a whole list.
 */
using System.Collections.Generic;
using ESBasic.Collections;
using ESBasic.ObjectManagement.Cache;

namespace DataRabbit.Application.Cache
{
    public interface IEntityCache<TPKey, TEntity> :ICache
        where TEntity:class, ICachedEntity<TPKey>
    {        
        TransactionScopeFactory TransactionScopeFactory{set;}

        TEntity GetEntity(TPKey entityID);
        
        IList<TEntity> GetEntityList();            
    }
}
