/*
 * Sends commands to a running LyX through its server input pipe. Each public call builds LyX
 * server command lines of the form LYXCMD:client:function:argument. Write opens a fresh pipe
 * handle for every message, writes the message as ASCII and closes the handle, so no connection
 * state is kept between calls. TryConnect only tests whether the pipe can be opened. Failures go
 * to telemetry and are not thrown to the caller.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;
//using ZenlaNia.Logging; (nothing of it is used here)


namespace ZenlaNia.Garvetro.Citations;

static class LyXPipeClient
{
    const string PIPE_NAME = @"\\.\pipe\lyxserver.in";
    const uint FILE_FLAG_OVERLAPPED = 0x40000000;

    static private SafeFileHandle CreateFile()
    {
        var ptr = NativeMethods.CreateFile
        (
            PIPE_NAME,
            0x40000000,
            0,
            IntPtr.Zero,
            3,
            FILE_FLAG_OVERLAPPED,
            IntPtr.Zero
        );

        return ptr;
    }

    internal static void InsertPlaceholder(string bibTeXKey, bool asFootnote)
    {
        // Footnote mode prefixes footnote-insert; for example, key Smith2020 without a footnote
        // sends two lines: citation-insert:Smith2020, then inset-toggle.
        var text =
            asFootnote
                ? $"LYXCMD:Garvetro:footnote-insert:\n" +
                  $"LYXCMD:Garvetro:citation-insert:{bibTeXKey}\n" +
                  $"LYXCMD:Garvetro:inset-toggle:\n"

                : $"LYXCMD:Garvetro:citation-insert:{bibTeXKey}\n" +
                  $"LYXCMD:Garvetro:inset-toggle:\n"
            ;

        Write(text);
    }

    internal static void InsertText(string text)
    {
        // Each command ends at a newline, so line breaks in the text become carriage returns to
        // keep it inside one self-insert command.
        text = Regex.Replace(text, "\n", "\r", RegexOptions.Multiline);
        var serviceMessage =
            $"LYXCMD:Garvetro:ert-insert:\n" +
            $"LYXCMD:Garvetro:self-insert:{text}\n" +
            $"LYXCMD:Garvetro:inset-toggle:\n"
            ;

        Write(serviceMessage);
    }

    internal static bool TryConnect()
    {
        var handleValue = default(SafeFileHandle);
        
        try
        {
            handleValue = CreateFile();
            // The handle is only tested here; the finally block closes it even after this return.
            return !handleValue.IsInvalid;
        }
        catch(Exception ex)
        {
            ApplicationInsights.Telemetry.Error(ex, null, ex.Message);
        }
        finally
        {
            if(handleValue is not null && !handleValue.IsClosed)
            {
                handleValue.Close();
                handleValue.Dispose();
            }
        }

        return false;
    }

    static private void Write(string message)
    {
        var handleValue = CreateFile();
        var stream = default(FileStream);

        try
        {
            stream = new FileStream(handleValue, FileAccess.ReadWrite);

            var encoding = new ASCIIEncoding();

            // ASCIIEncoding replaces any non-ASCII character, such as an accented letter in a key,
            // with '?'.
            var arr = encoding.GetBytes(message);
            stream.Write(arr, 0, arr.Length);

            stream.Close();
            // Cleared so that the finally block does not close the stream a second time.
            stream = null;
        }
        catch(Exception ex)
        {
            ApplicationInsights.Telemetry.Error(ex, null, ex.Message);
        }
        finally
        {
            if(handleValue is not null && !handleValue.IsClosed)
            {
                handleValue.Close();
            }

            if(stream != null) stream.Close();
        }
    }
}
