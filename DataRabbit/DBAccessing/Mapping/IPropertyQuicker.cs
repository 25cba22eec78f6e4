namespace DataRabbit.DBAccessing.Mapping
{
    /// <summary>
    /// A mapping that also reads, writes and creates entities by property name (ReflectionORMapping);
    /// nothing calls it through this interface.
    /// </summary>
    public interface IPropertyQuicker<TEntity>
    {
    }
}
