// Stand-in SQL Server for d1 (not Microsoft's product): listens on 127.0.0.1, port 1433 unless a third
// argument names another, speaks the part of TDS that Mono's SqlClient uses for the site's LINQ to SQL
// statements, and runs them, rewritten from T-SQL, on a SQLite store (Mono.Data.Sqlite).
// Usage: mono SqlServer.exe <store file> <schema .sql, run on a new store> [port]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServer
{
    class Program
    {
        static string store;

        static void Main(string[] args)
        {
            store = "Data Source=" + args[0];
            bool fresh = !File.Exists(args[0]);
            using (var db = Open())
                if (fresh) new SqliteCommand(Rewrite(File.ReadAllText(args[1])), db).ExecuteNonQuery();
            var listener = new TcpListener(IPAddress.Loopback, args.Length > 2 ? int.Parse(args[2]) : 1433);
            listener.Start();
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)).Start();
            }
        }

        static SqliteConnection Open()
        {
            var db = new SqliteConnection(store);
            db.Open();
            return db;
        }

        // T-SQL forms SQLite lacks: statements parted by a blank line, schema prefix, CONVERT, SCOPE_IDENTITY(),
        // TOP (n), INT IDENTITY, (MAX).
        static string Rewrite(string sql)
        {
            sql = Regex.Replace(sql, @"(?<=\))\s*\n\s*\n", ";\n");
            sql = Regex.Replace(sql, @"\[?dbo\]?\.", "");
            sql = Regex.Replace(sql, @"CONVERT\(\w+,(.*\))\)", "$1").Replace("SCOPE_IDENTITY()", "last_insert_rowid()");
            sql = Regex.Replace(sql, @"\bINT IDENTITY\s*\(\d+,\s*\d+\)", "INTEGER");
            sql = Regex.Replace(sql, @"\s*\(MAX\)", "");
            var top = Regex.Match(sql, @"TOP \((\d+)\) ");
            return top.Success ? sql.Replace(top.Value, "") + " LIMIT " + top.Groups[1].Value : sql;
        }

        static void Serve(TcpClient client)
        {
            using (client)
            using (var db = Open())
            {
                var stream = client.GetStream();
                byte type;
                byte[] request;
                while ((request = Read(stream, out type)) != null)
                {
                    var reply = new BinaryWriter(new MemoryStream());
                    try
                    {
                        Handle(type, request, reply, db);
                    }
                    catch (SqliteException e)
                    {
                        reply = new BinaryWriter(new MemoryStream());
                        // Every SQLite failure is sent as error number 50000, state 1, class 16
                        // with SQLite's message, whereas SQL Server reports the number of the
                        // error that occurred.
                        Token(reply, 0xAA, t =>
                        {
                            t.Write(50000); t.Write((byte)1); t.Write((byte)16);
                            t.Write((short)e.Message.Length); t.Write(Encoding.Unicode.GetBytes(e.Message));
                            Name(t, "SqlServer"); Name(t, ""); t.Write(1);
                        });
                        Done(reply, 0xFD, 0x02, 0);
                    }
                    Send(stream, ((MemoryStream)reply.BaseStream).ToArray());
                }
            }
        }

        static void Handle(byte type, byte[] request, BinaryWriter reply, SqliteConnection db)
        {
            int at = BitConverter.ToInt32(request, 0); // past ALL_HEADERS
            switch (type)
            {
                case 0x12: // PRELOGIN: VERSION, ENCRYPTION not supported, INSTOPT, THREADID, MARS off
                    reply.Write(new byte[] { 0, 0, 26, 0, 6, 1, 0, 32, 0, 1, 2, 0, 33, 0, 1, 3, 0, 34, 0, 0, 4, 0, 34, 0, 1, 0xFF,
                        10, 0, 0, 0, 0, 0, 2, 0, 0 });
                    break;
                case 0x10: // LOGIN7
                    // Nothing in the LOGIN7 packet is read, so any user name and password are
                    // accepted and the database always becomes Website, unlike SQL Server, which
                    // checks the login and switches to the catalog that the login names.
                    Token(reply, 0xAD, t => { t.Write((byte)1); t.Write(new byte[] { 0x74, 0, 0, 4 }); Name(t, "SqlServer"); t.Write(new byte[] { 10, 0, 0, 0 }); });
                    Token(reply, 0xE3, t => { t.Write((byte)1); Name(t, "Website"); Name(t, "master"); });
                    Token(reply, 0xE3, t => t.Write(new byte[] { 7, 5, 0x09, 0x04, 0xD0, 0x00, 0x34, 0 }));
                    Token(reply, 0xE3, t => { t.Write((byte)4); Name(t, "8000"); Name(t, "4096"); });
                    Done(reply, 0xFD, 0, 0);
                    break;
                case 0x0E: // transaction manager: 5 begin, 7 commit, 8 rollback
                    int kind = request[at];
                    new SqliteCommand(kind == 5 ? "BEGIN" : kind == 7 ? "COMMIT" : "ROLLBACK", db).ExecuteNonQuery();
                    // Each transaction gets this same descriptor, whereas SQL Server gives every
                    // new transaction its own.
                    var descriptor = new byte[] { 8, 1, 0, 0, 0, 0, 0, 0, 0 };
                    Token(reply, 0xE3, t =>
                    {
                        t.Write((byte)(kind == 5 ? 8 : kind == 7 ? 9 : 10));
                        if (kind == 5) { t.Write(descriptor); t.Write((byte)0); }
                        else { t.Write((byte)0); t.Write(descriptor); }
                    });
                    Done(reply, 0xFD, 0, 0);
                    break;
                case 0x01: // SQL batch
                    Run(db, Encoding.Unicode.GetString(request, at, request.Length - at), new Dictionary<string, object>(), reply, false);
                    break;
                case 0x03: // RPC sp_executesql: statement, declarations, then the values by name
                    var values = new Dictionary<string, object>();
                    string statement = null;
                    at += 6;
                    while (at < request.Length)
                    {
                        string name = Encoding.Unicode.GetString(request, at + 1, request[at] * 2);
                        at += 1 + request[at] * 2 + 2; // name, status, type 0xE7
                        int max = BitConverter.ToUInt16(request, at);
                        at += 7; // max length, collation
                        var value = Value(request, ref at, max == 0xFFFF);
                        if (statement == null) statement = (string)value;
                        else values[name] = value;
                    }
                    Run(db, statement, values, reply, true);
                    break;
            }
        }

        static object Value(byte[] request, ref int at, bool plp)
        {
            var chars = new MemoryStream();
            int length = plp ? (BitConverter.ToInt64(request, at) == -1 ? -1 : 0) : BitConverter.ToUInt16(request, at);
            at += plp ? 8 : 2;
            if (length == -1 || length == 0xFFFF) return DBNull.Value;
            if (plp) length = BitConverter.ToInt32(request, (at += 4) - 4);
            while (length > 0)
            {
                chars.Write(request, at, length);
                at += length;
                length = plp ? BitConverter.ToInt32(request, (at += 4) - 4) : 0;
            }
            return Encoding.Unicode.GetString(chars.ToArray());
        }

        static void Run(SqliteConnection db, string sql, Dictionary<string, object> values, BinaryWriter reply, bool rpc)
        {
            var command = new SqliteCommand(Rewrite(sql), db);
            foreach (var value in values)
                if (value.Key.StartsWith("@")) command.Parameters.AddWithValue(value.Key, value.Value);
            var result = new BinaryWriter(new MemoryStream());
            long rows = 0;
            using (var reader = command.ExecuteReader())
            {
                if (reader.FieldCount > 0)
                {
                    var isInt = new bool[reader.FieldCount];
                    result.Write((byte)0x81); result.Write((short)reader.FieldCount);
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // Columns are described only as a 4-byte int, where SQLite reports the
                        // type long, or as nvarchar(max) otherwise, with ints sent as 32-bit
                        // values, whereas SQL Server sends each column's declared type.
                        isInt[i] = reader.GetFieldType(i) == typeof(long);
                        result.Write(0); result.Write((short)1);
                        result.Write(isInt[i] ? new byte[] { 0x26, 4 } : new byte[] { 0xE7, 0xFF, 0xFF, 0x09, 0x04, 0xD0, 0x00, 0x34 });
                        Name(result, reader.GetName(i));
                    }
                    for (; reader.Read(); rows++)
                    {
                        result.Write((byte)0xD1);
                        for (int i = 0; i < reader.FieldCount; i++)
                            if (reader.IsDBNull(i)) result.Write(isInt[i] ? new byte[] { 0 } : BitConverter.GetBytes(-1L));
                            else if (isInt[i]) { result.Write((byte)4); result.Write(Convert.ToInt32(reader.GetValue(i))); }
                            else
                            {
                                var text = Encoding.Unicode.GetBytes(Convert.ToString(reader.GetValue(i)));
                                result.Write((long)text.Length); result.Write(text.Length); result.Write(text); result.Write(0);
                            }
                    }
                }
                else rows = reader.RecordsAffected;
            }
            reply.Write(((MemoryStream)result.BaseStream).ToArray());
            Done(reply, rpc ? 0xFF : 0xFD, rpc ? 0x11 : 0x10, rows);
            if (rpc) { reply.Write((byte)0x79); reply.Write(0); Done(reply, 0xFE, 0, 0); }
        }

        static void Name(BinaryWriter w, string name)
        {
            w.Write((byte)name.Length);
            w.Write(Encoding.Unicode.GetBytes(name));
        }

        static void Token(BinaryWriter w, byte token, Action<BinaryWriter> body)
        {
            var t = new BinaryWriter(new MemoryStream());
            body(t);
            w.Write(token); w.Write((short)t.BaseStream.Length); w.Write(((MemoryStream)t.BaseStream).ToArray());
        }

        static void Done(BinaryWriter w, int token, int status, long rows)
        {
            w.Write((byte)token); w.Write((short)status); w.Write((short)0); w.Write(rows);
        }

        static byte[] Read(Stream stream, out byte type)
        {
            var message = new MemoryStream();
            var header = new byte[8];
            do
            {
                if (!Fill(stream, header)) { type = 0; return null; }
                var body = new byte[(header[2] << 8 | header[3]) - 8];
                if (!Fill(stream, body)) { type = 0; return null; }
                message.Write(body, 0, body.Length);
            } while ((header[1] & 1) == 0);
            type = header[0];
            return message.ToArray();
        }

        static bool Fill(Stream stream, byte[] buffer)
        {
            for (int n = 0, k; n < buffer.Length; n += k)
                if ((k = stream.Read(buffer, n, buffer.Length - n)) == 0) return false;
            return true;
        }

        static void Send(Stream stream, byte[] message)
        {
            for (int at = 0; at < message.Length; at += 4088)
            {
                int n = Math.Min(4088, message.Length - at);
                int last = at + n == message.Length ? 1 : 0;
                stream.Write(new byte[] { 4, (byte)last, (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, 1, 0 }, 0, 8);
                stream.Write(message, at, n);
            }
        }
    }
}
