// A stand-in for SQL Server, for tests and tries: it is not SQL Server.
//
// It listens on 127.0.0.1 at the port given first on its command line and speaks the part of
// TDS 7.4 that a SqlClient connection needs for SqlHelper: PRELOGIN (no encryption), LOGIN7
// (any login is accepted), SQL batches and RPC calls of sp_executesql with typed parameters.
// The SQL runs on SQLite (Microsoft.Data.Sqlite) in the database file named second on the
// command line; only SCOPE_IDENTITY() and the INFORMATION_SCHEMA.TABLES query are translated.
//
//     dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll 14330 /tmp/test.db
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public static class Program
    {
        private static string _database;

        public static void Main(string[] args)
        {
            _database = args[1];
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0], CultureInfo.InvariantCulture));
            listener.Start();
            Console.WriteLine("Listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            using (var sqlite = new SqliteConnection("Data Source=" + _database + ";Default Timeout=30"))
            {
                sqlite.Open();
                Execute(sqlite, "PRAGMA foreign_keys = ON");
                var tds = new Tds(client.GetStream());
                try
                {
                    while (true)
                    {
                        byte type;
                        byte[] message = tds.Read(out type);
                        if (message == null)
                        {
                            return;
                        }
                        var reply = new Reply();
                        try
                        {
                            switch (type)
                            {
                                case 0x12: PreLogin(tds); continue;
                                case 0x10: Login(reply); break;
                                case 0x01: Batch(sqlite, message, reply); break;
                                case 0x03: Rpc(sqlite, message, reply); break;
                                // SQL Server cancels the running request on an attention. Here
                                // each request is answered in full before the next packet is read,
                                // so this only acknowledges it with a DONE that carries the
                                // attention flag.
                                case 0x06: reply.Done(0xFD, 0x0020, 0, 0); break; // attention
                                default: throw new InvalidDataException("TDS packet type " + type);
                            }
                        }
                        catch (InvalidDataException e)
                        {
                            // A request that it cannot read gets an error, and the connection goes on.
                            reply = new Reply();
                            reply.Error(50000, e.Message);
                            reply.Done(0xFD, 0x0002, 0, 0);
                        }
                        tds.Write(0x04, reply.ToArray());
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static void PreLogin(Tds tds)
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS, terminator.
            byte[][] options =
            {
                new byte[] { 11, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 },
            };
            var body = new MemoryStream();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                body.WriteByte((byte)i);
                body.Write(new[] { (byte)(offset >> 8), (byte)offset, (byte)0, (byte)options[i].Length }, 0, 4);
                offset += options[i].Length;
            }
            body.WriteByte(0xFF);
            foreach (byte[] option in options)
            {
                body.Write(option, 0, option.Length);
            }
            tds.Write(0x04, body.ToArray());
        }

        private static void Login(Reply reply)
        {
            // The LOGIN7 body is never read, so the database reported is always master. SQL Server
            // opens the database the login asked for.
            reply.EnvChange(1, Reply.Text("master"), Reply.Text("master"));
            reply.EnvChange(7, new[] { (byte)Reply.Collation.Length }.Concat(Reply.Collation).ToArray(), new byte[] { 0 });
            var ack = new MemoryStream();
            ack.WriteByte(1);
            ack.Write(new byte[] { 0x74, 0, 0, 4 }, 0, 4);
            byte[] name = Reply.Text("SQL Server stand-in");
            ack.Write(name, 0, name.Length);
            ack.Write(new byte[] { 11, 0, 0, 0 }, 0, 4);
            reply.Token(0xAD, ack.ToArray());
            // A 4096-byte packet size is always reported, whatever size the client requested. SQL
            // Server takes up the size requested in LOGIN7.
            reply.EnvChange(4, Reply.Text("4096"), Reply.Text("4096"));
            reply.Done(0xFD, 0, 0, 0);
        }

        private static void Batch(SqliteConnection sqlite, byte[] message, Reply reply)
        {
            int start = BitConverter.ToInt32(message, 0); // ALL_HEADERS
            string sql = Encoding.Unicode.GetString(message, start, message.Length - start);
            Run(sqlite, sql, new List<SqliteParameter>(), reply, 0xFD);
        }

        private static void Rpc(SqliteConnection sqlite, byte[] message, Reply reply)
        {
            var reader = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
            reader.ReadBytes(reader.ReadInt32() - 4); // ALL_HEADERS
            ushort nameLength = reader.ReadUInt16();
            if (nameLength != 0xFFFF || reader.ReadUInt16() != 10)
            {
                throw new InvalidDataException("only sp_executesql is served");
            }
            reader.ReadUInt16(); // option flags
            string sql = null;
            var parameters = new List<SqliteParameter>();
            // @stmt, then @params (the declarations), then the values.
            for (int index = 0; reader.BaseStream.Position < reader.BaseStream.Length; index++)
            {
                string name = new string(reader.ReadChars(reader.ReadByte()));
                reader.ReadByte(); // status flags
                object value = Parameters.Read(reader);
                if (index == 0)
                {
                    sql = (string)value;
                }
                else if (index > 1)
                {
                    // The @params declarations are skipped, and each value keeps the type it had
                    // on the wire. SQL Server checks the values against the declared types and
                    // converts them.
                    parameters.Add(new SqliteParameter(name, value ?? DBNull.Value));
                }
            }
            Run(sqlite, sql, parameters, reply, 0xFF);
            reply.Write(0x79); // RETURNSTATUS
            reply.Write(BitConverter.GetBytes(0));
            reply.Done(0xFE, 0, 0, 0);
        }

        private static void Run(SqliteConnection sqlite, string sql, List<SqliteParameter> parameters, Reply reply, byte doneToken)
        {
            sql = Translate(sql);
            try
            {
                using (SqliteCommand command = sqlite.CreateCommand())
                {
                    command.CommandText = sql;
                    command.Parameters.AddRange(parameters.Where(p => sql.Contains(p.ParameterName)));
                    using (SqliteDataReader data = command.ExecuteReader())
                    {
                        do
                        {
                            if (data.FieldCount > 0)
                            {
                                var rows = new List<object[]>();
                                while (data.Read())
                                {
                                    var row = new object[data.FieldCount];
                                    data.GetValues(row);
                                    rows.Add(row);
                                }
                                Results.Write(reply, data, rows);
                                reply.Done(doneToken, 0x0011, 0xC1, rows.Count);
                            }
                        }
                        while (data.NextResult());
                        if (data.RecordsAffected >= 0)
                        {
                            reply.Done(doneToken, 0x0010, 0xC3, data.RecordsAffected);
                        }
                        else
                        {
                            reply.Done(doneToken, 0, 0, 0);
                        }
                    }
                }
            }
            catch (SqliteException e)
            {
                // Only constraint failures get SQL Server numbers. A foreign key failure becomes
                // 547, and unique and primary key failures both become 2627, where SQL Server
                // gives 2601 for a unique index. Every other SQLite error is reported as 50000.
                int number = e.SqliteExtendedErrorCode == 787 ? 547
                    : e.SqliteExtendedErrorCode == 2067 || e.SqliteExtendedErrorCode == 1555 ? 2627
                    : 50000;
                reply.Error(number, e.Message);
                reply.Done(doneToken, 0x0002, 0, 0);
            }
        }

        private static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"SCOPE_IDENTITY\(\)", "last_insert_rowid()", RegexOptions.IgnoreCase);
            return Regex.Replace(sql, @"INFORMATION_SCHEMA\.TABLES", "(SELECT 'main' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, name AS TABLE_NAME, " +
                "'BASE TABLE' AS TABLE_TYPE FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%')", RegexOptions.IgnoreCase);
        }

        private static void Execute(SqliteConnection sqlite, string sql)
        {
            using (SqliteCommand command = sqlite.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Reads and writes TDS packets: an 8-byte header, then up to 4088 bytes of a message.
    /// </summary>
    public class Tds
    {
        private readonly Stream _stream;

        public Tds(Stream stream)
        {
            _stream = stream;
        }

        public byte[] Read(out byte type)
        {
            var message = new MemoryStream();
            type = 0;
            while (true)
            {
                byte[] header = Fill(8);
                if (header == null)
                {
                    return null;
                }
                type = header[0];
                byte[] body = Fill(((header[2] << 8) | header[3]) - 8);
                message.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0)
                {
                    return message.ToArray();
                }
            }
        }

        private byte[] Fill(int count)
        {
            var buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = _stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    return null;
                }
                read += n;
            }
            return buffer;
        }

        public void Write(byte type, byte[] message)
        {
            int offset = 0;
            byte packet = 1;
            do
            {
                int length = Math.Min(4088, message.Length - offset);
                bool last = offset + length == message.Length;
                // The two SPID bytes are always zero, while SQL Server puts the session id in
                // every packet header.
                var header = new byte[] { type, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packet++, 0 };
                _stream.Write(header, 0, 8);
                _stream.Write(message, offset, length);
                offset += length;
            }
            while (offset < message.Length);
            _stream.Flush();
        }
    }

    /// <summary>
    /// The tokens of one reply.
    /// </summary>
    public class Reply
    {
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private readonly MemoryStream _body = new MemoryStream();

        public static byte[] Text(string value)
        {
            return new[] { (byte)value.Length }.Concat(Encoding.Unicode.GetBytes(value)).ToArray();
        }

        public void Write(params byte[] bytes)
        {
            _body.Write(bytes, 0, bytes.Length);
        }

        public void Token(byte token, byte[] data)
        {
            Write(token);
            Write(BitConverter.GetBytes((ushort)data.Length));
            Write(data);
        }

        /// <summary>
        /// Both values come length-prefixed, as Text gives them.
        /// </summary>
        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            Token(0xE3, new[] { type }.Concat(newValue).Concat(oldValue).ToArray());
        }

        public void Done(byte token, ushort status, ushort command, long rows)
        {
            Write(token);
            Write(BitConverter.GetBytes(status));
            Write(BitConverter.GetBytes(command));
            Write(BitConverter.GetBytes(rows));
        }

        public void Error(int number, string message)
        {
            var data = new MemoryStream();
            data.Write(BitConverter.GetBytes(number), 0, 4);
            data.WriteByte(1);
            data.WriteByte(14);
            data.Write(BitConverter.GetBytes((ushort)message.Length), 0, 2);
            data.Write(Encoding.Unicode.GetBytes(message), 0, message.Length * 2);
            byte[] server = Text("localhost");
            data.Write(server, 0, server.Length);
            data.WriteByte(0);
            data.Write(BitConverter.GetBytes(1), 0, 4);
            Token(0xAA, data.ToArray());
        }

        public byte[] ToArray()
        {
            return _body.ToArray();
        }
    }

    /// <summary>
    /// Reads the typed values of RPC parameters.
    /// </summary>
    public static class Parameters
    {
        public static object Read(BinaryReader reader)
        {
            byte type = reader.ReadByte();
            switch (type)
            {
                case 0x26: // INTN
                case 0x68: // BITN
                case 0x6D: // FLTN
                case 0x6F: // DATETIMN
                    {
                        reader.ReadByte();
                        byte length = reader.ReadByte();
                        byte[] bytes = reader.ReadBytes(length);
                        if (length == 0)
                        {
                            return null;
                        }
                        if (type == 0x26)
                        {
                            return Integer(bytes);
                        }
                        if (type == 0x68)
                        {
                            return bytes[0] != 0;
                        }
                        if (type == 0x6D)
                        {
                            return length == 4 ? BitConverter.ToSingle(bytes, 0) : BitConverter.ToDouble(bytes, 0);
                        }
                        return Results.DateTimeFrom(bytes).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                    }
                case 0x6A: // DECIMALN
                case 0x6C: // NUMERICN
                    {
                        reader.ReadBytes(2);
                        byte scale = reader.ReadByte();
                        byte length = reader.ReadByte();
                        if (length == 0)
                        {
                            return null;
                        }
                        bool positive = reader.ReadByte() == 1;
                        var magnitude = new BigInteger(reader.ReadBytes(length - 1).Concat(new byte[] { 0 }).ToArray());
                        decimal value = (decimal)magnitude / (decimal)BigInteger.Pow(10, scale);
                        // Decimal and numeric parameters reach SQLite as double, so digits beyond
                        // double precision are lost. SQL Server keeps the exact decimal.
                        return (double)(positive ? value : -value);
                    }
                case 0xE7: // NVARCHAR
                case 0xEF: // NCHAR
                case 0xA7: // VARCHAR
                case 0xAF: // CHAR
                    {
                        ushort maxLength = reader.ReadUInt16();
                        reader.ReadBytes(5);
                        byte[] bytes = Sized(reader, maxLength);
                        if (bytes == null)
                        {
                            return null;
                        }
                        return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(bytes) : Encoding.Latin1.GetString(bytes);
                    }
                case 0xA5: // BIGVARBINARY
                case 0xAD: // BIGBINARY
                    return Sized(reader, reader.ReadUInt16());
                case 0x62: // SSVARIANT: the value of its base type, after that type's properties
                    {
                        reader.ReadInt32(); // max length
                        int length = reader.ReadInt32();
                        if (length == 0)
                        {
                            return null;
                        }
                        byte baseType = reader.ReadByte();
                        byte propertyLength = reader.ReadByte();
                        reader.ReadBytes(propertyLength);
                        byte[] bytes = reader.ReadBytes(length - 2 - propertyLength);
                        switch (baseType)
                        {
                            case 0x34: // INT2
                            case 0x7F: // INT8
                                return Integer(bytes);
                            case 0x24: // GUID
                                return new Guid(bytes);
                            case 0xA5: // BIGVARBINARY
                                return bytes;
                            default:
                                throw new InvalidDataException("sql_variant of type " + baseType);
                        }
                    }
                default:
                    throw new InvalidDataException("parameter type " + type);
            }
        }

        private static object Integer(byte[] bytes)
        {
            return bytes.Length == 1 ? bytes[0] : bytes.Length == 2 ? BitConverter.ToInt16(bytes, 0)
                : bytes.Length == 4 ? BitConverter.ToInt32(bytes, 0) : (object)BitConverter.ToInt64(bytes, 0);
        }

        private static byte[] Sized(BinaryReader reader, ushort maxLength)
        {
            if (maxLength != 0xFFFF)
            {
                ushort length = reader.ReadUInt16();
                return length == 0xFFFF ? null : reader.ReadBytes(length);
            }
            // PLP: a total length, then chunks that end with a zero length.
            if (reader.ReadUInt64() == ulong.MaxValue)
            {
                return null;
            }
            var value = new MemoryStream();
            for (int chunk = reader.ReadInt32(); chunk > 0; chunk = reader.ReadInt32())
            {
                value.Write(reader.ReadBytes(chunk), 0, chunk);
            }
            return value.ToArray();
        }
    }

    /// <summary>
    /// Writes result sets as COLMETADATA and ROW tokens. A column's type comes from its declared
    /// type, or else from its values; whole numbers that fit are int, as SQL Server gives MAX over
    /// an INT column.
    /// </summary>
    public static class Results
    {
        private static readonly DateTime Epoch = new DateTime(1900, 1, 1);

        private enum Kind { Int, BigInt, Bit, Float, Decimal, DateTime, Text, Binary }

        public static DateTime DateTimeFrom(byte[] bytes)
        {
            return Epoch.AddDays(BitConverter.ToInt32(bytes, 0)).AddMilliseconds(BitConverter.ToUInt32(bytes, 4) * 10.0 / 3.0);
        }

        private static Kind KindOf(string declared, IEnumerable<object> values)
        {
            string type = (declared ?? "").ToUpperInvariant();
            object sample = values.FirstOrDefault(v => v != null && !(v is DBNull));
            bool wide = values.Any(v => v is long && ((long)v > int.MaxValue || (long)v < int.MinValue));
            if (type.Contains("BIGINT")) return Kind.BigInt;
            if (type.Contains("BIT") || type.Contains("BOOL")) return Kind.Bit;
            if (type.Contains("DEC") || type.Contains("NUMERIC") || type.Contains("MONEY")) return Kind.Decimal;
            if (type.Contains("DATE") || type.Contains("TIME")) return Kind.DateTime;
            if (type.Contains("CHAR") || type.Contains("TEXT") || type.Contains("CLOB")) return Kind.Text;
            if (type.Contains("REAL") || type.Contains("FLOA") || type.Contains("DOUB")) return Kind.Float;
            if (type.Contains("INT") && !(sample is double) && !(sample is string)) return wide ? Kind.BigInt : Kind.Int;
            if (sample is long) return wide ? Kind.BigInt : Kind.Int;
            if (sample is double) return Kind.Float;
            if (sample is byte[]) return Kind.Binary;
            return Kind.Text;
        }

        public static void Write(Reply reply, SqliteDataReader data, List<object[]> rows)
        {
            DataTable schema = data.GetSchemaTable();
            var kinds = new Kind[data.FieldCount];
            var scales = new byte[data.FieldCount];
            reply.Write(0x81);
            reply.Write(BitConverter.GetBytes((ushort)data.FieldCount));
            for (int i = 0; i < data.FieldCount; i++)
            {
                kinds[i] = KindOf(schema.Rows[i]["DataTypeName"] as string, rows.Select(r => r[i]));
                reply.Write(0, 0, 0, 0, 0x09, 0x00); // user type, flags: nullable, updatable unknown
                switch (kinds[i])
                {
                    case Kind.Int: reply.Write(0x26, 4); break;
                    case Kind.BigInt: reply.Write(0x26, 8); break;
                    case Kind.Bit: reply.Write(0x68, 1); break;
                    case Kind.Float: reply.Write(0x6D, 8); break;
                    case Kind.DateTime: reply.Write(0x6F, 8); break;
                    case Kind.Binary: reply.Write(0xA5, 0x40, 0x1F); break;
                    case Kind.Decimal:
                        scales[i] = (byte)rows.Select(r => ToDecimal(r[i])).Where(d => d.HasValue)
                            .Select(d => (decimal.GetBits(d.Value)[3] >> 16) & 0xFF).DefaultIfEmpty(0).Max();
                        // Precision is always reported as 38, and the scale is the largest scale
                        // among the column's values. For example, values 1.5 and 2.25 give scale
                        // 2, and a column of nulls gives 0. SQL Server reports the declared
                        // precision and scale.
                        reply.Write(0x6A, 17, 38, scales[i]);
                        break;
                    default: reply.Write(0xE7, 0x40, 0x1F); reply.Write(Reply.Collation); break;
                }
                reply.Write(Reply.Text(data.GetName(i)));
            }
            foreach (object[] row in rows)
            {
                reply.Write(0xD1);
                for (int i = 0; i < row.Length; i++)
                {
                    WriteValue(reply, kinds[i], scales[i], row[i] is DBNull ? null : row[i]);
                }
            }
        }

        private static decimal? ToDecimal(object value)
        {
            return value == null || value is DBNull ? (decimal?)null : Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        private static void WriteValue(Reply reply, Kind kind, byte scale, object value)
        {
            if (value == null)
            {
                bool sized = kind == Kind.Text || kind == Kind.Binary;
                reply.Write(sized ? new byte[] { 0xFF, 0xFF } : new byte[] { 0 });
                return;
            }
            switch (kind)
            {
                case Kind.Int: reply.Write(4); reply.Write(BitConverter.GetBytes(Convert.ToInt32(value, CultureInfo.InvariantCulture))); break;
                case Kind.BigInt: reply.Write(8); reply.Write(BitConverter.GetBytes(Convert.ToInt64(value, CultureInfo.InvariantCulture))); break;
                case Kind.Bit: reply.Write(1, (byte)(Convert.ToBoolean(value, CultureInfo.InvariantCulture) ? 1 : 0)); break;
                case Kind.Float: reply.Write(8); reply.Write(BitConverter.GetBytes(Convert.ToDouble(value, CultureInfo.InvariantCulture))); break;
                case Kind.DateTime:
                    {
                        DateTime time = value is string ? DateTime.Parse((string)value, CultureInfo.InvariantCulture) : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                        reply.Write(8);
                        reply.Write(BitConverter.GetBytes((int)(time.Date - Epoch).TotalDays));
                        reply.Write(BitConverter.GetBytes((uint)Math.Round(time.TimeOfDay.TotalMilliseconds * 0.3)));
                        break;
                    }
                case Kind.Decimal:
                    {
                        decimal number = ToDecimal(value).Value;
                        BigInteger unscaled = new BigInteger(Math.Abs(number) * (decimal)BigInteger.Pow(10, scale));
                        byte[] magnitude = unscaled.ToByteArray();
                        reply.Write(17, (byte)(number < 0 ? 0 : 1));
                        reply.Write(magnitude.Concat(new byte[16]).Take(16).ToArray());
                        break;
                    }
                case Kind.Binary:
                    {
                        byte[] bytes = (byte[])value;
                        reply.Write(BitConverter.GetBytes((ushort)bytes.Length));
                        reply.Write(bytes);
                        break;
                    }
                default:
                    {
                        byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                        reply.Write(BitConverter.GetBytes((ushort)text.Length));
                        reply.Write(text);
                        break;
                    }
            }
        }
    }
}
