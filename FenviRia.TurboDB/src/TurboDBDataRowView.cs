using System;
using System.ComponentModel;

namespace FenviRia.TurboDB
{
	/// <summary>
	/// Provides a customized view of a <see cref="TurboDBDataRow"/> object.
	/// </summary>
	public class TurboDBDataRowView : IEditableObject
	{
		private TurboDBRecordSetView recordSetView;
		private TurboDBDataRow dataRow;

		private bool changed;
		private bool isNew;

		#region constructor
		internal TurboDBDataRowView(TurboDBRecordSetView recordSetView)
		{
			this.recordSetView = recordSetView;
			this.isNew = false;
			this.changed = false;
			// Each view owns its own data row bound to the record set, so the view must be created
			// after a record set has been assigned.
			this.dataRow = new TurboDBDataRow(recordSetView.RecordSet);
		}

		internal TurboDBDataRowView(TurboDBDataRowView dataRowView)
		{
			this.recordSetView = dataRowView.recordSetView;
			this.isNew = dataRowView.isNew;
			this.changed = dataRowView.changed;
			// Copies the row data, so the copy stays unchanged when the cached original is
			// reloaded for another row.
			this.dataRow = new TurboDBDataRow(dataRowView.dataRow);
		}
		#endregion

		#region public functions
		/// <summary>
		/// Gets or sets the item at the specified index.
		/// </summary>
		public object this[int columnIndex]
		{
			get {return GetValue(columnIndex);}
			set {SetValue(columnIndex, value);}
		}

		/// <summary>
		/// Gets or sets the item for a particular column in the <see cref="TurboDBRecordSet"/>.
		/// </summary>
		public object this[string columnName]
		{
			get {return GetValue(recordSetView.RecordSet.GetOrdinal(columnName));}
			set {SetValue(recordSetView.RecordSet.GetOrdinal(columnName), value);}
		}
		/// <summary>
		/// Called when the underlying <see cref="DataRow"/> should begin an edit operation.
		/// </summary>
		public void BeginEdit()
		{
		}

		/// <summary>
		/// Called when the change on the <see cref="DataRow"/> should be cancelled.
		/// </summary>
		public void CancelEdit()
		{
			recordSetView.CancelEdit(this);
		}
	
		/// <summary>
		/// Updates the content of the row.
		/// </summary>
		public void Update()
		{
			dataRow.Update();
		}

		/// <summary>
		/// Invalidates the content of the row.
		/// </summary>
		public void Invalidate()
		{
			dataRow.Invalidate();
			// A slot that is reused for another row must not carry over the new or changed flags
			// of the previous row.
			isNew = false;
			changed = false;
		}
		
		/// <summary>
		/// Gets the <see cref="TurboDBDataRow"/> that contains the data.
		/// </summary>
		public TurboDBDataRow DataRow
		{
			get {return dataRow;}
		}
		
		/// <summary>
		/// Ends an edit operation on a <see cref="DataRow"/> and pushes changes to the <see cref="TurboDBRecordSet"/>.
		/// </summary>
		public void EndEdit()
		{
			recordSetView.EndEdit(this);
		}
		
		/// <summary>
		/// Returns the value stored in the column at the specified index.
		/// </summary>
		/// <param name="index">The index of the value to return.</param>
		/// <returns>The value at the specified column.</returns>
		public object GetValue(int index)
		{
			return dataRow.GetValue(index);
		}
		
		/// <summary>
		/// Sets the value of the column at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the column to be set.</param>
		/// <param name="value">The new value for the column.</param>
		public void SetValue(int index, object value)
		{
			// These are the types that IsReadOnly on the property descriptor also reports as
			// read-only.
			if(dataRow.GetTurboDBType(index) == TurboDBType.AutoInc || dataRow.GetTurboDBType(index) == TurboDBType.Memo || dataRow.GetTurboDBType(index) == TurboDBType.WideMemo || dataRow.GetTurboDBType(index) == TurboDBType.Blob)
			// Cannot be edited
				throw new InvalidOperationException("This value cannot be set");

			// The first change to a row starts the edit, which also moves the record set cursor
			// onto this row. Later changes are made inside the open edit.
			if(recordSetView.EditMode != EditMode.Edit && recordSetView.EditMode != EditMode.Add)
				recordSetView.BeginEdit(this);
			
			dataRow.SetValue(index, value);

			changed = true;
			
		}
		
		/// <summary>
		/// Returns *true* if the data row has been changed.
		/// </summary>
		public bool Changed
		{
			get {return changed;}
		}
		
		/// <summary>
		/// Returns *true* if the data row contains the latest data.
		/// </summary>
		public bool Updated
		{
			get {return dataRow.Updated;}
		}
		#endregion

		#region internal/private members
		internal bool IsNew
		{
			set {isNew = value;}
			get {return isNew;}
		}

		internal int RecordNo
		{
			get {return dataRow.RecordNo;}
		}
		#endregion

  }
}
