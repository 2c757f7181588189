// Stand-in for SQL Server. It speaks the part of TDS 7.4 that System.Data.SqlClient uses for
// SqlHelper's calls (pre-login, login, an RPC to a stored procedure, a SQL batch) and does the
// work on SQLite: the tables come from schema.sql, and each procedure is the SQL text under its
// name in procedures.sql. No TLS; any login is accepted.
using System.Buffers.Binary;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

public sealed class StandInServer : IDisposable
{
    const string DateFormat = "yyyy-MM-dd HH:mm:ss";
    // Latin1 general, case-insensitive; the client needs a non-zero sort id (52).
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    readonly Dictionary<string, string> procedures = new();
    readonly SqliteConnection db = new("Data Source=:memory:");
    readonly TcpListener listener;

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    /// <summary>Creates a fresh database and listens on 127.0.0.1 (port 0 picks a free one).</summary>
    public StandInServer(int port)
    {
        string dir = AppContext.BaseDirectory;
        db.Open();
        // What SQL Server code does with STRING_SPLIT and CONVERT: the n-th piece of a delimited
        // string, and a date written in this machine's culture.
        db.CreateFunction("split_part", (string text, string separator, long n) => text.Split(separator)[n - 1]);
        db.CreateFunction("to_datetime", (string text) => DateTime.Parse(text, CultureInfo.CurrentCulture).ToString(DateFormat));
        using (SqliteCommand schema = new(File.ReadAllText(Path.Combine(dir, "schema.sql")), db))
            schema.ExecuteNonQuery();
        foreach (string block in File.ReadAllText(Path.Combine(dir, "procedures.sql")).Split("-- PROCEDURE ").Skip(1))
        {
            int end = block.IndexOf('\n');
            procedures[block[..end].Trim()] = block[end..];
        }
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        _ = AcceptAsync();
    }

    public void Dispose()
    {
        listener.Stop();
        lock (db) db.Dispose();
    }

    async Task AcceptAsync()
    {
        while (true)
        {
            Socket socket;
            try { socket = await listener.AcceptSocketAsync(); }
            catch (Exception) { return; }   // the listener was stopped
            socket.NoDelay = true;
            _ = Serve(new NetworkStream(socket, true));
        }
    }

