// Stand-in for SQL Server (for local runs and tests): the TDS 7.4 side. Serves System.Data.SqlClient on 127.0.0.1
// (PRELOGIN without encryption, LOGIN7, SQLBatch, RPC sp_executesql, attention, multi-packet messages) and answers
// with SQL Server's tokens (ENVCHANGE, LOGINACK, COLMETADATA, ROW, DONE, ERROR), running the SQL through Database.
using System.Buffers.Binary;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

sealed class TdsServer(string folder)
{
    int spids = 50;

    public async Task ServeAsync(int port)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"listening on 127.0.0.1:{port}");
        while (true)
        {
            var client = await listener.AcceptTcpClientAsync();
            client.NoDelay = true;
            var session = new TdsSession(client, folder, Interlocked.Increment(ref spids));
            new Thread(session.Run) { IsBackground = true }.Start();
        }
    }
}

/// <summary>One client connection: its own thread and its own SQLite connection.</summary>
sealed class TdsSession(TcpClient client, string folder, int spid)
{
    static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];   // SQL_Latin1_General_CP1_CI_AS (code page 1252)
    static readonly Encoding Ansi = CodePagesEncodingProvider.Instance.GetEncoding(1252);
    static readonly DateTime Base1900 = new(1900, 1, 1);
    readonly Stream net = new BufferedStream(client.GetStream(), 1 << 16);
    int packetSize = 4096;
    byte packetId;
    Database db;

    public void Run()
    {
        try
        {
            while (ReadMessage() is var (type, status, m))
            {
                if (type == 0x12) SendPrelogin();
                else if (type == 0x10) { if (!Login(m)) return; }
                else if (type == 0x06) { var w = new Tokens(); w.Done(0xFD, 0x20, 0, 0); Send(w); }   // attention
                else if (type is 0x01 or 0x03 && db != null) Execute(type == 0x03, (status & 0x18) != 0, m);
                else
                {
                    var w = new Tokens();
                    w.Error(50000, $"TDS message type 0x{type:X2} is not supported by the SQL Server stand-in.");
                    w.Done(0xFD, 0x02, 0, 0);
                    Send(w);
                }
            }
        }
        catch (Exception e) when (e is IOException or SocketException or EndOfStreamException) { }
        catch (Exception e) { Console.Error.WriteLine($"spid {spid}: {e}"); }
        finally { db?.Dispose(); client.Dispose(); }
    }

    /// <summary>Reads packets up to the one marked end-of-message; null when the client has gone.</summary>
    (byte type, byte status, byte[] data)? ReadMessage()
    {
        var body = new MemoryStream();
        var h = new byte[8];
        byte type = 0, status = 0;
        for (bool first = true; ; first = false)
        {
            if (net.ReadAtLeast(h, 8, throwOnEndOfStream: !first) < 8) return null;
            if (first) (type, status) = (h[0], h[1]);
            var data = new byte[(h[2] << 8 | h[3]) - 8];
            net.ReadExactly(data);
            body.Write(data);
            if ((h[1] & 0x01) != 0) return (type, status, body.ToArray());
        }
    }

    void Send(Tokens w) => Send(0x04, w.Ms.GetBuffer(), (int)w.Ms.Length);

    void Send(byte type, byte[] data, int length)
    {
        int off = 0, max = packetSize - 8;
        do
        {
            int n = Math.Min(max, length - off);
            byte[] h = [type, (byte)(off + n >= length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), (byte)(spid >> 8), (byte)spid, ++packetId, 0];
            net.Write(h);
            net.Write(data, off, n);
            off += n;
        } while (off < length);
        net.Flush();
    }

    void SendPrelogin()
    {
        // VERSION 15.0.2000, ENCRYPTION = 2 (not supported: the login and all that follows come in clear), INSTOPT, MARS off
        byte[] p = [0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
                    15, 0, 0x07, 0xD0, 0, 0, 0x02, 0x00, 0x00];
        Send(0x04, p, p.Length);
    }

    /// <summary>
    /// Unlike SQL Server, the LOGIN7 user name and password are never checked, so any credentials
    /// connect; only the requested packet size and database name are read.
    /// </summary>
    bool Login(byte[] m)
    {
        packetSize = Math.Clamp(BitConverter.ToInt32(m, 8), 512, 32767);
        string Field(int at) => Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, at), BitConverter.ToUInt16(m, at + 2) * 2);
        var name = Field(68);
        if (name.Length == 0) name = "master";
        var w = new Tokens();
        try
        {
            var file = Database.FileFor(folder, name);
            if (!File.Exists(file) && name != "master")
                throw new SqlError(4060, $"Cannot open database \"{name}\" requested by the login. The login failed.");
            db = new Database(file);
        }
        catch (Exception e)
        {
            w.Error(e is SqlError s ? s.Number : 4060, e.Message);
            w.Done(0xFD, 0x02, 0, 0);
            Send(w);
            return false;
        }
        w.EnvChange(1, name, "master");
        w.EnvChange(7, Collation, []);   // without it every VarChar parameter fails in the client
        w.EnvChange(4, packetSize.ToString(CultureInfo.InvariantCulture), "4096");
        w.LoginAck();
        w.Done(0xFD, 0, 0, 0);
        Send(w);
        return true;
    }

    void Execute(bool rpc, bool reset, byte[] m)
    {
        var w = new Tokens();
        if (reset) { db.Reset(); w.EnvChange(18, [], []); }   // a pooled connection's reset, acknowledged
        byte done = rpc ? (byte)0xFF : (byte)0xFD;
        try
        {
            var (sql, prms) = rpc ? ParseRpc(m) : (Encoding.Unicode.GetString(m, BitConverter.ToInt32(m, 0), m.Length - BitConverter.ToInt32(m, 0)), []);
            db.Execute(sql, prms, r => WriteResult(w, r, done));
            if (rpc) { w.ReturnStatus(0); w.Done(0xFE, 0, 0, 0); }
            else if (!w.EndLastDone()) w.Done(0xFD, 0, 0, 0);
        }
        catch (Exception e)
        {
            w.Error(e is SqlError s ? s.Number : 50000, e.Message);
            if (rpc) { w.ReturnStatus(0); w.Done(0xFE, 0x02, 0, 0); }
            else w.Done(0xFD, 0x02, 0, 0);
        }
        Send(w);
    }

    // ---- RPC sp_executesql: statement, declarations, then the values ----

    (string, Dictionary<string, object>) ParseRpc(byte[] m)
    {
        var r = new Reader(m, BitConverter.ToInt32(m, 0));
        int nameLength = r.U16();
        // Only sp_executesql is served, either by name or by procedure id 10; any other procedure,
        // which SQL Server would run, fails here with error 2812.
        if (nameLength == 0xFFFF) { if (r.U16() is var id && id != 10) throw new SqlError(2812, $"Could not find stored procedure with id {id}."); }
        else if (r.Text(nameLength) is var proc && !proc.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase))
            throw new SqlError(2812, $"Could not find stored procedure '{proc}'.");
        r.U16();
        string sql = null, declarations = "";
        var prms = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; r.Pos < m.Length && m[r.Pos] < 0x80; i++)
        {
            var name = r.Text(r.B());
            bool missing = (r.B() & 0x02) != 0;
            var value = ReadValue(r);
            if (i == 0) sql = value as string;
            else if (i == 1) declarations = value as string;
            else if (missing)
                throw new SqlError(8178, $"The parameterized query '({declarations}){sql}' expects the parameter '{name}', which was not supplied.");
            else prms[name.StartsWith('@') ? name : "@" + name] = value;
        }
        return (sql ?? "", prms);
    }

    /// <summary>
    /// Only the parameter types in the cases below are accepted. Others that SQL Server takes, such
    /// as datetime2, time, datetimeoffset or xml, end in error 8016 here.
    /// </summary>
    static object ReadValue(Reader r)
    {
        byte t = r.B();
        switch (t)
        {
            case 0x26 or 0x68 or 0x6D or 0x6E or 0x6F or 0x24:   // INTN, BITN, FLTN, MONEYN, DATETIMN, GUID
            {
                r.B();
                int n = r.B();
                if (n == 0) return null;
                return t switch
                {
                    0x26 => n switch { 1 => (long)r.B(), 2 => (long)(short)r.U16(), 4 => (long)r.I32(), _ => r.I64() },
                    0x68 => r.B() != 0 ? 1L : 0L,
                    0x6D => n == 4 ? BitConverter.Int32BitsToSingle(r.I32()) : BitConverter.Int64BitsToDouble(r.I64()),
                    0x6E => n == 4 ? r.I32() / 10000m : ((long)r.I32() << 32 | (uint)r.I32()) / 10000m,
                    0x6F => n == 4 ? Base1900.AddDays(r.U16()).AddMinutes(r.U16())
                        : Base1900.AddDays(r.I32()).AddTicks((long)Math.Round((uint)r.I32() * (TimeSpan.TicksPerSecond / 300.0))),
                    _ => new Guid(r.Bytes(16)).ToString().ToUpperInvariant(),
                };
            }
            case 0x28:                                              // DATEN: 3-byte days since 0001-01-01
            {
                if (r.B() == 0) return null;
                var b = r.Bytes(3);
                return DateTime.MinValue.AddDays(b[0] | b[1] << 8 | b[2] << 16);
            }
            case 0x6A or 0x6C:                                      // DECIMALN, NUMERICN
            {
                r.B(); r.B();
                byte scale = r.B();
                int n = r.B();
                if (n == 0) return null;
                bool positive = r.B() == 1;
                var b = new byte[16];
                r.Bytes(n - 1).AsSpan(0, Math.Min(12, n - 1)).CopyTo(b);
                return new decimal(BitConverter.ToInt32(b, 0), BitConverter.ToInt32(b, 4), BitConverter.ToInt32(b, 8), !positive, scale);
            }
            case 0xA7 or 0xAF or 0xE7 or 0xEF or 0xA5 or 0xAD:      // (N)VARCHAR, (N)CHAR, VARBINARY, BINARY; 0xFFFF = (max), sent as PLP
            {
                int max = r.U16();
                if (t is not (0xA5 or 0xAD)) r.Bytes(5);
                var b = max == 0xFFFF ? r.Plp() : r.U16() is var n && n == 0xFFFF ? null : r.Bytes(n);
                if (b == null) return null;
                return t switch { 0xE7 or 0xEF => Encoding.Unicode.GetString(b), 0xA7 or 0xAF => Ansi.GetString(b), _ => b };
            }
            default: throw new SqlError(8016, $"The SQL Server stand-in does not take parameters of TDS type 0x{t:X2}.");
        }
    }

    sealed class Reader(byte[] m, int pos)
    {
        public int Pos = pos;
        public byte B() => m[Pos++];
        public int U16() { Pos += 2; return BinaryPrimitives.ReadUInt16LittleEndian(m.AsSpan(Pos - 2)); }
        public int I32() { Pos += 4; return BinaryPrimitives.ReadInt32LittleEndian(m.AsSpan(Pos - 4)); }
        public long I64() { Pos += 8; return BinaryPrimitives.ReadInt64LittleEndian(m.AsSpan(Pos - 8)); }
        public byte[] Bytes(long n) { Pos += (int)n; return m[(Pos - (int)n)..Pos]; }
        public string Text(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
        public byte[] Plp()
        {
            if (I64() == -1) return null;
            var ms = new MemoryStream();
            for (uint n; (n = (uint)I32()) != 0;) ms.Write(Bytes(n));
            return ms.ToArray();
        }
    }

    // ---- results ----

    enum Ty { Int, BigInt, Bit, Money, Date, DateTime, Float, NVarChar, NVarCharMax, VarBinaryMax }

    static readonly Regex DateText = new(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}$");

    /// <summary>The SQL Server type a column comes back as: from its declared type, else from the values it holds.</summary>
    static Ty TypeOf(string declared, IEnumerable<object> values)
    {
        // SQL Server reports each column's own type, but this folds them into a few. Decimal and
        // numeric come back as money with four decimal places, and any name containing int, such
        // as smallint or tinyint, comes back as int. Real comes back as an 8-byte float, varchar
        // and other text as nvarchar, and binary as varbinary(max). A declared-text column becomes
        // nvarchar(max) only when a value in it exceeds 4000 characters.
        var d = Regex.Match((declared ?? "").ToLowerInvariant(), "[a-z0-9_]+").Value;
        values = values.Where(v => v != null);
        return d switch
        {
            "bigint" => Ty.BigInt,
            "bit" => Ty.Bit,
            "money" or "smallmoney" or "decimal" or "numeric" => Ty.Money,
            "date" => Ty.Date,
            "datetime" or "datetime2" or "smalldatetime" => Ty.DateTime,
            "float" or "real" or "double" => Ty.Float,
            "varbinary" or "binary" or "image" or "blob" => Ty.VarBinaryMax,
            _ when d.Contains("int") => Ty.Int,
            _ when d.Length > 0 => Ty.NVarChar,
            _ when values.Any(v => v is double) => Ty.Float,
            _ when values.All(v => v is long) => values.All(v => (long)v is >= int.MinValue and <= int.MaxValue) ? Ty.Int : Ty.BigInt,
            _ when values.All(v => v is string s && DateText.IsMatch(s)) => Ty.DateTime,
            _ when values.Any(v => v is byte[]) => Ty.VarBinaryMax,
            _ => Ty.NVarChar,
        };
    }

    static object Convert(Ty t, object v)
    {
        if (v == null) return null;
        var inv = CultureInfo.InvariantCulture;
        try
        {
            return t switch
            {
                Ty.Int => checked((int)ToLong(v)),
                Ty.BigInt => ToLong(v),
                Ty.Bit => v is string s ? s == "1" || bool.Parse(s) : ToLong(v) != 0,
                Ty.Money => v is string s ? decimal.Parse(s, NumberStyles.Float, inv) : System.Convert.ToDecimal(v, inv),
                Ty.Date => Database.ToDate(v),
                Ty.DateTime => Database.ToDate(v) is { Year: < 1753 }
                    ? throw new SqlError(242, "The conversion of a date data type to a datetime data type resulted in an out-of-range value.")
                    : Database.ToDate(v),
                Ty.Float => v is string s ? double.Parse(s, inv) : System.Convert.ToDouble(v, inv),
                Ty.VarBinaryMax => v as byte[] ?? Encoding.UTF8.GetBytes(System.Convert.ToString(v, inv)),
                _ => v is byte[] b ? Encoding.UTF8.GetString(b) : System.Convert.ToString(v, inv),
            };
        }
        catch (Exception e) when (e is not SqlError)
        {
            throw new SqlError(245, $"Conversion failed when converting the value '{v}' to data type {t.ToString().ToLowerInvariant()}.");
        }
    }

    static long ToLong(object v) => v switch
    {
        long l => l,
        double d => (long)d,
        string s => long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l) ? l
            : (long)decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture),
        _ => throw new FormatException(),
    };

    static void WriteResult(Tokens w, Result r, byte done)
    {
        if (r.Names.Length > 0)
        {
            int n = r.Names.Length;
            var types = new Ty[n];
            var rows = r.Rows.Select(_ => new object[n]).ToList();
            for (int c = 0; c < n; c++)
            {
                types[c] = TypeOf(r.Types[c], r.Rows.Select(x => x[c]));
                for (int i = 0; i < rows.Count; i++) rows[i][c] = Convert(types[c], r.Rows[i][c]);
                if (types[c] == Ty.NVarChar && rows.Any(x => x[c] is string { Length: > 4000 })) types[c] = Ty.NVarCharMax;
            }
            w.ColMetadata(types, r.Names);
            foreach (var row in rows) w.Row(types, row);
        }
        w.Done(done, 0x01 | (r.HasCount ? 0x10 : 0), r.Cmd, r.Count);
    }

    /// <summary>A response's token stream, sent as one message.</summary>
    sealed class Tokens
    {
        public readonly MemoryStream Ms = new();
        readonly BinaryWriter w;
        long lastDone = -1;

        public Tokens() => w = new BinaryWriter(Ms, Encoding.Unicode);
        void B(int b) => w.Write((byte)b);
        void U16(int v) => w.Write((ushort)v);
        void BVarChar(string s) { B(s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }

        public void Done(byte token, int status, int cmd, long count)
        {
            lastDone = Ms.Position;
            B(token); U16(status); U16(cmd); w.Write(count);
        }

        /// <summary>Clears DONE_MORE on the last DONE, which ends the response; false when there is none.</summary>
        public bool EndLastDone()
        {
            if (lastDone < 0) return false;
            Ms.GetBuffer()[lastDone + 1] &= 0xFE;
            return true;
        }

        public void EnvChange(byte type, string now, string before)
        {
            B(0xE3); U16(3 + 2 * (now.Length + before.Length)); B(type); BVarChar(now); BVarChar(before);
        }

        public void EnvChange(byte type, byte[] now, byte[] before)
        {
            B(0xE3); U16(3 + now.Length + before.Length); B(type); B(now.Length); w.Write(now); B(before.Length); w.Write(before);
        }

        public void LoginAck()
        {
            const string name = "Microsoft SQL Server";
            B(0xAD); U16(10 + 2 * name.Length); B(1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });   // TDS 7.4
            BVarChar(name);
            w.Write(new byte[] { 15, 0, 0x07, 0xD0 });        // 15.0.2000
        }

        public void Error(int number, string message)
        {
            // The server name, state 1, class 16 and line number 1 are fixed here, whereas SQL
            // Server sends its own name and each error's real class, state and line.
            const string server = "SqlServerStandIn";
            if (message.Length > 4000) message = message[..4000];
            B(0xAA); U16(4 + 1 + 1 + 2 + 2 * message.Length + 1 + 2 * server.Length + 1 + 4);
            w.Write(number); B(1); B(16);
            U16(message.Length); w.Write(Encoding.Unicode.GetBytes(message));
            BVarChar(server); BVarChar("");
            w.Write(1);
        }

        public void ReturnStatus(int value) { B(0x79); w.Write(value); }

        public void ColMetadata(Ty[] types, string[] names)
        {
            B(0x81); U16(types.Length);
            for (int i = 0; i < types.Length; i++)
            {
                // Every column is flagged nullable, whereas SQL Server reports each column's
                // actual nullability.
                w.Write(0); U16(0x0009);   // user type; flags: nullable, updatability unknown
                switch (types[i])
                {
                    case Ty.Int: B(0x26); B(4); break;
                    case Ty.BigInt: B(0x26); B(8); break;
                    case Ty.Bit: B(0x68); B(1); break;
                    case Ty.Money: B(0x6E); B(8); break;
                    case Ty.Date: B(0x28); break;
                    case Ty.DateTime: B(0x6F); B(8); break;
                    case Ty.Float: B(0x6D); B(8); break;
                    case Ty.NVarChar: B(0xE7); U16(8000); w.Write(Collation); break;
                    case Ty.NVarCharMax: B(0xE7); U16(0xFFFF); w.Write(Collation); break;
                    default: B(0xA5); U16(0xFFFF); break;
                }
                BVarChar(names[i]);
            }
        }

        public void Row(Ty[] types, object[] row)
        {
            B(0xD1);
            for (int i = 0; i < types.Length; i++)
            {
                object v = row[i];
                switch (types[i])
                {
                    case Ty.NVarChar:
                        if (v == null) U16(0xFFFF);
                        else { var b = Encoding.Unicode.GetBytes((string)v); U16(b.Length); w.Write(b); }
                        break;
                    case Ty.NVarCharMax or Ty.VarBinaryMax:
                        if (v == null) { w.Write(ulong.MaxValue); break; }
                        var data = v as byte[] ?? Encoding.Unicode.GetBytes((string)v);
                        w.Write((ulong)data.Length);
                        if (data.Length > 0) { w.Write(data.Length); w.Write(data); }
                        w.Write(0);
                        break;
                    case var _ when v == null: B(0); break;
                    case Ty.Int: B(4); w.Write((int)v); break;
                    case Ty.BigInt: B(8); w.Write((long)v); break;
                    case Ty.Bit: B(1); B((bool)v ? 1 : 0); break;
                    case Ty.Float: B(8); w.Write((double)v); break;
                    case Ty.Money:
                        var money = (long)decimal.Round((decimal)v * 10000m);
                        B(8); w.Write((int)(money >> 32)); w.Write((uint)money);
                        break;
                    case Ty.Date:
                        int days = ((DateTime)v - DateTime.MinValue).Days;
                        B(3); B(days); B(days >> 8); B(days >> 16);
                        break;
                    default:
                        var t = (DateTime)v;
                        long ticks = (long)Math.Round(t.TimeOfDay.Ticks / (TimeSpan.TicksPerSecond / 300.0));
                        int day = (t.Date - Base1900).Days;
                        if (ticks >= 300L * 86400) { day++; ticks -= 300L * 86400; }
                        B(8); w.Write(day); w.Write((uint)ticks);
                        break;
                }
            }
        }
    }
}
