// SQL Server stand-in (TDS listener handing statements to MariaDB): packets, tokens and data types.
using System.Buffers.Binary;
using System.Data.Common;
using System.Globalization;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

/// <summary>Reads and writes whole TDS messages (one or more 8-byte-header packets) on a socket.</summary>
sealed class TdsStream(NetworkStream net, int spid)
{
    public int PacketSize = 4096;

    /// <summary>The next client message, or null when the client has gone.</summary>
    public (byte Type, byte Status, byte[] Data)? Read()
    {
        var data = new MemoryStream();
        var header = new byte[8];
        byte type = 0, status = 0;
        for (bool first = true; ; first = false)
        {
            if (!Fill(header)) return null;
            int length = BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2));
            if (length < 8) throw new IOException("bad TDS packet length");
            var body = new byte[length - 8];
            if (!Fill(body)) return null;
            if (first) { type = header[0]; status = header[1]; }
            data.Write(body);
            if ((header[1] & 0x01) != 0) return (type, status, data.ToArray());
        }
    }

    bool Fill(byte[] buffer)
    {
        for (int n = 0; n < buffer.Length;)
        {
            int got = net.Read(buffer, n, buffer.Length - n);
            if (got <= 0) return false;
            n += got;
        }
        return true;
    }

    /// <summary>Sends one reply message (type 0x04), split at the packet size; the last packet has status 0x01.</summary>
    public void Write(byte[] message)
    {
        int chunk = PacketSize - 8, offset = 0;
        byte packetId = 1;
        var output = new MemoryStream(message.Length + (message.Length / chunk + 1) * 8);
        do
        {
            int n = Math.Min(chunk, message.Length - offset);
            bool last = offset + n == message.Length;
            output.Write([0x04, (byte)(last ? 0x01 : 0x00), (byte)((n + 8) >> 8), (byte)(n + 8),
                          (byte)(spid >> 8), (byte)spid, packetId++, 0]);
            output.Write(message, offset, n);
            offset += n;
        } while (offset < message.Length);
        net.Write(output.GetBuffer(), 0, (int)output.Length);
    }
}

/// <summary>Builds a reply: little-endian primitives and the tokens the stand-in sends.</summary>
sealed class TdsWriter
{
    /// <summary>
    /// Every string column is sent with this one collation, whatever the MariaDB column's collation
    /// is. SQL Server reports each column's own collation.
    /// </summary>
    public static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34]; // en-US, Latin1_General_CI_AS style
    readonly MemoryStream ms = new();
    int lastDoneStatus = -1;

    public void U8(int v) => ms.WriteByte((byte)v);
    public void U16(int v) { U8(v); U8(v >> 8); }
    public void I32(int v) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(b, v); ms.Write(b); }
    public void I64(long v) { Span<byte> b = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(b, v); ms.Write(b); }
    public void Bytes(ReadOnlySpan<byte> b) => ms.Write(b);
    public void Utf16(string s) => ms.Write(Encoding.Unicode.GetBytes(s));
    public void BVarchar(string s) { U8(s.Length); Utf16(s); }
    public void UsVarchar(string s) { U16(s.Length); Utf16(s); }

    /// <summary>PLP value: total length, one chunk, terminator (null = all 0xFF).</summary>
    public void Plp(byte[]? data)
    {
        if (data == null) { I64(-1); return; }
        I64(data.Length);
        if (data.Length > 0) { I32(data.Length); Bytes(data); }
        I32(0);
    }

    public void EnvChange(byte type, string newValue, string oldValue)
    {
        U8(0xE3); U16(3 + 2 * (newValue.Length + oldValue.Length)); U8(type);
        BVarchar(newValue); BVarchar(oldValue);
    }

    public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
    {
        U8(0xE3); U16(3 + newValue.Length + oldValue.Length); U8(type);
        U8(newValue.Length); Bytes(newValue); U8(oldValue.Length); Bytes(oldValue);
    }

    /// <summary>DONE token. Status bits: 0x01 MORE, 0x02 ERROR, 0x10 COUNT, 0x20 ATTN. Finish() clears MORE on the last one.</summary>
    public void Done(int status, int curCmd, long count)
    {
        U8(0xFD); lastDoneStatus = (int)ms.Position; U16(status | 0x01); U16(curCmd); I64(count);
    }

    public void Error(int number, byte severity, string message, string server = "SqlServer")
    {
        if (message.Length > 4000) message = message[..4000];
        // State and line number are always 1 and the procedure name is empty. SQL Server reports
        // the line of the batch where the error arose.
        U8(0xAA); U16(4 + 1 + 1 + 2 + 2 * message.Length + 1 + 2 * server.Length + 1 + 4);
        I32(number); U8(1); U8(severity); UsVarchar(message); BVarchar(server); BVarchar(""); I32(1);
    }

    public void LoginAck(string program, byte[] version)
    {
        U8(0xAD); U16(1 + 4 + 1 + 2 * program.Length + 4);
        U8(0x01); Bytes([0x74, 0x00, 0x00, 0x04]); BVarchar(program); Bytes(version);
    }

    public byte[] Finish()
    {
        var bytes = ms.ToArray();
        if (lastDoneStatus >= 0) bytes[lastDoneStatus] &= 0xFE;
        return bytes;
    }
}

