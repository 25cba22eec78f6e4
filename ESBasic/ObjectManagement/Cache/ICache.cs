namespace ESBasic.ObjectManagement.Cache
{
    /// <summary>
    /// 可初始化、可刷新的缓存。
    /// </summary>
    public interface ICache
    {
        /// <summary>
        /// 初始化（首次载入数据）。
        /// </summary>
        void Initialize();

        /// <summary>
        /// 重新载入数据。
        /// </summary>
        void Refresh();
    }
}
