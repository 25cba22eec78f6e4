namespace DataRabbit.DBAccessing.ORM
{
    /// <summary>
    /// The aggregate function of IOrmAccesser.GetAggregateValue.
    /// </summary>
    public enum AggregateQueryType
    {
        Max,
        Count
    }
}
