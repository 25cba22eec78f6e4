/*
 * Pages through a table, and Initialize must be called before anything else. It stores the
 * parameters, resolves the primary key's output alias, counts the matching rows and derives the
 * page count. GetPage then returns a page from an optional fixed-size cache, or builds SQL through
 * the subclass's ConstrutSelectPageStr and runs it on a CommandExcuter that has no transaction.
 * GetFieldString helps subclasses build the select list. Counts are taken once in Initialize, so
 * rows changed later are not reflected in ItemCount or PageCount.
 */
namespace DataRabbit.DBAccessing.Relation
{
    using System.Collections.Generic;
    using System.Data;
    using DataRabbit;
    using DataRabbit.DBAccessing.Core;

    public abstract class BasePagerManager : IPagerManager
    {
        /// <summary>
        /// Null until Initialize runs, so every other member needs Initialize first.
        /// </summary>
        protected PagerParameters pagerParameters=null;
        /// <summary>
        /// Created only when CacherSize is above zero; otherwise it stays null and caching is off.
        /// </summary>
        protected IDictionary<int, DataTable> fixCacher = null;
        protected IDataElementFactory dataElementFactory;
        /// <summary>
        /// Name the primary key has in the result set, used to order outer queries. It is the key's
        /// alias when the key appears in Fields with a non-null alias, and the key itself
        /// otherwise.
        /// </summary>
        protected string pkeyAlias = null;

        int itemCount = 0;
        int pageCount = 0;

        protected ICommandExcuter commandExcuter;

        #region IPagerManager 成员
        public void Initialize(IDataElementFactory factory, PagerParameters paras)
        {
            this.pagerParameters = paras;
            this.dataElementFactory = factory;
            // The null transaction means page queries never join a caller's transaction.
            this.commandExcuter = new CommandExcuter(this.dataElementFactory, null);
            this.pkeyAlias = paras.PKey;

            if(paras.Fields!=null)
            {
                for(int i=0;i<paras.Fields.Length;i++)
                {
                    if(paras.Fields[i]==paras.PKey)
                    {
                        // Example: Fields {"Id","Name"}, FieldAlias {"Key",null} and PKey "Id"
                        // give pkeyAlias "Key". FieldAlias is indexed in step with Fields, so it
                        // must be at least as long.
                        pkeyAlias = (paras.FieldAlias == null || paras.FieldAlias[i] == null) ? paras.PKey : paras.FieldAlias[i];
                        break;
                    }
                }
            }
            //创建缓存容器
            if (paras.CacherSize > 0)
            {
                // The argument is only the initial capacity. The size limit is enforced in
                // CacheObject.
                fixCacher = new Dictionary<int, DataTable>(paras.CacherSize);
            }

            //获取itemCount
            ITableAccesser tableAccesser = new TableAccesser(this.dataElementFactory, this.pagerParameters.Table, null);
            this.itemCount = tableAccesser.GetRecordsCount(paras.WhereStr);

            //计算pageCount
            if (paras.PageSize <= 0)
            {
                // A page size of zero or less makes the whole result a single page.
                this.pageCount = 1;
            }
            else
            {
                // Ceiling division. For example, 25 items with page size 10 give 2, and the
                // remainder 5 raises this to 3. Zero items give zero pages, so GetPage then
                // rejects every index.
                pageCount = this.itemCount / paras.PageSize;
                if (this.itemCount % paras.PageSize > 0)
                {
                    this.pageCount++;
                }
            }

        }

        public DataTable GetPage(int index)
        {
            // An out-of-range index returns null instead of throwing.
            if (index < 0 || index > PageCount - 1)
            {
                return null;
            }
            //从缓存取值
            DataTable tmpPage = GetCachedObject(index);
            if (tmpPage == null)
            {
                //根据page大小得到选择命令
                string sql = this.ConstrutSelectPageStr(index);
                //从数据库取值
                tmpPage = this.commandExcuter.DoQuery(sql).Tables[0];


                //将data缓存
                this.CacheObject(index, tmpPage);
            }
            return tmpPage;
        }

        /// <summary>
        /// 前台程序要根据此参数显示记录总数等属性
        /// </summary>
        public int ItemCount
        {
            get 
            {
                return this.itemCount;
            }
        }

        public int PageCount
        {
            get 
            {
                return this.pageCount;
            }
        }

        public int CacherSize
        {
            get
            {
                return this.pagerParameters.CacherSize;
            }
        }
        #endregion

        #region cacher
        /// <summary>
        /// 获取缓冲的对象
        /// </summary>
        /// <param name="index">缓冲对象的索引</param>
        /// <returns>缓冲对象</returns>
        DataTable GetCachedObject(int index)
        {
            if (fixCacher == null)
            {
                return null;
            }

            //如果不包含当前请求的索引，直接返回null
            if (!fixCacher.ContainsKey(index))
            {
                return null;
            }
            //否则返回缓冲对象
            return fixCacher[index];
        }

        /// <summary>
        /// 将对象放入缓存
        /// </summary>
        /// <param name="index">对象索引</param>
        /// <param name="page">对象</param>
        void CacheObject(int index, DataTable page)
        {
            // Once CacherSize pages are stored, later pages are fetched every time and never
            // stored, since nothing is evicted. Add cannot hit a duplicate key, because GetPage
            // caches only after a miss.
            if (fixCacher != null && fixCacher.Count < this.pagerParameters.CacherSize)
            {
                fixCacher.Add(index, page);
            }
        }
        #endregion

        #region QueryUnion
        protected abstract string ConstrutSelectPageStr(int pageIndex);

        /// <summary>
        /// Joins the fields with commas and turns a null list into "*". A field gets "as alias"
        /// when its alias is not null. Example: {"Id","Name"} with {null,"N"} gives " Id ,  Name as
        /// N ". fieldAlias must be at least as long as fields.
        /// </summary>
        protected string GetFieldString(string[] fields,string[] fieldAlias)
        {
            if (fields == null)
            {
                fields = new string[]{"*"};
            }
            string result = "";
            if(fieldAlias==null)
            {
                for (int i = 0; i < fields.Length; i++)
                {
                    result = result  + " " +fields[i];
                    if (i == fields.Length - 1)
                    {
                        result = result + " ";
                    }
                    else
                    {
                        result = result + " , ";
                    }
                }
                return result;
            }
            else
            {
                for (int i = 0; i < fields.Length; i++)
                {
                    result = result + " " + fields[i];
                    if(fieldAlias[i]!=null)
                    {
                        result = result + " as " + fieldAlias[i];
                    }
                    if (i == fields.Length - 1)
                    {
                        result = result + " ";
                    }
                    else
                    {
                        result = result + " , ";
                    }
                }
                return result;
            }
        }
        #endregion
    }
}
