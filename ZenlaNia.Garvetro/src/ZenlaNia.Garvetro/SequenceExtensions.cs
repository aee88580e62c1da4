/*
 * Extension methods that pass a sequence and a separator to CollectionUtility.ToString, and that
 * run an action on each item of an array or other sequence.
 */
using System;
using System.Collections.Generic;
using ZenlaNia.Collections;

namespace ZenlaNia.Garvetro
{
	/// <summary>Short forms that the engine's files call on sequences: items.ToString(separator) and items.ForEach(action).</summary>
	internal static class SequenceExtensions
	{
		internal static string ToString<T>(this IEnumerable<T> items, string separator)
		{
			return CollectionUtility.ToString(items, separator);
		}

		/// <summary>
		/// Arrays bind to this overload rather than the IEnumerable&lt;T&gt; one, because T[] is
		/// the more specific parameter type.
		/// </summary>
		internal static void ForEach<T>(this T[] array, Action<T> action)
		{
			Array.ForEach(array, action);
		}

		internal static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
		{
			foreach (var item in items) action(item);
		}
	}
}
