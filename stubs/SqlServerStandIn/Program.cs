// Plain stand-in for Microsoft SQL Server (which cannot run here): speaks just enough TDS 7.4 for
// the project's SqlClient (Mono's managed System.Data.SqlClient). This file: listener, packets,
// PRELOGIN, LOGIN7, SQL batches, attention, and the token writer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int port = 1433;
            string catalogFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "catalog.xml");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length)
                {
                    port = int.Parse(args[++i]);
                }
                else if (args[i] == "--catalog" && i + 1 < args.Length)
                {
                    catalogFile = args[++i];
                }
                else
                {
                    Console.Error.WriteLine("usage: mono SqlServerStandIn.exe [--port N] [--catalog file]");
                    return 2;
                }
            }
            Catalog catalog = Catalog.Load(catalogFile);
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}, catalog {catalogFile}");
            // Session IDs here start at 52 and only ever count up, one per accepted connection,
            // and are never reused. SQL Server gives out session IDs from its own pool and reuses
            // the ones freed by closed connections.
            for (int sessionId = 52; ; sessionId++)
            {
                Session session = new Session(listener.AcceptTcpClient(), catalog, sessionId);
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }
    }

    /// <summary>
    /// One client connection; requests are answered in order.
    /// </summary>
    internal class Session
    {
        /// <summary>
        /// SQL_Latin1_General_CP1_CI_AS, as TDS gives a collation.
        /// </summary>
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private const int SqlBatchPacket = 0x01;
        private const int RpcPacket = 0x03;
        private const int AttentionPacket = 0x06;
        private const int TransactionManagerPacket = 0x0E;
        private const int LoginPacket = 0x10;
        private const int PreLoginPacket = 0x12;

        private readonly TcpClient _client;
        private readonly Catalog _catalog;
        private readonly int _sessionId;
        private readonly Engine _engine;
        private NetworkStream _stream;
        private byte _packetNumber;

        public Session(TcpClient client, Catalog catalog, int sessionId)
        {
            _client = client;
            _catalog = catalog;
            _sessionId = sessionId;
            _engine = new Engine(catalog);
        }

        public void Run()
        {
            try
            {
                using (_client)
                {
                    _stream = _client.GetStream();
                    while (Answer())
                    {
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
        }

        /// <summary>
        /// Reads one request and sends the reply; false when the client has gone or its login failed.
        /// </summary>
        private bool Answer()
        {
            byte[] message = ReadMessage(out int type, out int status);
            if (message == null)
                return false;
            // Status bits 0x08 and 0x10: a pooled connection is reset.
            if ((status & 0x18) != 0)
                _engine.DatabaseName = _engine.LoginDatabaseName;
            ReplyWriter reply = new ReplyWriter();
            if (type == PreLoginPacket)
            {
                Send(PreLogin());
                return true;
            }
            if (type == LoginPacket && !Login(message, reply))
            {
                Send(reply.Finish());
                return false;
            }
            if (type == SqlBatchPacket)
            {
                // The batch text follows the ALL_HEADERS block, which starts with its length.
                int headersLength = message.Length >= 4 ? BitConverter.ToInt32(message, 0) : 0;
                _engine.Run(Encoding.Unicode.GetString(message, headersLength, message.Length - headersLength), reply);
            }
            if (type == AttentionPacket)
                reply.WriteDone(ReplyWriter.DoneAttention, -1);
            // SQL Server carries out RPC requests, such as parameterized calls, and
            // transaction-manager requests. This stub refuses every one of them with error 50000
            // at severity 16, followed by a DONE with the error bit set.
            if (type == RpcPacket || type == TransactionManagerPacket)
            {
                string refusal = "The SQL Server stand-in takes no RPC or transaction-manager requests.";
                reply.WriteMessage(ReplyWriter.ErrorToken, 50000, 16, refusal, _catalog.ServerName);
                reply.WriteDone(ReplyWriter.DoneError, -1);
            }
            Send(reply.Finish());
            return true;
        }

        private byte[] ReadExactly(int count)
        {
            byte[] buffer = new byte[count];
            int offset = 0;
            while (offset < count)
            {
                int read = _stream.Read(buffer, offset, count - offset);
                if (read <= 0)
                    return null;
                offset += read;
            }
            return buffer;
        }

        /// <summary>
        /// One request message, joined from its packets (the last has status bit 0x01); null when
        /// the client has gone.
        /// </summary>
        private byte[] ReadMessage(out int type, out int status)
        {
            MemoryStream message = new MemoryStream();
            type = 0;
            status = -1;
            while (true)
            {
                byte[] header = ReadExactly(8);
                if (header == null)
                    return null;
                type = header[0];
                if (status < 0)
                    status = header[1];
                byte[] payload = ReadExactly((header[2] << 8 | header[3]) - 8);
                if (payload == null)
                    return null;
                message.Write(payload, 0, payload.Length);
                if ((header[1] & 0x01) != 0)
                    return message.ToArray();
            }
        }

        /// <summary>
        /// Reply packets: type 0x04, big-endian length, status 0x01 on the last.
        /// </summary>
        private void Send(byte[] data)
        {
            MemoryStream packets = new MemoryStream();
            int offset = 0;
            do
            {
                // Packets are always cut at 4096 bytes, made of an 8-byte header and up to 4088
                // bytes of data. This holds whatever packet size the client asked for in LOGIN7
                // and this stub echoes back, whereas SQL Server uses the negotiated size.
                int length = Math.Min(4088, data.Length - offset);
                byte status = (byte)(offset + length >= data.Length ? 1 : 0);
                byte[] header = { 4, status, (byte)((length + 8) >> 8), (byte)(length + 8), (byte)(_sessionId >> 8), (byte)_sessionId, ++_packetNumber, 0 };
                packets.Write(header, 0, header.Length);
                packets.Write(data, offset, length);
                offset += length;
            }
            while (offset < data.Length);
            packets.WriteTo(_stream);
        }

        /// <summary>
        /// The PRELOGIN answer: VERSION, ENCRYPTION 2 (not supported: clear text), INSTOPT,
        /// THREADID and MARS, each given by its offset and length, then their data.
        /// </summary>
        private byte[] PreLogin()
        {
            byte[][] options = { _catalog.VersionBytes().Concat(new byte[2]).ToArray(), new byte[] { 2 }, new byte[1], new byte[4], new byte[1] };
            ReplyWriter reply = new ReplyWriter();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                reply.WriteByte(i);
                reply.WriteByte(offset >> 8);
                reply.WriteByte(offset);
                reply.WriteByte(0);
                reply.WriteByte(options[i].Length);
                offset += options[i].Length;
            }
            reply.WriteByte(0xFF);
            foreach (byte[] option in options)
                reply.WriteBytes(option);
            return reply.ToArray();
        }

        /// <summary>
        /// LOGIN7: user, obfuscated password (nibbles swapped, XOR 0xA5) and database are checked
        /// against the catalog.
        /// </summary>
        private bool Login(byte[] message, ReplyWriter reply)
        {
            int Number(int at) => BitConverter.ToUInt16(message, at);
            string Text(int at) => Encoding.Unicode.GetString(message, Number(at), Number(at + 2) * 2);
            byte[] password = new byte[Number(46) * 2];
            for (int i = 0; i < password.Length; i++)
            {
                int unmasked = message[Number(44) + i] ^ 0xA5;
                password[i] = (byte)(unmasked >> 4 | unmasked << 4);
            }
            string user = Text(40);
            string databaseName = Text(68);
            string failed = $"Login failed for user '{user}'.";
            Database database = _catalog.FindDatabase(databaseName == "" ? _catalog.DefaultDatabase : databaseName);
            if (!user.Equals(_catalog.User, StringComparison.OrdinalIgnoreCase) || Encoding.Unicode.GetString(password) != _catalog.Password)
            {
                reply.WriteMessage(ReplyWriter.ErrorToken, 18456, 14, failed, _catalog.ServerName);
                reply.WriteDone(ReplyWriter.DoneError, -1);
                return false;
            }
            if (database == null)
            {
                string cannotOpen = $"Cannot open database \"{databaseName}\" requested by the login. The login failed.";
                reply.WriteMessage(ReplyWriter.ErrorToken, 4060, 11, cannotOpen, _catalog.ServerName);
                reply.WriteMessage(ReplyWriter.ErrorToken, 18456, 14, failed, _catalog.ServerName);
                reply.WriteDone(ReplyWriter.DoneError, -1);
                return false;
            }
            _engine.DatabaseName = database.Name;
            _engine.LoginDatabaseName = database.Name;
            reply.WriteEnvChange(ReplyWriter.DatabaseChange, database.Name, "master");
            reply.WriteToken(ReplyWriter.EnvChangeToken, token =>
            {
                token.WriteByte(ReplyWriter.CollationChange);
                token.WriteByte(Collation.Length);
                token.WriteBytes(Collation);
                token.WriteByte(0);
            });
            reply.WriteEnvChange(ReplyWriter.PacketSizeChange, BitConverter.ToInt32(message, 8).ToString(), "4096");
            reply.WriteToken(ReplyWriter.LoginAckToken, token =>
            {
                token.WriteByte(1);
                // The stub always reports TDS 7.4 and never reads the version the client asks for
                // in LOGIN7. SQL Server answers with the version it agrees to use with that
                // client.
                token.WriteBytes(new byte[] { 0x74, 0, 0, 4 });
                token.WriteByteLengthString("Microsoft SQL Server");
                token.WriteBytes(_catalog.VersionBytes());
            });
            reply.WriteDone(0, -1);
            return true;
        }
    }

    /// <summary>
    /// Builds a reply message: little-endian values and tokens.
    /// </summary>
    internal class ReplyWriter
    {
        public const int ErrorToken = 0xAA;
        public const int InfoToken = 0xAB;
        public const int LoginAckToken = 0xAD;
        public const int EnvChangeToken = 0xE3;
        public const int DoneToken = 0xFD;

        public const int DatabaseChange = 1;
        public const int PacketSizeChange = 4;
        public const int CollationChange = 7;

        public const int DoneMore = 0x01;
        public const int DoneError = 0x02;
        public const int DoneCount = 0x10;
        public const int DoneAttention = 0x20;

        private readonly MemoryStream _stream = new MemoryStream();

        /// <summary>
        /// Where the status of each DONE token is.
        /// </summary>
        private readonly List<long> _dones = new List<long>();

        public void WriteByte(int value)
        {
            _stream.WriteByte((byte)value);
        }

        public void WriteUInt16(int value)
        {
            WriteByte(value);
            WriteByte(value >> 8);
        }

        public void WriteInt32(int value)
        {
            WriteBytes(BitConverter.GetBytes(value));
        }

        public void WriteBytes(byte[] bytes)
        {
            _stream.Write(bytes, 0, bytes.Length);
        }

        public void WriteUnicode(string text)
        {
            WriteBytes(Encoding.Unicode.GetBytes(text));
        }

        /// <summary>
        /// B_VARCHAR: the length in characters as one byte, then the text.
        /// </summary>
        public void WriteByteLengthString(string text)
        {
            WriteByte(text.Length);
            WriteUnicode(text);
        }

        /// <summary>
        /// A token with a two-byte length: the token byte, the length, then what body writes.
        /// </summary>
        public void WriteToken(int token, Action<ReplyWriter> body)
        {
            ReplyWriter content = new ReplyWriter();
            body(content);
            WriteByte(token);
            WriteUInt16((int)content._stream.Length);
            content._stream.WriteTo(_stream);
        }

        public void WriteEnvChange(int type, string newValue, string oldValue)
        {
            WriteToken(EnvChangeToken, token =>
            {
                token.WriteByte(type);
                token.WriteByteLengthString(newValue);
                token.WriteByteLengthString(oldValue);
            });
        }

        /// <summary>
        /// ERROR (ErrorToken) or INFO (InfoToken).
        /// </summary>
        public void WriteMessage(int token, int number, int severity, string text, string serverName)
        {
            WriteToken(token, message =>
            {
                message.WriteInt32(number);
                message.WriteByte(1);
                message.WriteByte(severity);
                message.WriteUInt16(text.Length);
                message.WriteUnicode(text);
                message.WriteByteLengthString(serverName);
                message.WriteByte(0);
                // The line number is always 1 and the procedure name is always empty. SQL Server
                // gives the line of the statement that raised the message and, inside a procedure,
                // that procedure's name.
                message.WriteInt32(1);
            });
        }

        /// <summary>
        /// DONE; a count of -1 leaves the count bit off.
        /// </summary>
        public void WriteDone(int status, long count)
        {
            WriteByte(DoneToken);
            _dones.Add(_stream.Position);
            WriteUInt16(count >= 0 ? status | DoneCount : status);
            WriteUInt16(count >= 0 ? 0xC1 : 0);
            WriteBytes(BitConverter.GetBytes(Math.Max(count, 0)));
        }

        public byte[] ToArray()
        {
            return _stream.ToArray();
        }

        /// <summary>
        /// Ends with a DONE and sets the "more" bit on every DONE but the last.
        /// </summary>
        public byte[] Finish()
        {
            if (_dones.Count == 0 || _dones.Last() + 12 != _stream.Length)
                WriteDone(0, -1);
            byte[] message = _stream.ToArray();
            for (int i = 0; i < _dones.Count - 1; i++)
                message[_dones[i]] |= DoneMore;
            return message;
        }
    }
}
