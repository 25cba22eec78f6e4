namespace DataRabbit
{
    /// <summary>
    /// An entity whose table has a single-column primary key.
    /// </summary>
    public interface IEntity<TPKey>
    {
        TPKey GetPKeyValue();
    }
}
