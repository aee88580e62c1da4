using System;

namespace FenviRia.TurboDB
{
	/// <summary>
	/// Event arguments for the TurboDBRecordMove event
	/// </summary>
	public class TurboDBRecordMoveEventArgs : EventArgs
	{
		/// <summary>
		/// Create a new instance of TurboDBRecordMoveEventArgs
		/// </summary>
		public TurboDBRecordMoveEventArgs()
		{
		}
	}


	/// <summary>
	/// Event arguments for TurboDBRecordChanging/Changed events
	/// </summary>
	public class TurboDBRecordChangeEventArgs : EventArgs
	{
		/// <summary>
		/// The action the Changing and Changed events report for this record.
		/// </summary>
		private TurboDBRecordAction action;

		/// <summary>
		/// Create a new instance of TurboDBRecordChangeEventArgs
		/// </summary>
		/// <param name="action">Database action being performed</param>
		public TurboDBRecordChangeEventArgs( TurboDBRecordAction action )
		{
			this.action = action;
		}

		/// <summary>
		/// Return the database action to be/being/just performed
		/// </summary>
		public TurboDBRecordAction Action
		{
			get { return action; }
		}
	}
}