    async Task Serve(NetworkStream stream)
    {
        using (stream)
        {
            try
            {
                byte[] header = new byte[8];
                while (true)
                {
                    MemoryStream message = new();
                    do
                    {
                        await stream.ReadExactlyAsync(header);
                        byte[] body = new byte[BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2)) - 8];
                        await stream.ReadExactlyAsync(body);
                        message.Write(body);
                    } while ((header[1] & 0x01) == 0);   // until the end-of-message bit
                    await SendAsync(stream, Answer(header[0], message.ToArray()));
                }
            }
            catch (Exception e) when (e is EndOfStreamException or IOException or ObjectDisposedException) { }
        }
    }

    static async Task SendAsync(Stream stream, byte[] payload)
    {
        // Replies are always cut into 4096-byte packets, whatever packet size the client asked for
        // at login, and no size change is sent back; SQL Server uses the size agreed at login.
        const int body = 4096 - 8;
        for (int offset = 0, id = 1; ; offset += body, id++)
        {
            int length = Math.Min(body, payload.Length - offset);
            bool last = offset + length == payload.Length;
            byte[] packet = new byte[length + 8];
            packet[0] = 0x04;   // tabular result
            packet[1] = (byte)(last ? 0x01 : 0x00);
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)packet.Length);
            packet[6] = (byte)id;
            payload.AsSpan(offset, length).CopyTo(packet.AsSpan(8));
            await stream.WriteAsync(packet);
            if (last) return;
        }
    }

    byte[] Answer(byte type, byte[] message)
    {
        MemoryStream output = new();
        BinaryWriter w = new(output);
        switch (type)
        {
            case 0x12:   // pre-login: VERSION 16.0, ENCRYPTION NOT_SUP
                return new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 0x02 };
            case 0x10:   // login: the collation, LOGINACK for TDS 7.4, DONE
                w.Write((byte)0xE3); w.Write((ushort)8); w.Write((byte)7); w.Write((byte)5); w.Write(Collation); w.Write((byte)0);
                const string name = "SqlServerStandIn";
                w.Write((byte)0xAD); w.Write((ushort)(10 + name.Length * 2)); w.Write((byte)1);
                w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 }); WriteBVarChar(w, name); w.Write(new byte[] { 16, 0, 0, 0 });
                WriteDone(w, 0xFD, 0, 0, 0);
                break;
            default:
                try
                {
                    BinaryReader r = new(new MemoryStream(message));
                    r.BaseStream.Position = r.ReadUInt32();   // ALL_HEADERS
                    if (type == 0x01)   // SQL batch
                    {
                        Run(w, Encoding.Unicode.GetString(r.ReadBytes(message.Length)), new(), new(), false);
                        break;
                    }
                    string procedure = Encoding.Unicode.GetString(r.ReadBytes(r.ReadUInt16() * 2));
                    r.ReadUInt16();   // option flags
                    Dictionary<string, object?> input = new(StringComparer.OrdinalIgnoreCase);
                    List<string> outputs = new();
                    while (r.BaseStream.Position < message.Length)
                    {
                        string parameter = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                        if ((r.ReadByte() & 0x01) != 0) outputs.Add(parameter);
                        input[parameter] = ReadValue(r);
                    }
                    if (!procedures.TryGetValue(procedure, out string? sql))
                        throw new InvalidOperationException($"Could not find stored procedure '{procedure}'.");
                    Run(w, sql, input, outputs, true);
                }
                catch (Exception e)
                {
                    output.SetLength(0);
                    // Every failure, whether a missing procedure, a SQLite error or an unsupported
                    // type, goes out as error 50000 with state 1, class 16 and the exception's own
                    // text, unlike SQL Server, which sends each error's own number, severity and
                    // message.
                    w.Write((byte)0xAA); w.Write((ushort)(14 + e.Message.Length * 2));
                    w.Write(50000); w.Write((byte)1); w.Write((byte)16);   // number, state, class
                    w.Write((ushort)e.Message.Length); w.Write(Encoding.Unicode.GetBytes(e.Message));
                    w.Write((byte)0); w.Write((byte)0); w.Write(0);   // server, procedure, line
                    WriteDone(w, 0xFD, 0x02, 0, 0);
                }
                break;
        }
        w.Flush();
        return output.ToArray();
    }

    /// <summary>
    /// Runs the SQL with every @name in it bound (NULL where the caller left it out), and writes
    /// each SELECT's rows as a result set. A SELECT whose columns are all named "@..." sets those
    /// output parameters instead of being returned.
    /// </summary>
    void Run(BinaryWriter w, string sql, Dictionary<string, object?> input, List<string> outputs, bool rpc)
    {
        lock (db)
        {
            using SqliteCommand cmd = new(sql, db);
            foreach (Match m in Regex.Matches(sql, @"@\w+"))
                if (!cmd.Parameters.Contains(m.Value))
                    cmd.Parameters.AddWithValue(m.Value, input.GetValueOrDefault(m.Value) ?? DBNull.Value);
            using SqliteDataReader reader = cmd.ExecuteReader();
            do
            {
                if (reader.FieldCount == 0) continue;
                // The declared type of a table's column; an expression's first value's type.
                char[] kinds = Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetDataTypeName(i) switch
                    { "INTEGER" => 'i', "REAL" => 'f', string type when type.Contains("DATE") => 'd', _ => 's' }).ToArray();
                List<object?[]> rows = new();
                while (reader.Read())
                {
                    object?[] row = new object?[kinds.Length];
                    for (int i = 0; i < kinds.Length; i++) row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    rows.Add(row);
                }
                if (Enumerable.Range(0, kinds.Length).All(i => reader.GetName(i).StartsWith('@')))
                {
                    for (int i = 0; i < kinds.Length; i++)
                        input[reader.GetName(i)] = rows.Count > 0 ? rows[^1][i] : null;
                    continue;
                }
                // Columns are described only as bigint, float, datetime2(7) or nvarchar(4000),
                // from the kinds chosen above. So an int column reaches the client as Int64 and a
                // datetime as datetime2, while SQL Server describes each column by its declared
                // type.
                w.Write((byte)0x81); w.Write((ushort)kinds.Length);   // COLMETADATA
                for (int i = 0; i < kinds.Length; i++)
                {
                    w.Write(0u); w.Write((ushort)0x0001);   // user type; flags: nullable
                    WriteType(w, kinds[i]);
                    WriteBVarChar(w, reader.GetName(i));
                }
                foreach (object?[] row in rows)
                {
                    w.Write((byte)0xD1);   // ROW
                    for (int i = 0; i < kinds.Length; i++) WriteValue(w, kinds[i], row[i]);
                }
                WriteDone(w, (byte)(rpc ? 0xFF : 0xFD), 0x11, 0xC1, rows.Count);   // MORE | COUNT, SELECT
            } while (reader.NextResult());
            reader.Close();
            foreach (string name in outputs)
            {
                object? value = input[name];
                // Output parameters are typed from the value the SQL left behind, as bigint, float
                // or nvarchar, not by the parameter's declared type as in SQL Server.
                char kind = value switch { long or int => 'i', double => 'f', _ => 's' };
                w.Write((byte)0xAC); w.Write((ushort)0); WriteBVarChar(w, name);   // RETURNVALUE
                w.Write((byte)0x01); w.Write(0u); w.Write((ushort)0x0001);
                WriteType(w, kind);
                WriteValue(w, kind, value);
            }
            int affected = reader.RecordsAffected;
            WriteDone(w, (byte)(rpc ? 0xFE : 0xFD), (ushort)(affected >= 0 ? 0x10 : 0), 0, Math.Max(affected, 0));
        }
    }

    /// <summary>A parameter's TYPE_INFO and value; dates come back as text in DateFormat.</summary>
    static object? ReadValue(BinaryReader r)
    {
        byte type = r.ReadByte();
        if (type == 0xE7)   // NVARCHAR: max length, collation, value (in PLP chunks for MAX)
        {
            bool plp = r.ReadUInt16() == 0xFFFF;
            r.ReadBytes(5);
            if (!plp)
            {
                int length = r.ReadUInt16();
                return length == 0xFFFF ? null : Encoding.Unicode.GetString(r.ReadBytes(length));
            }
            if (r.ReadUInt64() == ulong.MaxValue) return null;
            MemoryStream text = new();
            for (int chunk; (chunk = r.ReadInt32()) != 0;) text.Write(r.ReadBytes(chunk));
            return Encoding.Unicode.GetString(text.ToArray());
        }
        // Only nvarchar and the nullable int, float, bit and datetime forms are read; any other
        // parameter type, such as decimal or varbinary, fails the call here, though SQL Server
        // accepts it.
        if (type is not (0x26 or 0x6D or 0x68 or 0x6F))
            throw new NotSupportedException($"TDS parameter type 0x{type:X2} is not supported.");
        r.ReadByte();   // INTN, FLTN, BITN, DATETIMN: the type's length, then the value's
        byte[] b = r.ReadBytes(r.ReadByte());
        if (b.Length == 0) return null;
        return type switch
        {
            0x26 => b.Length switch { 1 => b[0], 2 => BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) },
            0x6D => b.Length == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b),
            0x68 => b[0] != 0,
            _ => new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b))
                .AddTicks(BitConverter.ToUInt32(b, 4) * TimeSpan.TicksPerSecond / 300).ToString(DateFormat)
        };
    }

    /// <summary>TYPE_INFO: i bigint, f float, d datetime2(7), s nvarchar(4000).</summary>
    static void WriteType(BinaryWriter w, char kind)
    {
        switch (kind)
        {
            case 'i': w.Write((byte)0x26); w.Write((byte)8); break;
            case 'f': w.Write((byte)0x6D); w.Write((byte)8); break;
            case 'd': w.Write((byte)0x2A); w.Write((byte)7); break;
            default: w.Write((byte)0xE7); w.Write((ushort)8000); w.Write(Collation); break;
        }
    }

    static void WriteValue(BinaryWriter w, char kind, object? value)
    {
        if (value == null)
        {
            if (kind == 's') w.Write((ushort)0xFFFF); else w.Write((byte)0);
            return;
        }
        switch (kind)
        {
            case 'i': w.Write((byte)8); w.Write(Convert.ToInt64(value, CultureInfo.InvariantCulture)); break;
            case 'f': w.Write((byte)8); w.Write(Convert.ToDouble(value, CultureInfo.InvariantCulture)); break;
            case 'd':
                DateTime t = DateTime.Parse((string)value, CultureInfo.InvariantCulture);
                w.Write((byte)8);
                w.Write(BitConverter.GetBytes(t.TimeOfDay.Ticks), 0, 5);
                w.Write(BitConverter.GetBytes(t.Ticks / TimeSpan.TicksPerDay), 0, 3);
                break;
            default:
                byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture)!);
                w.Write((ushort)text.Length); w.Write(text);
                break;
        }
    }

    static void WriteBVarChar(BinaryWriter w, string text)
    {
        w.Write((byte)text.Length);
        w.Write(Encoding.Unicode.GetBytes(text));
    }

    static void WriteDone(BinaryWriter w, byte token, ushort status, ushort command, long rows)
    {
        w.Write(token); w.Write(status); w.Write(command); w.Write(rows);
    }
}
