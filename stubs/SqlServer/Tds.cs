// Stand-in for SQL Server: the TDS side of one client connection ([MS-TDS]): PRELOGIN, LOGIN7,
// SQL batches, RPC calls of sp_executesql, transaction-manager requests and the tokens of the
// answers (COLMETADATA, TABNAME, COLINFO, ROW, ERROR, ENVCHANGE, DONE).
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

/// <summary>An error that SQL Server would raise; it goes to the client as an ERROR token.</summary>
class SqlError : Exception
{
    public int Number;
    public SqlError(int number, string message) : base(message) { Number = number; }
}

/// <summary>A column of a result: its name and SQL Server type, and where it comes from in browse mode.</summary>
class ResultColumn
{
    public string Name;
    public SqlType Type;
    public string BaseTable;
    public string BaseColumn;
    public bool IsKey;
    public bool Nullable = true;
}

/// <summary>A SQL Server type: name, length in characters or bytes (-1 for max), precision and scale.</summary>
class SqlType
{
    public string Name;
    public int Length;
    public byte Precision = 18, Scale;

    public SqlType(string name, int length = 0) { Name = name.ToLowerInvariant(); Length = length; }

    public bool IsString => Name is "char" or "varchar" or "nchar" or "nvarchar" or "text" or "ntext" or "sysname";
    public bool IsBinary => Name is "binary" or "varbinary" or "image" or "timestamp";
    public bool IsMax => Length < 0 || Name is "text" or "ntext" or "image" || (IsString && Length > 4000) || (IsBinary && Length > 8000);
}

partial class Session
{
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    const int PacketSize = 4096;

    readonly Server _server;
    readonly TcpClient _client;
    readonly NetworkStream _net;
    MemoryStream _out = new MemoryStream();
    readonly MemoryStream _scratch = new MemoryStream();
    long _transactionId;

    public int Spid;
    public string Database = "master";
    public SqliteConnection Conn;
    public bool FmtOnly, BrowseMode;
    public int TranCount;

    public Session(Server server, TcpClient client)
    {
        _server = server;
        _client = client;
        _client.NoDelay = true;
        _net = client.GetStream();
    }

    public void Kill()
    {
        try { _client.Close(); } catch { }
    }

    public void Run()
    {
        try
        {
            while (true)
            {
                byte type;
                byte[] msg = ReadMessage(out type);
                if (msg == null) break;
                switch (type)
                {
                    case 0x12: Prelogin(); break;
                    case 0x10: if (!Login(msg)) return; break;
                    case 0x01: SqlBatch(msg); break;
                    case 0x03: Rpc(msg); break;
                    case 0x0E: Transaction(msg); break;
                    case 0x06: Done(0xFD, 0x20, 0); Send(); break;
                    default: throw new InvalidDataException("TDS message type " + type);
                }
            }
        }
        catch (IOException) { }
        catch (ObjectDisposedException) { }
        catch (Exception e) { Console.Error.WriteLine("session " + Spid + ": " + e);}
        finally
        {
            _server.Leave(this);
            Conn?.Dispose();
            _client.Close();
        }
    }

