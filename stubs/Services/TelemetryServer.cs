// Stands in for the telemetry server the game uploads level attempts to (host "telemetry.example").
// A plain stand-in: a small HTTP server on 127.0.0.1 that a run reaches as its http_proxy, so each
// request line carries the absolute URL. It records the query parameters of each upload and
// answers 200, with an SC header when one is set (1 = don't call again).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class TelemetryServer : IDisposable
{
	readonly TcpListener m_listener;
	readonly List<Dictionary<string, string>> m_uploads = new List<Dictionary<string, string>>();

	/// <summary>The SC header value to answer with; null sends none.</summary>
	public volatile string statusCode;

	/// <summary>The HTTP status to answer with; anything but 200 is an error to the game.</summary>
	public volatile int httpStatus = 200;

	/// <summary>Called on the server's thread with each upload's parameters.</summary>
	public Action<Dictionary<string, string>> OnUpload;

	/// <summary>Listens on 127.0.0.1 at the port (0 picks a free one) until disposed.</summary>
	public TelemetryServer(int port)
	{
		m_listener = new TcpListener(IPAddress.Loopback, port);
		m_listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public int Port { get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; } }

	/// <summary>The proxy address to give a run: http_proxy=...</summary>
	public string ProxyUrl { get { return "http://127.0.0.1:" + Port; } }

	/// <summary>A copy of the uploads received so far, oldest first.</summary>
	public List<Dictionary<string, string>> Uploads
	{
		get { lock (m_uploads) return new List<Dictionary<string, string>>(m_uploads); }
	}

	public void Dispose() { m_listener.Stop(); }

	void Serve()
	{
		while (true)
		{
			TcpClient client;
			try { client = m_listener.AcceptTcpClient(); }
			catch (Exception) { return; }
			using (client)
			{
				try { Answer(client.GetStream()); }
				catch (Exception) { }
			}
		}
	}

	void Answer(NetworkStream stream)
	{
		StreamReader reader = new StreamReader(stream, Encoding.ASCII);
		string requestLine = reader.ReadLine();
		while (!string.IsNullOrEmpty(reader.ReadLine())) { }
		if (requestLine == null) return;

		// "GET http://telemetry.example/rbtelemetry?u=...&t=... HTTP/1.1", or a bare path.
		string target = requestLine.Split(' ')[1];
		int queryStart = target.IndexOf('?');
		Dictionary<string, string> upload = new Dictionary<string, string>();
		if (queryStart >= 0)
			foreach (string pair in target.Substring(queryStart + 1).Split('&'))
			{
				string[] kv = pair.Split(new[] { '=' }, 2);
				upload[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
			}
		upload["path"] = queryStart >= 0 ? target.Substring(0, queryStart) : target;
		lock (m_uploads) m_uploads.Add(upload);
		if (OnUpload != null) OnUpload(upload);

		string sc = statusCode;
		string answer = "HTTP/1.1 " + httpStatus + (httpStatus == 200 ? " OK" : " Error") + "\r\n" +
			(sc != null ? "SC: " + sc + "\r\n" : "") +
			"Content-Length: 2\r\nConnection: close\r\n\r\nOK";
		byte[] bytes = Encoding.ASCII.GetBytes(answer);
		stream.Write(bytes, 0, bytes.Length);
	}
}
