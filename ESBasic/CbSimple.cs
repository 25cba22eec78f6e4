namespace ESBasic
{
    /// <summary>
    /// 无参数、无返回值的回调，例如缓存刷新完成的通知。
    /// </summary>
    public delegate void CbSimple();
}
