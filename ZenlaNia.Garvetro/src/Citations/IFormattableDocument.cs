/*
 * A document that is also a story range and disposable. It loads from a file or a formatted string
 * with a BackgroundWorker (optional for strings), exposes body text, footnotes and formatted
 * output, and saves to a file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ZenlaNia.Garvetro.Citations
{
    internal interface IFormattableDocument : IStoryRange, IDisposable
    {
        string BodyText { get; }
        IList<IStoryRange> Footnotes { get; }
        string FormattedString { get; }

        void ReadFile(string fileName, BackgroundWorker backgroundWorker);
        void ReadString(string formattedText, BackgroundWorker backgroundWorker = null);
        void Save(string fileName);
    }
}
