// Stands in for the game's stats server (stats-server.example, which Ixrarex posts level stats and store
// transactions to). Listens on 127.0.0.1 and is reached by the game as an HTTP proxy
// (http_proxy=http://127.0.0.1:PORT), so requests arrive with absolute URIs. Every request is answered
// 200 OK; each POST is printed as one line, "PATH {decoded form fields as JSON}", and appended to the
// file if one is given.
// Usage: dotnet run --project stubs/StatsServer -- [PORT] [FILE]   (or STATS_SERVER_PORT / STATS_SERVER_FILE)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;

static class Program
{
	static readonly object outLock = new object();
	static string file;

	static void Main(string[] args)
	{
		int port = int.Parse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("STATS_SERVER_PORT") ?? "8765");
		file = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("STATS_SERVER_FILE");
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Console.Error.WriteLine("stats server listening on 127.0.0.1:" + port);
		while (true)
		{
			TcpClient client = listener.AcceptTcpClient();
			Task.Run(() => Serve(client));
		}
	}

	static void Serve(TcpClient client)
	{
		using (client)
		using (NetworkStream stream = client.GetStream())
		{
			try
			{
				while (Handle(stream)) { }
			}
			catch (IOException) { }
		}
	}

	// Reads one request and answers it; false when the connection is over.
	static bool Handle(NetworkStream stream)
	{
		string requestLine = ReadLine(stream);
		if (string.IsNullOrEmpty(requestLine))
			return false;
		int length = 0;
		bool close = false;
		string line;
		while (!string.IsNullOrEmpty(line = ReadLine(stream)))
		{
			int colon = line.IndexOf(':');
			if (colon < 0) continue;
			string name = line.Substring(0, colon).Trim().ToLowerInvariant(), value = line.Substring(colon + 1).Trim();
			if (name == "content-length") length = int.Parse(value);
			if ((name == "connection" || name == "proxy-connection") && value.ToLowerInvariant() == "close") close = true;
		}
		byte[] body = new byte[length];
		for (int read = 0, n; read < length; read += n)
			if ((n = stream.Read(body, read, length - read)) == 0)
				return false;

		string[] parts = requestLine.Split(' ');
		string target = parts.Length > 1 ? parts[1] : "/";
		Uri uri;
		string path = Uri.TryCreate(target, UriKind.Absolute, out uri) ? uri.AbsolutePath : target;
		if (parts[0] == "POST")
			Print(path, Encoding.UTF8.GetString(body));

		byte[] answer = Encoding.ASCII.GetBytes("{\"success\":true}");
		byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: " + answer.Length +
			(close ? "\r\nConnection: close" : "") + "\r\n\r\n");
		stream.Write(head, 0, head.Length);
		stream.Write(answer, 0, answer.Length);
		return !close;
	}

	static void Print(string path, string form)
	{
		Dictionary<string, string> fields = new Dictionary<string, string>();
		foreach (string pair in form.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			string key = eq < 0 ? pair : pair.Substring(0, eq), value = eq < 0 ? "" : pair.Substring(eq + 1);
			fields[WebUtility.UrlDecode(key)] = WebUtility.UrlDecode(value);
		}
		string line = path + " " + JsonSerializer.Serialize(fields, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
		lock (outLock)
		{
			Console.WriteLine(line);
			if (!string.IsNullOrEmpty(file))
				File.AppendAllText(file, line + Environment.NewLine);
		}
	}

	static string ReadLine(NetworkStream stream)
	{
		StringBuilder sb = new StringBuilder();
		int b;
		while ((b = stream.ReadByte()) >= 0 && b != '\n')
			if (b != '\r') sb.Append((char)b);
		return b < 0 && sb.Length == 0 ? null : sb.ToString();
	}
}
