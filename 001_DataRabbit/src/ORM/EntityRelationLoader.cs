using System;
using System.Data;
using DataRabbit.DBAccessing.Core;

namespace DataRabbit.DBAccessing.ORM
{
    /// <summary>
    /// Loads the parents and children of an entity along the schema's foreign keys.
    /// </summary>
    public class EntityRelationLoader : BaseTransactionAccesser, IEntityRelationLoader
    {
        public EntityRelationLoader(IDataAccesser accesser, IDbTransaction trans) : base(trans) { throw new NotImplementedException(); }
        public void LoadChildren(object entity) { throw new NotImplementedException(); }
        public void LoadParents(object entity) { throw new NotImplementedException(); }
        public void LoadFamily(object entity) { throw new NotImplementedException(); }
        public void LoadOffspring(object entity) { throw new NotImplementedException(); }
    }
}
