/*
 * Runs a named-pipe server on a background thread for picker clients in other processes, which
 * send fixed-size binary messages. StartPickerPipeServer loops: it creates a pipe instance, waits
 * for a client, and hands the connected handle to a new thread running ReadPipeData. Those threads
 * share a lock, so requests are handled one at a time. ReadPipeData unmarshals the bytes as
 * GarvetroPickerPipeData, or as AbobePickerPipeData when ClientId does not start with "2". It
 * answers duplicate checks and transformer queries with a struct written back on the same pipe, or
 * forwards other actions to GarvetroCommunicationWindow. ClosePipeServer sets _closing and
 * disconnects the waiting instance so the loop returns.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32.SafeHandles;
using ZenlaNia.Garvetro.DataExchange;

namespace ZenlaNia.Garvetro.Shell
{
	internal static class PickerBridge
	{
        /// <summary>
        /// Closes the Server.
        /// </summary>
        internal static void ClosePipeServer()
        {
            // Errors while closing are logged and swallowed, so callers never see an exception
            // from here.
            try
            {
                if (Environment.VerboseLogging) Gibraltar.Agent.Log.Verbose(string.Empty, "Close Pipe Server Start");
                // _closing is set before the handle is disconnected. The server loop, when its
                // wait on this instance ends, then sees a regular close instead of reporting a
                // failed connect.
                if( _activePipe != null && !_activePipe.IsClosed )
                {
                    // Mark flag that we regularly close the pipe
                    _closing = true;
                    NativeMethods.DisconnectNamedPipe(_activePipe);
                    _activePipe.Close();
                }
                if (Environment.VerboseLogging) Gibraltar.Agent.Log.Verbose(string.Empty, "Close Pipe Server End");
            }
            catch (Exception ex)
            {
                Gibraltar.Agent.Log.Error(ex, string.Empty, ex.Message);
            }
        }

        /// <summary>
        /// Initialize a Named Pipe Server
        /// </summary>
        internal static void InitializePipeServer()
        {
            if (Environment.VerboseLogging) Gibraltar.Agent.Log.Verbose(string.Empty, "Start Pipe Server");
            // A background thread does not keep the process alive at exit.
            Thread pickerPipeServerThreadd = new Thread(StartPickerPipeServer)
            {
                IsBackground = true
            };

            // SetApartmentState must be called before Start, which is why the order of these two
            // lines matters.
            pickerPipeServerThreadd.SetApartmentState(ApartmentState.STA);
            pickerPipeServerThreadd.Start();
        }

        #region Privates
        /// <summary>
        /// Lock object
        /// </summary>
        private static object _lockObj = new object();
        /// <summary>
        /// Holds the most recently created pipe instance; the server thread replaces it on each
        /// loop pass, and ClosePipeServer reads it from another thread.
        /// </summary>
        private static SafeFileHandle _activePipe;
        private static string _pickerPipeName;

        // Flag to know that we regularly close the pipe
        private static bool _closing;
        
        /// <summary>
        /// Built once and cached: a fixed prefix followed by whatever NativeMethods.GetLogonId
        /// returns, e.g. a return of 42 gives \\.\pipe\GarvetroPickerPipe42. Clients must compute
        /// the same name to connect.
        /// </summary>
        private static string PickerPipeName
        {
            get
            {
                if (string.IsNullOrEmpty(_pickerPipeName))
                {
                    _pickerPipeName = @"\\.\pipe" + @"\GarvetroPickerPipe" + NativeMethods.GetLogonId();
                }
                return _pickerPipeName;
            }
        }

        /// <summary>
        /// Starts the picker pipe server.
        /// </summary>
        private static void StartPickerPipeServer()
        {
            try
            {
                // The security attributes from CreateLowIntegrityNamedPipe are copied into
                // unmanaged memory once, before the loop. The same pointer is then passed to every
                // CreateNamedPipe call.
                var securityAttributesPtr = IntPtr.Zero;

                var pipeSecurity = NativeMethods.CreateLowIntegrityNamedPipe();
                
                // ptr to pipe security
                securityAttributesPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(pipeSecurity.nLength);
                System.Runtime.InteropServices.Marshal.StructureToPtr(pipeSecurity, securityAttributesPtr, false);                

                // Input and output buffer sizes equal the size of one GarvetroPickerPipeData, so a
                // request is one fixed block of that many bytes.
                var pipeSize = Convert.ToUInt32(System.Runtime.InteropServices.Marshal.SizeOf(typeof(NativeMethods.GarvetroPickerPipeData)));

                // The loop ends only through _closing, a failed CreateNamedPipe, a failed wait for
                // a client, or an exception caught below.
                while (true)
                {
                    if( _closing )
                    {
                        return;
                    }
                    // PIPE_ACCESS_DUPLEX | FILE_FLAG_OVERLAPPED, byte mode, up to 10 instances
                    var pipeHandle = NativeMethods.CreateNamedPipe(PickerPipeName,
                                                                0x40000003,
                                                                0, 10,
                                                                    pipeSize, pipeSize, 0, securityAttributesPtr);

                    // A failed creation stops the server for good; pickers cannot connect until
                    // InitializePipeServer runs again.
                    if (pipeHandle.IsInvalid)
                    {
                        Gibraltar.Agent.Log.Warning(string.Empty, "CreateNamedPipe failed");
                        return;
                    }

                    // Stored before the blocking wait so ClosePipeServer can disconnect this very
                    // instance and end the wait.
                    _activePipe = pipeHandle;

                    // ERROR_PIPE_CONNECTED (535): client connected before ConnectNamedPipe was called
                    bool pipeConnected = (NativeMethods.ConnectNamedPipe(pipeHandle, IntPtr.Zero) == 0 && System.Runtime.InteropServices.Marshal.GetLastWin32Error() != 535);
                    // pipeConnected is true when ConnectNamedPipe returned 0 with any other last
                    // error, so the wait ended without a usable client and the loop returns. A
                    // nonzero return, or error 535, means a client is attached and handling goes
                    // on.
                    if (pipeConnected)
                    {
                        // Regular close 
                        if( _closing )
                        {
                            if( Environment.VerboseLogging ) Gibraltar.Agent.Log.Verbose(string.Empty, "ClosePipeServer");
                        }
                        else
                        {
                            Gibraltar.Agent.Log.Warning(string.Empty, "ConnectNamedPipe failed");
                        }
                        return;
                    }
                    // Checked again after a client attached, so no request is served once closing
                    // has begun.
                    if( _closing )
                    {
                        if( Environment.VerboseLogging ) Gibraltar.Agent.Log.Verbose(string.Empty, "ClosePipeServer");
                        return;
                    }
                    // Each client gets its own handle and thread, and the loop creates the next
                    // instance at once, so another client can connect while earlier requests are
                    // still queued.
                    NativeMethods.PipeClient pipeClient = new NativeMethods.PipeClient();

                    pipeClient.handle = pipeHandle;

                    // From here the reader thread owns pipeClient.handle and closes it in its
                    // finally block.
                    Thread readPipedataThread = new Thread(ReadPipeData);
                    readPipedataThread.SetApartmentState(ApartmentState.STA);
                    readPipedataThread.Start(pipeClient); 
                }
            }
            catch (Exception ex)
            {
                Gibraltar.Agent.Log.Error(ex, string.Empty, ex.Message);
            }
        }

        /// <summary>
        /// Reads the pipe data.
        /// </summary>
        /// <param name="clientObj">The client object.</param>
        private static void ReadPipeData(object clientObj)
        {
            // Everyting will be done in Sync
            lock (_lockObj)
            {
                // Every reader thread takes _lockObj first, so requests run strictly one after
                // another; a slow request delays all later ones.
                var pipeClient = (NativeMethods.PipeClient)clientObj;
                try
                {
                    var dataSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(NativeMethods.GarvetroPickerPipeData));
                    // isAsync is true because the pipe was created for overlapped I/O, and
                    // FileStream requires the flag to match how the handle was opened. The buffer
                    // holds exactly one message.
                    pipeClient.stream = new FileStream(pipeClient.handle, FileAccess.ReadWrite, dataSize, true);

                    byte[] pipedata = new byte[dataSize];
                    NativeMethods.GarvetroPickerPipeData message = new NativeMethods.GarvetroPickerPipeData();

                    try
                    {
                        // A single Read of one message; a read error logs and returns, and the
                        // outer finally still closes stream and handle.
                        pipeClient.stream.Read(pipedata, 0, dataSize);
                    }
                    catch (Exception exc)
                    {
                        Gibraltar.Agent.Log.Error(exc, string.Empty, exc.Message);
                        return;
                    }
                    // The bytes are copied to unmanaged memory so PtrToStructure can read them as
                    // either layout; the copy is freed in the finally further down.
                    var unmanagedPipedata = System.Runtime.InteropServices.Marshal.AllocHGlobal(pipedata.Length);

                    try
                    {
                        System.Runtime.InteropServices.Marshal.Copy(pipedata, 0, unmanagedPipedata, pipedata.Length);
                        message = (NativeMethods.GarvetroPickerPipeData)System.Runtime.InteropServices.Marshal.PtrToStructure(unmanagedPipedata, typeof(NativeMethods.GarvetroPickerPipeData));
                        // If the message is coming from an ADOBE reader
                        if (message.ClientId.Length == 0 || !message.ClientId.StartsWith("2"))
                        {
                            // For an empty ClientId or one not starting with "2", the same bytes
                            // are reread as AbobePickerPipeData and passed on. Nothing is written
                            // back on the pipe for this path.
                            var adobePickerMessage = (NativeMethods.AbobePickerPipeData)System.Runtime.InteropServices.Marshal.PtrToStructure(unmanagedPipedata, typeof(NativeMethods.AbobePickerPipeData));
                            PerformAdobePickerAction(adobePickerMessage);
                            return;
                        }

                        // The Message text is parsed into a PickerActionType, which selects the
                        // branch below.
                        var actionType = System.StringUtility.ParseEnum<PickerActionType>(message.Message);

                        // The Garvetro version string looks differently in the registry, but we can use compatiple version strings
                        PickerStruct clientData = ConvertClientId(message.ClientId);

                        // clientData is used only in this log line.
                        if (Environment.VerboseLogging) Gibraltar.Agent.Log.Verbose(string.Empty, "ReadPipeData ClientId", "{0} {1}", clientData.Type, clientData.Version);
                        if (Environment.VerboseLogging) Gibraltar.Agent.Log.Verbose(string.Empty, "ReadPipeData Content", "{0}", message.Content);
                        if (Environment.VerboseLogging) Gibraltar.Agent.Log.Verbose(string.Empty, "ReadPipeData Message", "{0}", message.Message);

                        switch (actionType)
                        {
                            // Content is a reference identifier. The reply carries "1" if the
                            // active project's references contain it and "0" otherwise, and echoes
                            // Message back.
                            case PickerActionType.DuplicateCheck:
                                var identifier = message.Content;
                                var contains   = Program.ActiveProjectShell.Project.References.ContainsIdentifier(identifier);

                                var writeMessageTemp = new NativeMethods.GarvetroPickerPipeData
                                                           {
                                                               ClientId = string.Empty,
                                                               Content  = contains ? "1" : "0",
                                                               Message = message.Message,
                                                               ReferenceProperty = string.Empty
                                                           };


                                // The struct is marshalled to unmanaged memory and copied into a
                                // byte array of dataSize. The reply is thus one block of the same
                                // size as the request.
                                var messageSizeTemp = System.Runtime.InteropServices.Marshal.SizeOf(writeMessageTemp);
                                var messagePtrTemp = System.Runtime.InteropServices.Marshal.AllocHGlobal(messageSizeTemp);
                                var messageHandle = System.Runtime.InteropServices.GCHandle.Alloc(messagePtrTemp);

                                // COpy the struct to unmanaged memory.
                                System.Runtime.InteropServices.Marshal.StructureToPtr(writeMessageTemp, messagePtrTemp, false);

                                var writeMessage = new byte[dataSize];
                                System.Runtime.InteropServices.Marshal.Copy(messagePtrTemp, writeMessage, 0, writeMessage.Length);
                                messageHandle.Free();
                                System.Runtime.InteropServices.Marshal.FreeHGlobal(messagePtrTemp);

                                // Disposing the BinaryWriter closes the pipe stream as well, so
                                // this reply is the last data on the connection.
                                using (var bw = new BinaryWriter(pipeClient.stream))
                                {
                                    bw.Write(writeMessage, 0, dataSize);
                                    bw.Flush();
                                    bw.Close();
                                }
                                break;

                            case PickerActionType.GetTransformerCount:
                            case PickerActionType.GetISBNTransformerCount:
                                // Get the Transfomer count
                                // Create a new struct for the Pipe Message
                                var writeCountMessageTemp = new NativeMethods.GarvetroPickerPipeData
                                                            {
                                                                ClientId = string.Empty
                                                            };

                                // For ISBN requests, one is added when WorldCatTransformerId is
                                // not among the favourites. E.g. three ISBN favourites without it
                                // give "4"; with it among them, "3".
                                var transformerCount = (actionType == PickerActionType.GetTransformerCount) ? Program.Engine.Settings.DataExchange.OnlineTransformerFavorites.Count : Program.Engine.Settings.DataExchange.OnlineTransformerIsbnFavorites.Count;

                                // Add +1 for WorldCat Transformer for ISBN Transformer // which is currently not favorite but always returned by GetISBNTransformer()
                                if( actionType == PickerActionType.GetISBNTransformerCount && ! Program.Engine.Settings.DataExchange.OnlineTransformerIsbnFavorites.Exists( favorite => favorite.Id == FileImportSupport.WorldCatTransformerId ) )
                                {
                                    ++transformerCount;
                                }

                                // The count travels as decimal text in Content.
                                writeCountMessageTemp.Content = transformerCount.ToString();
                                writeCountMessageTemp.Message           = string.Empty;
                                writeCountMessageTemp.ReferenceProperty = string.Empty;

                                // Same marshalling as the duplicate-check reply: the count reply
                                // is one block of dataSize bytes.
                                var transformerMessageSize   = System.Runtime.InteropServices.Marshal.SizeOf(writeCountMessageTemp);
                                var transformerMessagePtr    = System.Runtime.InteropServices.Marshal.AllocHGlobal(transformerMessageSize);
                                var countMessageHandler       = System.Runtime.InteropServices.GCHandle.Alloc(transformerMessagePtr);
                                
                                // Marshal the struct to unmanaged memory.
                                System.Runtime.InteropServices.Marshal.StructureToPtr(writeCountMessageTemp, transformerMessagePtr, false);

                                var writeCountMessage = new byte[dataSize];
                                System.Runtime.InteropServices.Marshal.Copy(transformerMessagePtr, writeCountMessage, 0, writeCountMessage.Length);
                                countMessageHandler.Free();
                                System.Runtime.InteropServices.Marshal.FreeHGlobal(transformerMessagePtr);

                                using (var bw = new BinaryWriter(pipeClient.stream))
                                {
                                    bw.Write(writeCountMessage, 0, dataSize);
                                    bw.Flush();
                                    bw.Close();
                                }
                                break;

                            // Content holds a zero-based index. Text that is not a number throws,
                            // and the catch below logs it with no reply sent.
                            case PickerActionType.GetTransformer:
                            case PickerActionType.GetISBNTransformer:
                                // Get the Transformer with the index in the content
                                // Get the index
                                var index = System.Convert.ToInt32(message.Content);

                                // Create a new Pipe data sturct with the transformer id inside             
                                var transformerMessageTemp = new PickerBridge.TransformerData();

                                var transformerIdCollection = (actionType == PickerActionType.GetTransformer) 
                                                              ? Program.Engine.Settings.DataExchange.OnlineTransformerFavorites : Program.Engine.Settings.DataExchange.OnlineTransformerIsbnFavorites;

                                Transformer transformer = null;
                                // Any index past the end, e.g. 3 with three favourites, selects
                                // WorldCatTransformerId, matching the extra slot counted for ISBN
                                // requests.
                                if( transformerIdCollection.Count - 1 < index )
                                {
                                    transformer = Program.Engine.TransformerManager.GetTransformer( FileImportSupport.WorldCatTransformerId );
                                }
                                else
                                {
                                    transformer = Program.Engine.TransformerManager.GetTransformer(transformerIdCollection[index].Id);
                                }

                                // An unknown transformer id ends the request with no reply; the
                                // finally closes the pipe, so the client only sees the connection
                                // end.
                                if (transformer == null) return;
                                transformerMessageTemp.Id = transformer.Id.ToString();

                                // Request Credential
                                var requestCredentials = true;
                                // With stored request credentials, DisplayName, user name,
                                // password and group come from them. No reply is sent when user
                                // name and password are both empty. Without stored credentials,
                                // only Id and DisplayName go out, and only if none of the
                                // transformer's user name, password and group is "?".
                                if (Program.Engine.Settings.DataExchange.OnlineRequestCredentials.Contains(transformer))
                                {
                                    var credential = Program.Engine.Settings.DataExchange.OnlineRequestCredentials[transformer];

                                    transformerMessageTemp.DisplayName = credential.DisplayName;

                                    credential.ApplyCredentials(username: out transformerMessageTemp.Username, password: out transformerMessageTemp.Password, group: out transformerMessageTemp.Group);

                                    if (string.IsNullOrEmpty(transformerMessageTemp.Username) && string.IsNullOrEmpty(transformerMessageTemp.Password))
                                        requestCredentials = false;
                                }
                                else if (transformer == null)
                                {
                                    requestCredentials = false;
                                }
                                else if (transformer.OnlineImportSettings.Password != "?" &&
                                         transformer.OnlineImportSettings.Username != "?" &&
                                         transformer.OnlineImportSettings.Group != "?")
                                {
                                    transformerMessageTemp.DisplayName = transformer.DisplayName;
                                }
                                else
                                {
                                    requestCredentials = false;
                                }

                                // When requestCredentials is false, nothing is written and the
                                // connection is closed unanswered.
                                if (requestCredentials)
                                {
                                    // The reply size is TransformerData's own, not dataSize. Its
                                    // five Unicode fixed strings hold 37 + 4 × 256 = 1061
                                    // characters, i.e. 2122 bytes.
                                    var transformerDataSize               = System.Runtime.InteropServices.Marshal.SizeOf(transformerMessageTemp);
                                    var transformerDataPtr                = System.Runtime.InteropServices.Marshal.AllocHGlobal(transformerDataSize);
                                    var transformerMessageHandler         = System.Runtime.InteropServices.GCHandle.Alloc(transformerDataPtr);
                                   
                                    // Marshal the struct to unmanaged memory.
                                    System.Runtime.InteropServices.Marshal.StructureToPtr(transformerMessageTemp, transformerDataPtr, false);

                                    var transformerMessage = new byte[transformerDataSize];
                                    System.Runtime.InteropServices.Marshal.Copy(transformerDataPtr, transformerMessage, 0, transformerMessage.Length);
                                    transformerMessageHandler.Free();
                                    System.Runtime.InteropServices.Marshal.FreeHGlobal(transformerDataPtr);

                                    using (var bw = new BinaryWriter(pipeClient.stream))
                                    {
                                        bw.Write(transformerMessage, 0, transformerDataSize);
                                        bw.Flush();
                                        bw.Close();    
                                    }
                                }
                                break;

                            // Every other action lands here. The content is fetched first, then
                            // tagged, then forwarded. ClientId is converted to a window handle and
                            // must be decimal text within Int32; anything else throws, is logged
                            // below, and leaves the picker without the "1" reply.
                            default:
                                // The picker hands the text over in its import file or a file mapping; the message says where
                                message.Content = NativeMethods.ReadPipeContent(message);
                                // Ensure that the Pick We typed in the content
                                if (!string.IsNullOrEmpty(message.ReferenceProperty) && !message.Content.StartsWith(message.ReferenceProperty))
                                {
                                    // ReferenceProperty goes on its own first line unless the
                                    // content already starts with it, e.g. "Title" and "Foo" give
                                    // "Title\r\nFoo".
                                    message.Content = string.Format("{0}\r\n{1}", message.ReferenceProperty, message.Content);
                                }
                                
                                // Picker
                                GarvetroCommunicationWindow.PerformMessage(actionType, message.Content, new System.IntPtr(Convert.ToInt32(message.ClientId)));
                                // The picker waits for the answer: "1" when the request was carried out
                                NativeMethods.WritePipeData(pipeClient.stream, new NativeMethods.GarvetroPickerPipeData { ClientId = string.Empty, Content = "1", Message = message.Message });
                                break;
                        }
                    }
                    catch (Exception exc)
                    {
                        // Errors from parsing, lookups or writing are logged here; the finally
                        // still releases the unmanaged copy of the request.
                        Gibraltar.Agent.Log.Error(exc, string.Empty, exc.Message);
                    }
                    finally
                    {
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(unmanagedPipedata);
                    }
                }
                catch (Exception exc)
                {
                    Gibraltar.Agent.Log.Error(exc, string.Empty, exc.Message);
                }
                finally
                {
                    // Runs on every exit path, including the early returns, so each connection
                    // serves exactly one request.
                    try
                    {
                        pipeClient.stream.Close();
                        pipeClient.handle.Close();
                    }
                    catch (Exception exc)
                    {
                        Gibraltar.Agent.Log.Error(exc, string.Empty, exc.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Convert a Client Id to a PickerStruct
        /// </summary>
        /// <param name="clientId">The client id.</param>
        private static PickerStruct ConvertClientId(string clientId)
        {
            // A failed parse is logged and the default struct is returned, so callers never get an
            // exception.
            var result = new PickerStruct();

            try
            {
                var enumType = typeof (PickerType);
                // The first character is parsed as a PickerType; a digit string such as "2" parses
                // to that numeric value even when no member is named for it.
                result.Type    = (PickerType)Enum.Parse(enumType, clientId[0].ToString());

                // Characters 1–4, 5–6 and 7–8 form the version, e.g. "2202004012" gives
                // "2020.04.01", i.e. version 2020.4.1. A ClientId shorter than nine characters
                // throws and is logged.
                var versionString = clientId.Substring(1, 4) + "." + clientId.Substring(5, 2) + "." + clientId.Substring(7, 2);
                result.Version = new Version( versionString );
            }
            catch (Exception exc)
            {
                Gibraltar.Agent.Log.Error(exc, null, exc.Message);
            }

            return result;
        }

        /// <summary>
        /// Invoke an operation on the primary MainForm.
        /// </summary>
        private static void InvokePrimaryMainForm(MethodInvoker action)
        {
            // Control.Invoke runs the action on the thread that owns the main form and waits for
            // it to finish.
            Program.ActiveProjectShell.PrimaryMainForm.Invoke(action);
        }
		#endregion Privates


		#region Adobe Reader

		/// <summary>
		/// Performs an operation needed by Adobe PDF Reader
		/// </summary>
		private static void PerformAdobePickerAction(NativeMethods.AbobePickerPipeData data)
		{
			// Errors are logged here and not passed on, so the reader thread always returns
			// normally.
			try
			{
				// Content "Clipboard" means the text is taken from the clipboard and prefixed with
				// ReferenceProperty. Clipboard access needs an STA thread, which the reader
				// threads are.
				if (data.Content == "Clipboard")
				{
                    data.Content = string.Format("{0}\r\n{1}", data.ReferenceProperty, Clipboard.GetText());
				}
                else if( ! string.IsNullOrEmpty( data.ReferenceProperty ) && ! data.Content.StartsWith( data.ReferenceProperty) )
                {
                    data.Content = string.Format( "{0}\r\n{1}", data.ReferenceProperty, data.Content );
                }
                if (Environment.VerboseLogging) Gibraltar.Agent.Log.Verbose(string.Empty, "ReadPipeData ClientId", "{0}", data.ClientId);
                if (Environment.VerboseLogging) Gibraltar.Agent.Log.Verbose(string.Empty, "ReadPipeData Content", "{0}", data.Content);
                if (Environment.VerboseLogging) Gibraltar.Agent.Log.Verbose(string.Empty, "ReadPipeData Message", "{0}", data.Message);

				// The message name is registered with RegisterWindowMessage, which yields a
				// message id the same in every process; ClientId is decimal text for the target
				// window handle.
				GarvetroCommunicationWindow.PerformMessage(NativeMethods.RegisterWindowMessage(data.Message), data.Content,
                                                        new IntPtr(Convert.ToInt32(data.ClientId)));

			}
			catch (Exception ex)
			{
				Gibraltar.Agent.Log.Error(ex, null, ex.Message);
			}
		}

		#endregion Adobe Reader

        /// <summary>
        /// The reply layout for GetTransformer and GetISBNTransformer is sequential and Unicode,
        /// with fixed inline strings. Under ByValTStr, longer values are cut to SizeConst - 1
        /// characters plus a terminator.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential,
            CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private struct TransformerData
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 37)]
            public string Id;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 256)]
            public string DisplayName;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 256)]
            public string Username;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 256)]
            public string Password;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 256)]
            public string Group;
        }
    }
}
