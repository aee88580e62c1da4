/*
 * Relays picker actions to a running Garvetro desktop process over a named pipe whose name
 * includes a logon id. The internal entry points (imports, covers, title data, quotation images,
 * duplicate checks, ISBN transformer lists) first look for Garvetro's communication window, then
 * build a GarvetroPickerPipeData record naming the action. SendData chooses how any large content
 * travels: as a temp file in a writable folder on Windows 8 or higher when that folder exists,
 * otherwise through a named shared-memory mapping whose name and size ride in the record.
 * SendPipeDataSync marshals the record to fixed-size bytes, writes it, reads a reply of the same
 * size and unmarshals it into the requested type. Each request opens and closes its own pipe
 * connection.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Pipes;
using System.Windows.Forms;
using System.Xml;
using ZenlaNia.Garvetro.IEPicker.Properties;

namespace ZenlaNia.Garvetro.IEPicker
{
    [System.Runtime.InteropServices.ComVisible(false)]
    static class GarvetroBridge 
    {
        #region Variables
        /// <summary>
        /// Backing field for GarvetroPipeName; empty until the name is first requested.
        /// </summary>
        static string _garvetroPipeName;
        static string GarvetroPipeName
        {
            get
            {
                // The name is built on first use and cached for the process, so the value from
                // NativeMethods.GetLogonId is read only once.
                if (string.IsNullOrEmpty(_garvetroPipeName))
                    _garvetroPipeName = "\\\\.\\pipe\\GarvetroPickerPipe" + NativeMethods.GetLogonId();

                return _garvetroPipeName;
            }
        }
        /// <summary>
        /// True only when FindWindow returns a non-zero handle; no connection is made to the pipe
        /// here.
        /// </summary>
        internal static bool GarvetroIsRunning
        {
            get
            {
                // Detection relies on a top-level window with this exact title existing in the
                // desktop process.
                // A system without user32 (no Windows desktop) has no Garvetro window either.
                try { return (NativeMethods.FindWindow(null, "GarvetroCommunicationWindow") != IntPtr.Zero); }
                catch (DllNotFoundException) { return false; }
                catch (EntryPointNotFoundException) { return false; }
            }
        }
        #endregion        
        
        #region Methods
        #region Pipemethods
        
        /// <summary>
        /// Opens the client end of the pipe with the access mask chosen by the caller and returns
        /// null instead of an invalid handle.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        internal static SafeFileHandle CreateFile(uint access)
        {
            // Share mode 0 and OPEN_EXISTING mean the pipe must already exist on
            // the Garvetro side. FILE_FLAG_OVERLAPPED requests overlapped I/O.
            var pipeHandle = NativeMethods.CreateFile(GarvetroPipeName, access, 0, IntPtr.Zero, NativeMethods.OPEN_EXISTING, NativeMethods.FILE_FLAG_OVERLAPPED, IntPtr.Zero);

            if (pipeHandle.IsInvalid)
            {
                // The invalid handle is released here, so callers only ever test for null.
                pipeHandle.Close();
                pipeHandle.Dispose();
                var error = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                PickerEngine.Trace("PipeHandle.IsInvalid! Win32Error: " + error,nameof(CreateFile));
                return null;
            }

            return pipeHandle;
        }
        /// <summary>
        /// Sends the HTML as an Import whose content starts with an "ImportFormat: html" header
        /// line ended by CRLF, followed by the page source.
        /// </summary>
        internal static bool CreateNewReference(string htmlSource)
        {
            if (ConnectToGarvetro())
            {
                return SendMessage(PickerActionType.Import, null, "ImportFormat: html" + "\r\n" + htmlSource);
            }
            return false;
        }
        internal static bool ConnectToGarvetro()
        {
            return ConnectToGarvetro(true);
        }
        /// <summary>
        /// When showMessageBox is true and no window is found, the user may choose OK to have
        /// PickerBroker start Garvetro.
        /// </summary>
        internal static bool ConnectToGarvetro(bool showMessageBox)
        {
            var running = GarvetroIsRunning;
            if (running == false && showMessageBox == true)
            {
                var result = System.Windows.Forms.MessageBox.Show(Resources.GarvetroNotRunning, "Garvetro Picker", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                if (result == DialogResult.OK)
                {
                    PickerBroker.RunGarvetro();
                }
            }
            // The state from before any launch is returned. Even after the user chooses OK and
            // Garvetro starts, this call reports false and the action must be retried.
            return running;
        }
        /// <summary>
        /// Asks for a count first, then requests each index from 0 to count minus one, one pipe
        /// connection per request; e.g. a count of "3" sends Arguments "0", "1" and "2". Returns
        /// null when Garvetro is not running or no count came back, and a non-numeric count makes
        /// Convert.ToInt32 throw out of this method.
        /// </summary>
        internal static List<TransformerData> GetISBNTransformerFavorites()
        {
            if (ConnectToGarvetro())
            {
                // This action-only overload stamps the ClientId and, with no content, reaches the
                // plain pipe send.
                var dataCount = SendPipeDataSync<GarvetroPickerPipeData>(PickerActionType.GetISBNTransformerCount);
                if (dataCount == null || string.IsNullOrEmpty(dataCount.Argument)) return null;

                var transformers = new List<TransformerData>();
                for (int i = 0; i < Convert.ToInt32(dataCount.Argument); i++)
                {
                    var pipeData = new GarvetroPickerPipeData()
                    {
                        ClientId = PickerEngine.Identifier,
                        Message = PickerActionType.GetISBNTransformer.ToString(),
                        Argument = i.ToString()
                    };

                    // With a single argument the overload without an optional parameter is chosen,
                    // so this goes straight to the pipe with the ClientId set above.
                    var transformer = SendPipeDataSync<TransformerData>(pipeData);
                    // A failed request gives the default struct, whose Id is null.
                    if (transformer.Id == null) continue;
                    PickerEngine.Trace("Get transformer: " + transformer.DisplayName, nameof(GetISBNTransformerFavorites));
                    // Skipped entries mean the list can hold fewer items than the reported count.
                    transformers.Add(transformer);
                }

                return transformers;
            }

            return null;
        }

        /// <summary>
        /// Routes a request by content: none goes straight to the pipe, otherwise the content is
        /// staged in a temp file or shared memory and only a pointer to it travels in the record.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        static T SendData<T>(GarvetroPickerPipeData data, string content)
        {
            // Send a pipe-message only
            if (string.IsNullOrEmpty(content))
            {
                return SendPipeDataSync<T>(data);
            }

            // Send pipe-message with content to import with attached shared file/stream
            // Determine the pipe-dataprotocol through determining the OS
            bool importViaFileMapping = false;
            string writableFilePath = string.Empty;

            // I..E 10+ supports no-admin writeAble file access for applications with low-trust.
            // This is the preferred way for the communication of two applications running in different permissions. (like via Protected Mode in Internet Explorer)

            if (PickerEngine.IsWindows8OrHigher)
            {
                try
                {
                    // Reset by the next line; any exception from the native call or from
                    // Directory.Exists drops to the shared-memory path.
                    importViaFileMapping = true;
                    writableFilePath = NativeMethods.IEGetWriteableFolderPath();
                    importViaFileMapping = !string.IsNullOrEmpty(writableFilePath) && Directory.Exists(writableFilePath);
                }
                catch
                {
                    importViaFileMapping = false;
                }
            }

            // Fallback for :
            // 1. All applications diffrent from IE with Windows8 or higher
            // 2. Also OS < Windows 8 when no tempfile is available and also need the Memory-Sharing approach
            if (importViaFileMapping)
            {
                PickerEngine.Trace("Send pipedata (via tempfile): " + data.Message, nameof(SendData));
                // The file name is fixed, so each send overwrites the previous content; the file
                // is not deleted here.
                var filePath = System.IO.Path.Combine(writableFilePath, "PickerImport.tmp");
                System.IO.File.WriteAllText(filePath, content);
                // The path replaces Argument; because Argument is marshaled as 256 characters, a
                // path longer than 255 characters is cut short.
                data.Argument = filePath;
                return SendPipeDataSync<T>(data);
            }
            else
            {
                PickerEngine.Trace("Send pipedata (via filemapping): " + data.Message, nameof(SendData));
                IntPtr pBuf = IntPtr.Zero;
                IntPtr fileMappingAddress = IntPtr.Zero;

                try
                {

                    // Content is UTF-16, two bytes per char: 10 chars give 20 bytes, the mapping
                    // is created with 21 bytes and the view maps 20.
                    var uintLength = (uint)(content.ToCharArray().Length * 2);
                    var memoryMapName = "Local\\GarvetroPickerFileMapping";
                    if (pBuf == IntPtr.Zero)
                    {
                        // A handle of -1 asks Windows for a mapping backed by the paging file
                        // rather than a disk file; the "Local\" prefix puts the name in the
                        // session's namespace.
                        pBuf = NativeMethods.CreateFileMapping(new IntPtr(-1), IntPtr.Zero, NativeMethods.FileProtection.ReadWrite, 0, (uintLength + 1), memoryMapName);
                    }

                    if (pBuf != IntPtr.Zero)
                    {
                        fileMappingAddress = NativeMethods.MapViewOfFile(pBuf, NativeMethods.FileMapAccess.FileMapAllAccess, 0, 0, (int)uintLength);
                        if (fileMappingAddress != IntPtr.Zero)
                        {
                            // Marshal.Copy with a char array writes two bytes per char, filling
                            // exactly uintLength bytes.
                            System.Runtime.InteropServices.Marshal.Copy(content.ToCharArray(), 0, fileMappingAddress, content.ToCharArray().Length);
                            // The desktop side needs this name and byte size to open and read the
                            // same mapping.
                            data.FileMappingName = memoryMapName;
                            data.FileMappingSize = uintLength;
                            // The send waits for the reply, and the finally block runs only after
                            // it returns, so the mapping stays open while Garvetro reads it.
                            return SendPipeDataSync<T>(data);
                        }
                    }
                }
                finally
                {
                    // Unmapping and closing run on every exit, including exceptions from the send.
                    if (fileMappingAddress != IntPtr.Zero)
                    {
                        NativeMethods.UnmapViewOfFile(fileMappingAddress);
                        fileMappingAddress = IntPtr.Zero;
                    }

                    if (pBuf != IntPtr.Zero)
                    {
                        NativeMethods.CloseHandle(pBuf);
                        pBuf = IntPtr.Zero;
                    }
                }

                // Reached only when the mapping or its view could not be created; nothing was
                // sent.
                return default(T);
            }
        }
        static T SendPipeDataSync<T>(PickerActionType action, string content = null)
        {
            return SendPipeDataSync<T>(new GarvetroPickerPipeData() { Message = action.ToString() }, content);
        }
        /// <summary>
        /// Stamps this picker's identifier on the record before routing, overwriting any ClientId
        /// already set.
        /// </summary>
        static T SendPipeDataSync<T>(GarvetroPickerPipeData data, string content = null)
        {
            data.ClientId = PickerEngine.Identifier;
            return SendData<T>(data, content);
        }
        /// <summary>
        /// The only method here that talks to the pipe: one synchronous write followed by one read
        /// on a fresh connection.
        /// </summary>
        static T SendPipeDataSync<T>(GarvetroPickerPipeData pipeData)
        {
            try
            {
                using (SafeFileHandle pipeHandle = GarvetroBridge.CreateFile(7u))
                {
                    if (pipeHandle == null)
                    {
                        PickerEngine.Trace("PipeHandle is null!", nameof(SendPipeDataSync));
                        return default(T);
                    }

                    // The FileStream takes over the handle; its buffer matches one marshaled
                    // record.
                    using (var aFile = new System.IO.FileStream(pipeHandle, System.IO.FileAccess.ReadWrite, System.Runtime.InteropServices.Marshal.SizeOf(typeof(GarvetroPickerPipeData)), false))
                    {
                        // Write
                        var size = System.Runtime.InteropServices.Marshal.SizeOf<GarvetroPickerPipeData>(pipeData);
                        var buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
                        var gcHandle = System.Runtime.InteropServices.GCHandle.Alloc(buffer);
                        System.Runtime.InteropServices.Marshal.StructureToPtr(pipeData, buffer, false);
                        var messageBytes = new byte[size];

                        System.Runtime.InteropServices.Marshal.Copy(buffer, messageBytes, 0, messageBytes.Length);
                        gcHandle.Free();
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);

                        var writer = new System.IO.BinaryWriter(aFile);
                        writer.Write(messageBytes, 0, size);

                        // Wait for response
                        var bisize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(GarvetroPickerPipeData));
                        // The reply is read into a buffer the size of the request, so T must
                        // marshal to the same sequential layout as GarvetroPickerPipeData.
                        var buf = new byte[size];
                        int nBytesRead = 0;
                        // A single Read is made; if fewer bytes arrive, the rest of buf stays zero
                        // and is unmarshaled as empty fields.
                        nBytesRead = aFile.Read(buf, 0, size);

                        var bufferResult = System.Runtime.InteropServices.Marshal.AllocHGlobal(buf.Length);
                        T result;
                        try
                        {
                            System.Runtime.InteropServices.Marshal.Copy(buf, 0, bufferResult, buf.Length);
                            // PtrToStructure needs T to be a class or struct with a marshalable
                            // layout. A bool reads the answer's first field: the desktop's "1"
                            // (request carried out) is true, no answer is false.
                            result = (T)System.Runtime.InteropServices.Marshal.PtrToStructure(bufferResult, typeof(T));
                        }
                        finally
                        {
                            System.Runtime.InteropServices.Marshal.FreeHGlobal(bufferResult);
                        }

                        // Closing the writer also closes the FileStream; the enclosing using
                        // blocks then dispose both again.
                        writer.Close();

                        return result;
                    }
                }
            }
            catch (System.Exception e)
            {
                // Every failure, including a missing pipe or a marshaling error, is logged and
                // ends in default(T): null for classes, false for bool, a zeroed struct otherwise.
                PickerEngine.Trace(e, nameof(SendPipeDataSync));
            }

            return default(T);
        }

        /// <summary>
        /// Overload for an action with optional content and no reference property.
        /// </summary>
        static bool SendPipeData(PickerActionType action, string content = null)
        {
            return SendPipeData(new GarvetroPickerPipeData() { ClientId = PickerEngine.Identifier, Message = action.ToString() }, content);
        }
        static bool SendPipeData(PickerActionType action, string content = null, string referenceProperty = null)
        {
            return SendPipeData(new GarvetroPickerPipeData() { ClientId = PickerEngine.Identifier, Message = action.ToString(), ReferenceProperty = referenceProperty }, content);
        }
        /// <summary>
        /// Bool wrapper over the synchronous send; any exception is logged and reported as false.
        /// </summary>
        static bool SendPipeData(GarvetroPickerPipeData pipeData, string content)
        {
            try
            {
                return SendPipeDataSync<bool>(pipeData, content);
            }
            catch(Exception e)
            {
                PickerEngine.Trace(e, nameof(SendPipeData));
            }
            return false;
        }

        /// <summary>
        /// Writes a reply record with Argument "1" and this picker's ClientId to the given stream.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        static void SendSuccessPipeData(Stream stream)
        {
            try
            {
                var dataResponse = new GarvetroPickerPipeData();
                dataResponse.Argument = "1";
                dataResponse.ClientId = PickerEngine.Identifier;

                var dataResponseSize = System.Runtime.InteropServices.Marshal.SizeOf<GarvetroPickerPipeData>(dataResponse);
                var dataResponseBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(dataResponseSize);
                var gcHandle = System.Runtime.InteropServices.GCHandle.Alloc(dataResponseBuffer);
                System.Runtime.InteropServices.Marshal.StructureToPtr(dataResponse, dataResponseBuffer, false);
                var messageBytes = new byte[dataResponseSize];

                System.Runtime.InteropServices.Marshal.Copy(dataResponseBuffer, messageBytes, 0, messageBytes.Length);
                gcHandle.Free();
                System.Runtime.InteropServices.Marshal.FreeHGlobal(dataResponseBuffer);

                var writer = new BinaryWriter(stream);
                writer.Write(messageBytes, 0, dataResponseSize);
                writer.Flush();
                // Closing the writer closes the passed stream too, so nothing more can be written
                // to it afterwards.
                writer.Close();
            }
            catch (Exception ex)
            {
                PickerEngine.Trace(ex, nameof(SendSuccessPipeData));
            }
        }

        static bool SendMessage(PickerActionType action, string referenceProperty, string content)
        {
            return SendPipeData(new GarvetroPickerPipeData() { ClientId = PickerEngine.Identifier, Message = action.ToString(), ReferenceProperty = referenceProperty }, content);
        }
        /// <summary>
        /// Encodes the image as Base64 with line breaks and sends it as title data for the given
        /// property. Returns true once sending was attempted, whatever SendPipeData reports; false
        /// only on an exception.
        /// </summary>
        static bool SendMessage(Bitmap image, string referenceProperty)
        {
            try
            {
                var imageConverter = new ImageConverter();
                var bytes = (byte[])imageConverter.ConvertTo(image, typeof(byte[]));
                var base64String = Convert.ToBase64String(bytes, Base64FormattingOptions.InsertLineBreaks);
                SendPipeData(PickerActionType.AddReferenceTitleData, base64String, referenceProperty);
                // The caller's bitmap is disposed after a send and cannot be reused; on an
                // exception it is left undisposed.
                image.Dispose();

                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Sends the image under the "CoverFilePath" reference property; false without sending if
        /// Garvetro is not running.
        /// </summary>
        internal static bool SendCover(Bitmap bitamp)
        {
            //Collect Data
            if (!ConnectToGarvetro())
                return false;

            return SendMessage(bitamp, "CoverFilePath");
        }
        /// <summary>
        /// Downloads and decodes the image before the running check; network or decoding exceptions
        /// are not caught here.
        /// </summary>
        internal static bool SendCover(string url)
        {
            using (var request = System.Net.WebRequest.Create(url).GetResponse())
            {
                return SendCover((Bitmap)Bitmap.FromStream(request.GetResponseStream()));
            }
        }
        /// <summary>
        /// Sends the text as title data for the named reference property.
        /// </summary>
        internal static bool SendTitleData(string content, string referenceProperty)
        {
            //Collect Data
            if (!ConnectToGarvetro())
                return false;

            return SendMessage(PickerActionType.AddReferenceTitleData, referenceProperty, content);
        }
        /// <summary>
        /// Same as SendCover but under the "QuotationImage" property.
        /// </summary>
        internal static bool SendQuotationImage(Bitmap bitamp)
        {
            //Collect Data
            if (!ConnectToGarvetro())
                return false;

            return SendMessage(bitamp, "QuotationImage");
        }
        /// <summary>
        /// As with the cover URL overload, download and decoding errors reach the caller.
        /// </summary>
        internal static bool SendQuotationImage(string url)
        {
            using (var request = System.Net.WebRequest.Create(url).GetResponse())
            {
                return SendQuotationImage((Bitmap)Bitmap.FromStream(request.GetResponseStream()));
            }
        }
        /// <summary>
        /// The text is sent as-is, with no ImportFormat header added here.
        /// </summary>
        internal static bool SendHunterImport(string text)
        {
            if (!ConnectToGarvetro())
                return false;
            return SendMessage(PickerActionType.Import, null, text);
        }
        /// <summary>
        /// Builds an "ImportFormat: xml" header line, then a References element holding each
        /// reference's own XML; an empty list sends an empty References element. Any exception,
        /// such as a null list, is logged and gives false.
        /// </summary>
        internal static bool SendXMLImport(List<ReferenceData> references)
        {
            try
            {
                if (!ConnectToGarvetro())
                    return false;

                var stringWriter = new StringWriter();
                stringWriter.WriteLine("ImportFormat: xml");
                // Disposing the XmlWriter flushes it into the StringWriter before ToString is read
                // below.
                using (var writer = XmlWriter.Create(stringWriter))
                {
                    //START: References
                    writer.WriteStartElement("References");

                    foreach (var reference in references)
                    {
                        reference.WriteXml(writer);
                    }

                    //END:References
                    writer.WriteEndElement();
                }
                return SendMessage(PickerActionType.Import, null, stringWriter.ToString());
            }
            catch (Exception exception)
            {
                PickerEngine.Trace(exception, nameof(SendXMLImport));
            }

            return false;
        }
        /// <summary>
        /// True only when Garvetro answers with Argument "1"; false when it is not running or no
        /// reply came.
        /// </summary>
        internal static bool IsIdentifierAlreadyInProject(string identifier)
        {
            // No message box, so a background duplicate check stays silent when Garvetro is not
            // running.
            if (ConnectToGarvetro(false))
            {
                var pipeData = new GarvetroPickerPipeData()
                {
                    ClientId = PickerEngine.Identifier,
                    Message = PickerActionType.DuplicateCheck.ToString(),
                    Argument = identifier
                };

                // The single-argument overload sends this record directly, without the content
                // routing.
                var result = SendPipeDataSync<GarvetroPickerPipeData>(pipeData);

                return result != null && result.Argument == "1";
            }

            return false;
        }
        #endregion
        #endregion

        #region Enums & Definitions

       

        /// <summary>
        /// Members travel as their ToString names, so renaming one changes the message sent, while
        /// reordering them does not.
        /// </summary>
        enum PickerActionType
        {
            AddReferenceTitleData,
            Import,
            DuplicateCheck,
            GetHunters,
            GetISBNTransformer,
            GetISBNTransformerCount,
        }

        /// <summary>
        /// The marshaled field order and sizes are the wire format for both directions and the size
        /// of every read and write.
        /// </summary>
        [Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        class GarvetroPickerPipeData
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 256)]
            public string Argument;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 256)]
            public string ClientId;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 256)]
            public string FileMappingName;

            /// <summary>
            /// Byte count of the shared-memory content, placed between the string fields in the
            /// marshaled layout.
            /// </summary>
            public uint FileMappingSize;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 256)]
            public string ImportFormat;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 256)]
            public string Message;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 256)]
            public string ReferenceProperty;
        }
        #endregion
    }
}
