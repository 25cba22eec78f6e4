namespace DataRabbit.DBAccessing.Mapping
{
    /// <summary>
    /// Reads, writes and creates entities without knowing their type at compile time.
    /// </summary>
    public interface IPropertyQuicker<TEntity>
    {
        object GetPropertyValue(TEntity entity, string propertyName);
        void SetPropertyValue(TEntity entity, string propertyName, object propertyValue);
        TEntity NewEntity();
    }
}
