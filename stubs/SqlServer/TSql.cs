// Stand-in for SQL Server (for local runs and tests): the SQL side. Splits a T-SQL batch into statements,
// rewrites the T-SQL the product uses into SQLite (TOP, OUTPUT INSERTED, string +, ISNULL, IDENTITY, (MAX), ...),
// adds SQL Server functions (GETDATE, DATEADD, DATEDIFF, ...) and runs each statement on one SQLite file.
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using SQLitePCL;

sealed class SqlError(int number, string message) : Exception(message) { public int Number { get; } = number; }

/// <summary>One statement's outcome: its columns and rows (when it returns rows) and its row count.</summary>
sealed class Result
{
    public string[] Names = [], Types = [];
    public List<object[]> Rows = [];
    public byte Cmd;        // TDS CurCmd: 0xC1 SELECT, 0xC3 INSERT, 0xC4 DELETE, 0xC5 UPDATE, 0 other
    public long Count;
    public bool HasCount;
}

/// <summary>One SQLite connection to <c>folder/name.db</c>, used by one client connection at a time.</summary>
sealed class Database : IDisposable
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly DateTime Base1900 = new(1900, 1, 1);
    readonly SqliteConnection conn;
    public bool NoCount;

    public static string FileFor(string folder, string name) =>
        Regex.IsMatch(name, @"^[A-Za-z0-9_\-]+$") ? Path.Combine(folder, name + ".db")
            : throw new SqlError(4060, $"Cannot open database \"{name}\" requested by the login. The login failed.");

    public Database(string file)
    {
        conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Pooling = false }.ToString());
        conn.Open();
        // SQL Server's default lock timeout waits without limit. Here a locked file is waited on
        // for 30 seconds, and then the statement fails with SQLite's own message under number
        // 50000.
        raw.sqlite3_busy_timeout(conn.Handle, 30000);
        Run("PRAGMA journal_mode=WAL", new Dictionary<string, object>(), _ => { });
        AddFunctions();
    }

    public void Dispose() => conn.Dispose();

    /// <summary>A pooled connection's reset: SQL Server rolls back what the last user left open.</summary>
    public void Reset()
    {
        NoCount = false;
        if (raw.sqlite3_get_autocommit(conn.Handle) == 0) raw.sqlite3_exec(conn.Handle, "ROLLBACK");
    }

    public static string Fmt(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);

    /// <summary>Runs every statement of a batch in order, handing each result to emit; stops at the first error.</summary>
    public void Execute(string batch, IReadOnlyDictionary<string, object> prms, Action<Result> emit)
    {
        var textParams = prms.Where(p => p.Value is string).Select(p => p.Key).ToHashSet(StringComparer.OrdinalIgnoreCase);
        foreach (var stmt in TSql.Statements(batch))
        {
            var sql = TSql.Rewrite(stmt, textParams, this);
            if (sql != null) Run(sql, prms, emit);
        }
    }

    void Run(string sql, IReadOnlyDictionary<string, object> prms, Action<Result> emit)
    {
        var db = conn.Handle;
        while (!string.IsNullOrWhiteSpace(sql))
        {
            if (raw.sqlite3_prepare_v2(db, sql, out sqlite3_stmt st, out string tail) != raw.SQLITE_OK) throw Error();
            using (st)
            {
                var verb = Regex.Match(sql, @"^\W*(\w+)").Groups[1].Value.ToUpperInvariant();
                sql = tail;
                if (st.IsInvalid) continue;
                for (int i = 1; i <= raw.sqlite3_bind_parameter_count(st); i++)
                {
                    var name = raw.sqlite3_bind_parameter_name(st, i).utf8_to_string();
                    if (name == null || !prms.TryGetValue(name, out var v))
                        throw new SqlError(137, $"Must declare the scalar variable \"{name}\".");
                    Bind(st, i, v);
                }
                int n = raw.sqlite3_column_count(st);
                var r = new Result { Names = new string[n], Types = new string[n] };
                for (int i = 0; i < n; i++)
                {
                    r.Names[i] = raw.sqlite3_column_name(st, i).utf8_to_string() ?? "";
                    r.Types[i] = raw.sqlite3_column_decltype(st, i).utf8_to_string();
                }
                int rc;
                while ((rc = raw.sqlite3_step(st)) == raw.SQLITE_ROW)
                {
                    var row = new object[n];
                    for (int i = 0; i < n; i++)
                        row[i] = raw.sqlite3_column_type(st, i) switch
                        {
                            raw.SQLITE_INTEGER => raw.sqlite3_column_int64(st, i),
                            raw.SQLITE_FLOAT => raw.sqlite3_column_double(st, i),
                            raw.SQLITE_TEXT => raw.sqlite3_column_text(st, i).utf8_to_string(),
                            raw.SQLITE_BLOB => raw.sqlite3_column_blob(st, i).ToArray(),
                            _ => null,
                        };
                    r.Rows.Add(row);
                }
                if (rc != raw.SQLITE_DONE) throw Error();
                (r.Cmd, r.Count) = verb switch
                {
                    "SELECT" or "WITH" or "VALUES" => ((byte)0xC1, r.Rows.Count),
                    "INSERT" or "REPLACE" => ((byte)0xC3, raw.sqlite3_changes(db)),
                    "DELETE" => ((byte)0xC4, raw.sqlite3_changes(db)),
                    "UPDATE" => ((byte)0xC5, raw.sqlite3_changes(db)),
                    _ => ((byte)0, 0L),
                };
                r.HasCount = r.Cmd != 0 && !NoCount;
                emit(r);
            }
        }
    }

    static void Bind(sqlite3_stmt st, int i, object v)
    {
        switch (v)
        {
            case null: raw.sqlite3_bind_null(st, i); break;
            case long l: raw.sqlite3_bind_int64(st, i, l); break;
            case bool b: raw.sqlite3_bind_int64(st, i, b ? 1 : 0); break;
            case double d: raw.sqlite3_bind_double(st, i, d); break;
            // Decimals are bound as doubles, so digits beyond a double's precision are lost,
            // unlike with SQL Server's decimal type.
            case decimal m: raw.sqlite3_bind_double(st, i, (double)m); break;
            case DateTime t: raw.sqlite3_bind_text(st, i, Fmt(t)); break;
            case byte[] b: raw.sqlite3_bind_blob(st, i, b); break;
            default: raw.sqlite3_bind_text(st, i, Convert.ToString(v, Inv)); break;
        }
    }

    /// <summary>SQLite's message for the last failure, reworded as SQL Server words the common ones.</summary>
    SqlError Error()
    {
        var m = raw.sqlite3_errmsg(conn.Handle).utf8_to_string() ?? "SQLite error";
        Match x;
        if ((x = Regex.Match(m, @"^no such table: (?:main\.)?(.+)$")).Success) return new(208, $"Invalid object name '{x.Groups[1]}'.");
        if ((x = Regex.Match(m, @"^no such column: (.+)$")).Success) return new(207, $"Invalid column name '{x.Groups[1]}'.");
        if ((x = Regex.Match(m, "^near \"(.*)\": syntax error$")).Success) return new(102, $"Incorrect syntax near '{x.Groups[1]}'.");
        if ((x = Regex.Match(m, @"^NOT NULL constraint failed: (\w+)\.(\w+)$")).Success)
            return new(515, $"Cannot insert the value NULL into column '{x.Groups[2]}', table '{x.Groups[1]}'; column does not allow nulls.");
        if (m.StartsWith("UNIQUE constraint failed")) return new(2627, $"Violation of UNIQUE KEY constraint. Cannot insert duplicate key ({m}).");
        return new(50000, m);
    }

    // ---- SQL Server functions SQLite lacks ----

    public static DateTime? ToDate(object v) => v switch
    {
        null or DBNull => null,
        long l => Base1900.AddDays(l),
        double d => Base1900.AddDays(d),
        string s => DateTime.TryParse(s, Inv, DateTimeStyles.AllowWhiteSpaces, out var t) ? t
            : throw new SqlError(241, "Conversion failed when converting date and/or time from character string."),
        _ => throw new SqlError(241, "Conversion failed when converting date and/or time."),
    };

    /// <summary>
    /// Dateparts that SQL Server also knows, such as microsecond, nanosecond, iso_week and
    /// tzoffset, are not mapped and fail here with error 155.
    /// </summary>
    static string Part(string p) => p.ToLowerInvariant() switch
    {
        "year" or "yy" or "yyyy" => "y", "quarter" or "qq" or "q" => "q", "month" or "mm" or "m" => "m",
        "dayofyear" or "dy" or "y" => "dy", "day" or "dd" or "d" => "d", "week" or "wk" or "ww" => "wk",
        "weekday" or "dw" or "w" => "dw", "hour" or "hh" => "h", "minute" or "mi" or "n" => "mi",
        "second" or "ss" or "s" => "s", "millisecond" or "ms" => "ms",
        _ => throw new SqlError(155, $"'{p}' is not a recognized datepart option."),
    };

    static DateTime DateAdd(string part, double n, DateTime d) => Part(part) switch
    {
        "y" => d.AddYears((int)n), "q" => d.AddMonths(3 * (int)n), "m" => d.AddMonths((int)n),
        "wk" => d.AddDays(7 * (int)n), "h" => d.AddHours((int)n), "mi" => d.AddMinutes((int)n),
        "s" => d.AddSeconds((int)n), "ms" => d.AddMilliseconds((int)n), _ => d.AddDays((int)n),
    };

    /// <summary>
    /// The result is a long. Spans that SQL Server's int-valued DATEDIFF rejects with an overflow
    /// error, such as milliseconds over about 24.8 days, are returned here in full.
    /// </summary>
    static long DateDiff(string part, DateTime a, DateTime b)
    {
        long Units(long unit) => b.Ticks / unit - a.Ticks / unit;
        return Part(part) switch
        {
            "y" => b.Year - a.Year,
            "q" => (b.Year * 4 + (b.Month - 1) / 3) - (a.Year * 4 + (a.Month - 1) / 3),
            "m" => (b.Year * 12 + b.Month) - (a.Year * 12 + a.Month),
            "wk" => (b.Date.AddDays(-(int)b.DayOfWeek) - a.Date.AddDays(-(int)a.DayOfWeek)).Days / 7,
            "h" => Units(TimeSpan.TicksPerHour), "mi" => Units(TimeSpan.TicksPerMinute),
            "s" => Units(TimeSpan.TicksPerSecond), "ms" => Units(TimeSpan.TicksPerMillisecond),
            _ => Units(TimeSpan.TicksPerDay),
        };
    }

    /// <summary>
    /// Week and weekday are always counted as under SET DATEFIRST 7: Sunday is day 1 and starts
    /// each week. SQL Server's answer varies with DATEFIRST, which Rewrite drops.
    /// </summary>
    static long DatePart(string part, DateTime d) => Part(part) switch
    {
        "y" => d.Year, "q" => (d.Month - 1) / 3 + 1, "m" => d.Month, "dy" => d.DayOfYear, "d" => d.Day,
        "wk" => (d.DayOfYear + (int)new DateTime(d.Year, 1, 1).DayOfWeek - 1) / 7 + 1, "dw" => (int)d.DayOfWeek + 1,
        "h" => d.Hour, "mi" => d.Minute, "s" => d.Second, _ => d.Millisecond,
    };

    void AddFunctions()
    {
        conn.CreateFunction("getdate", () => Fmt(DateTime.Now));
        conn.CreateFunction("sysdatetime", () => Fmt(DateTime.Now));
        conn.CreateFunction("getutcdate", () => Fmt(DateTime.UtcNow));
        conn.CreateFunction("newid", () => Guid.NewGuid().ToString().ToUpperInvariant());
        conn.CreateFunction<string, object, object, string>("dateadd", (p, n, d) =>
            n == null || ToDate(d) is not DateTime t ? null : Fmt(DateAdd(p, Convert.ToDouble(n, Inv), t)));
        conn.CreateFunction<string, object, object, long?>("datediff", (p, a, b) =>
            ToDate(a) is DateTime x && ToDate(b) is DateTime y ? DateDiff(p, x, y) : null);
        conn.CreateFunction<string, object, long?>("datepart", (p, d) => ToDate(d) is DateTime t ? DatePart(p, t) : null);
        conn.CreateFunction<object, long?>("year", d => ToDate(d)?.Year);
        conn.CreateFunction<object, long?>("month", d => ToDate(d)?.Month);
        conn.CreateFunction<object, long?>("day", d => ToDate(d)?.Day);
        conn.CreateFunction<string, long?>("len", s => s?.TrimEnd(' ').Length);
        // This is registered with two arguments only, so CHARINDEX with a start position fails
        // here. The search also ignores case whatever the column's collation, unlike SQL Server.
        conn.CreateFunction<string, string, long?>("charindex", (f, s) => f == null || s == null ? null
            : s.IndexOf(f, StringComparison.OrdinalIgnoreCase) + 1);
    }
}

