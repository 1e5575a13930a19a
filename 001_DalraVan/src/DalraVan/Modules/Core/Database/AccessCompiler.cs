/*
 * Turns SqlKata select queries into Access-style SQL text. CompileSelectQuery clones the query,
 * calls the clause compilers in a fixed order, drops any that return null or empty text and joins
 * the rest with spaces. A row limit becomes a TOP prefix in the column list, and an offset becomes
 * a trailing OFFSET placeholder. CompileFrom and CompileJoins must stay in step: FROM opens one
 * parenthesis for each join beyond the first, and the join list closes one after every join but
 * the last.
 */
using SqlKata.Compilers;
using SqlKata;
using System.Collections.Generic;
using System.Linq;
using System;

namespace DalraVan.Modules.Core.Database
{
    public class AccessCompiler : Compiler
    {
        public override string EngineCode { get; } = "access";

        public AccessCompiler()
        {
            OpeningIdentifier = ClosingIdentifier = "`";

            // Query text for reading back the last generated identity value.
            LastId = "SELECT @@IDENTITY AS Id;";
        }

        /// <summary>
        /// An aggregate returns early and gets no TOP: a distinct count over the single column a
        /// gives SELECT COUNT(DISTINCT `a`) AS `count`, while any other column count gives SELECT
        /// 1.
        /// </summary>
        protected override string CompileColumns(SqlResult ctx)
        {
            // Compile comlumns
            List<string> columns;
            if (ctx.Query.HasComponent("aggregate", EngineCode))
            {
                var aggregate = ctx.Query.GetOneComponent<AggregateClause>("aggregate", EngineCode);

                var columnsToInclude = aggregate.Columns
                    .Select(x => CompileColumn(ctx, new Column { Name = x }))
                    .ToList();

                var col = string.Empty;
                if (columnsToInclude.Count == 1)
                {
                    col = string.Join(", ", columnsToInclude);

                    if (ctx.Query.IsDistinct)
                    {
                        col = "DISTINCT " + col;
                    }

                    return "SELECT " + aggregate.Type.ToUpperInvariant() + "(" + col + ") " + ColumnAsKeyword + WrapValue(aggregate.Type);
                }
                else
                {
                    return "SELECT 1";
                }
            }
            else
            {
                columns = ctx.Query.GetComponents<AbstractColumn>("select", EngineCode)
                    .Select(x => CompileColumn(ctx, x))
                    .ToList();
            }

            var distinctClause = ctx.Query.IsDistinct ? "DISTINCT " : "";

            var resultCols = columns.Any() ? string.Join(", ", columns) : "*";


            // A missing limit clause or a limit of 0 gives no TOP. Limit 10 with distinct columns
            // a and b gives SELECT TOP 10 DISTINCT `a`, `b`, and no columns gives *.
            var limit = ctx.Query.GetOneComponent<LimitClause>("limit", EngineCode)?.Limit ?? 0;

            var top = limit != 0 ? "TOP " + limit + " " : "";

            return "SELECT " + top + distinctClause + resultCols;
        }

        /// <summary>
        /// Only the offset is emitted here, because the limit already went into TOP. A missing or
        /// zero offset returns null. The offset binding is added after the WHERE, HAVING and ORDER
        /// bindings, so its position matches that of its ? in the text.
        /// </summary>
        public override string CompileLimit(SqlResult ctx)
        {
            var offset = ctx.Query.GetOneComponent<OffsetClause>("offset", EngineCode)?.Offset ?? 0;

            if (offset == 0)
            {
                return null;
            }

            ctx.Bindings.Add(offset);

            return "OFFSET ?";
        }

        public override string CompileWheres(SqlResult ctx)
        {

            if (!ctx.Query.HasComponent("where", EngineCode))
            {
                return null;
            }

            var conditions = ctx.Query.GetComponents<AbstractCondition>("where", EngineCode);

            var sql = CompileConditions(ctx, conditions).Trim();

            if (!string.IsNullOrEmpty(sql))
            {
                // Plain substitution over the whole condition text: DATE( becomes DateValue(,
                // every TIME becomes TimeValue, and != becomes <>.
                sql = sql.Replace("DATE(", "DateValue(");
                sql = sql.Replace("TIME", "TimeValue");
                sql = sql.Replace("!=", "<>");

                return "WHERE " + sql;
            }

            return null;
        }

        /// <summary>
        /// With three joins the text is join1) , join2) , join3, each on its own line, which closes
        /// the two parentheses CompileFrom opened.
        /// </summary>
        public override string CompileJoins(SqlResult ctx)
        {
            if (!ctx.Query.HasComponent("join", EngineCode))
            {
                return null;
            }
            var joins = ctx.Query.GetComponents<BaseJoin>("join", EngineCode).Select(x => CompileJoin(ctx, x.Join, false)).ToList();

            string join = "";
            int count = 0;
            foreach(var j in joins)
            {
                join += j;
                if (count != (joins.Count() - 1)) {
                    join += ") ";
                }
                join += "\n";
                count++;
            }

            return "\n" + join;
        }

        public override string CompileFrom(SqlResult ctx)
        {
            if (ctx.Query.HasComponent("from", EngineCode))
            {
                var from = ctx.Query.GetOneComponent<AbstractFrom>("from", EngineCode);
                string join = "";
                if (ctx.Query.HasComponent("join", EngineCode))
                {
                    var joins = ctx.Query.GetComponents<BaseJoin>("join", EngineCode).Select(x => CompileJoin(ctx, x.Join, false));

                    // Three joins give FROM (( followed by the table.
                    for (int i = 1; i <= joins.Count() - 1; i++) { 
                        join += "(";
                    }
                }

                return "FROM " + join + " " + CompileTableExpression(ctx, from);
            }
            else
            {
                return string.Empty;
            }
        }

        protected override SqlResult CompileSelectQuery(Query query)
        {
            var result = new SqlResultCustom
            {
                // deep clone the query before compiling to make sure it's reusable.
                Query = query.Clone()
            };

            // Each compiler appends its bindings in this order, so moving an entry changes which
            // value fills which ?.
            var components = new[]
            {
                CompileColumns(result),
                CompileFrom(result),
                CompileJoins(result),
                CompileWheres(result),
                CompileGroups(result),
                CompileHaving(result),
                CompileOrders(result),
                CompileLimit(result),
                CompileUnion(result)
            }
            .Where(x => x != null)
            .Where(x => !string.IsNullOrEmpty(x))
            .ToList();

            result.RawSql = string.Join(" ", components);

            return result;
        }
    }
}
