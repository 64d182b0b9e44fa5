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

namespace SqlServerStandIn;

static class Program
{
    static int Main(string[] args)
    {
        int port = 1433;
        string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "catalog.xml");
        for (int i = 0; i < args.Length; i++)
            if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
            else if (args[i] == "--catalog" && i + 1 < args.Length) file = args[++i];
            else { Console.Error.WriteLine("usage: mono SqlServerStandIn.exe [--port N] [--catalog file]"); return 2; }
        var cat = Catalog.Load(file);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}, catalog {file}");
        for (int spid = 52; ; spid++)
        {
            var s = new Session(listener.AcceptTcpClient(), cat, spid);
            new Thread(s.Run) { IsBackground = true }.Start();
        }
    }
}

/// <summary>One client connection; requests are answered in order.</summary>
class Session
{
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
    readonly TcpClient tcp; readonly Catalog cat; readonly int spid; readonly Engine eng;
    NetworkStream ns; byte packetId;

    public Session(TcpClient t, Catalog c, int id) { tcp = t; cat = c; spid = id; eng = new Engine(c, id); }

    public void Run()
    {
        try
        {
            using (tcp)
            {
                ns = tcp.GetStream();
                while (Read(out int type, out int status) is byte[] m)
                {
                    if ((status & 0x18) != 0) eng.Db = eng.LoginDb;   // a pooled connection is reset
                    var w = new W();
                    if (type == 0x12) { Send(PreLogin()); continue; }
                    if (type == 0x10 && !Login(m, w)) { Send(w.Finish()); return; }
                    if (type == 0x01) { int h = m.Length >= 4 ? BitConverter.ToInt32(m, 0) : 0; eng.Run(Encoding.Unicode.GetString(m, h, m.Length - h), w); }
                    if (type == 0x06) w.Done(0x20, -1);   // attention acknowledged
                    if (type == 0x03 || type == 0x0E) { w.Msg(0xAA, 50000, 16, "The SQL Server stand-in takes no RPC or transaction-manager requests.", cat.Server); w.Done(2, -1); }
                    Send(w.Finish());
                }
            }
        }
        catch (IOException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
    }

    byte[] ReadN(int n)
    {
        var b = new byte[n];
        for (int o = 0; o < n;) { int r = ns.Read(b, o, n - o); if (r <= 0) return null; o += r; }
        return b;
    }

    /// <summary>One request message, joined from its packets (the last has status bit 0x01).</summary>
    byte[] Read(out int type, out int status)
    {
        var ms = new MemoryStream(); type = 0; status = -1;
        while (true)
        {
            var h = ReadN(8); if (h == null) return null;
            type = h[0]; if (status < 0) status = h[1];
            var p = ReadN((h[2] << 8 | h[3]) - 8); if (p == null) return null;
            ms.Write(p, 0, p.Length);
            if ((h[1] & 1) != 0) return ms.ToArray();
        }
    }

    /// <summary>Reply packets: type 0x04, big-endian length, status 0x01 on the last.</summary>
    void Send(byte[] data)
    {
        var ms = new MemoryStream(); int off = 0;
        do
        {
            int n = Math.Min(4088, data.Length - off);
            ms.Write(new byte[] { 4, (byte)(off + n >= data.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), (byte)(spid >> 8), (byte)spid, ++packetId, 0 }, 0, 8);
            ms.Write(data, off, n); off += n;
        } while (off < data.Length);
        ms.WriteTo(ns);
    }

    byte[] PreLogin()
    {
        var v = cat.VersionParts;   // VERSION, ENCRYPTION 2 (not supported: clear text), INSTOPT, THREADID, MARS
        var opts = new[] { new byte[] { (byte)v[0], (byte)v[1], (byte)(v[2] >> 8), (byte)v[2], 0, 0 }, new byte[] { 2 }, new byte[1], new byte[4], new byte[1] };
        var w = new W(); int off = opts.Length * 5 + 1;
        for (int i = 0; i < opts.Length; i++) { w.B(i); w.B(off >> 8); w.B(off); w.B(0); w.B(opts[i].Length); off += opts[i].Length; }
        w.B(0xFF);
        foreach (var o in opts) w.Raw(o);
        return w.M.ToArray();
    }

    /// <summary>LOGIN7: user, obfuscated password (nibbles swapped, XOR 0xA5) and database are checked against the catalog.</summary>
    bool Login(byte[] m, W w)
    {
        int U(int at) => BitConverter.ToUInt16(m, at);
        string Str(int at) => Encoding.Unicode.GetString(m, U(at), U(at + 2) * 2);
        var pw = new byte[U(46) * 2];
        for (int i = 0; i < pw.Length; i++) { int b = m[U(44) + i] ^ 0xA5; pw[i] = (byte)(b >> 4 | b << 4); }
        string user = Str(40), db = Str(68), failed = $"Login failed for user '{user}'.";
        var d = cat.Db(db == "" ? cat.DefaultDb : db);
        if (!user.Equals(cat.User, StringComparison.OrdinalIgnoreCase) || Encoding.Unicode.GetString(pw) != cat.Password) w.Msg(0xAA, 18456, 14, failed, cat.Server);
        else if (d == null) { w.Msg(0xAA, 4060, 11, $"Cannot open database \"{db}\" requested by the login. The login failed.", cat.Server); w.Msg(0xAA, 18456, 14, failed, cat.Server); }
        else
        {
            eng.Db = eng.LoginDb = d.Name;
            w.Env(1, d.Name, "master");
            w.Tok(0xE3, x => { x.B(7); x.B(5); x.Raw(Collation); x.B(0); });
            w.Env(4, BitConverter.ToInt32(m, 8).ToString(), "4096");
            var v = cat.VersionParts;
            w.Tok(0xAD, x => { x.B(1); x.Raw(new byte[] { 0x74, 0, 0, 4 }); x.BVar("Microsoft SQL Server"); x.Raw(new[] { (byte)v[0], (byte)v[1], (byte)(v[2] >> 8), (byte)v[2] }); });
            w.Done(0, -1);
            return true;
        }
        w.Done(2, -1);
        return false;
    }
}

/// <summary>Builds a reply message: little-endian values and tokens.</summary>
class W
{
    public MemoryStream M = new MemoryStream();
    readonly List<long> dones = new List<long>();