/// <summary>Reads little-endian fields out of a client message.</summary>
sealed class TdsReader(byte[] data)
{
    public int Pos;
    public bool End => Pos >= data.Length;
    public int Remaining => data.Length - Pos;
    public byte U8() => data[Pos++];
    public ushort U16() { var v = BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(Pos)); Pos += 2; return v; }
    public uint U32() { var v = BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(Pos)); Pos += 4; return v; }
    public ulong U64() { var v = BinaryPrimitives.ReadUInt64LittleEndian(data.AsSpan(Pos)); Pos += 8; return v; }
    public byte[] Bytes(int n) { var b = data.AsSpan(Pos, n).ToArray(); Pos += n; return b; }
    public string Utf16(int chars) { var s = Encoding.Unicode.GetString(data, Pos, 2 * chars); Pos += 2 * chars; return s; }
    public string BVarchar() => Utf16(U8());

    /// <summary>Skips ALL_HEADERS (its first u32 is its own total length).</summary>
    public void SkipAllHeaders() => Pos = (int)BinaryPrimitives.ReadUInt32LittleEndian(data);

    /// <summary>u16-length value (0xFFFF = null).</summary>
    public byte[]? ShortBytes() { int n = U16(); return n == 0xFFFF ? null : Bytes(n); }

    /// <summary>PLP value: u64 total (all 0xFF = null), then u32-length chunks up to a zero one.</summary>
    public byte[]? Plp()
    {
        if (U64() == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        for (uint n; (n = U32()) != 0;) ms.Write(Bytes((int)n));
        return ms.ToArray();
    }
}

enum Kind { Int, BigInt, Numeric, Bit, Float, DateTime, NVarChar, NVarCharMax, VarBinary, VarBinaryMax }

sealed record Column(string Name, Kind Kind, int Size = 0, byte Precision = 0, byte Scale = 0);

/// <summary>MariaDB result columns to TDS columns and back, and RPC parameter values to .NET values.</summary>
static class TdsTypes
{
    static readonly DateTime SqlEpoch = new(1900, 1, 1);
    static readonly DateTime SqlMin = new(1753, 1, 1);

    /// <summary>Chooses the TDS type from the .NET type MySqlConnector reads the column as.</summary>
    public static Column Describe(DbColumn c, Type t)
    {
        string name = c.ColumnName ?? "";
        if (name.Length > 128) name = name[..128];
        int size = c.ColumnSize ?? -1;
        if (t == typeof(bool)) return new(name, Kind.Bit);
        if (t == typeof(sbyte) || t == typeof(byte) || t == typeof(short) || t == typeof(ushort) || t == typeof(int))
            return new(name, Kind.Int);
        if (t == typeof(uint) || t == typeof(long)) return new(name, Kind.BigInt);
        if (t == typeof(ulong)) return new(name, Kind.Numeric, 0, 20, 0);
        if (t == typeof(decimal))
        {
            byte p = (byte)Math.Clamp(c.NumericPrecision ?? 38, 1, 38);
            return new(name, Kind.Numeric, 0, p, (byte)Math.Clamp(c.NumericScale ?? 0, 0, p));
        }
        if (t == typeof(float) || t == typeof(double)) return new(name, Kind.Float);
        // MariaDB DATE and DATETIME values with fractional seconds both go out as SQL Server
        // datetime, in its 1/300-second steps. SQL Server itself would use date or datetime2.
        if (t == typeof(DateTime)) return new(name, Kind.DateTime);
        if (t == typeof(byte[]))
            return size is > 0 and <= 8000 ? new(name, Kind.VarBinary, size) : new(name, Kind.VarBinaryMax);
        // Any other .NET type, such as a TimeSpan read from a TIME column, is sent as nvarchar
        // text, not as a SQL Server time.
        return size is > 0 and <= 4000 ? new(name, Kind.NVarChar, size) : new(name, Kind.NVarCharMax);
    }

