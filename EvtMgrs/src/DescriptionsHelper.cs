using System.Collections.Generic;
using System.Text.RegularExpressions;
using DLibCommon;
using DLibCommon.Interfaces;
using DLibCommon.Row;
using DLibConnector;
using Logger;

namespace EvtMgrs
{
    /// <summary>
    /// Description texts by description id, read from a database's descriptions table, and the text of
    /// one event made from its description (for exporters that hold their own cache).
    /// </summary>
    public static class DescriptionsHelper
    {
        public class DescriptionInfo
        {
            public string Description;
            public string OSVersion;
        }

        /// <summary>
        /// Adds the rows of the descriptions table past the _lastCount first ones to the cache (an id
        /// already cached keeps its entry) and moves _lastCount to the table's row count.
        /// </summary>
        public static void UpdateDescriptionCache(ref Dictionary<int, DescriptionInfo> _cache, IDTable _descriptions, ref long _lastCount)
        {
            int error;
            string errorText;
            string queryId = DLibAPI.TableAddQuery(_descriptions, null, null, out error, out errorText,
                DLibCommon.Query.EvaluationPolicy.AlternateIndexOnly, default(DLibCommon.Query.QueryCompileMode));
            if (queryId == null)
            {
                LANDETROLog.LogError("Cannot query the descriptions: {0} {1}", error, errorText);
                return;
            }
            _descriptions.RunQuery(queryId, true);
            long count = _descriptions.QueryGetResultsCount(queryId);
            if (count > _lastCount)
            {
                foreach (DRow row in DLibAPI.TableGetRows(_descriptions, _lastCount, count - 1, queryId))
                {
                    int id = ByteConverter.ToInt32(row.GetValue("description id"));
                    if (!_cache.ContainsKey(id))
                        _cache[id] = new DescriptionInfo
                        {
                            Description = ByteConverter.ToString(row.GetValue("description") ?? new byte[0]),
                            OSVersion = ByteConverter.ToString(row.GetValue("os version") ?? new byte[0])
                        };
                }
                LANDETROLog.LogInfo("Description cache: {0} rows read, {1} descriptions", count - _lastCount, _cache.Count);
                _lastCount = count;
            }
            _descriptions.RemoveQuery(queryId);
        }

        /// <summary>
        /// The description with each %N replaced by the event's Nth insertion string, its column
        /// "field NN" (N - 1, two digits); a placeholder whose field the event lacks stays as it is.
        /// </summary>
        public static string FormatDescription(string _description, string _osVersion, DataRow _event)
        {
            return Regex.Replace(_description ?? "", @"%(\d+)", m =>
            {
                string column = string.Format("field {0:00}", int.Parse(m.Groups[1].Value) - 1);
                return _event.HasCol(column) ? _event.GetValue(column).ToString() : m.Value;
            });
        }
    }
}
