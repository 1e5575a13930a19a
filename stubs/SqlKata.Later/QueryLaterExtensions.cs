// Stand-in for three members of a later SqlKata than the served 2.2.0: only the ones DalraVan calls
// (Query.Exists(), Query.Select(List<string>) and Query.Update(IEnumerable<KeyValuePair<string, object>>)). In SqlKata.Execution, the one namespace all callers import.
using System.Collections.Generic;
using System.Linq;

namespace SqlKata.Execution
{
    public static class QueryLaterExtensions
    {
        /// <summary>True when the query matches at least one row; runs "select 1 ... limit 1" through the query's QueryFactory.</summary>
        public static bool Exists(this Query query)
        {
            var probe = query.Clone().ClearComponent("select").SelectRaw("1").Limit(1);
            return ((XQuery)query).QueryFactory.Get<int>(probe).Any();
        }

        public static Query Select(this Query query, IEnumerable<string> columns)
        {
            return query.Select(columns.ToArray());
        }

        /// <summary>Updates the matching rows, one column per pair (the served version takes only objects and dictionaries).</summary>
        public static int Update(this Query query, IEnumerable<KeyValuePair<string, object>> values)
        {
            return ((XQuery)query).QueryFactory.Execute(query.AsUpdate(values.ToDictionary(kv => kv.Key, kv => kv.Value)));
        }
    }
}