    public static void WriteColMetadata(TdsWriter w, IReadOnlyList<Column> columns)
    {
        w.U8(0x81); w.U16(columns.Count);
        foreach (var c in columns)
        {
            // Every column is flagged nullable, with no identity or key flags, whatever the
            // MariaDB column allows.
            w.I32(0); w.U16(0x0001); // user type, flags: nullable
            switch (c.Kind)
            {
                case Kind.Int: w.U8(0x26); w.U8(4); break;
                case Kind.BigInt: w.U8(0x26); w.U8(8); break;
                case Kind.Numeric: w.U8(0x6C); w.U8(17); w.U8(c.Precision); w.U8(c.Scale); break;
                case Kind.Bit: w.U8(0x68); w.U8(1); break;
                case Kind.Float: w.U8(0x6D); w.U8(8); break;
                case Kind.DateTime: w.U8(0x6F); w.U8(8); break;
                case Kind.NVarChar: w.U8(0xE7); w.U16(2 * c.Size); w.Bytes(TdsWriter.Collation); break;
                case Kind.NVarCharMax: w.U8(0xE7); w.U16(0xFFFF); w.Bytes(TdsWriter.Collation); break;
                case Kind.VarBinary: w.U8(0xA5); w.U16(c.Size); break;
                case Kind.VarBinaryMax: w.U8(0xA5); w.U16(0xFFFF); break;
            }
            w.BVarchar(c.Name);
        }
    }

    public static void WriteValue(TdsWriter w, Column c, object? v)
    {
        if (v is DateTime d && d < SqlMin) v = null; // outside SQL Server's datetime (e.g. zero dates)
        switch (c.Kind)
        {
            case Kind.Int: if (v == null) w.U8(0); else { w.U8(4); w.I32(Convert.ToInt32(v)); } break;
            case Kind.BigInt: if (v == null) w.U8(0); else { w.U8(8); w.I64(Convert.ToInt64(v)); } break;
            case Kind.Bit: if (v == null) w.U8(0); else { w.U8(1); w.U8(Convert.ToBoolean(v) ? 1 : 0); } break;
            case Kind.Float: if (v == null) w.U8(0); else { w.U8(8); w.I64(BitConverter.DoubleToInt64Bits(Convert.ToDouble(v))); } break;
            case Kind.Numeric: if (v == null) w.U8(0); else WriteNumeric(w, Convert.ToDecimal(v), c.Scale); break;
            case Kind.DateTime:
                if (v == null) { w.U8(0); break; }
                var dt = (DateTime)v;
                int days = (dt.Date - SqlEpoch).Days, ticks = (int)(dt.TimeOfDay.Ticks / 10000 * 0.3 + 0.5);
                if (ticks >= 300 * 86400) { days++; ticks = 0; }
                w.U8(8); w.I32(days); w.I32(ticks);
                break;
            case Kind.NVarChar:
                if (v == null) w.U16(0xFFFF); else { var b = Encoding.Unicode.GetBytes(Text(v)); w.U16(b.Length); w.Bytes(b); }
                break;
            case Kind.NVarCharMax: w.Plp(v == null ? null : Encoding.Unicode.GetBytes(Text(v))); break;
            case Kind.VarBinary:
                if (v == null) w.U16(0xFFFF); else { var b = (byte[])v; w.U16(b.Length); w.Bytes(b); }
                break;
            case Kind.VarBinaryMax: w.Plp((byte[]?)v); break;
        }
    }

    static string Text(object v) => v is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : v.ToString() ?? "";

    /// <summary>NUMERICN value: length 17, sign (1 = positive), 16-byte magnitude scaled to the column's scale.</summary>
    static void WriteNumeric(TdsWriter w, decimal value, int scale)
    {
        int[] bits = decimal.GetBits(value);
        var magnitude = ((BigInteger)(uint)bits[2] << 64) | ((BigInteger)(uint)bits[1] << 32) | (uint)bits[0];
        int valueScale = (bits[3] >> 16) & 0xFF;
        magnitude = valueScale <= scale
            ? magnitude * BigInteger.Pow(10, scale - valueScale)
            : BigInteger.Divide(magnitude + BigInteger.Pow(10, valueScale - scale) / 2, BigInteger.Pow(10, valueScale - scale));
        var bytes = new byte[16];
        magnitude.TryWriteBytes(bytes, out _, isUnsigned: true);
        w.U8(17); w.U8(bits[3] < 0 && !magnitude.IsZero ? 0 : 1); w.Bytes(bytes);
    }

