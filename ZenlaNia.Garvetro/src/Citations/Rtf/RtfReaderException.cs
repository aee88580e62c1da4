/*
 * An exception for RTF reading failures that can carry the stream offset at which reading failed.
 */
using System;

namespace ZenlaNia.Garvetro.Citations.Rtf
{
    public class RtfReaderException : ApplicationException
    {
        /// <summary>
        /// Stays -1 unless the position-taking constructor is used, so -1 means that no position is
        /// known.
        /// </summary>
        private long _position = -1;

        public RtfReaderException() {}
        public RtfReaderException(string message, Exception innerException) : base(message, innerException) {}

        public RtfReaderException(string message, long position, Exception innerException) : this(message, innerException)
        {
            _position = position;
        }

        public long Position
        {
            get { return _position; }
        }
    }
}