    byte[] ReadMessage(out byte type)
    {
        type = 0;
        var msg = new MemoryStream();
        var header = new byte[8];
        while (true)
        {
            if (!ReadFully(header)) return null;
            type = header[0];
            int length = BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2));
            var body = new byte[length - 8];
            if (!ReadFully(body)) return null;
            msg.Write(body);
            if ((header[1] & 0x01) != 0) return msg.ToArray();
        }
    }

    bool ReadFully(byte[] buffer)
    {
        int read = 0;
        while (read < buffer.Length)
        {
            int n = _net.Read(buffer, read, buffer.Length - read);
            if (n == 0) return false;
            read += n;
        }
        return true;
    }

    /// <summary>Sends what was written since the last call as one tabular-result message.</summary>
    void Send()
    {
        byte[] data = _out.ToArray();
        _out.SetLength(0);
        // The whole message goes out in one write: SqlClient's managed reader fails when a packet
        // arrives in pieces.
        var message = new MemoryStream();
        int offset = 0;
        byte packetId = 1;
        do
        {
            int chunk = Math.Min(PacketSize - 8, data.Length - offset);
            var header = new byte[8];
            header[0] = 0x04;
            header[1] = (byte)(offset + chunk >= data.Length ? 0x01 : 0x00);
            BinaryPrimitives.WriteUInt16BigEndian(header.AsSpan(2), (ushort)(chunk + 8));
            BinaryPrimitives.WriteUInt16BigEndian(header.AsSpan(4), (ushort)Spid);
            header[6] = packetId++;
            message.Write(header);
            message.Write(data, offset, chunk);
            offset += chunk;
        } while (offset < data.Length);
        _net.Write(message.GetBuffer(), 0, (int)message.Length);
        _net.Flush();
    }

    void Prelogin()
    {
        // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS, terminator.
        var options = new (byte token, byte[] data)[]
        {
            (0x00, new byte[] { 9, 0, 0x13, 0x88, 0, 0 }),
            (0x01, new byte[] { 0x02 }),
            (0x02, new byte[] { 0x00 }),
            (0x03, new byte[0]),
            (0x04, new byte[] { 0x00 }),
        };
        int offset = options.Length * 5 + 1;
        foreach (var o in options)
        {
            U8(o.token);
            _out.Write(new[] { (byte)(offset >> 8), (byte)offset, (byte)(o.data.Length >> 8), (byte)o.data.Length });
            offset += o.data.Length;
        }
        U8(0xFF);
        foreach (var o in options) _out.Write(o.data);
        Send();
    }

    bool Login(byte[] msg)
    {
        uint tdsVersion = BinaryPrimitives.ReadUInt32LittleEndian(msg.AsSpan(4));
        // Only the TDS version and the database name are read from LOGIN7. The user name and
        // password are not checked, so a login fails here only when the database cannot be opened;
        // SQL Server rejects bad credentials with error 18456.
        string database = LoginString(msg, 68);
        if (string.IsNullOrEmpty(database)) database = "master";
        Spid = _server.Join(this);
        try
        {
            Use(database);
        }
        catch (SqlError)
        {
            Error(4060, "Cannot open database \"" + database + "\" requested by the login. The login failed.", 11);
            Error(18456, "Login failed for user.", 14);
            Done(0xFD, 0x02, 0);
            Send();
            return false;
        }
        EnvChange(1, Database, "master");
        EnvChangeBytes(7, Collation, new byte[0]);
        // LOGINACK: interface, TDS version, program name, program version.
        var ack = new MemoryStream();
        ack.WriteByte(1);
        ack.Write(BitConverter.GetBytes(tdsVersion).Reverse().ToArray());
        string prog = "Microsoft SQL Server";
        ack.WriteByte((byte)prog.Length);
        ack.Write(Encoding.Unicode.GetBytes(prog));
        ack.Write(new byte[] { 9, 0, 0x13, 0x88 });
        U8(0xAD);
        U16((ushort)ack.Length);
        _out.Write(ack.ToArray());
        // The packet size is fixed at 4096, whatever LOGIN7 asked for; SQL Server normally takes
        // the size the client requests.
        EnvChange(4, PacketSize.ToString(), PacketSize.ToString());
        Done(0xFD, 0, 0);
        Send();
        return true;
    }

    static string LoginString(byte[] msg, int at)
    {
        int offset = BinaryPrimitives.ReadUInt16LittleEndian(msg.AsSpan(at));
        int length = BinaryPrimitives.ReadUInt16LittleEndian(msg.AsSpan(at + 2));
        return Encoding.Unicode.GetString(msg, offset, length * 2);
    }

    /// <summary>Makes the session work on the named database.</summary>
    public void Use(string database)
    {
        string path = _server.PathOf(database);
        var conn = Server.Open(path);
        Conn?.Dispose();
        Conn = conn;
        Database = _server.NameOf(database);
        // The old SQLite connection is disposed, so an open transaction does not carry over and
        // TranCount drops to 0; in SQL Server, changing database inside a transaction leaves the
        // transaction open.
        TranCount = 0;
    }

    static int SkipAllHeaders(byte[] msg)
    {
        return (int)BinaryPrimitives.ReadUInt32LittleEndian(msg);
    }

    void SqlBatch(byte[] msg)
    {
        int at = SkipAllHeaders(msg);
        string sql = Encoding.Unicode.GetString(msg, at, msg.Length - at);
        Execute(sql, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), false);
        Send();
    }

    void Rpc(byte[] msg)
    {
        var r = new Reader(msg, SkipAllHeaders(msg));
        ushort nameLength = r.U16();
        string proc = nameLength == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "?") : r.Unicode(nameLength);
        r.U16();
        var values = new List<(string name, object value)>();
        while (r.Pos < msg.Length)
        {
            string name = r.Unicode(r.U8());
            r.U8();
            values.Add((name, r.Value()));
        }
        // Only sp_executesql runs. Any other procedure name or ID gets error 2812 here, whereas
        // SQL Server runs a stored procedure that exists.
        if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            Error(2812, "Could not find stored procedure '" + proc + "'.", 16);
            Done(0xFE, 0x02, 0);
            Send();
            return;
        }
        var parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        for (int i = 2; i < values.Count; i++) parameters[values[i].name] = values[i].value;
        bool ok = Execute((string)values[0].value, parameters, true);
        U8(0x79);
        I32(0);
        Done(0xFE, ok ? (ushort)0 : (ushort)0x02, 0);
        Send();
    }

    void Transaction(byte[] msg)
    {
        var r = new Reader(msg, SkipAllHeaders(msg));
        ushort request = r.U16();
        var descriptor = BitConverter.GetBytes(_transactionId);
        try
        {
            switch (request)
            {
                case 5:
                    Run("BEGIN");
                    TranCount = 1;
                    _transactionId = Interlocked.Increment(ref Server.TransactionIds);
                    EnvChangeBytes(8, BitConverter.GetBytes(_transactionId), new byte[0]);
                    break;
                case 7:
                    Run("COMMIT");
                    TranCount = 0;
                    EnvChangeBytes(9, new byte[0], descriptor);
                    break;
                case 8:
                    Run("ROLLBACK");
                    TranCount = 0;
                    EnvChangeBytes(10, new byte[0], descriptor);
                    break;
                // Only begin, commit and rollback are served. Other transaction-manager requests,
                // such as save points, get error 3933 here; SQL Server accepts them.
                default:
                    throw new SqlError(3933, "Transaction request " + request + " is not supported.");
            }
            Done(0xFD, 0, 0);
        }
        catch (Exception e)
        {
            Error(e is SqlError se ? se.Number : 3902, e.Message, 16);
            Done(0xFD, 0x02, 0);
        }
        Send();
    }

    public void Run(string sqlite)
    {
        using var cmd = Conn.CreateCommand();
        cmd.CommandText = sqlite;
        cmd.ExecuteNonQuery();
    }

    // ---- tokens ----

    void U8(byte b) => _out.WriteByte(b);
    void U16(ushort v) { Span<byte> b = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(b, v); _out.Write(b); }
    void I32(int v) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(b, v); _out.Write(b); }
    void I64(long v) { Span<byte> b = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(b, v); _out.Write(b); }
    void BVarChar(string s) { U8((byte)s.Length); _out.Write(Encoding.Unicode.GetBytes(s)); }
    void UsVarChar(string s) { U16((ushort)s.Length); _out.Write(Encoding.Unicode.GetBytes(s)); }

    void EnvChange(byte type, string newValue, string oldValue)
    {
        U8(0xE3);
        U16((ushort)(3 + 2 * (newValue.Length + oldValue.Length)));
        U8(type);
        BVarChar(newValue);
        BVarChar(oldValue);
    }

    void EnvChangeBytes(byte type, byte[] newValue, byte[] oldValue)
    {
        U8(0xE3);
        U16((ushort)(3 + newValue.Length + oldValue.Length));
        U8(type);
        U8((byte)newValue.Length);
        _out.Write(newValue);
        U8((byte)oldValue.Length);
        _out.Write(oldValue);
    }

    public void Error(int number, string message, byte severity = 16)
    {
        var m = new MemoryStream();
        void w(byte[] b) => m.Write(b);
        w(BitConverter.GetBytes(number));
        m.WriteByte(1);
        m.WriteByte(severity);
        w(BitConverter.GetBytes((ushort)message.Length));
        w(Encoding.Unicode.GetBytes(message));
        m.WriteByte((byte)_server.MachineName.Length);
        w(Encoding.Unicode.GetBytes(_server.MachineName));
        m.WriteByte(0);
        // The line number is always 1; SQL Server reports the line of the batch where the error
        // arose.
        w(BitConverter.GetBytes(1));
        U8(0xAA);
        U16((ushort)m.Length);
        _out.Write(m.ToArray());
    }

    public void Done(byte token, ushort status, long count, ushort command = 0xC1)
    {
        U8(token);
        U16(status);
        U16(command);
        I64(count);
    }

    public void ColMetadata(List<ResultColumn> columns)
    {
        U8(0x81);
        U16((ushort)columns.Count);
        foreach (var c in columns)
        {
            I32(0);
            ushort flags = (ushort)((c.Nullable ? 0x0001 : 0) | 0x0008);
            if (BrowseMode && c.IsKey) flags |= 0x4000;
            U16(flags);
            TypeInfo(c.Type, !c.Nullable);
            BVarChar(c.Name);
        }
        if (!BrowseMode) return;
        // TABNAME and COLINFO: the base table and column of each column, and which are keys.
        var tables = columns.Where(c => c.BaseTable != null).Select(c => c.BaseTable).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        var tab = new MemoryStream();
        foreach (var t in tables)
        {
            tab.WriteByte(1);
            tab.Write(BitConverter.GetBytes((ushort)t.Length));
            tab.Write(Encoding.Unicode.GetBytes(t));
        }
        U8(0xA4);
        U16((ushort)tab.Length);
        _out.Write(tab.ToArray());
        var info = new MemoryStream();
        for (int i = 0; i < columns.Count; i++)
        {
            var c = columns[i];
            int table = c.BaseTable == null ? 0 : tables.FindIndex(t => t.Equals(c.BaseTable, StringComparison.OrdinalIgnoreCase)) + 1;
            bool renamed = c.BaseColumn != null && c.BaseColumn != c.Name;
            byte status = (byte)((table == 0 ? 0x04 : 0) | (c.IsKey ? 0x08 : 0) | (renamed ? 0x20 : 0));
            info.WriteByte((byte)(i + 1));
            info.WriteByte((byte)table);
            info.WriteByte(status);
            if (renamed)
            {
                info.WriteByte((byte)c.BaseColumn.Length);
                info.Write(Encoding.Unicode.GetBytes(c.BaseColumn));
            }
        }
        U8(0xA5);
        U16((ushort)info.Length);
        _out.Write(info.ToArray());
    }

    /// <summary>The fixed-length type codes that SQL Server uses for NOT NULL columns.</summary>
    static byte? Fixed(SqlType t) => t.Name switch
    {
        "int" => 0x38, "bigint" => 0x7F, "smallint" => 0x34, "tinyint" => 0x30, "bit" => 0x32,
        "datetime" or "smalldatetime" or "date" => 0x3D, "float" => 0x3E, "real" => 0x3B, _ => null,
    };

    void TypeInfo(SqlType t, bool notNull)
    {
        if (notNull && Fixed(t) is byte code)
        {
            U8(code);
            return;
        }
        switch (t.Name)
        {
            case "int": U8(0x26); U8(4); break;
            case "bigint": U8(0x26); U8(8); break;
            case "smallint": U8(0x26); U8(2); break;
            case "tinyint": U8(0x26); U8(1); break;
            case "bit": U8(0x68); U8(1); break;
            case "uniqueidentifier": U8(0x24); U8(16); break;
            case "sql_variant": U8(0x62); I32(8009); break;
            // date and smalldatetime go out as 8-byte DATETIMN here. SQL Server sends date as its
            // own DATE type to TDS 7.3 clients and later, and sends smalldatetime as a 4-byte
            // value.
            case "datetime": case "smalldatetime": case "date": U8(0x6F); U8(8); break;
            case "float": U8(0x6D); U8(8); break;
            case "real": U8(0x6D); U8(4); break;
            // money and smallmoney are sent as DECIMALN with the column's precision and scale; SQL
            // Server uses the MONEYN type for them.
            case "decimal": case "numeric": case "money": case "smallmoney":
                U8(0x6A); U8(17); U8(t.Precision); U8(t.Scale); break;
            default:
                if (t.IsBinary)
                {
                    U8(0xA5);
                    U16(t.IsMax ? (ushort)0xFFFF : (ushort)Math.Max(1, t.Length));
                }
                else
                {
                    U8(0xE7);
                    U16(t.IsMax ? (ushort)0xFFFF : (ushort)(2 * Math.Max(1, t.Length)));
                    _out.Write(Collation);
                }
                break;
        }
    }

    public void Row(List<ResultColumn> columns, object[] values)
    {
        U8(0xD1);
        for (int i = 0; i < columns.Count; i++)
        {
            // A NOT NULL column of a fixed-length type has no length byte before its value.
            if (!columns[i].Nullable && Fixed(columns[i].Type) != null && values[i] != null && values[i] is not DBNull)
            {
                var output = _out;
                _scratch.SetLength(0);
                _out = _scratch;
                Value(columns[i].Type, values[i]);
                _out = output;
                _out.Write(_scratch.GetBuffer(), 1, (int)_scratch.Length - 1);
            }
            else Value(columns[i].Type, values[i]);
        }
    }

    void Value(SqlType t, object v)
    {
        bool isNull = v == null || v is DBNull;
        switch (t.Name)
        {
            case "int": case "bigint": case "smallint": case "tinyint":
            {
                int size = t.Name == "int" ? 4 : t.Name == "bigint" ? 8 : t.Name == "smallint" ? 2 : 1;
                if (isNull) { U8(0); return; }
                long n = Convert.ToInt64(v, System.Globalization.CultureInfo.InvariantCulture);
                U8((byte)size);
                _out.Write(BitConverter.GetBytes(n), 0, size);
                return;
            }
            case "bit":
                if (isNull) { U8(0); return; }
                U8(1); U8(Values.ToBool(v) ? (byte)1 : (byte)0);
                return;
            case "uniqueidentifier":
                if (isNull) { U8(0); return; }
                U8(16); _out.Write(Values.ToGuid(v).ToByteArray());
                return;
            case "datetime": case "smalldatetime": case "date":
            {
                if (isNull) { U8(0); return; }
                DateTime d = Values.ToDateTime(v);
                U8(8);
                I32((d.Date - new DateTime(1900, 1, 1)).Days);
                I32((int)Math.Round(d.TimeOfDay.Ticks / (TimeSpan.TicksPerSecond / 300.0)));
                return;
            }
            case "float":
                if (isNull) { U8(0); return; }
                U8(8); _out.Write(BitConverter.GetBytes(Convert.ToDouble(v, System.Globalization.CultureInfo.InvariantCulture)));
                return;
            case "real":
                if (isNull) { U8(0); return; }
                U8(4); _out.Write(BitConverter.GetBytes(Convert.ToSingle(v, System.Globalization.CultureInfo.InvariantCulture)));
                return;
            case "decimal": case "numeric": case "money": case "smallmoney":
            {
                if (isNull) { U8(0); return; }
                decimal d = Math.Round(Convert.ToDecimal(v, System.Globalization.CultureInfo.InvariantCulture), t.Scale);
                var scaled = new System.Numerics.BigInteger(Math.Abs(d) * (decimal)Math.Pow(10, t.Scale));
                var bytes = new byte[16];
                scaled.ToByteArray(isUnsigned: true).CopyTo(bytes, 0);
                U8(17); U8(d < 0 ? (byte)0 : (byte)1); _out.Write(bytes);
                return;
            }
        }
        byte[] data = isNull ? null : t.IsBinary ? (v as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(v))) : Encoding.Unicode.GetBytes(Values.ToText(v));
        if (!t.IsMax)
        {
            if (data == null) { U16(0xFFFF); return; }
            U16((ushort)data.Length);
            _out.Write(data);
            return;
        }
        if (data == null) { I64(-1); return; }
        I64(data.Length);
        if (data.Length > 0) { I32(data.Length); _out.Write(data); }
        I32(0);
    }

    /// <summary>Reads the parameters of an RPC call.</summary>
    class Reader
    {
        readonly byte[] _b;
        public int Pos;
        public Reader(byte[] b, int pos) { _b = b; Pos = pos; }
        public byte U8() => _b[Pos++];
        public ushort U16() { var v = BinaryPrimitives.ReadUInt16LittleEndian(_b.AsSpan(Pos)); Pos += 2; return v; }
        public int I32() { var v = BinaryPrimitives.ReadInt32LittleEndian(_b.AsSpan(Pos)); Pos += 4; return v; }
        public byte[] Bytes(int n) { var v = _b.AsSpan(Pos, n).ToArray(); Pos += n; return v; }
        public string Unicode(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));

        byte[] Plp()
        {
            ulong total = BitConverter.ToUInt64(Bytes(8));
            if (total == ulong.MaxValue) return null;
            var m = new MemoryStream();
            for (int n = I32(); n != 0; n = I32()) m.Write(Bytes(n));
            return m.ToArray();
        }

        public object Value()
        {
            byte type = U8();
            switch (type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24:
                {
                    U8();
                    int len = U8();
                    if (len == 0) return null;
                    var b = Bytes(len);
                    switch (type)
                    {
                        case 0x24: return Values.Text(new Guid(b));
                        case 0x6D: return len == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
                        case 0x6F: return Values.Text(len == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2)) : FromDateTime(b));
                        default: return len switch { 1 => (long)b[0], 2 => (long)BitConverter.ToInt16(b), 4 => (long)BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) };
                    }
                }
                case 0x6A: case 0x6C:
                {
                    U8(); U8(); byte scale = U8();
                    int len = U8();
                    if (len == 0) return null;
                    byte sign = U8();
                    var mag = new System.Numerics.BigInteger(Bytes(len - 1), isUnsigned: true);
                    double d = (double)mag / Math.Pow(10, scale);
                    return sign == 0 ? -d : d;
                }
                case 0xA5: case 0xA7: case 0xAD: case 0xAF: case 0xE7: case 0xEF:
                {
                    ushort max = U16();
                    bool chars = type is 0xA7 or 0xAF or 0xE7 or 0xEF;
                    if (chars) Bytes(5);
                    byte[] b;
                    if (max == 0xFFFF) b = Plp();
                    else
                    {
                        ushort len = U16();
                        b = len == 0xFFFF ? null : Bytes(len);
                    }
                    if (b == null) return null;
                    if (!chars) return b;
                    return type is 0xE7 or 0xEF ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
                }
                default:
                    throw new InvalidDataException("parameter type 0x" + type.ToString("X2"));
            }
        }

        static DateTime FromDateTime(byte[] b)
        {
            return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b)).AddTicks((long)Math.Round(BitConverter.ToUInt32(b, 4) * (TimeSpan.TicksPerSecond / 300.0)));
        }
    }
}
