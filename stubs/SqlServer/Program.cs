// Stand-in for SQL Server (for local runs and tests): the command line.
//   serve <port> <dataFolder> [database=script.sql ...]  serves TDS on 127.0.0.1:<port>, after running each script
//                                                         whose database file does not exist yet
//   run <dataFolder> <database> <script.sql>              runs a T-SQL script (GO separators) against <dataFolder>/<database>.db
// Each database name is one SQLite file in the data folder.
using System.Text.RegularExpressions;

static string RunScript(string folder, string database, string script, bool print)
{
    try
    {
        Directory.CreateDirectory(folder);
        using var db = new Database(Database.FileFor(folder, database));
        var batches = Regex.Split(File.ReadAllText(script), @"^\s*GO\s*(?:--.*)?$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
        for (int i = 0; i < batches.Length; i++)
        {
            try
            {
                db.Execute(batches[i], new Dictionary<string, object>(), r =>
                {
                    if (print) foreach (var row in r.Rows) Console.WriteLine(string.Join('\t', row.Select(v => v ?? "NULL")));
                });
            }
            catch (SqlError e) { return $"{script}, batch {i + 1}: Msg {e.Number}: {e.Message}"; }
        }
        return null;
    }
    catch (Exception e) { return $"{script}: {e.Message}"; }
}

if (args.Length >= 3 && args[0] == "serve" && int.TryParse(args[1], out var port))
{
    Directory.CreateDirectory(args[2]);
    foreach (var pair in args.Skip(3))
    {
        int eq = pair.IndexOf('=');
        var error = eq <= 0 ? $"expected database=script.sql, got '{pair}'"
            : File.Exists(Database.FileFor(args[2], pair[..eq])) ? null : RunScript(args[2], pair[..eq], pair[(eq + 1)..], false);
        if (error != null) { Console.Error.WriteLine(error); return 1; }
    }
    await new TdsServer(args[2]).ServeAsync(port);
    return 0;
}
if (args.Length == 4 && args[0] == "run")
{
    var error = RunScript(args[1], args[2], args[3], true);
    if (error != null) Console.Error.WriteLine(error);
    return error == null ? 0 : 1;
}
Console.Error.WriteLine("usage: SqlServerStandIn serve <port> <dataFolder> [database=script.sql ...]\n" +
                        "       SqlServerStandIn run <dataFolder> <database> <script.sql>");
return 2;
