/*
 * Exposes an RTF story range's text sequences, lists its sequences with or without nested ones,
 * and converts between sequences and text indexes.
 */
using System.Collections.Generic;
//using ZenlaNia.WordProcessing.Wordprocessing; (nothing of it is used here)

namespace ZenlaNia.Garvetro.Citations.Rtf
{
    interface IRtfStoryRange
    {
        bool NeedsRefresh { get; set; }
        IStoryRange StoryRangeInternal { get; }

        List<Sequence> TextSequences { get; }

        List<Sequence> GetSequences(bool nested);

        int GetTextIndex(Sequence sequence);

        Sequence GetSequenceAtTextIndex(int index, bool includeLastChar);
    }
}
