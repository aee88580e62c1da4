/*
 * Optional extra data for a progress report: a caption and a maximum, each paired with its own
 * flag, and whether cancelling is allowed; only code inside the assembly can construct it.
 */
using System;

namespace ZenlaNia.Garvetro
{
    public class ProgressEventArgsDetails
    {
        bool _allowCancel = false;
        string _caption = null;
        int _maximum = 0;
        bool _setCaption = false;
        /// <summary>
        /// The flags are stored separately from the values, so a caption or maximum can be passed
        /// while its flag is false.
        /// </summary>
        bool _setMaximum = false;

        /// <summary>
        /// Leaves every field at its default: no caption, maximum 0, all flags false.
        /// </summary>
        internal ProgressEventArgsDetails()
        {
        }

        internal ProgressEventArgsDetails(string caption, int maximum, bool setCaption, bool setMaximum)
        {
            _caption = caption;
            _maximum = maximum;
            _setCaption = setCaption;
            _setMaximum = setMaximum;
        }

        /// <summary>
        /// Only this overload can set AllowCancel; the others leave it false.
        /// </summary>
        internal ProgressEventArgsDetails(string caption, int maximum, bool setCaption, bool setMaximum, bool allowCancel)
        {
            _caption = caption;
            _maximum = maximum;
            _setCaption = setCaption;
            _setMaximum = setMaximum;
            _allowCancel = allowCancel;
        }

        public bool AllowCancel
        {
            get { return _allowCancel; }
        }

        /// <summary>
        /// Caption is the only member that can change after construction.
        /// </summary>
        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }

        public int Maximum
        {
            get { return _maximum; }
        }

        public bool SetCaption
        {
            get { return _setCaption; }
        }

        public bool SetMaximum
        {
            get { return _setMaximum; }
        }

        public override string ToString()
        {
            return String.Format("AllowCancel: {0}, Caption: {1}, Maximum: {2}, SetCaption: {3}, SetMaximum: {4}", _allowCancel, _caption, _maximum, _setCaption, _setMaximum);
        }
    }
}
