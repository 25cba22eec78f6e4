namespace DataRabbit.Application.Cache
{
    /// <summary>
    /// 可以缓存服务端的实体中用到的缓存项
    /// </summary>
    /// <typeparam name="TPKey"></typeparam>
    public interface ICachedEntity<TPKey>
    {
        /// <summary>
        /// Must return a value usable as a dictionary key, and unique within the cached table.
        /// </summary>
        TPKey GetID();
    }
}