    /// <summary>One RPC parameter: name, status, TYPE_INFO, value. Returns the value as a .NET object (DBNull for null).</summary>
    public static (string Name, object Value) ReadParameter(TdsReader r)
    {
        string name = r.BVarchar();
        r.U8(); // status (output parameters are treated as input)
        byte type = r.U8();
        object? value;
        switch (type)
        {
            case 0xE7 or 0xEF or 0xA7 or 0xAF: // nvarchar, nchar, varchar, char
            {
                int max = r.U16(); r.Bytes(5);
                var b = max == 0xFFFF ? r.Plp() : r.ShortBytes();
                // varchar and char values are decoded as Latin-1, whatever collation the parameter
                // carries. SQL Server would use that collation's code page.
                value = b == null ? null : type is 0xE7 or 0xEF ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
                break;
            }
            case 0xA5 or 0xAD: // varbinary, binary
                value = r.U16() == 0xFFFF ? r.Plp() : r.ShortBytes();
                break;
            case 0x63 or 0x23 or 0x22: // ntext, text, image: u32 max, collation (not image), u32 length + data
            {
                r.U32(); if (type != 0x22) r.Bytes(5);
                uint n = r.U32();
                var b = n == uint.MaxValue ? null : r.Bytes((int)n);
                value = b == null ? null : type == 0x63 ? Encoding.Unicode.GetString(b) : type == 0x23 ? Encoding.Latin1.GetString(b) : b;
                break;
            }
            case 0x6A or 0x6C: // decimal, numeric
            {
                r.U8(); r.U8(); byte scale = r.U8();
                int n = r.U8();
                value = n == 0 ? null : ToDecimal(r.U8() == 1, r.Bytes(n - 1), scale);
                break;
            }
            case 0x28: // date
            {
                int n = r.U8();
                value = n == 0 ? null : DateTime.MinValue.AddDays(UInt(r.Bytes(3)));
                break;
            }
            case 0x29 or 0x2A or 0x2B: // time, datetime2, datetimeoffset
            {
                byte scale = r.U8();
                int n = r.U8();
                if (n == 0) { value = null; break; }
                int timeLength = n - (type == 0x29 ? 0 : 3) - (type == 0x2B ? 2 : 0);
                var time = TimeSpan.FromTicks((long)UInt(r.Bytes(timeLength)) * (long)Math.Pow(10, 7 - scale));
                if (type == 0x29) { value = time; break; }
                var dt = DateTime.MinValue.AddDays(UInt(r.Bytes(3))) + time;
                value = type == 0x2A ? dt : new DateTimeOffset(dt, TimeSpan.Zero).ToOffset(TimeSpan.FromMinutes((short)r.U16()));
                break;
            }
            case 0x26 or 0x68 or 0x6D or 0x6E or 0x6F or 0x24: // intn, bitn, floatn, moneyn, datetimen, guid
            {
                r.U8();
                int n = r.U8();
                value = n == 0 ? null : Fixed(type, r.Bytes(n));
                break;
            }
            default:
                int size = type switch { 0x30 or 0x32 => 1, 0x34 => 2, 0x38 or 0x3B or 0x3A or 0x7A => 4, 0x7F or 0x3E or 0x3D or 0x3C => 8, _ => 0 };
                // Types without a case here, such as xml, sql_variant or table-valued parameters,
                // are refused, although SQL Server accepts them.
                if (size == 0) throw new NotSupportedException($"parameter {name}: TDS type 0x{type:X2} is not supported by the stand-in");
                value = Fixed(type, r.Bytes(size));
                break;
        }
        return (name, value ?? DBNull.Value);
    }

    static ulong UInt(byte[] b) { ulong v = 0; for (int i = b.Length - 1; i >= 0; i--) v = v << 8 | b[i]; return v; }

    static object Fixed(byte type, byte[] b) => type switch
    {
        0x32 or 0x68 => b[0] != 0,
        0x24 => new Guid(b).ToString(),
        0x3B or 0x3E or 0x6D => b.Length == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b),
        0x3C or 0x7A or 0x6E => b.Length == 4 ? BitConverter.ToInt32(b) / 10000m
                                               : ((long)BitConverter.ToInt32(b) << 32 | BitConverter.ToUInt32(b, 4)) / 10000m,
        0x3A or 0x3D or 0x6F => b.Length == 4
            ? SqlEpoch.AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2))
            : SqlEpoch.AddDays(BitConverter.ToInt32(b)).AddTicks((long)(BitConverter.ToUInt32(b, 4) / 0.3 + 0.5) * 10000),
        _ => b.Length switch { 1 => (int)b[0], 2 => (int)BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) },
    };

    static object ToDecimal(bool positive, byte[] magnitudeBytes, byte scale)
    {
        var magnitude = new BigInteger(magnitudeBytes, isUnsigned: true);
        if (magnitude < BigInteger.One << 96 && scale <= 28)
        {
            var m = magnitude.ToByteArray(isUnsigned: true);
            Array.Resize(ref m, 12);
            return new decimal(BitConverter.ToInt32(m), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), !positive, scale);
        }
        string digits = magnitude.ToString().PadLeft(scale + 1, '0'); // beyond System.Decimal: hand MariaDB the text
        return (positive ? "" : "-") + (scale == 0 ? digits : digits[..^scale] + "." + digits[^scale..]);
    }
}
