// SQL Server's replacement for this project, handing every statement on to PostgreSQL through Npgsql.
// This file: the one translation of T-SQL statement text into PostgreSQL that every command runs
// through (see DATABASE.md, "The stand-in"). General rules only; no rule names one statement.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Stubs.SqlServer
{
    /// <summary>The translated text and the parameters it uses, in the order of their placeholders.</summary>
    internal sealed class TranslatedSql
    {
        public string Text;

        /// <summary>Parameter names as written in the SQL (without '@'); placeholder i is "@_p" + i.</summary>
        public List<string> ParameterNames = new List<string>();

        /// <summary>The first statement was a procedure call (exec / stored procedure).</summary>
        public bool IsProcedureCall;

        /// <summary>The first statement's procedure: schema (or empty) and name, as PostgreSQL folds them.</summary>
        public string ProcedureSchema = string.Empty, ProcedureName = string.Empty;
    }

    internal static class TSqlTranslator
    {
        private enum TokenKind { Space, Comment, Word, Bracket, Quoted, String, Param, Var, Number, Op, Dollar }

        private sealed class Token
        {
            public TokenKind Kind;
            public string Text;

            public Token(TokenKind kind, string text)
            {
                Kind = kind;
                Text = text;
            }

            public bool Is(string word)
            {
                return Kind == TokenKind.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
            }

            public bool IsOp(string op)
            {
                return Kind == TokenKind.Op && Text == op;
            }

            public bool Significant
            {
                get { return Kind != TokenKind.Space && Kind != TokenKind.Comment && Text.Length > 0; }
            }
        }

        private static readonly HashSet<string> TableHints = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "noexpand", "nolock", "updlock", "rowlock", "holdlock", "readpast", "readuncommitted", "readcommitted",
            "repeatableread", "serializable", "tablock", "tablockx", "xlock", "paglock", "nowait", "index", "forceseek"
        };

        private static readonly HashSet<string> IsolationWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "read", "uncommitted", "committed", "repeatable", "serializable", "snapshot"
        };

        private static readonly Dictionary<string, string> CastTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "nvarchar", "varchar" }, { "varchar", "varchar" }, { "nchar", "char" }, { "ntext", "text" },
            { "bit", "boolean" }, { "datetime", "timestamp" }, { "datetime2", "timestamp" },
            { "smalldatetime", "timestamp" }, { "uniqueidentifier", "uuid" }, { "tinyint", "smallint" },
            { "varbinary", "bytea" }, { "binary", "bytea" }, { "image", "bytea" }, { "money", "numeric" },
            { "float", "double precision" }, { "sql_variant", "text" }
        };

        /// <summary>Translates a command's text. <paramref name="isStoredProcedure"/>: the text is a
        /// procedure name and <paramref name="procedureParameters"/> its named arguments.</summary>
        public static TranslatedSql Translate(string sql, bool isStoredProcedure, IEnumerable<string> procedureParameters)
        {
            if (isStoredProcedure)
            {
                // CommandType.StoredProcedure: "exec name @a = @a, ..." goes the same way as written exec calls.
                var args = procedureParameters.Select(n => "@" + n.TrimStart('@') + " = @" + n.TrimStart('@'));
                sql = "exec " + sql.Trim() + " " + string.Join(", ", args);
            }

            var t = Tokenize(sql ?? string.Empty);
            var result = new TranslatedSql();
            DropWrappers(t);
            DropTableHints(t);
            Identity(t);
            BareColumns(t);
            Names(t);
            Casts(t);
            Counts(t);
            Concatenation(t);
            LikeEscapes(t);
            InsertInto(t);
            SplitStatements(t);
            result.IsProcedureCall = ExecCalls(t, result);
            Top(t);
            TableParameters(t);
            Parameters(t, result.ParameterNames);
            result.Text = string.Concat(t.Select(x => x.Text));
            return result;
        }

        /// <summary>Quotes a [bracketed] or plain name as a lower-case PostgreSQL name.</summary>
        public static string Name(string name)
        {
            var t = Tokenize(name);
            Names(t);
            return string.Concat(t.Select(x => x.Kind == TokenKind.Word ? "\"" + x.Text.ToLowerInvariant() + "\"" : x.Text));
        }

        private static List<Token> Tokenize(string s)
        {
            var list = new List<Token>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                int start = i;
                if (char.IsWhiteSpace(c))
                {
                    while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
                    list.Add(new Token(TokenKind.Space, s.Substring(start, i - start)));
                }
                else if (c == '-' && At(s, i + 1) == '-')
                {
                    while (i < s.Length && s[i] != '\n') i++;
                    list.Add(new Token(TokenKind.Comment, s.Substring(start, i - start)));
                }
                else if (c == '/' && At(s, i + 1) == '*')
                {
                    int end = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? s.Length : end + 2;
                    list.Add(new Token(TokenKind.Comment, s.Substring(start, i - start)));
                }
                else if (c == '\'' || ((c == 'N' || c == 'n') && At(s, i + 1) == '\'' && !IsWordChar(At(s, i - 1))))
                {
                    // N'..' literals lose their N.
                    if (c != '\'') i++;
                    int q = i;
                    i++;
                    while (i < s.Length)
                    {
                        if (s[i] == '\'' && At(s, i + 1) == '\'') i += 2;
                        else if (s[i] == '\'') { i++; break; }
                        else i++;
                    }
                    list.Add(new Token(TokenKind.String, s.Substring(q, i - q)));
                }
                else if (c == '"' || c == '[')
                {
                    char close = c == '"' ? '"' : ']';
                    i++;
                    var sb = new StringBuilder();
                    while (i < s.Length)
                    {
                        if (s[i] == close && At(s, i + 1) == close) { sb.Append(close); i += 2; }
                        else if (s[i] == close) { i++; break; }
                        else sb.Append(s[i++]);
                    }
                    list.Add(new Token(c == '"' ? TokenKind.Quoted : TokenKind.Bracket, c == '"' ? s.Substring(start, i - start) : sb.ToString()));
                }
                else if (c == '@')
                {
                    bool isVar = At(s, i + 1) == '@';
                    i += isVar ? 2 : 1;
                    while (i < s.Length && IsWordChar(s[i])) i++;
                    list.Add(new Token(isVar ? TokenKind.Var : TokenKind.Param, s.Substring(start, i - start)));
                }
                else if (c == '$' && (At(s, i + 1) == '$' || char.IsLetter(At(s, i + 1))) && DollarEnd(s, i) > i)
                {
                    // $tag$ ... $tag$ (PostgreSQL text written for this port).
                    int tagEnd = s.IndexOf('$', i + 1);
                    string tag = s.Substring(i, tagEnd - i + 1);
                    int end = s.IndexOf(tag, tagEnd + 1, StringComparison.Ordinal);
                    i = end < 0 ? s.Length : end + tag.Length;
                    list.Add(new Token(TokenKind.Dollar, s.Substring(start, i - start)));
                }
                else if (char.IsDigit(c))
                {
                    while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    list.Add(new Token(TokenKind.Number, s.Substring(start, i - start)));
                }
                else if (IsWordChar(c))
                {
                    while (i < s.Length && IsWordChar(s[i])) i++;
                    list.Add(new Token(TokenKind.Word, s.Substring(start, i - start)));
                }
                else
                {
                    string two = i + 1 < s.Length ? s.Substring(i, 2) : null;
                    if (two == "=>" || two == "<>" || two == "!=" || two == ">=" || two == "<=" || two == "||" || two == "::")
                    {
                        i += 2;
                        list.Add(new Token(TokenKind.Op, two));
                    }
                    else
                    {
                        i++;
                        list.Add(new Token(TokenKind.Op, c.ToString()));
                    }
                }
            }

            return list;
        }

        private static int DollarEnd(string s, int i)
        {
            int j = i + 1;
            while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] == '_')) j++;
            return j < s.Length && s[j] == '$' ? j : -1;
        }

        private static char At(string s, int i)
        {
            return i >= 0 && i < s.Length ? s[i] : '\0';
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$';
        }

        private static int Next(List<Token> t, int i)
        {
            for (i++; i < t.Count; i++)
                if (t[i].Significant) return i;
            return -1;
        }

        private static int Prev(List<Token> t, int i)
        {
            for (i--; i >= 0; i--)
                if (t[i].Significant) return i;
            return -1;
        }

        private static Token Get(List<Token> t, int i)
        {
            return i >= 0 && i < t.Count ? t[i] : new Token(TokenKind.Space, string.Empty);
        }

        private static void Remove(List<Token> t, int from, int to)
        {
            for (int i = from; i <= to; i++) t[i] = new Token(TokenKind.Space, i == from ? " " : string.Empty);
        }

        /// <summary>Index of the ")" closing the "(" at <paramref name="open"/>.</summary>
        private static int Close(List<Token> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].IsOp("(")) depth++;
                else if (t[i].IsOp(")") && --depth == 0) return i;
            }

            return t.Count - 1;
        }

        // SET TRANSACTION ISOLATION LEVEL ... / BEGIN TRAN[SACTION] / COMMIT [TRAN[SACTION]] / SET NOCOUNT ON.
        private static void DropWrappers(List<Token> t)
        {
            bool begun = false;
            for (int i = 0; i < t.Count; i++)
            {
                int n1 = Next(t, i), n2 = Next(t, n1);
                if (t[i].Is("set") && Get(t, n1).Is("transaction") && Get(t, n2).Is("isolation"))
                {
                    int end = Next(t, n2); // LEVEL
                    while (IsolationWords.Contains(Get(t, Next(t, end)).Text) && Get(t, Next(t, end)).Kind == TokenKind.Word) end = Next(t, end);
                    // The isolation level is only removed, never applied; a statement that needs
                    // SERIALIZABLE or REPEATABLE READ runs at whatever level PostgreSQL already
                    // has.
                    Remove(t, i, end);
                }
                else if (t[i].Is("set") && Get(t, n1).Is("nocount") && (Get(t, n2).Is("on") || Get(t, n2).Is("off")))
                {
                    Remove(t, i, n2);
                }
                else if (t[i].Is("begin") && (Get(t, n1).Is("tran") || Get(t, n1).Is("transaction")))
                {
                    // BEGIN TRAN and the COMMIT after it are removed; ROLLBACK, and a COMMIT with
                    // no BEGIN before it, are left as written.
                    Remove(t, i, n1);
                    begun = true;
                }
                else if (begun && t[i].Is("commit"))
                {
                    Remove(t, i, Get(t, n1).Is("tran") || Get(t, n1).Is("transaction") ? n1 : i);
                }
            }
        }

        // WITH (NOEXPAND), WITH (NOLOCK, ...), WITH (UPDLOCK, ROWLOCK): table hints are dropped.
        private static void DropTableHints(List<Token> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                int open = Next(t, i);
                if (t[i].Is("with") && Get(t, open).IsOp("(") && Get(t, Next(t, open)).Kind == TokenKind.Word && TableHints.Contains(t[Next(t, open)].Text))
                {
                    // With UPDLOCK, HOLDLOCK, XLOCK and the like dropped, no row or range lock is
                    // taken, so a read meant to block other writers no longer does; NOLOCK reads
                    // run at PostgreSQL's isolation level.
                    Remove(t, i, Close(t, open));
                }
            }
        }

        // SCOPE_IDENTITY() / @@IDENTITY -> lastval(); EF6's "@@ROWCOUNT > 0 AND" guard is dropped.
        private static void Identity(List<Token> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Is("scope_identity") && Get(t, Next(t, i)).IsOp("("))
                {
                    // lastval() is the session's most recent sequence value from any table,
                    // including a trigger's insert, which SCOPE_IDENTITY would not see; with no
                    // sequence used yet in the session it raises an error.
                    t[i] = new Token(TokenKind.Word, "lastval");
                }
                else if (t[i].Kind == TokenKind.Var && t[i].Text.Equals("@@identity", StringComparison.OrdinalIgnoreCase))
                {
                    t[i] = new Token(TokenKind.Word, "lastval()");
                }
                else if (t[i].Kind == TokenKind.Var && t[i].Text.Equals("@@rowcount", StringComparison.OrdinalIgnoreCase))
                {
                    int gt = Next(t, i), zero = Next(t, gt), and = Next(t, zero);
                    // Only the exact form "@@ROWCOUNT > 0 AND" is dropped; any other @@ROWCOUNT is
                    // left in place.
                    if (Get(t, gt).IsOp(">") && Get(t, zero).Text == "0" && Get(t, and).Is("and")) Remove(t, i, and);
                }
            }
        }

        // SELECT [Id] FROM ... -> SELECT [Id] AS [Id] FROM ...: a select item that is only a (qualified) bracketed column
        // keeps SQL Server's result name (Entity Framework reads the identity it reads back by that name).
        private static void BareColumns(List<Token> t)
        {
            for (int s = 0; s < t.Count; s++)
            {
                if (!t[s].Is("select")) continue;
                var ends = new List<int>();
                int depth = 0, start = Next(t, s), i = start;
                for (; i >= 0 && i < t.Count; i = Next(t, i))
                {
                    if (t[i].IsOp("(")) depth++;
                    else if (t[i].IsOp(")") && depth-- == 0) break;
                    else if (depth == 0 && (t[i].IsOp(",") || t[i].Is("from") || t[i].Is("where") || t[i].Is("select")))
                    {
                        ends.Add(i);
                        if (!t[i].IsOp(",")) break;
                    }
                }

                if (i < 0) ends.Add(-1);
                for (int e = ends.Count - 1; e >= 0; e--)
                {
                    int from = e == 0 ? start : Next(t, ends[e - 1]);
                    int last = ends[e] < 0 ? Prev(t, t.Count) : Prev(t, ends[e]);
                    if (from < 0 || last < from || t[last].Kind != TokenKind.Bracket) continue;
                    bool bare = from == last || (Next(t, from) == Prev(t, last) && t[from].Kind == TokenKind.Bracket && Get(t, Next(t, from)).IsOp("."));
                    if (bare)
                        t.InsertRange(last + 1, new[] { new Token(TokenKind.Space, " "), new Token(TokenKind.Word, "AS"), new Token(TokenKind.Space, " "), new Token(TokenKind.Bracket, t[last].Text) });
                }
            }
        }

        // [Name] -> "name" (PostgreSQL's folded name); an alias after AS keeps its case: AS [Id] / AS 'Id' -> AS "Id",
        // unless the statement also names it next to a dot (a table or subquery alias, or a subquery's column, as
        // Entity Framework writes [Extent1].[Id] ... AS [Extent1]): then it is folded like those references.
        private static void Names(List<Token> t)
        {
            var qualified = new HashSet<string>(t.Where((x, i) => x.Kind == TokenKind.Bracket && (Get(t, Prev(t, i)).IsOp(".") || Get(t, Next(t, i)).IsOp(".")))
                .Select(x => x.Text.ToLowerInvariant()));
            for (int i = 0; i < t.Count; i++)
            {
                bool afterAs = Get(t, Prev(t, i)).Is("as");
                if (t[i].Kind == TokenKind.Bracket)
                {
                    string name = afterAs && !qualified.Contains(t[i].Text.ToLowerInvariant()) ? t[i].Text : t[i].Text.ToLowerInvariant();
                    t[i] = new Token(TokenKind.Quoted, "\"" + name.Replace("\"", "\"\"") + "\"");
                }
                else if (t[i].Kind == TokenKind.String && afterAs && !InCast(t, i))
                {
                    string name = t[i].Text.Substring(1, t[i].Text.Length - 2).Replace("''", "'");
                    t[i] = new Token(TokenKind.Quoted, "\"" + name.Replace("\"", "\"\"") + "\"");
                }
            }
        }

        private static bool InCast(List<Token> t, int i)
        {
            int depth = 0;
            for (int j = i - 1; j >= 0; j--)
            {
                if (t[j].IsOp(")")) depth++;
                else if (t[j].IsOp("(") && depth-- == 0) return Get(t, Prev(t, j)).Is("cast");
            }

            return false;
        }

        // CAST(x AS nvarchar(max)|bit|datetime|uniqueidentifier|...) -> PostgreSQL's types.
        private static void Casts(List<Token> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].Is("as") || !InCast(t, i)) continue;
                int ty = Next(t, i);
                if (ty < 0 || t[ty].Kind != TokenKind.Word || !CastTypes.TryGetValue(t[ty].Text, out var pg)) continue;
                int open = Next(t, ty);
                bool sized = Get(t, open).IsOp("(");
                if (sized && (Get(t, Next(t, open)).Is("max") || pg == "bytea" || pg == "numeric" || pg == "double precision"))
                {
                    Remove(t, open, Close(t, open));
                    if (pg == "varchar") pg = "text";
                }

                // An unsized varchar or nvarchar becomes unbounded varchar, where SQL Server's
                // CAST defaults to 30 characters; float(n) becomes double precision even for n of
                // 24 or less, which SQL Server makes real.
                t[ty] = new Token(TokenKind.Word, pg);
            }
        }

        // COUNT(...) is an int in SQL Server, a bigint in PostgreSQL: COUNT(...) -> COUNT(...)::integer (COUNT_BIG stays).
        private static void Counts(List<Token> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                int open = Next(t, i);
                if (!t[i].Is("count") || !Get(t, open).IsOp("(")) continue;
                int close = Close(t, open);
                t.Insert(close + 1, new Token(TokenKind.Op, "::"));
                t.Insert(close + 2, new Token(TokenKind.Word, "integer"));
            }
        }

        // String concatenation: '%' + @x + '%' -> '%' || @x || '%' (a + beside a string literal).
        private static void Concatenation(List<Token> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                // Only a + with a string literal on one side is turned; @a + @b or two string
                // columns keep +, which SQL Server would concatenate and PostgreSQL would not.
                if (t[i].IsOp("+") && (Get(t, Prev(t, i)).Kind == TokenKind.String || Get(t, Next(t, i)).Kind == TokenKind.String))
                {
                    t[i] = new Token(TokenKind.Op, "||");
                }
            }
        }

        // LIKE patterns: [_] / [%] / [[] escapes -> \_ / \% / [ (PostgreSQL's default LIKE escape).
        private static void LikeEscapes(List<Token> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                // Only [_], [%] and [[] are rewritten; other bracket classes such as [a-z] match
                // literally in PostgreSQL's LIKE, and its matching is case-sensitive where SQL
                // Server's default collations are not.
                if (!t[i].Is("like")) continue;
                int p = Next(t, i);
                if (Get(t, p).Kind == TokenKind.String)
                {
                    t[p] = new Token(TokenKind.String, t[p].Text.Replace("[_]", "\\_").Replace("[%]", "\\%").Replace("[[]", "["));
                }
                else if (Get(t, p).Kind == TokenKind.Param)
                {
                    // A parameter's pattern gets [_] and [%] rewritten at run time, but [[] stays
                    // and then matches those three characters literally.
                    t.Insert(p + 1, new Token(TokenKind.Op, ", '[_]', '\\_'), '[%]', '\\%')"));
                    t.Insert(p, new Token(TokenKind.Op, "replace(replace("));
                }
            }
        }

        // INSERT [Schema].[Table] ... -> INSERT INTO ...
        private static void InsertInto(List<Token> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Is("insert") && !Get(t, Next(t, i)).Is("into"))
                {
                    t.InsertRange(i + 1, new[] { new Token(TokenKind.Space, " "), new Token(TokenKind.Word, "INTO") });
                }
                // DELETE [S].[T] WHERE ... (T-SQL's FROM is optional) -> DELETE FROM.
                else if (t[i].Is("delete") && (Get(t, Next(t, i)).Kind == TokenKind.Quoted || Get(t, Next(t, i)).Kind == TokenKind.Bracket))
                {
                    t.InsertRange(i + 1, new[] { new Token(TokenKind.Space, " "), new Token(TokenKind.Word, "FROM") });
                }
            }
        }

        private static readonly string[] StatementWords = { "select", "insert", "update", "delete", "exec", "execute", "with" };

        // T-SQL batches separate statements by nothing but white space (EF6: "INSERT ... VALUES (...) SELECT ...");
        // a ';' goes before each statement that starts a new one.
        private static void SplitStatements(List<Token> t)
        {
            string kind = null;
            bool values = false, main = false;
            int depth = 0;
            for (int i = 0; i < t.Count; i++)
            {
                var x = t[i];
                if (!x.Significant) continue;
                if (x.IsOp("(")) { depth++; continue; }
                if (x.IsOp(")")) { depth--; continue; }
                if (depth != 0) continue;
                if (x.IsOp(";")) { kind = null; continue; }
                if (x.Kind != TokenKind.Word) continue;
                if (x.Is("values")) values = true;
                string w = x.Text.ToLowerInvariant();
                if (!StatementWords.Contains(w)) continue;
                if (kind == null)
                {
                    kind = w;
                    values = main = false;
                    continue;
                }

                var prev = Get(t, Prev(t, i));
                bool part;
                if (w == "select")
                {
                    part = prev.Is("union") || prev.Is("all") || prev.Is("except") || prev.Is("intersect")
                        || (kind == "insert" && !values) || (kind == "with" && !main);
                }
                else if (w == "with")
                {
                    part = !(Get(t, Next(t, i)).Kind == TokenKind.Word && (Get(t, Next(t, Next(t, i))).Is("as") || Get(t, Next(t, Next(t, i))).IsOp("(")));
                }
                else
                {
                    part = kind == "with" && !main;
                }

                if (part)
                {
                    if (kind == "with") main = true;
                    continue;
                }

                t.Insert(i, new Token(TokenKind.Op, ";"));
                i++;
                kind = w;
                values = main = false;
            }
        }

        // exec [S].[P] @a = @p0, @b = 1 -> select * from "s"."p"("a" => @p0, "b" => 1); positional stays positional.
        private static bool ExecCalls(List<Token> t, TranslatedSql result)
        {
            bool first = true, firstIsCall = false;
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].Significant) continue;
                bool atStart = Prev(t, i) < 0 || t[Prev(t, i)].IsOp(";");
                if (!atStart) continue;
                bool isExec = t[i].Is("exec") || t[i].Is("execute");
                int nameStart = isExec ? Next(t, i) : i;
                int nameEnd = QualifiedNameEnd(t, nameStart);
                int after = Next(t, nameEnd);
                bool bare = !isExec && nameEnd > nameStart && (after < 0 || t[after].IsOp(";"));
                if (isExec && nameEnd >= nameStart || bare)
                {
                    var name = new StringBuilder();
                    for (int j = nameStart; j <= nameEnd; j++)
                        if (t[j].Significant) name.Append(t[j].Kind == TokenKind.Word ? t[j].Text.ToLowerInvariant() : t[j].Text);
                    int end = after;
                    while (end >= 0 && end < t.Count && !t[end].IsOp(";")) end = end + 1 < t.Count ? end + 1 : -1;
                    int last = end < 0 ? t.Count - 1 : end - 1;
                    var args = new List<string>();
                    var cur = new StringBuilder();
                    int depth = 0;
                    for (int j = after < 0 || t[after].IsOp(";") ? last + 1 : after; j <= last; j++)
                    {
                        var x = t[j];
                        if (x.IsOp("(")) depth++;
                        if (x.IsOp(")")) depth--;
                        if (depth == 0 && x.IsOp(","))
                        {
                            args.Add(cur.ToString().Trim());
                            cur.Clear();
                            continue;
                        }

                        if (x.Kind == TokenKind.Param && cur.ToString().Trim().Length == 0 && Get(t, Next(t, j)).IsOp("=") && Next(t, j) <= last)
                        {
                            cur.Append("\"" + x.Text.Substring(1).ToLowerInvariant() + "\" =>");
                            j = Next(t, j);
                            continue;
                        }

                        if (x.Is("output") || x.Is("out")) continue;
                        cur.Append(x.Text);
                    }

                    if (cur.ToString().Trim().Length > 0) args.Add(cur.ToString().Trim());
                    // The argument text keeps its parameter tokens for the placeholder pass: re-tokenize.
                    var call = Tokenize("select * from " + name + "(" + string.Join(", ", args) + ")");
                    t.RemoveRange(i, last - i + 1);
                    t.InsertRange(i, call);
                    if (first)
                    {
                        firstIsCall = true;
                        var parts = name.ToString().Split('.').Select(x => x.Trim('"')).ToArray();
                        result.ProcedureName = parts[parts.Length - 1];
                        result.ProcedureSchema = parts.Length > 1 ? parts[parts.Length - 2] : string.Empty;
                    }

                    i += call.Count - 1;
                }

                first = false;
            }

            return firstIsCall;
        }

        /// <summary>Last index of a (qualified) name starting at <paramref name="i"/>, or i - 1 if none.</summary>
        private static int QualifiedNameEnd(List<Token> t, int i)
        {
            if (i < 0 || (t[i].Kind != TokenKind.Word && t[i].Kind != TokenKind.Quoted)) return i - 1;
            if (t[i].Kind == TokenKind.Word && IsKeyword(t[i].Text) && !Get(t, Next(t, i)).IsOp(".")) return i - 1;
            int end = i;
            bool dotted = false;
            while (Get(t, end + 1).IsOp(".") && (Get(t, end + 2).Kind == TokenKind.Word || Get(t, end + 2).Kind == TokenKind.Quoted))
            {
                end += 2;
                dotted = true;
            }

            // A bare (unqualified) word is only a procedure name after exec or when it looks like one.
            if (!dotted && !(t[i].Text.TrimStart('"').StartsWith("usp_", StringComparison.OrdinalIgnoreCase) || t[i].Text.TrimStart('"').StartsWith("sp_", StringComparison.OrdinalIgnoreCase)) && !Get(t, Prev(t, i)).Is("exec") && !Get(t, Prev(t, i)).Is("execute"))
                return i - 1;
            return end;
        }

        private static bool IsKeyword(string w)
        {
            switch (w.ToLowerInvariant())
            {
                case "select": case "insert": case "update": case "delete": case "with": case "commit": case "rollback":
                case "begin": case "end": case "declare": case "set": case "if": case "values": case "truncate":
                    return true;
                default:
                    return false;
            }
        }

        // SELECT [DISTINCT] TOP n | TOP (n) | TOP (@p) ... -> SELECT [DISTINCT] ... LIMIT n, at the end of that select.
        private static void Top(List<Token> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].Is("top")) continue;
                var prev = Get(t, Prev(t, i));
                // TOP after UPDATE or DELETE is left as written, though PostgreSQL has no such
                // clause; TOP ... PERCENT and WITH TIES are not handled.
                if (!(prev.Is("select") || prev.Is("distinct") || prev.Is("all"))) continue;
                int c = Next(t, i);
                if (c < 0) continue;
                int cEnd = t[c].IsOp("(") ? Close(t, c) : c;
                var countToks = t.Skip(c).Take(cEnd - c + 1).ToList();
                Remove(t, i, cEnd);
                int depth = 0, j;
                for (j = cEnd + 1; j < t.Count; j++)
                {
                    if (t[j].IsOp("(")) depth++;
                    else if (t[j].IsOp(")") && depth-- == 0) break;
                    else if (depth == 0 && (t[j].IsOp(";") || t[j].Is("union") || t[j].Is("except") || t[j].Is("intersect"))) break;
                }

                var ins = new List<Token> { new Token(TokenKind.Space, " "), new Token(TokenKind.Word, "LIMIT"), new Token(TokenKind.Space, " ") };
                ins.AddRange(countToks);
                ins.Add(new Token(TokenKind.Space, " "));
                t.InsertRange(j, ins);
            }
        }

        private static readonly HashSet<string> AfterTable = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "on", "where", "join", "inner", "left", "right", "full", "cross", "group", "order", "union", "except",
            "intersect", "having", "limit", "outer"
        };

        // A table-valued parameter used as a table ([Ncc].[IntArray], column ID): FROM/JOIN @ids [alias]
        // -> FROM/JOIN unnest(@ids) alias("id").
        private static void TableParameters(List<Token> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Kind != TokenKind.Param || !(Get(t, Prev(t, i)).Is("from") || Get(t, Prev(t, i)).Is("join"))) continue;
                int a = Next(t, i);
                if (Get(t, a).Is("as")) a = Next(t, a);
                bool aliased = Get(t, a).Kind == TokenKind.Word && !AfterTable.Contains(t[a].Text) || Get(t, a).Kind == TokenKind.Quoted;
                string alias = aliased ? t[a].Text : "\"" + t[i].Text.Substring(1).ToLowerInvariant() + "\"";
                if (aliased) Remove(t, i + 1, a);
                t.Insert(i + 1, new Token(TokenKind.Op, ") " + alias + "(\"id\") "));
                t.Insert(i, new Token(TokenKind.Op, "unnest("));
                i += 2;
            }
        }

        // @name placeholders -> @_p0, @_p1, ... (the command binds its parameters to these, case-insensitively).
        private static void Parameters(List<Token> t, List<string> names)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Kind != TokenKind.Param || t[i].Text.Length < 2) continue;
                string name = t[i].Text.Substring(1);
                int k = names.FindIndex(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
                if (k < 0)
                {
                    k = names.Count;
                    names.Add(name);
                }

                t[i] = new Token(TokenKind.Word, "@_p" + k.ToString(CultureInfo.InvariantCulture));
            }
        }
    }
}
