namespace DLibCommon.Query
{
    /// <summary>
    /// How a query may be evaluated. The file store has no indexes and evaluates every query
    /// over all rows, whatever the policy.
    /// </summary>
    public enum EvaluationPolicy
    {
        Asynchronous,
        AlternateIndexOnly,
        EvalOverNoscopedIndexEntries,
        AllowSynonyms
    }
}
