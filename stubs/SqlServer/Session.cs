// SQL Server stand-in (TDS listener handing statements to MariaDB): one client connection and its MariaDB connection.
using System.Data.Common;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace SqlServerStandIn;

sealed class Session(TcpClient client, string dbHost, int dbPort, int spid)
{
    // [brackets] and "quoted" names, backslash as a plain character and errors (not silent truncation) on bad writes, as in T-SQL.
    const string SqlMode = "MSSQL,NO_BACKSLASH_ESCAPES,STRICT_TRANS_TABLES";
    static readonly bool Trace = Environment.GetEnvironmentVariable("TDS_TRACE") == "1";
    static long lastDescriptor;

    readonly TdsStream tds = new(client.GetStream(), spid);
    MySqlConnection? db;
    long transaction; // descriptor of the open transaction, 0 when none

    public void Run()
    {
        try
        {
            if (Login()) Serve();
        }
        catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException) { }
        catch (Exception e) { Console.Error.WriteLine($"[{spid}] {e}"); }
        finally
        {
            db?.Dispose(); // an open transaction is rolled back by MariaDB when its connection goes
            client.Dispose();
        }
    }

    bool Login()
    {
        if (tds.Read() is not { Type: 0x12 }) return false;
        // PRELOGIN reply: VERSION (offset 11, 6 bytes), ENCRYPTION (offset 17, 1 byte) = NOT_SUP, terminator.
        tds.Write([0x00, 0x00, 0x0B, 0x00, 0x06, 0x01, 0x00, 0x11, 0x00, 0x01, 0xFF,
                   0x0F, 0x00, 0x07, 0xD0, 0x00, 0x00, 0x02]);

        if (tds.Read() is not { Type: 0x10 } login) return false;
        var r = new TdsReader(login.Data);
        string Field(int at, bool password = false)
        {
            r.Pos = at;
            int offset = r.U16(), chars = r.U16();
            var b = login.Data.AsSpan(offset, 2 * chars).ToArray();
            if (password) for (int i = 0; i < b.Length; i++) { int x = b[i] ^ 0xA5; b[i] = (byte)((x << 4 | x >> 4) & 0xFF); }
            return System.Text.Encoding.Unicode.GetString(b);
        }
        r.Pos = 8;
        int packetSize = (int)r.U32();
        string user = Field(40), password = Field(44, true), database = Field(68);

        var w = new TdsWriter();
        var csb = new MySqlConnectionStringBuilder
        {
            Server = dbHost, Port = (uint)dbPort, UserID = user, Password = password, Database = database,
            Pooling = false, AllowUserVariables = true, GuidFormat = MySqlGuidFormat.None,
            ConvertZeroDateTime = true, DefaultCommandTimeout = 0, NoBackslashEscapes = true,
        };
        try
        {
            db = new MySqlConnection(csb.ConnectionString);
            db.Open();
            Exec($"SET SESSION sql_mode='{SqlMode}'");
            if (database == "") database = db.Database;
        }
        catch (MySqlException e)
        {
            Console.Error.WriteLine($"[{spid}] login refused for '{user}': {e.Message}");
            // SQL Server's login failure message does not say why the login failed. Here MariaDB's
            // own error text is added to it, so the client sees the reason.
            w.Error(18456, 14, $"Login failed for user '{user}'. {e.Message}");
            w.Done(0x02, 0, 0);
            tds.Write(w.Finish());
            return false;
        }

        packetSize = Math.Clamp(packetSize == 0 ? 4096 : packetSize, 512, 32767);
        w.EnvChange(1, database, "master");
        w.EnvChange(7, TdsWriter.Collation, []);
        w.EnvChange(2, "us_english", "");
        w.EnvChange(4, packetSize.ToString(), "4096");
        w.LoginAck("Microsoft SQL Server", [15, 0, 0x07, 0xD0]);
        w.Done(0, 0, 0);
        tds.Write(w.Finish());
        tds.PacketSize = packetSize;
        return true;
    }

    void Serve()
    {
        while (tds.Read() is { } message)
        {
            var w = new TdsWriter();
            try
            {
                if ((message.Status & 0x08) != 0) Reset();
                var r = new TdsReader(message.Data);
                switch (message.Type)
                {
                    // The batch is split only at semicolons. T-SQL statements that SQL Server
                    // accepts one after another without ';' reach MariaDB here as a single
                    // statement.
                    case 0x01: r.SkipAllHeaders(); Execute(r.Utf16(r.Remaining / 2), [], w); break;
                    case 0x03: Rpc(r, w); break;
                    case 0x0E: TransactionRequest(r, w); break;
                    case 0x06: w.Done(0x20, 0, 0); break; // attention: the request has already been answered
                    default: throw new NotSupportedException($"TDS message type 0x{message.Type:X2} is not supported by the stand-in");
                }
            }
            catch (Exception e) when (e is not IOException and not SocketException)
            {
                // Error numbers are MariaDB's, not SQL Server's. A client that checks for a SQL
                // Server error number, such as the one for a duplicate key, will not find it.
                w.Error(e is MySqlException me ? me.Number : 50000, 16, e.Message);
                w.Done(0x02, 0, 0);
            }
            tds.Write(w.Finish());
            if (db!.State != System.Data.ConnectionState.Open) return; // MariaDB went away: drop the client too
        }
    }

    /// <summary>RESETCONNECTION (a pooled connection reused): back to a fresh session.</summary>
    void Reset()
    {
        // Only the open transaction and foreign key checks are reset. SQL Server's reset also
        // drops temporary tables and restores SET options; here those carry over to the next user
        // of the pooled connection.
        Exec("ROLLBACK");
        Exec("SET foreign_key_checks=1");
        transaction = 0;
    }

    void Rpc(TdsReader r, TdsWriter w)
    {
        r.SkipAllHeaders();
        int nameLength = r.U16();
        string proc = nameLength == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "special procedure") : r.Utf16(nameLength);
        r.U16(); // option flags
        var parameters = new List<(string Name, object Value)>();
        while (!r.End) parameters.Add(TdsTypes.ReadParameter(r));
        if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || parameters.Count == 0 || parameters[0].Value is not string sql)
            throw new NotSupportedException($"RPC {proc} is not supported by the stand-in (only sp_executesql)");
        Execute(sql, parameters.Where(p => p.Name.StartsWith('@')).ToList(), w);
    }

    void TransactionRequest(TdsReader r, TdsWriter w)
    {
        r.SkipAllHeaders();
        int request = r.U16();
        switch (request)
        {
            case 5: // begin: isolation level, name
                string? level = r.U8() switch { 1 => "READ UNCOMMITTED", 2 => "READ COMMITTED", 3 => "REPEATABLE READ", 4 => "SERIALIZABLE", _ => null };
                // Without SESSION, MariaDB applies this level to the next transaction only,
                // whereas SQL Server keeps it for the rest of the session. Levels with no case
                // above, such as snapshot, change nothing.
                if (level != null) Exec($"SET TRANSACTION ISOLATION LEVEL {level}");
                Begin(w);
                break;
            case 7 or 8: // commit / rollback: name, flags (0x01 = begin a new one)
                string name = r.BVarchar();
                int flags = r.Remaining > 0 ? r.U8() : 0;
                if (request == 8 && name != "") { Exec($"ROLLBACK TO SAVEPOINT `{name.Replace("`", "``")}`"); break; }
                Exec(request == 7 ? "COMMIT" : "ROLLBACK");
                w.EnvChange((byte)(request == 7 ? 9 : 10), [], BitConverter.GetBytes(transaction));
                transaction = 0;
                if ((flags & 1) != 0) Begin(w);
                break;
            case 9: // save point
                Exec($"SAVEPOINT `{r.BVarchar().Replace("`", "``")}`");
                break;
            default:
                throw new NotSupportedException($"transaction request {request} is not supported by the stand-in");
        }
        w.Done(0, 0, 0);
    }

    void Begin(TdsWriter w)
    {
        Exec("START TRANSACTION");
        transaction = Interlocked.Increment(ref lastDescriptor);
        w.EnvChange(8, BitConverter.GetBytes(transaction), []);
        if (Trace) Console.Error.WriteLine($"[{spid}] begin transaction {transaction}");
    }

    void Exec(string sql)
    {
        if (Trace) Console.Error.WriteLine($"[{spid}] {sql}");
        using var cmd = new MySqlCommand(sql, db);
        cmd.ExecuteNonQuery();
    }

    /// <summary>Runs each statement of a batch in order: a result set per SELECT, a DONE with a count per
    /// INSERT/UPDATE/DELETE. The first error ends the batch with an ERROR token.</summary>
    void Execute(string sql, List<(string Name, object Value)> parameters, TdsWriter w)
    {
        var statements = SqlText.Split(SqlText.Rewrite(sql));
        if (statements.Count == 0) w.Done(0, 0, 0);
        foreach (string statement in statements)
        {
            if (Trace) Console.Error.WriteLine($"[{spid}] {statement}" + string.Concat(parameters.Select(p => $" {p.Name}={Show(p.Value)}")));
            try
            {
                using var cmd = new MySqlCommand(statement, db);
                foreach (var (name, value) in parameters) cmd.Parameters.AddWithValue(name, value);
                bool results = false;
                int affected;
                using (var reader = cmd.ExecuteReader())
                {
                    do
                    {
                        if (reader.FieldCount == 0) continue;
                        results = true;
                        var schema = reader.GetColumnSchema();
                        var columns = schema.Select((c, i) => TdsTypes.Describe(c, reader.GetFieldType(i))).ToList();
                        TdsTypes.WriteColMetadata(w, columns);
                        long rows = 0;
                        for (; reader.Read(); rows++)
                        {
                            w.U8(0xD1);
                            for (int i = 0; i < columns.Count; i++)
                                TdsTypes.WriteValue(w, columns[i], reader.IsDBNull(i) ? null : reader.GetValue(i));
                        }
                        // Replies to sp_executesql also end with plain DONE tokens, where SQL
                        // Server sends DONEINPROC, a return status and DONEPROC.
                        w.Done(0x10, 0xC1, rows); // 0xC1 = SELECT: counted rows are not "affected"
                    } while (reader.NextResult());
                    affected = reader.RecordsAffected;
                }
                if (!results)
                {
                    int command = SqlText.DmlCommand(statement);
                    if (command != 0) w.Done(0x10, command, Math.Max(affected, 0));
                    else w.Done(0, 0, 0);
                }
            }
            catch (Exception e) when (e is not IOException and not SocketException)
            {
                if (Trace) Console.Error.WriteLine($"[{spid}] error: {e.Message}");
                w.Error(e is MySqlException me ? me.Number : 50000, 16, e.Message);
                w.Done(0x02, 0, 0);
                // The first failing statement ends the whole batch. SQL Server continues with the
                // next statement after many statement-level errors, such as a constraint
                // violation.
                return;
            }
        }
    }

    static string Show(object v) => v switch
    {
        DBNull => "NULL",
        byte[] b => $"<{b.Length} bytes>",
        string s => "'" + (s.Length > 60 ? s[..60] + "…" : s) + "'",
        _ => v.ToString() ?? "",
    };
}

/// <summary>The few T-SQL forms MariaDB does not take, and batch splitting.</summary>
static class SqlText
{
    const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
    const string Name = @"(?:\[[^\]]*\]|`[^`]*`|""[^""]*""|[\w.]+)";

    // [dbo].[t] / dbo.t -> [t]
    static readonly Regex Dbo = new(@"\[dbo\]\s*\.\s*|\bdbo\s*\.(?=\s*[\[\w`""])", Options);

    // ALTER TABLE t [WITH CHECK|NOCHECK] NOCHECK|CHECK CONSTRAINT c|ALL -> SET foreign_key_checks=0|1
    // (a real ALTER TABLE in MariaDB would also commit the open transaction).
    static readonly Regex Constraint = new(
        $@"\bALTER\s+TABLE\s+{Name}\s+(?:WITH\s+(?:NO)?CHECK\s+)?(NO)?CHECK\s+CONSTRAINT\s+{Name}(?:\s*,\s*{Name})*", Options);

    // @@IDENTITY -> this connection's last AUTO_INCREMENT value, as DECIMAL(38,0) like SQL Server's numeric.
    static readonly Regex Identity = new(@"@@IDENTITY\b", Options);

    // SET FMTONLY / NO_BROWSETABLE ON|OFF, which SqlClient puts around schema-only and key-info reads -> dropped
    // (the rows then come too, and no key-column information is given).
    static readonly Regex ClientOptions = new(@"\bSET\s+(?:FMTONLY|NO_BROWSETABLE)\s+(?:ON|OFF)\b", Options);

    public static string Rewrite(string sql)
    {
        sql = ClientOptions.Replace(sql, "");
        sql = Dbo.Replace(sql, "");
        sql = Constraint.Replace(sql, m => $"SET foreign_key_checks={(m.Groups[1].Success ? 0 : 1)}");
        // LAST_INSERT_ID gives the first value of a multi-row insert, and 0 when nothing was
        // inserted. @@IDENTITY gives the last value, and NULL when nothing was inserted.
        return Identity.Replace(sql, "CAST(LAST_INSERT_ID() AS DECIMAL(38,0))");
    }

    /// <summary>Splits on ';' outside quotes, brackets and comments; drops empty statements.</summary>
    public static List<string> Split(string sql)
    {
        var statements = new List<string>();
        int start = 0;
        for (int i = 0; i < sql.Length; i++)
        {
            char c = sql[i];
            if (c is '\'' or '"' or '`' or '[')
            {
                char close = c == '[' ? ']' : c;
                for (i++; i < sql.Length; i++)
                    if (sql[i] == close && !(i + 1 < sql.Length && sql[i + 1] == close)) break;
                    else if (sql[i] == close) i++; // doubled quote stands for itself
            }
            else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                while (i < sql.Length && sql[i] != '\n') i++;
            else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
            {
                int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                i = end < 0 ? sql.Length : end + 1;
            }
            else if (c == ';')
            {
                statements.Add(sql[start..i]);
                start = i + 1;
            }
        }
        statements.Add(sql[start..]);
        return statements.Where(s => !IsBlank(s)).Select(s => s.Trim()).ToList();
    }

    static bool IsBlank(string s) => Regex.Replace(s, @"--[^\n]*|/\*.*?\*/", "", RegexOptions.Singleline).Trim().Length == 0;

    /// <summary>SQL Server's DONE command code for statements whose row count ExecuteNonQuery reports, else 0.</summary>
    public static int DmlCommand(string statement) =>
        Regex.Match(statement, @"^(?:\s|\(|--[^\n]*\n|/\*.*?\*/)*(\w+)", RegexOptions.Singleline).Groups[1].Value.ToUpperInvariant() switch
        {
            "INSERT" or "REPLACE" => 0xC3,
            "DELETE" => 0xC4,
            "UPDATE" or "MERGE" => 0xC5,
            _ => 0,
        };
}
