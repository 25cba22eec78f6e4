/*
 * Declares a paging display that is initialized with a title, an IPagerManager and column aliases,
 * and exposes a RowClicked event.
 */
using System.Windows.Forms;


using DataRabbit.DBAccessing.Relation;

namespace DataRabbit.Widget
{
    /// <summary>
    /// 展示分页信息的窗体
    /// </summary>
    public interface IPagination 
    {
        void Initialize(string title, IPagerManager pager, string[] alias);
        void Reset();
        event ESBasic.CbDataRow RowClicked;
    }
}
