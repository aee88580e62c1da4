/*
 * Talks to a SOAP web service over HTTP to check for picker updates, download hunter script files
 * into the hunter folder and run paged online searches. Every call goes through
 * InvokeGarvetroWebServiceMethod, which applies proxy settings from a settings file once, probes
 * the service through GarvetroWebServiceIsRunning, builds the SOAP envelope by hand and returns
 * the raw response stream, or null on failure. Downloaded hunters arrive as base64 UTF-8 text; the
 * target file name is read from the script itself and checked by GetHunterFilePath before writing.
 * StartOnlineSearch creates a cookie container, and GetReference and GetReferences return nothing
 * until it has run.
 */
using ZenlaNia.Garvetro.Picker.Hunters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace ZenlaNia.Garvetro.Picker
{
	/// <summary>
	/// Each instance keeps its own reachability result, proxy flag and search cookies, while the
	/// lock object and service address are static.
	/// </summary>
	internal class GarvetroWebService
	{
		#region Properties

		/// <summary>
		/// Gets a value indicating whether [Garvetro web service is running].
		/// </summary>
		/// <value><c>true</c> if [Garvetro web service is running]; otherwise, <c>false</c>.</value>
		public bool GarvetroWebServiceIsRunning
		{
			get
			{
				// The lock is static, so probes from all instances are serialized even though each
				// instance caches its own result.
				lock (_garvetroWebServiceIsRunningLockObj)
				{
					HttpWebRequest webRequest = null;
					HttpWebResponse response = null;

					try
					{
						// A probe runs only while the state is unknown: true and false stay cached
						// for the instance's lifetime, while null (a non-OK status or a refused
						// connection) lets the next access probe again.
						if (!_garvetroWebServiceIsRunning.HasValue)
						{
							webRequest = (HttpWebRequest)WebRequest.Create(_webServiceUrl);
							webRequest.Timeout = 10000;
							response = (HttpWebResponse)webRequest.GetResponse();
							if (response.StatusCode == HttpStatusCode.OK)
							{
								_garvetroWebServiceIsRunning = true;
							}
							else
							{
								_garvetroWebServiceIsRunning = null;
							}
						}
					}
					catch (WebException ex)
					{
						// Other WebException statuses, such as a timeout, leave the cached value
						// as it was, so an unknown state stays null and reads as false.
						if (ex.Status == WebExceptionStatus.ConnectFailure)
						{
							_garvetroWebServiceIsRunning = null;
						}
					}
					catch (Exception)
					{
						// Any other exception caches false, which stops later probes and makes
						// every later service call on this instance return null.
						_garvetroWebServiceIsRunning = false;
					}

					// Null and false both read as not running.
					return _garvetroWebServiceIsRunning == true;
				}
			}
		}

		/// <summary>
		/// An unreachable service, a missing result element or any error reads as false.
		/// </summary>
		public bool IsUpdateAvailable
		{
			get
			{
				try
				{
					using (Stream stream = InvokeGarvetroWebServiceMethod("IsPickerUpdateAvailable"))
					{
						if (stream == null)
						{
							return false;
						}

						using (XmlReader xmlReader = XmlReader.Create(stream))
						{
							if (xmlReader.ReadToFollowing("IsPickerUpdateAvailableResult"))
							{
								return xmlReader.ReadElementContentAsBoolean();
							}
						}
					}
				}
				catch (Exception ex)
				{
					PickerEngine.Trace(ex);
				}

				return false;
			}
		}

		internal static string WebServiceUrl => _webServiceUrl;

		#endregion Properties

		#region Methods

		/// <summary>
		/// hunterVersionIds is sent as one HunterIdVersionList element; only the first string after
		/// the result element is used, so at most one hunter file is written per call.
		/// </summary>
		internal void CheckForHunterUpdates(string hunterVersionIds)
		{
			try
			{
				using (Stream stream = InvokeGarvetroWebServiceMethod("CheckForHunterUpdates", null, hunterVersionIds))
				{
					if (stream == null)
					{
						return;
					}

					using (XmlReader xmlReader = XmlReader.Create(stream))
					{
						if (xmlReader.ReadToFollowing("CheckForHunterUpdatesResult"))
						{
							xmlReader.ReadToFollowing("string");
							string temp = xmlReader.ReadString();
							if (string.IsNullOrEmpty(temp))
							{
								return;
							}

							// The payload is base64 of the UTF-8 script text; a malformed string
							// throws and ends the call through the catch below.
							byte[] bytes = Convert.FromBase64String(temp);
							string content = Encoding.UTF8.GetString(bytes);

							// Takes the quoted text on the line containing this.fileName, e.g.
							// this.fileName = "a.js"; yields a.js; with no match the value is
							// empty and GetHunterFilePath rejects it.
							string fileName = Regex.Match(content, "this\\.fileName.*\"(?<FILENAME>.+?)\"").Groups["FILENAME"].Value;

							string filePath = GetHunterFilePath(fileName);
							if (filePath == null)
							{
								PickerEngine.Trace("Invalid hunter file name: " + fileName);
								return;
							}

							// An existing file with the same name is overwritten.
							System.IO.File.WriteAllText(filePath, content);

							PickerEngine.Trace("Update hunter: " + fileName);
						}
					}
				}
			}
			catch (Exception ex)
			{
				PickerEngine.Trace("CheckForHunterUpdates:" + ex.Message);
			}
		}

		internal void CheckForNewHunters(int huntersCount)
		{
			// "0" is sent as LastCheckDate when no earlier check is stored.
			string lastCheckDateString = "0";
			PickerEngine.Trace("LastCheckForNewHunterDate: " + UserSettings.LastCheckForNewHunterDate);
			if (!string.IsNullOrEmpty(UserSettings.LastCheckForNewHunterDate))
			{
				lastCheckDateString = UserSettings.LastCheckForNewHunterDate;
				// The stamp is the year plus a zero-padded month and day, so month 3 and day 5
				// give "03" and "05"; an equal stored stamp means today's check already ran.
				if (lastCheckDateString == string.Format("{0}{1}{2}", DateTime.Now.Year, DateTime.Now.Month >= 10 ? DateTime.Now.Month.ToString() : "0" + DateTime.Now.Month.ToString(), DateTime.Now.Day >= 10 ? DateTime.Now.Day.ToString() : "0" + DateTime.Now.Day.ToString()))
				{
					return;
				}
			}

			// The stamp is saved before the request, so a failed or unreachable call still counts
			// as today's check.
			UserSettings.LastCheckForNewHunterDate = string.Format("{0}{1}{2}", DateTime.Now.Year, DateTime.Now.Month >= 10 ? DateTime.Now.Month.ToString() : "0" + DateTime.Now.Month.ToString(), DateTime.Now.Day >= 10 ? DateTime.Now.Day.ToString() : "0" + DateTime.Now.Day.ToString());

			// There is no catch in this method, so decoding or write errors reach the caller;
			// failures inside the service call itself still come back as a null stream.
			using (Stream stream = InvokeGarvetroWebServiceMethod("GetNewHunters", null, string.Format("LastCheckDate|{0}", lastCheckDateString), string.Format("HuntersCount|{0}", huntersCount.ToString())))
			{
				if (stream == null)
					return;

				using (XmlReader xmlReader = XmlReader.Create(stream))
				{
					// Every string element is one base64 hunter script; empty entries and entries
					// with an invalid name are skipped without stopping the loop.
					while (xmlReader.ReadToFollowing("string"))
					{
						string temp = xmlReader.ReadString();
						if (string.IsNullOrEmpty(temp))
						{
							continue;
						}
						byte[] bytes = Convert.FromBase64String(temp);
						string content = Encoding.UTF8.GetString(bytes);

						string fileName = Regex.Match(content, "this\\.fileName.*\"(?<FILENAME>.+?)\"").Groups["FILENAME"].Value;
						string filePath = GetHunterFilePath(fileName);
						if (filePath == null)
						{
							PickerEngine.Trace("Invalid hunter file name: " + fileName);
							continue;
						}
						File.WriteAllText(filePath, content);
					}
				}
			}
		}

		/// <summary>
		/// Sends GetNewHunters with no date or count and writes every returned script; an exception
		/// on any entry ends the loop through the catch, leaving earlier files written.
		/// </summary>
		internal void DownloadAllHunters()
		{
			try
			{
				if (!Directory.Exists(HunterManager.HunterFolder))
				{
					Directory.CreateDirectory(HunterManager.HunterFolder);
				}

				using (Stream stream = InvokeGarvetroWebServiceMethod("GetNewHunters"))
				{
					if (stream == null)
					{
						return;
					}

					using (XmlReader xmlReader = XmlReader.Create(stream))
					{
						while (xmlReader.ReadToFollowing("string"))
						{
							string temp = xmlReader.ReadString();
							if (string.IsNullOrEmpty(temp))
							{
								continue;
							}

							byte[] bytes = Convert.FromBase64String(temp);
							string content = Encoding.UTF8.GetString(bytes);

							string fileName = Regex.Match(content, "this\\.fileName.*\"(?<FILENAME>.+?)\"").Groups["FILENAME"].Value;
							string filePath = GetHunterFilePath(fileName);
							if (filePath == null)
							{
								PickerEngine.Trace("Invalid hunter file name: " + fileName);
								continue;
							}
							File.WriteAllText(filePath, content);
						}
					}
				}
			}
			catch (Exception ex)
			{
				PickerEngine.Trace(ex);
			}
		}

		/// <summary>
		/// Returns the absolute path for fileName inside the hunter folder, or null when the name
		/// is empty or resolves outside that folder.
		/// </summary>
		private static string GetHunterFilePath(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
			{
				return null;
			}

			string folder = HunterManager.HunterFolder;
			// An empty folder setting falls back to the current directory.
			string baseFolder = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
			// The trailing separator makes the prefix check match whole folder names, so a sibling
			// folder whose name merely starts the same way is not accepted.
			if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				baseFolder += Path.DirectorySeparatorChar;
			}

			string fullPath = Path.GetFullPath(Path.Combine(baseFolder, fileName));
			// For example ..\x.js resolves to the parent of the folder and fails the prefix test,
			// giving null; the comparison ignores case.
			return fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
		}

		private Stream InvokeGarvetroWebServiceMethod(string methodName)
		{
			// A single null for the params array leaves args null, so the body carries only the
			// version fields.
			return InvokeGarvetroWebServiceMethod(methodName, null, null);
		}

		/// <summary>
		/// Returns the open response stream, which the caller must dispose, or null when the
		/// service is not running or any step throws; errors are only traced.
		/// </summary>
		private Stream InvokeGarvetroWebServiceMethod(string methodName, CookieContainer cookies, params object[] args)
		{
			try
			{
				// Proxy settings go first because the reachability probe also uses the default
				// proxy.
				ValidateProxy();
				if (!GarvetroWebServiceIsRunning)
				{
					return null;
				}

				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_webServiceUrl);

				request.Method = "POST";
				if (cookies != null)
				{
					request.CookieContainer = cookies;
				}
				request.Timeout = 20000;
				request.ContentType = "text/xml";
				// The SOAPAction is the service namespace plus the method name, matching the
				// wrapper element written below.
				request.Headers.Add("SOAPAction", "http://www.picker-service.example/" + methodName);

				using (Stream stream = request.GetRequestStream())
				using (StreamWriter writer = new StreamWriter(stream, Encoding.UTF8))
				{
					writer.Write(@"<?xml version=""1.0"" encoding=""utf-8""?><soap:Envelope xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">");
					writer.Write(@"<soap:Body>");
					writer.Write(String.Format(@"<{0} xmlns=""http://www.picker-service.example/"">", methodName));
					writer.Write(String.Format(@"<PickerVersion>{0}</PickerVersion>", PickerEngine.VersionString));
					writer.Write(@"<PickerType>IE</PickerType>");

					// Each argument gets its own XmlWriter over the same StreamWriter; CloseOutput
					// defaults to false, so disposing it flushes without closing the request
					// stream, and omitting the declaration keeps each fragment valid inside the
					// envelope.
					XmlWriterSettings xws = new XmlWriterSettings();
					xws.OmitXmlDeclaration = true;
					xws.Encoding = Encoding.UTF8;
					if (args != null)
					{
						foreach (object arg in args)
						{
							// For this method every argument becomes a HunterIdVersionList element
							// and the branches below are skipped.
							if (methodName == "CheckForHunterUpdates")
							{
								using (XmlWriter xw = XmlWriter.Create(writer, xws))
								{
									xw.WriteStartElement("HunterIdVersionList");
									xw.WriteString((string)arg);
									xw.WriteEndElement();
									continue;
								}
							}
							// Strings use the form Name|Value, so "Index|7" becomes
							// <Index>7</Index>; WriteString escapes the value, the name is used as
							// given, and text after a second pipe is dropped.
							if (arg is string)
							{
								using (XmlWriter xw = XmlWriter.Create(writer, xws))
								{
									xw.WriteStartElement(((string)arg).Split('|')[0]);
									xw.WriteString((((string)arg).Split('|')[1]));
									xw.WriteEndElement();
									continue;
								}
							}
							// A StringBuilder is written raw, so it must already be well-formed
							// XML; arguments of other types are ignored.
							if (arg is StringBuilder)
							{
								using (XmlWriter xw = XmlWriter.Create(writer, xws))
								{
									xw.WriteRaw(((StringBuilder)arg).ToString());
								}
							}
						}
					}

					writer.Write(String.Format(@"</{0}>", methodName));

					writer.Write(@"</soap:Body></soap:Envelope>");
				}

				// The response is requested only after the using block has closed the request
				// stream.
				return request.GetResponse().GetResponseStream();
			}
			catch (Exception ex)
			{
				PickerEngine.Trace(methodName + "\r\n" + _webServiceUrl + "\r\n" + ex.Message);
			}

			return null;
		}

		/// <summary>
		/// Returns the search's result number, or 0 when the service is unreachable or anything
		/// fails; a fresh cookie container replaces any earlier session.
		/// </summary>
		internal Int32 StartOnlineSearch(TransformerData transformer, StringBuilder requestXmlStringBuiler)
		{
			try
			{
				_onlineSearchCookies = new CookieContainer();

				StringBuilder content = new StringBuilder();
				content.AppendFormat("<TransformerId>{0}</TransformerId>", transformer.Id);
				// Credentials are XML-escaped, while requestXmlStringBuiler is appended as is and
				// must be valid XML.
				content.AppendFormat("<Username>{0}</Username>", SecurityElement.Escape(transformer.Username));
				content.AppendFormat("<Password>{0}</Password>", SecurityElement.Escape(transformer.Password));
				content.AppendFormat("<Group>{0}</Group>", SecurityElement.Escape(transformer.Group));
				content.Append(requestXmlStringBuiler.ToString());

				using (Stream stream = InvokeGarvetroWebServiceMethod("StartPickerSearch", _onlineSearchCookies, content))
				{
					if (stream == null)
					{
						return 0;
					}

					using (XmlReader xmlReader = XmlReader.Create(stream))
					{
						// Scans every node until the result element and reads it as an int; a
						// missing element falls through to 0.
						while (xmlReader.Read())
						{
							if (xmlReader.Name == "StartPickerSearchResult")
							{
								return xmlReader.ReadElementContentAsInt();
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				PickerEngine.Trace(ex);
			}
			return 0;
		}

		/// <summary>
		/// A null return means no session or no response; there is no catch here, so errors from
		/// reading the response reach the caller.
		/// </summary>
		internal ReferenceData GetReference(int index)
		{
			if (_onlineSearchCookies == null)
			{
				return null;
			}
			using (Stream stream = InvokeGarvetroWebServiceMethod("GetPickerReference", _onlineSearchCookies, string.Format("Index|{0}", index.ToString())))
			{
				if (stream == null)
				{
					return null;
				}

				using (XmlReader xmlReader = XmlReader.Create(stream))
				{
					return new ReferenceData(xmlReader);
				}
			}
		}

		/// <summary>
		/// Fetches length results from index and then ends the server session, even after an error;
		/// the cookie container is kept, so later calls still send it.
		/// </summary>
		internal List<ReferenceData> GetReferences(int index, int length)
		{
			List<ReferenceData> list = new List<ReferenceData>();
			try
			{
				if (_onlineSearchCookies == null)
				{
					return list;
				}
				using (Stream stream = InvokeGarvetroWebServiceMethod("GetReferences", _onlineSearchCookies, string.Format("StartIndex|{0}", index), string.Format("Length|{0}", length)))
				{
					if (stream == null)
					{
						return list;
					}

					using (XmlReader xmlReader = XmlReader.Create(stream))
					{
						// Positions on the first Reference; the loop then reads siblings and stops
						// at the first node that is not a Reference element or at end of input.
						xmlReader.ReadToFollowing("Reference");

						while (!xmlReader.EOF)
						{
							if (xmlReader.Name != "Reference")
							{
								break;
							}

							// ReadOuterXml returns the element text and moves past it, which
							// advances the loop; the text is re-parsed alone so each ReferenceData
							// sees one element and keeps its raw XML.
							string content = xmlReader.ReadOuterXml();

							using (StringReader outerXmlReader = new StringReader(content))
							using (XmlReader referenceReader = XmlReader.Create(outerXmlReader))
							{
								ReferenceData reference = new ReferenceData(referenceReader);
								reference.RawData = content;
								list.Add(reference);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				PickerEngine.Trace(ex);
			}
			finally
			{
				try
				{
					if (_onlineSearchCookies != null)
					{
						// A null stream from a failed quit call throws on Close and is swallowed
						// by the empty catch.
						InvokeGarvetroWebServiceMethod("QuitPickerSession", _onlineSearchCookies).Close();
					}
				}
				catch { }
			}
			return list;
		}
		/// <summary>
		/// Reads key=value proxy settings once per instance from a text file under the common
		/// application data folder and applies them to process-wide defaults; a missing file leaves
		/// the defaults unchanged.
		/// </summary>
		private void ValidateProxy()
		{
			try
			{
				if (_proxyChecked)
				{
					return;
				}
				// The flag is set before reading, so a file error is traced once and not retried
				// on this instance.
				_proxyChecked = true;

				String path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Northwind Labs\Garvetro Picker\Internet Explorer\ProxySettings.txt");

				if (!File.Exists(path))
				{
					return;
				}
				string host = string.Empty;
				int port = 80;
				string password = string.Empty;
				string userName = string.Empty;

				foreach (string line in File.ReadAllLines(path))
				{
					if (line.IndexOf("=") == -1)
						{ continue; }
					string key = line.Split('=')[0].Trim();
					// The value is everything after the first '=', so values may themselves
					// contain '='.
					string value = line.Substring(line.IndexOf('=') + 1).Trim();

					if (string.IsNullOrEmpty(value))
					{
						continue;
					}

					// The password is masked in the trace.
					PickerEngine.Trace(string.Format("{0}: {1}", key, key == "Password" ? "***" : value));
					switch (key)
					{
						case "Expect100Continue":
							ServicePointManager.Expect100Continue = Convert.ToBoolean(value);
							break;
						case "Host":
							host = value;
							break;
						case "Password":
							password = value;
							break;
						case "Port":
							// A non-numeric Port throws and ends the loop through the catch.
							port = Convert.ToInt32(value);
							break;
						case "Username":
							userName = value;
							break;
					}

					// The proxy is reapplied after every line with the values read so far, so the
					// last line decides the final proxy: without Host the system proxy gets the
					// credentials, otherwise Host and Port build an explicit proxy, with
					// credentials only when a user name is set.
					if (string.IsNullOrEmpty(host))
					{
						WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
						WebRequest.DefaultWebProxy.Credentials = new NetworkCredential(userName, password);
					}
					else
					{
						WebRequest.DefaultWebProxy = new WebProxy(host, Convert.ToInt32(port));

						if (!string.IsNullOrEmpty(userName))
						{
							WebRequest.DefaultWebProxy.Credentials = new NetworkCredential(userName, password);
						}
					}
				}
			}
			catch (Exception ex)
			{
				PickerEngine.Trace(ex);
			}
		}

		#endregion Methods

		#region Fields

		private static object _garvetroWebServiceIsRunningLockObj = new object();
		private static string _webServiceUrl = "http://webservice.picker-service.example/PickerWebService.asmx";
		/// <summary>
		/// Null means not yet known or worth probing again; see GarvetroWebServiceIsRunning.
		/// </summary>
		private bool? _garvetroWebServiceIsRunning;
		/// <summary>
		/// Set by StartOnlineSearch; null means no search session.
		/// </summary>
		private CookieContainer _onlineSearchCookies;
		private bool _proxyChecked = false;

		#endregion Fields
	}
}
