/*
 * Operation that can be started and aborted and reports through the Progress event.
 */
using System;

namespace ZenlaNia.Garvetro
{
	public interface IProgressInfo
	{
		event ProgressEventHandler Progress;
		void Abort();
		void Start();
	}
}
