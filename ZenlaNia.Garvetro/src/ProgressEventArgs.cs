/*
 * Progress report passed to event handlers: the sender, a status, an optional integer value and
 * optional details, with a Cancel flag that handlers can set.
 */
using ZenlaNia.Garvetro;
using System;

namespace ZenlaNia.Garvetro
{
    public class ProgressEventArgs : EventArgs
    {
        bool _cancel = false;
        ProgressEventArgsDetails _details = null;
        object _sender = null;
        ProgressStatus _status = ProgressStatus.Progress;
        /// <summary>
        /// -1 is the value every overload without a value argument passes.
        /// </summary>
        int _value = -1;

        /// <summary>
        /// Every other constructor chains into this one.
        /// </summary>
        internal ProgressEventArgs(object sender, ProgressStatus status, int value, ProgressEventArgsDetails details)
        {
            _sender = sender;
            _status = status;
            _value = value;
            _details = details;
        }

        internal ProgressEventArgs(object sender, ProgressStatus status, ProgressEventArgsDetails details)
            : this(sender, status, -1, details)
        {
        }

        internal ProgressEventArgs(object sender, ProgressStatus status, int value)
            : this(sender, status, value, null)
        {
        }

        internal ProgressEventArgs(object sender, ProgressStatus status)
            : this(sender, status, -1)
        {
        }

        internal ProgressEventArgs(object sender)
            : this(sender, ProgressStatus.Progress, -1, null)
        {
            _sender = sender;
        }

        /// <summary>
        /// Cancel, Details and Status are writable on the shared instance; Sender and Value are
        /// fixed at construction.
        /// </summary>
        public bool Cancel
        {
            get { return _cancel; }
            set { _cancel = value; }
        }

        public ProgressEventArgsDetails Details
        {
            get { return _details; }
            set { _details = value; }
        }

        public object Sender
        {
            get { return _sender; }
        }

        public ProgressStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public int Value
        {
            get { return _value; }
        }

        /// <summary>
        /// A null Details prints as an empty string.
        /// </summary>
        public override string ToString()
        {
            return String.Format("Cancel: {0}, ProgressStatus: {1}, Value: {2}, Details: {3}", _cancel, _status, _value, _details);
        }
    }
}
