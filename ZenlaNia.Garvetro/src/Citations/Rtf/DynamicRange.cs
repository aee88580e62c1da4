/*
 * Locates and edits a range of story text whose bounds are not stored but found again from a pair
 * of RangeIdentifier marker sequences that share the range's Guid. Each read of Start, End, Text
 * or IsValid first calls Validate, which rescans the story's sequences through Refresh while both
 * bounds are still 0. Writing Text goes through the base Range, which replaces the underlying
 * sequences. DynamicRangeCollection exposes a list of these ranges as IList<IDynamicRange> by
 * casting each item to DynamicRange.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro.Citations.Rtf
{
	[Serializable]
	internal class DynamicRange : Range, IDynamicRange
	{
		#region Fields (1)

		/// <summary>
		/// Identifier matched against RangeIdentifier.Id in Refresh; it is never changed after
		/// construction.
		/// </summary>
		private Guid _id;

		#endregion Fields

		#region Properties (5)

		public override int End
		{
			get
			{
				Validate();
				return EndInternal;
			}
			set { throw new InvalidOperationException("Cannot set the end of a DynamicRange."); }
		}

		internal Guid Id
		{
			get { return _id; }
		}

		public bool IsValid
		{
			get
			{
				Validate();
				// Refresh sets both bounds to -1 when the markers are not found in order or
				// enclose no text sequence, so that state reads as invalid.
				return StartInternal != -1 && EndInternal != -1;
			}
		}

		public override int Start
		{
			get
			{
				Validate();
				return StartInternal;
			}
			set { throw new InvalidOperationException("Cannot set the start of a DynamicRange."); }
		}

		public override string Text
		{
			get
			{
				Validate();
				return TextInternal;
			}
			set
			{
				Validate();
				TextInternal = value;
			}
		}

		#endregion Properties

		#region Constructors (1)

		internal DynamicRange(IRtfStoryRange rtfStoryRange, Guid id)
			: base(rtfStoryRange)
		{
			_id = id;
		}

		#endregion Constructors

		#region Methods (4)

		// Public Methods (1) 

		public void Refresh()
		{
			// Both bounds are reset to -1 before scanning, so every early return below leaves the
			// range invalid.
			var sequences = RtfStoryRange.GetSequences(true);
			StartInternal = -1;
			EndInternal = -1;

			// Find the range identifiers
			RangeIdentifier start = null;
			RangeIdentifier end = null;
			foreach (var sequence in sequences)
			{
				if (sequence.SequenceType == SequenceType.RangeIdentifier)
				{
					var rangeIdentifier = (RangeIdentifier)sequence;
					if (rangeIdentifier.Id.Equals(Id))
					{
						if (rangeIdentifier.IsStart)
						{
							if (end == null)
							{
								start = rangeIdentifier;
							}
							else
							{
								return; // Two range identifiers of the same Id within the same range
							}
						}
						else
						{
							if (start == null)
							{
								return; // Two range identifiers of the same Id within the same range
							}
							end = rangeIdentifier;
							// Scanning stops at the first end marker that follows a start marker,
							// and later markers with the same Id are not examined.
							break;
						}
					}
				}
			}

			// Determine the start and end
			var startIndex = sequences.IndexOf(start);
			var endIndex = sequences.IndexOf(end);
			// Start becomes the text index of the first sequence after the start marker that has
			// one; sequences for which GetTextIndex returns -1 are skipped.
			for (var i = startIndex + 1; i < endIndex; i++)
			{
				var textIndex = RtfStoryRange.GetTextIndex(sequences[i]);
				if (textIndex != -1)
				{
					StartInternal = textIndex;
					break;
				}
			}

			for (var i = endIndex - 1; i > startIndex; i--)
			{
				// The +1 turns the index of the last text sequence into an exclusive end.
				// Sequences without text are skipped.
				var textIndex = RtfStoryRange.GetTextIndex(sequences[i]);
				if (textIndex != -1)
				{
					EndInternal = textIndex + 1;
					break;
				}

			}
		}

		private void Validate()
		{
			// A range whose bounds are both 0 counts as not yet located and is rescanned on every
			// access; once Refresh has set any other value, including -1, that value is kept until
			// Refresh is called again.
			if (StartInternal != 0 || EndInternal != 0) return;
			Refresh();
		}

		#endregion Methods
	}

	/// <summary>
	/// Each IDynamicRange argument is cast to DynamicRange, so passing another implementation of
	/// the interface throws InvalidCastException.
	/// </summary>
	internal class DynamicRangeCollection : List<DynamicRange>, IList<IDynamicRange>
	{
		#region Methods (7) 
		
		// Explicit Interface Methods (7) 

		int IList<IDynamicRange>.IndexOf(IDynamicRange item)
		{
			return IndexOf((DynamicRange)item);
		}

		void IList<IDynamicRange>.Insert(int index, IDynamicRange item)
		{
			Insert(index, (DynamicRange)item);
		}

		IDynamicRange IList<IDynamicRange>.this[int index]
		{
			get { return this[index]; }
			set { this[index] = (DynamicRange)value; }
		}

		void ICollection<IDynamicRange>.Add(IDynamicRange item)
		{
			Add((DynamicRange)item);
		}

		bool ICollection<IDynamicRange>.Contains(IDynamicRange item)
		{
			return Contains((DynamicRange)item);
		}

		void ICollection<IDynamicRange>.CopyTo(IDynamicRange[] array, int arrayIndex)
		{
			// Copies into a temporary array of the target's size, starting at arrayIndex, then
			// copies that whole temporary array over the target starting at 0.
			var innerArray = new DynamicRange[array.Length];
			CopyTo(innerArray, arrayIndex);
			innerArray.CopyTo(array, 0);
		}

		bool ICollection<IDynamicRange>.IsReadOnly
		{
			get { return ((ICollection<DynamicRange>)this).IsReadOnly; }
		}

		bool ICollection<IDynamicRange>.Remove(IDynamicRange item)
		{
			return Remove((DynamicRange)item);
		}

		#endregion Methods 
		
		IEnumerator<IDynamicRange> IEnumerable<IDynamicRange>.GetEnumerator()
		{
			return new IDynamicRangeEnumerator(GetEnumerator());
		}

		#region Nested Classes (1) 

		internal class IDynamicRangeEnumerator : IEnumerator<IDynamicRange>
			{
				#region Fields (1) 

				/// <summary>
				/// The list enumerator is a struct held in a writable field, so MoveNext advances
				/// this stored copy.
				/// </summary>
				List<DynamicRange>.Enumerator _innerEnumerator;
				#endregion Fields 

				#region Constructors (1) 

				internal IDynamicRangeEnumerator(List<DynamicRange>.Enumerator innerEnumerator)
				{
					_innerEnumerator = innerEnumerator;
				}

				#endregion Constructors 
				#region Properties (1) 

				public IDynamicRange Current
				{
					get { return _innerEnumerator.Current; }
				}
				#endregion Properties 
				#region Methods (4) 
				// Public Methods (2) 

				public void Dispose()
				{
				}

				object System.Collections.IEnumerator.Current
				{
					get { return Current; }
				}
				#endregion Methods 


				public bool MoveNext()
				{
					return _innerEnumerator.MoveNext();
				}

				public void Reset()
				{
					((System.Collections.IEnumerator)_innerEnumerator).Reset();
				}

			}
		#endregion Nested Classes
	}
}
