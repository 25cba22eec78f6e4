namespace ESBasic
{
    /// <summary>
    /// 以一个数据行为参数的回调，例如分页窗体中被点击的行。
    /// </summary>
    public delegate void CbDataRow(System.Data.DataRow row);
}
