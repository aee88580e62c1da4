/*
 * Marks one boundary of a dynamic range inside a group's sequence list, carrying the range's Guid
 * and whether it opens or closes the range.
 */
using System;
using ZenlaNia.Garvetro.Citations.Rtf.Groups;

namespace ZenlaNia.Garvetro.Citations.Rtf
{
    using Group = ZenlaNia.Garvetro.Citations.Rtf.Groups.Group; // the RTF group, not the entity ZenlaNia.Garvetro.Group
	[Serializable]
	internal class RangeIdentifier : Sequence
	{
		#region Fields (2)

		private Guid _id;
		private bool _isStart;

		#endregion Fields

		#region Constructors (1)

		internal RangeIdentifier(Group group, Guid id, bool isStart) : base(group)
		{
			_id = id;
			_isStart = isStart;
		}

		#endregion Constructors

		#region Properties (6)

		internal Guid Id
		{
			get { return _id; }
		}

		internal bool IsStart
		{
			get { return _isStart; }
		}

		public override SequenceType SequenceType
		{
			get { return SequenceType.RangeIdentifier; }
		}

		/// <summary>
		/// The marker has no text and a zero UcTextLength, and any assigned text is discarded.
		/// </summary>
		internal override string Text
		{
			get { return string.Empty; }
			set {}
		}

		internal override int UcTextLength
		{
			get { return 0; }
		}

		#endregion Properties
	}
}
