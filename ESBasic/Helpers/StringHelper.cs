namespace ESBasic.Helpers
{
    public static class StringHelper
    {
        /// <summary>
        /// 将首字母大写，其余字符不变。A null or empty string is returned as it is.
        /// </summary>
        public static string UpperFirstChar(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return source;
            }
            return char.ToUpperInvariant(source[0]) + source.Substring(1);
        }
    }
}
