// SQL Server stand-in for VAT Rate Change (not SQL Server): a small TDS server on loopback, on TCP and on the
// local named pipe that Mono's SqlClient looks for, that checks each login on PostgreSQL and hands the SQL on to it
// through Npgsql.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Npgsql;

static class Program
{
	public const int Port = 1433, PgPort = 5432;
	public const string PgHost = "127.0.0.1", PgSocket = "/var/run/postgresql";

	static void Main()
	{
		Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

		var tcp = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		tcp.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
		tcp.Bind(new IPEndPoint(IPAddress.Loopback, Port));
		tcp.Listen(100);

		// Named Pipes: Mono's SqlClient opens the pipe sql\query of a local server as this Unix socket.
		string pipe = Path.Combine(Path.GetTempPath(), "CoreFxPipe_sql\\query");
		File.Delete(pipe);
		var unix = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
		unix.Bind(new UnixDomainSocketEndPoint(pipe));
		unix.Listen(100);

		Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + Port + " and " + pipe);
		new Thread(() => Accept(unix)) { IsBackground = true }.Start();
		Accept(tcp);
	}

	static void Accept(Socket listener)
	{
		while (true)
		{
			var client = listener.Accept();
			new Thread(() => new Session(new NetworkStream(client, true)).Run()) { IsBackground = true }.Start();
		}
	}
}

class Session
{
	// TDS packet types and tokens
	const byte PreLogin = 0x12, Login7 = 0x10, Sspi = 0x11, SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04;
	const byte DoneToken = 0xFD, DoneProcToken = 0xFE, DoneInProcToken = 0xFF;
	const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10;
	// SQL_Latin1_General_CP1_CI_AS: code page 1252
	static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
	static readonly Encoding CodePage = Encoding.GetEncoding(1252);

	readonly Stream stream;
	int packetSize = 4096;
	NpgsqlConnection pg;

	public Session(Stream stream) { this.stream = stream; }

	public void Run()
	{
		try
		{
			while (true)
			{
				var (type, data) = ReadMessage();
				if (type == PreLogin) SendPreLogin();
				else if (type == Login7) { if (!Login(data)) return; }
				else if (type == SqlBatch) Execute(Encoding.Unicode.GetString(data.AsSpan(SkipHeaders(data))), new List<(string, object)>(), false);
				else if (type == Rpc) ExecuteRpc(data);
			}
		}
		catch (EndOfStreamException) { }
		catch (IOException) { }
		finally
		{
			pg?.Dispose();
			stream.Dispose();
		}
	}

	(byte, byte[]) ReadMessage()
	{
		var message = new MemoryStream();
		byte type;
		byte[] header = new byte[8];
		do
		{
			stream.ReadExactly(header);
			type = header[0];
			byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
			stream.ReadExactly(body);
			message.Write(body);
		} while ((header[1] & 0x01) == 0);
		return (type, message.ToArray());
	}

	void Send(byte[] payload)
	{
		int offset = 0;
		do
		{
			int length = Math.Min(packetSize - 8, payload.Length - offset);
			bool last = offset + length == payload.Length;
			stream.Write(new byte[] { Reply, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, 1, 0 });
			stream.Write(payload, offset, length);
			offset += length;
		} while (offset < payload.Length);
		stream.Flush();
	}