    public void B(int b) => M.WriteByte((byte)b);
    public void U16(int v) { B(v); B(v >> 8); }
    public void I32(int v) => Raw(BitConverter.GetBytes(v));
    public void Raw(byte[] b) => M.Write(b, 0, b.Length);
    public void Uni(string s) => Raw(Encoding.Unicode.GetBytes(s));
    public void BVar(string s) { B(s.Length); Uni(s); }
    public void Tok(int t, Action<W> body) { var x = new W(); body(x); B(t); U16((int)x.M.Length); x.M.WriteTo(M); }
    public void Env(int type, string nv, string ov) => Tok(0xE3, x => { x.B(type); x.BVar(nv); x.BVar(ov); });

    /// <summary>ERROR (0xAA) or INFO (0xAB).</summary>
    public void Msg(int tok, int num, int cls, string text, string server) =>
        Tok(tok, x => { x.I32(num); x.B(1); x.B(cls); x.U16(text.Length); x.Uni(text); x.BVar(server); x.B(0); x.I32(1); });

    /// <summary>DONE; a count of -1 leaves the count bit (0x10) off.</summary>
    public void Done(int status, long count)
    {
        B(0xFD); dones.Add(M.Position);
        U16(status | (count >= 0 ? 0x10 : 0)); U16(count >= 0 ? 0xC1 : 0);
        Raw(BitConverter.GetBytes(Math.Max(count, 0)));
    }

    /// <summary>Ends with a DONE and sets the "more" bit (0x01) on every DONE but the last.</summary>
    public byte[] Finish()
    {
        if (dones.Count == 0 || dones.Last() + 12 != M.Length) Done(0, -1);
        var b = M.ToArray();
        for (int i = 0; i < dones.Count - 1; i++) b[dones[i]] |= 1;
        return b;
    }
}