/// <summary>T-SQL → SQLite text rewriting on a token list (whitespace and comments are kept before each token).</summary>
static class TSql
{
    sealed class Tok(string pre, string text, char kind)
    {
        public string Pre = pre, Text = text;
        public readonly char Kind = kind;  // w word, s string, q quoted name, p @param, n number, o other
        public bool Is(params string[] keywords) => Kind == 'w' && keywords.Contains(Text, StringComparer.OrdinalIgnoreCase);
        public bool Named(string name) => Kind is 'w' or 'q' && Bare.Equals(name, StringComparison.OrdinalIgnoreCase);
        public string Bare => Kind == 'q' ? Text[1..^1] : Text;
        public override string ToString() => Pre + Text;
    }

    static List<Tok> Lex(string s)
    {
        var list = new List<Tok>();
        int i = 0;
        while (true)
        {
            int start = i;
            while (i < s.Length)
            {
                if (char.IsWhiteSpace(s[i])) i++;
                else if (s[i] == '-' && i + 1 < s.Length && s[i + 1] == '-') { while (i < s.Length && s[i] != '\n') i++; }
                else if (s[i] == '/' && i + 1 < s.Length && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? s.Length : e + 2; }
                else break;
            }
            var pre = s[start..i];
            if (i >= s.Length) { if (pre.Length > 0) list.Add(new Tok(pre, "", 'e')); return list; }
            char c = s[i], k;
            int j = i + 1;
            if (c is 'N' or 'n' && j < s.Length && s[j] == '\'') { i++; j++; c = '\''; }  // N'...' is just a string
            if (c == '\'') { j = Close(s, j, '\''); k = 's'; }
            else if (c == '[') { j = Close(s, j, ']'); k = 'q'; }
            else if (c == '"') { j = Close(s, j, '"'); k = 'q'; }
            else if (char.IsLetter(c) || c is '_' or '@' or '#')
            {
                while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] is '_' or '@' or '#' or '$')) j++;
                k = c == '@' ? 'p' : 'w';
            }
            else if (char.IsDigit(c) || (c == '.' && j < s.Length && char.IsDigit(s[j])))
            {
                while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] == '.')) j++;
                k = 'n';
            }
            else
            {
                if (j < s.Length && "<>!=|".Contains(c) && "=>|".Contains(s[j])) j++;
                k = 'o';
            }
            list.Add(new Tok(pre, s[i..j], k));
            i = j;
        }
    }

    static int Close(string s, int j, char q)
    {
        while (j < s.Length)
            if (s[j] != q) j++;
            else if (j + 1 < s.Length && s[j + 1] == q) j += 2;
            else return j + 1;
        return j;
    }

    /// <summary>Index just past the ")" matching the "(" at open (or the list's end).</summary>
    static int PastClose(List<Tok> t, int open)
    {
        for (int d = 0, i = open; i < t.Count; i++)
            if (t[i].Text == "(") d++;
            else if (t[i].Text == ")" && --d == 0) return i + 1;
        return t.Count;
    }

    static readonly string[] Starters = ["CREATE", "DROP", "ALTER", "INSERT", "TRUNCATE", "USE", "PRINT", "DECLARE", "DELETE", "UPDATE", "BEGIN", "COMMIT", "ROLLBACK"];

    /// <summary>Splits a batch at ";" and where T-SQL lets a new statement start without one.</summary>
    public static IEnumerable<string> Statements(string batch)
    {
        var cur = new List<Tok>();
        int depth = 0;
        bool values = false;
        foreach (var t in Lex(batch))
        {
            if (depth == 0 && cur.Count > 0 && t.Kind == 'w' && StartsStatement(cur, t, values))
            {
                yield return string.Concat(cur);
                cur.Clear(); values = false;
            }
            if (t.Text == "(") depth++;
            else if (t.Text == ")") depth--;
            else if (depth == 0 && t.Is("VALUES")) values = true;
            if (t.Text == ";" && depth <= 0)
            {
                if (cur.Count > 0) yield return string.Concat(cur);
                cur.Clear(); values = false; depth = 0;
            }
            else cur.Add(t);
        }
        if (cur.Any(x => x.Kind != 'e')) yield return string.Concat(cur);
    }

    static bool StartsStatement(List<Tok> cur, Tok t, bool values)
    {
        var first = cur[0].Text.ToUpperInvariant();
        var prev = cur[^1];
        if (first == "WITH")   // WITH cte AS (...) <verb> ...: the statement is what its first top-level verb makes it
        {
            int depth = 0;
            first = null;
            foreach (var x in cur)
                if (x.Text == "(") depth++;
                else if (x.Text == ")") depth--;
                else if (depth == 0 && first == null && x.Is("SELECT", "INSERT", "UPDATE", "DELETE")) first = x.Text.ToUpperInvariant();
            if (first == null) return false;
        }
        if (prev.Is("ON", "FOR", "OF", "INSTEAD", "AFTER", "DELETE", "UPDATE", "INSERT") || first == "ALTER" && t.Is("DROP")) return false;
        if (t.Is(Starters)) return true;
        if (t.Is("SET")) return first is not ("UPDATE" or "CREATE" or "ALTER" or "MERGE");
        if (t.Is("SELECT"))
            return first is "UPDATE" or "DELETE" or "SET" or "DECLARE" || first == "INSERT" && values
                || first == "SELECT" && !prev.Is("UNION", "ALL", "EXCEPT", "INTERSECT");
        return false;
    }

    /// <summary>One T-SQL statement as SQLite text, or null for a statement with nothing to do (SET, USE, PRINT).</summary>
    public static string Rewrite(string statement, ISet<string> textParams, Database db)
    {
        var t = Lex(statement).Where(x => x.Kind != 'e').ToList();
        if (t.Count == 0) return null;
        if (t[0].Is("SET"))
        {
            // Every other SET is dropped and has no effect here, including SET @variable = ...,
            // SET DATEFIRST and SET IDENTITY_INSERT.
            if (t.Count > 2 && t[1].Is("NOCOUNT")) db.NoCount = t[2].Is("ON");
            return null;
        }
        if (t[0].Is("USE", "PRINT") || t[0].Is("GO")) return null;
        // SQLite cannot nest transactions, so a BEGIN TRAN inside an open one fails here. SQL
        // Server would only increment @@TRANCOUNT.
        if (t[0].Is("BEGIN") && (t.Count == 1 || t[1].Is("TRAN", "TRANSACTION"))) return "BEGIN";
        if (t[0].Is("COMMIT", "ROLLBACK")) return t[0].Text;
        // DELETE keeps an AUTOINCREMENT table's counter, so new identities continue after the old
        // highest one. SQL Server's TRUNCATE TABLE resets the identity to its seed.
        if (t[0].Is("TRUNCATE") && t.Count > 1 && t[1].Is("TABLE")) { t[0].Text = "DELETE"; t[1].Text = "FROM"; }

        var o = new List<Tok>();
        for (int i = 0; i < t.Count; i++)
        {
            Tok x = t[i], next = i + 1 < t.Count ? t[i + 1] : null;
            if (x.Named("dbo") && next?.Text == "." && i + 2 < t.Count) { t[i + 2].Pre = x.Pre; i++; continue; }   // dbo.Table
            if (x.Is("WITH") && next?.Text == "(" && i + 2 < t.Count && t[i + 2].Is("NOLOCK", "ROWLOCK", "UPDLOCK", "READUNCOMMITTED"))
            { i = PastClose(t, i + 1) - 1; continue; }                                      // WITH (NOLOCK)
            if (x.Text == "(" && next != null && next.Is("NOLOCK")) { i = PastClose(t, i) - 1; continue; }
            // SCOPE_IDENTITY and @@IDENTITY both become last_insert_rowid, which reverts when a
            // trigger ends. So @@IDENTITY here does not report a row that a trigger inserted, as
            // SQL Server's does.
            if (x.Is("ISNULL")) x.Text = "IFNULL";
            else if (x.Is("SCOPE_IDENTITY")) x.Text = "last_insert_rowid";
            else if (x.Kind == 'p' && x.Text.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase)) x = new Tok(x.Pre, "last_insert_rowid()", 'w');
            else if (x.Text == "(" && next != null && next.Is("MAX") && i + 2 < t.Count && t[i + 2].Text == ")" && o.Count > 0 && o[^1].Kind is 'w' or 'q')
                next.Text = "2147483647";                                                    // varchar(max)
            else if (x.Is("DATEADD", "DATEDIFF", "DATEPART") && next?.Text == "(" && i + 2 < t.Count && t[i + 2].Kind == 'w')
                t[i + 2] = new Tok(t[i + 2].Pre, "'" + t[i + 2].Text + "'", 's');          // DATEADD(MONTH, ...)
            else if (x.Text == "+" && i > 0 && next != null && IsConcat(t[i - 1], next, textParams)) x.Text = "||";
            o.Add(x);
        }
        if (o[0].Is("CREATE")) o = Create(o);
        Compound(o);
        Top(o);
        Output(o);
        return string.Concat(o);
    }

    /// <summary>
    /// Only a string literal on either side, or two string-valued parameters, turn + into ||.
    /// Column + column stays +, which SQLite evaluates as numeric addition, so text columns are not
    /// joined as they are in SQL Server.
    /// </summary>
    static bool IsConcat(Tok a, Tok b, ISet<string> textParams)
    {
        bool Text(Tok x) => x.Kind == 'p' && textParams.Contains(x.Text);
        return a.Kind == 's' || b.Kind == 's' || Text(a) && Text(b);
    }

    /// <summary>UNION [ALL] (SELECT ...) → UNION [ALL] SELECT ...: SQLite takes no parentheses around a compound's member.</summary>
    static void Compound(List<Tok> t)
    {
        for (int i = 0; i + 2 < t.Count; i++)
        {
            if (!t[i].Is("UNION", "EXCEPT", "INTERSECT")) continue;
            int open = t[i + 1].Is("ALL") ? i + 2 : i + 1;
            if (open + 1 >= t.Count || t[open].Text != "(" || !t[open + 1].Is("SELECT")) continue;
            int close = PastClose(t, open) - 1;
            if (close >= t.Count || t[close].Text != ")") continue;
            t.RemoveAt(close);
            t[open + 1].Pre = t[open].Pre;
            t.RemoveAt(open);
        }
    }

    /// <summary>SELECT [DISTINCT] TOP n / TOP (n) ... → SELECT ... LIMIT n, at the end of that SELECT's scope.</summary>
    static void Top(List<Tok> t)
    {
        // Only a TOP after SELECT is rewritten; UPDATE, DELETE or INSERT TOP (n) reach SQLite
        // unchanged. A TOP in a compound's first member gets its LIMIT at the statement's end,
        // which limits the whole compound rather than that member.
        for (int i = t.Count - 1; i >= 0; i--)
        {
            if (!t[i].Is("SELECT")) continue;
            int j = i + 1;
            if (j < t.Count && t[j].Is("DISTINCT", "ALL")) j++;
            if (j + 1 >= t.Count || !t[j].Is("TOP")) continue;
            int end = t[j + 1].Text == "(" ? PastClose(t, j + 1) : j + 2;
            var limit = string.Concat(t.Skip(j + 1).Take(end - j - 1).Select(x => x.Text));
            t.RemoveRange(j, end - j);
            int k = i + 1;
            for (int d = 0; k < t.Count; k++)
                if (t[k].Text == "(") d++;
                else if (t[k].Text == ")" && d-- == 0) break;
            t.Insert(k, new Tok(" ", "LIMIT " + limit, 'w'));
        }
    }

    /// <summary>OUTPUT INSERTED.x, INSERTED.y → RETURNING x, y at the end of the statement.</summary>
    static void Output(List<Tok> t)
    {
        // SQLite's RETURNING gives the values after the change. So OUTPUT DELETED.x in an UPDATE
        // returns the new value here, not the old one that SQL Server gives.
        int i = t.FindIndex(x => x.Is("OUTPUT"));
        if (i < 0 || !t[0].Is("INSERT", "UPDATE", "DELETE")) return;
        int end = i + 1;
        for (int d = 0; end < t.Count; end++)
        {
            if (t[end].Text == "(") d++;
            else if (t[end].Text == ")") d--;
            else if (d == 0 && t[end].Is("VALUES", "SELECT", "DEFAULT", "WHERE", "FROM", "INTO")) break;
        }
        var cols = new List<Tok>();
        for (int k = i + 1; k < end; k++)
            if (t[k].Is("INSERTED", "DELETED") && k + 1 < end && t[k + 1].Text == ".") k++;
            else cols.Add(t[k]);
        t.RemoveRange(i, end - i);
        t.Add(new Tok(" ", "RETURNING " + string.Concat(cols).Trim(), 'w'));
    }

    static readonly string[] TextTypes = ["char", "varchar", "nchar", "nvarchar", "text", "ntext"];

    /// <summary>CREATE TABLE/INDEX: IDENTITY → INTEGER PRIMARY KEY AUTOINCREMENT, text columns COLLATE NOCASE
    /// (SQL Server's default collation ignores case), and SQL Server-only options (CLUSTERED, WITH (...), ON [PRIMARY]) dropped.</summary>
    static List<Tok> Create(List<Tok> t)
    {
        t.RemoveAll(x => x.Is("CLUSTERED", "NONCLUSTERED", "ROWGUIDCOL"));
        for (int i = 0; i + 1 < t.Count; i++)
            if (t[i].Is("WITH") && t[i + 1].Text == "(" && i > 0 && t[i - 1].Text == ")") { t.RemoveRange(i, PastClose(t, i + 1) - i); i--; }
            else if (t[i].Is("TEXTIMAGE_ON") || t[i].Is("ON") && t[i + 1].Kind == 'q' && t[i + 1].Named("PRIMARY")) { t.RemoveRange(i, 2); i--; }
        if (t.Count < 3 || !t[1].Is("TABLE")) return t;
        int open = t.FindIndex(x => x.Text == "(");
        if (open < 0) return t;
        int close = PastClose(t, open) - 1;
        var defs = new List<List<Tok>> { new() };
        for (int i = open + 1, d = 0; i < close; i++)
        {
            if (t[i].Text == "(") d++;
            else if (t[i].Text == ")") d--;
            if (d == 0 && t[i].Text == ",") defs.Add([]); else defs[^1].Add(t[i]);
        }
        string identity = null;
        foreach (var d in defs.Where(d => d.Count > 1 && !d[0].Is("CONSTRAINT", "PRIMARY", "UNIQUE", "FOREIGN", "CHECK", "INDEX")))
        {
            if (d[1].Kind == 'q') d[1] = new Tok(d[1].Pre, d[1].Bare, 'w');
            int typeEnd = d.Count > 2 && d[2].Text == "(" ? PastClose(d, 2) : 2;
            int ip = d.FindIndex(x => x.Is("IDENTITY"));
            if (ip > 0)
            {
                identity = d[0].Bare;
                // The seed and increment of IDENTITY(seed, increment) are dropped, so numbering
                // follows SQLite's AUTOINCREMENT, starting at 1 with step 1.
                int end = ip + 1 < d.Count && d[ip + 1].Text == "(" ? PastClose(d, ip + 1) : ip + 1;
                d.RemoveRange(ip, end - ip);
                for (int k = 1; k + 1 < d.Count; k++)
                    if (d[k].Is("PRIMARY") && d[k + 1].Is("KEY")) d.RemoveRange(k--, 2);
                    else if (d[k].Is("NOT") && d[k + 1].Is("FOR")) d.RemoveRange(k--, 3);
                d.RemoveRange(1, typeEnd - 1);
                d.Insert(1, new Tok(" ", "INTEGER PRIMARY KEY AUTOINCREMENT", 'w'));
            }
            else if (TextTypes.Contains(d[1].Text.ToLowerInvariant()))
            {
                int c = d.FindIndex(x => x.Is("COLLATE"));
                // SQLite's NOCASE folds only ASCII letters, so non-ASCII text compares
                // case-sensitively here, unlike under a SQL Server _CI collation.
                if (c > 0 && c + 1 < d.Count) d[c + 1].Text = d[c + 1].Text.Contains("_CI", StringComparison.OrdinalIgnoreCase) ? "NOCASE" : "BINARY";
                else d.Insert(typeEnd, new Tok(" ", "COLLATE NOCASE", 'w'));
            }
            for (int k = 0; k + 2 < d.Count; k++)                                       // DEFAULT GETDATE() → DEFAULT (GETDATE())
                if (d[k].Is("DEFAULT") && d[k + 1].Kind == 'w' && d[k + 2].Text == "(")
                {
                    d.Insert(PastClose(d, k + 2), new Tok("", ")", 'o'));
                    d.Insert(k + 1, new Tok(" ", "(", 'o'));
                }
        }
        if (identity != null)                                                            // its PRIMARY KEY (ID) constraint goes
            defs.RemoveAll(d => d.Count > 0 && d.Any(x => x.Is("PRIMARY"))
                && d.Where(x => x.Kind is 'w' or 'q').Select(x => x.Bare).Except(["CONSTRAINT", "PRIMARY", "KEY", "ASC", "DESC"], StringComparer.OrdinalIgnoreCase)
                    .Skip(d[0].Is("CONSTRAINT") ? 1 : 0).SequenceEqual([identity], StringComparer.OrdinalIgnoreCase));
        var o = t.Take(open + 1).ToList();
        for (int i = 0; i < defs.Count; i++)
        {
            if (i > 0) o.Add(new Tok("", ",", 'o'));
            o.AddRange(defs[i]);
        }
        o.Add(new Tok(close < t.Count ? t[close].Pre : "", ")", 'o'));
        return o;
    }
}
