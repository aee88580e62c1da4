using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace Garvetro.Tests.DataExchange
{
	/// <summary>
	/// An HTTP server on this machine, for every web service that the tests reach: on a free loopback port, as the
	/// back office at the address of the BackOfficeUrl setting (the tests' App.config), or at a given address of this
	/// machine (the web API's). It answers each request with the handler's status, Content-Disposition and body, or lets
	/// the handler write the whole answer.
	/// </summary>
	sealed class LocalServer : IDisposable
	{
		readonly HttpListener _listener = new HttpListener();

		public LocalServer(Func<HttpListenerRequest, (int status, string body, string contentDisposition)> handler, bool isBackOffice = false, string address = null)
			: this((HttpListenerContext context) => Answer(context.Response, handler(context.Request)), isBackOffice, address)
		{
		}

		public LocalServer(Action<HttpListenerContext> handler, bool isBackOffice = false, string address = null)
		{
			if (address != null)
			{
				Address = address.TrimEnd('/');
			}
			else if (isBackOffice)
			{
				Address = ConfigurationManager.AppSettings["BackOfficeUrl"] ?? ReadAgainAsAProgram("BackOfficeUrl");
			}
			else
			{
				var socket = new TcpListener(IPAddress.Loopback, 0);
				socket.Start();
				Address = "http://127.0.0.1:" + ((IPEndPoint)socket.LocalEndpoint).Port;
				socket.Stop();
			}
			_listener.Prefixes.Add(Address + "/");
			_listener.Start();
			Task.Run(() => Serve(handler));
		}

		public string Address { get; }

		/// <summary>
		/// Under Mono, once a test has used System.Web (its encoders), System.Web's configuration system stands in
		/// ConfigurationManager, and in the test host it does not read the tests' App.config (a program such as
		/// Garvetro.exe still reads its own). The client configuration system is put back, so the setting is read.
		/// </summary>
		static string ReadAgainAsAProgram(string key)
		{
			var clientSystem = typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem");
			var field = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
			if (clientSystem == null || field == null) return null;
			field.SetValue(null, Activator.CreateInstance(clientSystem, true));
			return ConfigurationManager.AppSettings[key];
		}

		public List<string> Requests { get; } = new List<string>();

		async Task Serve(Action<HttpListenerContext> handler)
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await _listener.GetContextAsync(); }
				catch (Exception) { return; }
				lock (Requests) Requests.Add(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery);
				handler(context);
				context.Response.Close();
			}
		}

		static void Answer(HttpListenerResponse response, (int status, string body, string contentDisposition) answer)
		{
			var (status, body, contentDisposition) = answer;
			response.StatusCode = status;
			if (contentDisposition != null) response.AddHeader("Content-Disposition", contentDisposition);
			if (body != null && (body.StartsWith("{") || body.StartsWith("[") || body.StartsWith("\""))) response.ContentType = "application/json";
			var bytes = body == null ? new byte[0] : body.StartsWith("base64:") ? Convert.FromBase64String(body.Substring(7)) : Encoding.UTF8.GetBytes(body);
			response.OutputStream.Write(bytes, 0, bytes.Length);
		}

		public void Dispose()
		{
			_listener.Close();
		}
	}
}