	void SendPreLogin()
	{
		// VERSION, ENCRYPTION (not supported: everything goes in clear), INSTOPT, MARS
		var options = new (byte, byte[])[] { (0, new byte[] { 16, 0, 0, 0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (4, new byte[] { 0 }) };
		var w = new MemoryStream();
		int offset = options.Length * 5 + 1;
		foreach (var (token, value) in options)
		{
			w.Write(new byte[] { token, (byte)(offset >> 8), (byte)offset, (byte)(value.Length >> 8), (byte)value.Length });
			offset += value.Length;
		}
		w.WriteByte(0xFF);
		foreach (var (token, value) in options) w.Write(value);
		Send(w.ToArray());
	}

	static string LoginString(byte[] data, int at)
	{
		return Encoding.Unicode.GetString(data, BitConverter.ToUInt16(data, at), BitConverter.ToUInt16(data, at + 2) * 2);
	}

	bool Login(byte[] data)
	{
		packetSize = BitConverter.ToInt32(data, 8);
		string user = LoginString(data, 40);
		string database = LoginString(data, 68);
		var builder = new NpgsqlConnectionStringBuilder { Port = Program.PgPort, Database = database.ToLowerInvariant() };

		if ((data[25] & 0x80) != 0)
		{
			// Windows Authentication: Negotiate through GSSAPI, then the role named after the Windows user, over the local socket
			using var auth = new NegotiateAuthentication(new NegotiateAuthenticationServerOptions { Package = "Negotiate" });
			int length = BitConverter.ToUInt16(data, 80);
			if (length == 0xFFFF) length = BitConverter.ToInt32(data, 90);
			byte[] token = data.AsSpan(BitConverter.ToUInt16(data, 78), length).ToArray();
			while (true)
			{
				byte[] answer = auth.GetOutgoingBlob(token, out var status);
				if (status == NegotiateAuthenticationStatusCode.Completed) break;
				if (status != NegotiateAuthenticationStatusCode.ContinueNeeded) return LoginFailed("");
				var w = new MemoryStream();
				w.WriteByte(0xED);
				w.Write(BitConverter.GetBytes((ushort)answer.Length));
				w.Write(answer);
				Send(w.ToArray());
				var (type, next) = ReadMessage();
				if (type != Sspi) return LoginFailed("");
				token = next;
			}
			user = auth.RemoteIdentity.Name;
			user = user.Substring(user.LastIndexOf('\\') + 1);
			builder.Host = Program.PgSocket;
		}
		else
		{
			// the password's bytes are sent with their halves swapped and XORed with 0xA5
			byte[] password = new byte[BitConverter.ToUInt16(data, 46) * 2];
			for (int i = 0; i < password.Length; i++)
			{
				int b = data[BitConverter.ToUInt16(data, 44) + i] ^ 0xA5;
				password[i] = (byte)((b >> 4) | ((b & 0x0F) << 4));
			}
			builder.Host = Program.PgHost;
			builder.Password = Encoding.Unicode.GetString(password);
		}
		builder.Username = user;

		try
		{
			pg = new NpgsqlConnection(builder.ConnectionString);
			pg.Open();
		}
		catch (Exception)
		{
			return LoginFailed(user);
		}

		var reply = new MemoryStream();
		reply.Write(EnvChange(1, Text(database), Text("master")));
		// The collation is always these fixed bytes, whatever database was named, whereas SQL
		// Server reports the collation of the database the login opens.
		reply.Write(EnvChange(7, Bytes(Collation), Bytes(new byte[0])));
		reply.Write(EnvChange(4, Text(packetSize.ToString()), Text(packetSize.ToString())));
		byte[] name = Text("TDS stand-in");
		var ack = new MemoryStream();
		ack.Write(new byte[] { 1, 0x74, 0x00, 0x00, 0x04 });
		ack.Write(name);
		ack.Write(new byte[] { 16, 0, 0, 0 });
		reply.WriteByte(0xAD);
		reply.Write(BitConverter.GetBytes((ushort)ack.Length));
		reply.Write(ack.ToArray());
		reply.Write(Done(DoneToken, 0, 0));
		Send(reply.ToArray());
		return true;
	}

	bool LoginFailed(string user)
	{
		var reply = new MemoryStream();
		reply.Write(Error(18456, 14, "Login failed for user '" + user + "'."));
		reply.Write(Done(DoneToken, DoneError, 0));
		Send(reply.ToArray());
		return false;
	}

	static byte[] Text(string s)
	{
		return new[] { (byte)s.Length }.Concat(Encoding.Unicode.GetBytes(s)).ToArray();
	}

	static byte[] Bytes(byte[] b)
	{
		return new[] { (byte)b.Length }.Concat(b).ToArray();
	}

	static byte[] EnvChange(byte type, byte[] newValue, byte[] oldValue)
	{
		var body = new[] { type }.Concat(newValue).Concat(oldValue).ToArray();
		return new byte[] { 0xE3 }.Concat(BitConverter.GetBytes((ushort)body.Length)).Concat(body).ToArray();
	}

	static byte[] Done(byte token, ushort status, long rows)
	{
		return new[] { token }.Concat(BitConverter.GetBytes(status)).Concat(new byte[2]).Concat(BitConverter.GetBytes(rows)).ToArray();
	}

	static byte[] Error(int number, byte severity, string message)
	{
		var body = new MemoryStream();
		body.Write(BitConverter.GetBytes(number));
		body.Write(new byte[] { 1, severity });
		body.Write(BitConverter.GetBytes((ushort)message.Length));
		body.Write(Encoding.Unicode.GetBytes(message));
		body.Write(Text(Environment.MachineName));
		body.Write(Text(""));
		body.Write(BitConverter.GetBytes(1));
		return new byte[] { 0xAA }.Concat(BitConverter.GetBytes((ushort)body.Length)).Concat(body.ToArray()).ToArray();
	}

	// ALL_HEADERS that start a batch or an RPC request
	static int SkipHeaders(byte[] data)
	{
		return BitConverter.ToInt32(data, 0);
	}

	/// <summary>
	/// Every RPC runs as if it were sp_executesql: the procedure name or ID is skipped unread, the
	/// first parameter is the statement and the second is dropped. SQL Server instead runs
	/// whichever procedure the request names.
	/// </summary>
	void ExecuteRpc(byte[] data)
	{
		int at = SkipHeaders(data);
		int nameLength = BitConverter.ToUInt16(data, at);
		at += nameLength == 0xFFFF ? 4 : 2 + nameLength * 2;  // sp_executesql comes as procedure ID 10
		at += 2;
		var parameters = new List<(string, object)>();
		while (at < data.Length && data[at] != 0xFF && data[at] != 0xFE)
		{
			string name = Encoding.Unicode.GetString(data, at + 1, data[at] * 2);
			at += 1 + data[at] * 2 + 1;
			parameters.Add((name, ReadValue(data, ref at)));
		}
		// @stmt, @params (the declarations), then the values
		Execute((string)parameters[0].Item2, parameters.Skip(2).ToList(), true);
	}

	static object ReadValue(byte[] data, ref int at)
	{
		byte type = data[at++];
		switch (type)
		{
			case 0x26: // INTN
			{
				at++;
				int length = data[at++];
				long value = 0;
				for (int i = length - 1; i >= 0; i--) value = (value << 8) | data[at + i];
				at += length;
				if (length == 0) return DBNull.Value;
				return length == 8 ? value : length == 4 ? (int)value : length == 2 ? (short)value : (object)(byte)value;
			}
			case 0x6A: case 0x6C: // DECIMALN, NUMERICN
			{
				byte scale = data[at + 2];
				at += 3;
				int length = data[at++];
				if (length == 0) return DBNull.Value;
				var magnitude = new BigInteger(data.AsSpan(at + 1, length - 1), isUnsigned: true);
				bool negative = data[at] == 0;
				at += length;
				decimal value = (decimal)magnitude / (decimal)BigInteger.Pow(10, scale);
				return negative ? -value : value;
			}
			case 0xE7: case 0xEF: case 0xA7: case 0xAF: // NVARCHAR, NCHAR, BIGVARCHAR, BIGCHAR
			{
				int maxLength = BitConverter.ToUInt16(data, at);
				at += 7;
				byte[] bytes;
				if (maxLength == 0xFFFF)
				{
					// PLP: total length, then chunks until one of length 0
					long total = BitConverter.ToInt64(data, at);
					at += 8;
					if (total == -1) return DBNull.Value;
					var chunks = new MemoryStream();
					for (int chunk; (chunk = BitConverter.ToInt32(data, at)) != 0; at += 4 + chunk) chunks.Write(data, at + 4, chunk);
					at += 4;
					bytes = chunks.ToArray();
				}
				else
				{
					int length = BitConverter.ToUInt16(data, at);
					at += 2;
					if (length == 0xFFFF) return DBNull.Value;
					bytes = data.AsSpan(at, length).ToArray();
					at += length;
				}
				return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(bytes) : CodePage.GetString(bytes);
			}
			default:
				// Only the integer, decimal and character types above are read; SQL Server also
				// accepts types such as bit, float, date and binary, which throw here.
				throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported");
		}
	}

	// Where T-SQL and PostgreSQL differ on what the program sends
	public static string Translate(string sql, List<(string, object)> parameters)
	{
		// UPDATE t SET ... FROM t, u WHERE ...: T-SQL names the target again in FROM, PostgreSQL must not
		var update = Regex.Match(sql, @"^(\s*update\s+(\w+)\s+set\s.*?\sfrom\s+)(.*?)(\swhere\s.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		if (update.Success)
		{
			var from = update.Groups[3].Value.Split(',').Where(t => !t.Trim().Equals(update.Groups[2].Value, StringComparison.OrdinalIgnoreCase));
			sql = update.Groups[1].Value + string.Join(",", from) + update.Groups[4].Value;
		}
		// @name parameters, whose names match without regard to case, become $1, $2, ...
		var text = new StringBuilder();
		for (int i = 0; i < sql.Length; i++)
		{
			if (sql[i] == '\'')
			{
				int end = sql.IndexOf('\'', i + 1);
				if (end < 0) end = sql.Length - 1;
				text.Append(sql, i, end - i + 1);
				i = end;
			}
			else if (sql[i] == '@' && i + 1 < sql.Length && (char.IsLetter(sql[i + 1]) || sql[i + 1] == '_'))
			{
				int end = i + 1;
				while (end < sql.Length && (char.IsLetterOrDigit(sql[end]) || sql[end] == '_')) end++;
				string name = sql.Substring(i, end - i);
				int index = parameters.FindIndex(p => p.Item1.Equals(name, StringComparison.OrdinalIgnoreCase));
				text.Append(index < 0 ? name : "$" + (index + 1));
				i = end - 1;
			}
			else text.Append(sql[i]);
		}
		return text.ToString();
	}

	void Execute(string sql, List<(string, object)> parameters, bool rpc)
	{
		byte done = rpc ? DoneInProcToken : DoneToken;
		var reply = new MemoryStream();
		try
		{
			using var command = new NpgsqlCommand(Translate(sql, parameters), pg);
			foreach (var (name, value) in parameters) command.Parameters.Add(new NpgsqlParameter { Value = value });
			using var reader = command.ExecuteReader();
			var results = new List<byte[]>();
			do
			{
				if (reader.FieldCount > 0) results.Add(ResultSet(reader));
			} while (reader.NextResult());
			for (int i = 0; i < results.Count; i++)
			{
				reply.Write(results[i]);
				// After a result set the DONE token carries no count and no DoneCount flag,
				// whereas SQL Server with NOCOUNT off reports how many rows each SELECT returned.
				reply.Write(Done(done, rpc || i < results.Count - 1 ? DoneMore : (ushort)0, 0));
			}
			if (results.Count == 0) reply.Write(Done(done, (ushort)(DoneCount | (rpc ? DoneMore : 0)), Math.Max(reader.RecordsAffected, 0)));
			if (rpc)
			{
				// The RETURNSTATUS is always 0 here, while SQL Server sends the value the
				// procedure returned.
				reply.Write(new byte[] { 0x79, 0, 0, 0, 0 });
				reply.Write(Done(DoneProcToken, 0, 0));
			}
		}
		catch (Exception e)
		{
			reply.SetLength(0);
			// Every failure goes out as error 50000 with severity 16, whereas SQL Server reports
			// each error under its own number and severity.
			reply.Write(Error(50000, 16, e is PostgresException pe ? pe.MessageText : e.Message));
			reply.Write(Done(rpc ? DoneProcToken : DoneToken, DoneError, 0));
		}
		Send(reply.ToArray());
	}

	// COLMETADATA and the rows of one result, with the values as they are
	static byte[] ResultSet(NpgsqlDataReader reader)
	{
		int count = reader.FieldCount;
		var rows = new List<object[]>();
		while (reader.Read())
		{
			var row = new object[count];
			reader.GetValues(row);
			rows.Add(row);
		}
		var w = new MemoryStream();
		w.WriteByte(0x81);
		w.Write(BitConverter.GetBytes((ushort)count));
		// each column's TDS type: INTN, DECIMALN, else NVARCHAR
		var types = new byte[count];
		var scales = new byte[count];
		for (int c = 0; c < count; c++)
		{
			Type kind = reader.GetFieldType(c);
			// Only short, int, long and decimal columns keep a numeric TDS type. Every other
			// column, bool, byte and dates included, goes as NVARCHAR holding the value's ToString
			// text cut to 8000 bytes, while SQL Server sends each column in its own type.
			types[c] = kind == typeof(int) || kind == typeof(long) || kind == typeof(short) ? (byte)0x26 : kind == typeof(decimal) ? (byte)0x6A : (byte)0xE7;
			w.Write(new byte[] { 0, 0, 0, 0, 1, 0 });  // user type, flags: nullable
			if (types[c] == 0x26)
				w.Write(new byte[] { 0x26, (byte)(kind == typeof(long) ? 8 : kind == typeof(int) ? 4 : 2) });
			else if (types[c] == 0x6A)
			{
				scales[c] = (byte)rows.Select(r => r[c] is decimal d ? d.Scale : 0).DefaultIfEmpty(0).Max();
				w.Write(new byte[] { 0x6A, 17, 38, scales[c] });
			}
			else
			{
				w.Write(new byte[] { 0xE7, 0x40, 0x1F });
				w.Write(Collation);
			}
			w.Write(Text(reader.GetName(c)));
		}
		foreach (var row in rows)
		{
			w.WriteByte(0xD1);
			for (int c = 0; c < count; c++)
			{
				object value = row[c];
				if (value is DBNull)
					w.Write(types[c] == 0xE7 ? new byte[] { 0xFF, 0xFF } : new byte[] { 0 });
				else if (types[c] == 0x26)
				{
					byte[] bytes = value is long l ? BitConverter.GetBytes(l) : value is int i ? BitConverter.GetBytes(i) : BitConverter.GetBytes((short)value);
					w.WriteByte((byte)bytes.Length);
					w.Write(bytes);
				}
				else if (types[c] == 0x6A)
				{
					decimal d = (decimal)value;
					int[] bits = decimal.GetBits(d);
					var magnitude = new BigInteger((uint)bits[0]) | new BigInteger((uint)bits[1]) << 32 | new BigInteger((uint)bits[2]) << 64;
					magnitude *= BigInteger.Pow(10, scales[c] - d.Scale);
					byte[] bytes = new byte[16];
					magnitude.TryWriteBytes(bytes, out _, isUnsigned: true);
					w.WriteByte(17);
					w.WriteByte((byte)(d < 0 ? 0 : 1));
					w.Write(bytes);
				}
				else
				{
					byte[] bytes = Encoding.Unicode.GetBytes(value.ToString());
					w.Write(BitConverter.GetBytes((ushort)Math.Min(bytes.Length, 8000)));
					w.Write(bytes, 0, Math.Min(bytes.Length, 8000));
				}
			}
		}
		return w.ToArray();
	}
}
