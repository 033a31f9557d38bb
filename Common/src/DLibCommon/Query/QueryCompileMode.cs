namespace DLibCommon.Query
{
    /// <summary>
    /// How a query's filter is compiled. The file store compiles every filter the same way.
    /// </summary>
    public enum QueryCompileMode
    {
        normal,
        Simple,
        CompileWhereExpressions
    }
}
