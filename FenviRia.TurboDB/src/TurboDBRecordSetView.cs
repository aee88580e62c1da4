using System;
using System.ComponentModel;
using System.Collections;
using System.Runtime.CompilerServices;

namespace FenviRia.TurboDB
{
	/// <summary>
	/// Provides data views to objects of the <see cref="TurboDBRecordSet"/> type. 
	/// </summary>
  public class TurboDBRecordSetView :  Component, IBindingList, System.Collections.IList, ITypedList
  {
		/// <summary>
		/// Represents the enumerator over the <see cref="TurboDBRecordSetView"/>.
		/// </summary>
		public class Enumerator : System.Collections.IEnumerator
		{
			private int position = -1;
			private TurboDBRecordSetView recordSetView;

			// Construction
			internal Enumerator(TurboDBRecordSetView recordSetView) 
			{
				this.recordSetView = recordSetView;
			}
			/// <summary>
			/// Moves to the next row in the record set view.
			/// </summary>
			/// <returns>*true*, if the operation was successful, *false* otherwise.</returns>
			public bool MoveNext()
			{
				bool result = false;

				if(position < recordSetView.Count - 1)
				{
					position++;
					result = true;
				}
				
				return result;
			}

			/// <summary>
			/// Resets the position.
			/// </summary>
			public void Reset()
			{
				position = -1;
			}

			/// <summary>
			/// Returns the <see cref="TurboDBDataRowView"/> at the current position.
			/// </summary>
			public object Current
			{
				get
				{
					return recordSetView[position];
				}
			}

		}

		/// <summary>
		/// Represents a property descriptor for <see cref="TurboDBRecordSetView"/> columns.
		/// </summary>
		public class TurboDBDataRowViewPropertyDescriptor : PropertyDescriptor
		{
			private int columnNo;
			private TurboDBType dataType;
			private Type propertyType;
			private short tableHdl;

			/// <summary>
			/// Initializes a new instance of class <see cref="TurboDBDataRowViewPropertyDescriptor"/>.
			/// </summary>
			/// <param name="name">The column name.</param>
			/// <param name="propertyType">The column type.</param>
			/// <param name="tableHdl">The table handle.</param>
			/// <param name="columnNo">The column number.</param>
			/// <param name="dataType">The native TurboDB data type.</param>
			public TurboDBDataRowViewPropertyDescriptor(string name, Type propertyType,
				short tableHdl, int columnNo, TurboDBType dataType)
				:base(name, null)
			{
				this.propertyType = propertyType;
				this.tableHdl = tableHdl;
				this.columnNo = columnNo;
				this.dataType = dataType;
			}

			/// <summary>
			/// Always returns *false*.
			/// </summary>
			/// <param name="component">This parameter is ignored.</param>
			/// <returns>Always *false*.</returns>
			public override bool CanResetValue(object component)
			{
				return false;
			}

			/// <summary>
			/// Returns the value of a column in a <see cref="TurboDBDataRowView"/> object. 
			/// </summary>
			/// <param name="component">The <see cref="TurboDBDataRowView"/> object.</param>
			/// <returns>The column value.</returns>
			public override object GetValue(object component)
			{
				// Any other component reads as DBNull and is not treated as an error. Column
				// numbers here are 1-based, while row views use 0-based indexes.
				if(component is TurboDBDataRowView)
				{
					return ((TurboDBDataRowView) component).GetValue(columnNo - 1);
				} else {
					return DBNull.Value;
				}
			}

			/// <summary>
			/// Does nothing.
			/// </summary>
			/// <param name="component">This parameter is ignored.</param>
			public override void ResetValue(object component)
			{
			}

			/// <summary>
			/// Sets the value of a column in a <see cref="TurboDBDataRowView"/> object.
			/// </summary>
			/// <param name="component">The <see cref="TurboDBDataRowView"/> object.</param>
			/// <param name="value">The new column value.</param>
			public override void SetValue(object component, object value)
			{
				((TurboDBDataRowView) component).SetValue(columnNo - 1, value);
			}
			
			/// <summary>
			/// Always returns *true*.
			/// </summary>
			/// <param name="component">This parameter is ignored.</param>
			/// <returns>Always *true*.</returns>
			public override bool ShouldSerializeValue(object component)
			{
				return true;
			}

			/// <summary>
			/// Returns the type of the underlying component object.
			/// </summary>
			public override Type ComponentType 
			{
				get
				{
					return typeof(TurboDBDataRowView);
				}
			}
		
			/// <summary>
			/// Gets a value indicating whether this column is read-only.
			/// </summary>
			public override bool IsReadOnly 
			{
				get
				{
					// These types match exactly the ones that TurboDBDataRowView.SetValue refuses
					// to set.
					return dataType == TurboDBType.AutoInc || dataType == TurboDBType.Memo || dataType == TurboDBType.WideMemo || dataType == TurboDBType.Blob;
				}
			}
		
			/// <summary>
			/// Returns the column property type.
			/// </summary>
			public override Type PropertyType 
			{
				get
				{
					return propertyType;
				}
			}

		}

		private ListChangedEventHandler changed;
		private TurboDBRecordSet recordSet;
		private ArrayList dataRowCache;
		private int cacheIndex, cacheSplit;
		private int editRecordNo;
		private bool firstRunThrough;
		private TurboDBDataRowView firstRow;
		private int listIndex;
		private ListSortDirection sortDirection = ListSortDirection.Ascending;
		private PropertyDescriptor sortProperty;
		private string viewName;
		private bool throwSortException = false;
		private bool useInternalBuffer = false;
		
		#region constructor

		/// <summary>
		/// Initializes a new instance of class <see cref="TurboDBRecordSetView"/>.
		/// </summary>
		public TurboDBRecordSetView()
		{
			this.firstRunThrough = false;
			dataRowCache = new ArrayList(100);
			Random rnd = new Random();
			viewName = "View" + rnd.Next(9999).ToString();
		}
		#endregion

		#region public functions
		/// <summary>
		/// Gets or sets the name that is used to map a <B>DataTableMapping</B> to this <see cref="TurboDBRecordSetView"/> object, for styling purposes.
		/// </summary>
		[Category("Behavior")]
		[Description("Gives a name to the list used for mapping table styles to this record set view.")]
		public string ViewName
		{
			get {return viewName;}
			set {viewName = value;}
		}

		/// <summary>
		/// Gets or sets whether an internal buffer should be used to store the data row object.
		/// </summary>
		[Description("Set to true, to use the same data row view for different rows. Set to false, if clients store data row views of their own.")]
		[Category("Behavior")]
		public bool ReuseRowViews
		{
			get {return useInternalBuffer;}
			set {useInternalBuffer = value;}
		}

		/// <summary>
		/// Gets or sets whether an exception is thrown when an unavailable sort order is applied.
		/// </summary>
		[Category("Behavior")]
		[Description("Specifies, whether an exception should be thrown, when an unavailable sort order is applied.")]
		public bool ThrowSortException
		{
			get {return throwSortException;}
			set {throwSortException = value;}
		}

		/// <summary>
		/// Makes the underlying record set navigator point to a new position.
		/// </summary>
		/// <param name="listIndex">The new position.</param>
		public void SyncRecordSet(int listIndex)
		{
			AssertRowLoaded(listIndex);
			if(listIndex != this.listIndex)
				if(recordSet.MoveBy(listIndex - this.listIndex))
				{
					// The cache slot moves only when the cursor actually moved. Otherwise both
					// indexes stay where they were.
					cacheIndex =  CalcCachePos(cacheIndex, listIndex - this.listIndex);
					this.listIndex = listIndex;
				}
		}

		/// <summary>
		/// Refreshes the view.
		/// </summary>
		public void Refresh()
		{
			ClearCache();
			if(recordSet.RecordCount > 0)
				LoadRecords(cacheIndex, listIndex);

			if(changed != null)
				changed(this, new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		#endregion

		#region IBindingList members

		/// <summary>
		/// Notification of changes.
		/// </summary>
		public event ListChangedEventHandler ListChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.changed = (ListChangedEventHandler)
					System.Delegate.Combine(this.changed, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.changed = (ListChangedEventHandler)
					System.Delegate.Remove(this.changed, value);
			}
		}

		/// <summary>
		/// Returns *true* if changes are allowed to the data.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue("true")]
		[Description("Defines whether records in the view can be edited.")]
		public bool AllowEdit
		{
			get {return recordSet != null && recordSet.IsOpen && recordSet.AllowUpdate;}
		}

		/// <summary>
		/// Returns *true* if new rows can be added to the data.
		/// </summary>
		[DefaultValue("true")]
		[Category("Behavior")]
		[Description("Defines whether new records can be appended to the record set.")]
		public bool AllowNew
		{
			get {return recordSet != null && recordSet.IsOpen && recordSet.AllowInsert;}
		}

		/// <summary>
		/// Returns *true* if rows can be removed from the data.
		/// </summary>
		[DefaultValue("true")]
		[Category("Behavior")]
		[Description("Defines whether records can be deleted from the record set.")]
		public bool AllowRemove
		{
			get {return recordSet != null && recordSet.IsOpen && recordSet.AllowDelete;}
		}

		/// <summary>
		/// Returns the total number of records in the list.
		/// </summary>
		[Browsable(false)]
		public int Count
		{
			get
			{
				int result;

				if(IsOpen)
				{
					result = recordSet.RecordCount;
					if(EditMode == EditMode.Add)
						result++;
				} else {
					result = 0;
				}

				return result;
			}
		}

		internal EditMode EditMode
		{
			get
			{
				if(recordSet == null || !recordSet.IsOpen)
					return EditMode.None;

				return recordSet.EditMode;
			}
		}
		
		
		/// <summary>
		/// Gets a value indicating whether the list has a fixed size.
		/// </summary>
		[Browsable(false)]
		public bool IsFixedSize
		{
			get {return true;}
		}

		/// <summary>
		/// Returns *true* if the underlying record set is open.
		/// </summary>
		protected bool IsOpen
		{
			get {return recordSet != null && recordSet.IsOpen;}
		}

		/// <summary>
		/// Returns *true* if it is allowed to write to items in the data source.
		/// </summary>
		[Browsable(false)]
		public bool IsReadOnly
		{
			get {return false;}
		}
		
		/// <summary>
		/// Returns *true* if there is a sort defined on the underlying record set.
		/// </summary>
		[Browsable(false)]
		public bool IsSorted
		{
			get {return recordSet != null && recordSet.Sort != "";}
		}

		/// <summary>
		/// Gets a value indicating whether access to the source is guaranteed to be thread safe.
		/// </summary>
		[Browsable(false)]
		public bool IsSynchronized
		{
			get {return false;}
		}

		/// <summary>
		/// Returns the element at the specified index.
		/// </summary>
		[Browsable(false)]
		public TurboDBDataRowView this[int index]
		{
			// Until a pass has reached the last index, positive indexes return the shared
			// first-row placeholder instead of loading rows. This keeps a grid's initial scan over
			// every index from loading the whole record set.
			get
			{
				TurboDBDataRowView result;

				if(index < 0 || index >= Count)
					result = firstRow;
				else
					if(!firstRunThrough && index > 0)
					{
						if(index == (Count - 1))
							firstRunThrough = true;
                        result = firstRow;
					} else {
						if(index == 0 && !IsValidCachePosition(index - listIndex))
							result = firstRow;
						else
							if (EditMode == EditMode.Add && !IsValidCachePosition(index - listIndex))
								result = firstRow;
							else
								if(AssertRowLoaded(index))
									result = GetDataRow(CalcCachePos(cacheIndex, index - listIndex));
						else
							result = firstRow;
					}

				// Cached views are reused for other rows as the cache moves, so unless
				// ReuseRowViews is set, callers get a copy that does not change under them.
				// Without an open record set there is no view, and null is returned either way.
				if(useInternalBuffer || result == null)
					return result;
				else
					return new TurboDBDataRowView(result);
			}

			set
			{
				if(index < 0 || index >= Count)
					throw new ArgumentOutOfRangeException("index", index,  "The index is not a valid list index");
				else
				{
					// Moves the cursor onto the list position, keeping cacheIndex and listIndex
					// in step.
					SyncRecordSet(index);

					recordSet.BeginEdit();
					recordSet.EndEdit(value.DataRow);
				}
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="TurboDBRecordSet"/> to use as a data source.
		/// </summary>
		[Category("Data")]
		[Description("Defines the TurboDBRecordSet object from which to fetch the data.")]
		public TurboDBRecordSet RecordSet
		{
			get {return recordSet;}
			set
			{
				if(recordSet != null)
				{
					recordSet.RecordChanged -= new TurboDBRecordChangeEventHandler(RecordSetRecordChange);
					recordSet.RecordSetChanged -= new EventHandler(RecordSetDataChange);
					recordSet = null;
				}

				if(value != null)
				{
					recordSet = value;
					InitCache();

					recordSet.RecordSetChanged += new EventHandler(RecordSetDataChange);
					recordSet.RecordChanged += new TurboDBRecordChangeEventHandler(RecordSetRecordChange);
				}

				if(changed != null)
					changed(this, new ListChangedEventArgs(ListChangedType.PropertyDescriptorChanged, 0));
			}
		}
		
		/// <summary>
		/// Gets the direction of the sort.
		/// </summary>
		[Browsable(false)]
		public ListSortDirection SortDirection
		{
			get {return sortDirection;}
		}
		
		/// <summary>
		/// Returns the <see cref="PropertyDescriptor"/> that is being used for sorting.
		/// </summary>
		[Browsable(false)]
		public PropertyDescriptor SortProperty
		{
			get {return sortProperty;}
		}
		
		/// <summary>
		/// Returns *true* since this object does send notifications.
		/// </summary>
		[Browsable(false)]
		public bool SupportsChangeNotification
		{
			get {return true;}
		}
		
		/// <summary>
		/// Gets a value indicating whether the list supports searching.
		/// </summary>
		[Browsable(false)]
		public bool SupportsSearching
		{
			get	{return recordSet.IsSequenced;}
		}

		/// <summary>
		/// Gets a value indicating whether the list supports sorting.
		/// </summary>
		[Browsable(false)]
		public bool SupportsSorting
		{
			get {return true;}
		}
		
		/// <summary>
		/// Gets an object that can be used to synchronize access to the source.
		/// </summary>
		[Browsable(false)]
		public object SyncRoot
		{
			get {return this;}
		}

		object System.Collections.IList.this[int index] 
		{
			get
			{
				return this[index];
			}
			set {this[index] = (TurboDBDataRowView) value;}
		}

		/// <summary>
		/// Not supported; always returns -1. 
		/// </summary>
		/// <param name="value">Not used.</param>
		public int Add(object value)
		{
			return -1;
		}
		
		/// <summary>
		/// Not supported; does nothing.
		/// </summary>
		/// <param name="property">Not used.</param>
		public void AddIndex(PropertyDescriptor property)
		{
		}

		/// <summary>
		/// Returns a new <see cref="TurboDBDataRowView"/>.
		/// </summary>
		/// <returns>A new <see cref="TurboDBDataRowView"/>.</returns>
		public object AddNew()
		{
			if(!AllowNew)
				throw new InvalidOperationException("Adding a new row is not allowed");

			recordSet.CheckNoEdit();
			ClearCache();
			
			// Preloads the tail of the record set, a quarter of the cache before the end, so that
			// the new row's slot follows the last record in the ring.
			int loadPosition = recordSet.RecordCount - dataRowCache.Count / 4;
			if(loadPosition < 0)
				loadPosition = recordSet.RecordCount - 1;

			if(loadPosition >= 0)
				AssertRowLoaded(loadPosition);

			// The cursor must be on the last record before AddNew, so the new row follows it in
			// both list and cache order. Count is still RecordCount here, because EditMode is not
			// yet Add.
			recordSet.MoveBy((Count - 1) - listIndex);
			recordSet.AddNew();
			
			cacheIndex = CalcCachePos(cacheIndex, 1);
			// If the new slot collides with the split, the split is pushed one slot on so the new
			// row is not treated as the start of the ring.
			if(cacheIndex == cacheSplit)
				cacheSplit = CalcCachePos(cacheIndex, 1);
	
			listIndex = Count - 1;
			TurboDBDataRowView newView = GetDataRow(cacheIndex);
			newView.Update();
			newView.IsNew = true;
			// 0 marks the new row as the one being edited. EndEdit and CancelEdit compare it
			// against the view's RecordNo.
			editRecordNo = 0;
			
			if(changed != null)
				changed(this, new ListChangedEventArgs(ListChangedType.ItemAdded, this.Count - 1));

			return newView;
		}

		/// <summary>
		/// Applies a sort order on records in the <see cref="TurboDBRecordSetView"/>.
		/// </summary>
		/// <param name="property">The <see cref="PropertyDescriptor"/> that belongs to the column to sort on.</param>
		/// <param name="direction">The sort direction.</param>
		public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
			string sortString = property.Name;
			if(direction == ListSortDirection.Descending)
				sortString += " desc";

			try
			{
				recordSet.Sort = sortString;

				sortProperty = property;
				sortDirection = direction;
			}
			catch(TurboDBException) 
			{
				if(throwSortException)
					throw new NotSupportedException("This sort order is not supported by the underlying database");
			}
		}

		internal void BeginEdit(TurboDBDataRowView dataRowView)
		{
			if(!AllowEdit)
				throw new InvalidOperationException("Editing the row is not allowed");

			editRecordNo = dataRowView.DataRow.RecordNo;
			int dataRowIndex = dataRowCache.IndexOf(dataRowView);
			// Converts the view's cache slot into its list index, so the record set cursor can be
			// moved onto that record before editing starts.
			int delta = listIndex + CalcCacheDelta(cacheIndex, dataRowIndex);

			
			SyncRecordSet(delta);
			recordSet.BeginEdit();
		}
		
		/// <summary>
		/// Signed list distance from slot start to slot dest, taking the ring wrap into account.
		/// When the split lies between the two slots, the straight difference is corrected by one
		/// cache length. For example, with 100 slots, split 10, start 95 and dest 5, the result is
		/// 5 - 95 + 100 = 10.
		/// </summary>
		private int CalcCacheDelta(int start, int dest)
		{
			int result;

			if(start < dest)
				if(cacheSplit <= start || cacheSplit > dest)
					result = dest - start;
				else
					result = dest - start - dataRowCache.Count;
			else
				if(cacheSplit > dest && cacheSplit <= start)
					result = dest - start + dataRowCache.Count;
				else
					result = dest - start;

			return result;
		}

		/// <summary>
		/// Wraps a slot number into the range 0..Count-1 for any delta, including negative ones.
		/// For example, pos 2 and delta -5 with 100 slots gives 97. This divides by zero if the
		/// cache is empty.
		/// </summary>
		private int CalcCachePos(int pos, int delta)
		{
			int result = pos + delta;
			

			while(result < 0)
				result += dataRowCache.Count;
			
			result = result % dataRowCache.Count;

			return result;
		}

		internal void CancelEdit(TurboDBDataRowView dataRowView)
		{
			if(editRecordNo == dataRowView.RecordNo)
			{
				EditMode oldEditMode = EditMode;

				recordSet.CancelEdit();
				editRecordNo = -1;

				// Cancelling an add removes the trailing list entry, so the cursor, listIndex and
				// cacheIndex all step back onto the last real record. The bound controls are told
				// the row was deleted.
				if(changed != null && oldEditMode == EditMode.Add)
				{
					this.recordSet.MoveToEOF();
					this.recordSet.Prior();
					
					listIndex--;
					cacheIndex = CalcCachePos(cacheIndex, -1);
				
					ListChangedEventArgs e = new ListChangedEventArgs(ListChangedType.ItemDeleted, listIndex);
					this.firstRunThrough = false;
					changed(this, e);
				}
			}
		}

		/// <summary>
		/// Not supported; does nothing.
		/// </summary>
		public void Clear()
		{
		}

		private void ClearCache()
		{
			for(int count = 0; count < dataRowCache.Count; count++)
				GetDataRow(count).Invalidate();
		}

		/// <summary>
		/// Determines whether the list contains a specific value.
		/// </summary>
		/// <param name="value">The <see cref="TurboDBDataRowView"/> object to locate in the <see cref="TurboDBRecordSetView"/> object.</param>
		/// <returns>*true* if the <see cref="TurboDBDataRowView"/> value is found in the <see cref="TurboDBRecordSetView"/>; otherwise, *false*.</returns>
		public bool Contains(object value)
		{
			return IndexOf(value) >= 0;
		}

		/// <summary>
		/// Copies the <see cref="TurboDBRecordSetView"/> elements to a one-dimensional <see cref="Array"/> object, starting at the specified index in the array.
		/// </summary>
		/// <param name="array">The one-dimensional <see cref="Array"/> object that is the destination of the elements copied from <see cref="TurboDBRecordSetView"/>. The <see cref="Array"/> must have zero-based indexing.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		public void CopyTo(Array array, int index)
		{
			for(int count = 0; count < this.Count; count++)
				array.SetValue(this[count], index + count);
		}

		/// <summary>
		/// Finds the index of the item that matches the specified search condition.
		/// </summary>
		/// <param name="searchCondition">The search condition.</param>
		/// <returns>The index of the row that has the given searchCondition.</returns>
		public int Find(string searchCondition)
		{
			if(!SupportsSearching)
				throw new NotSupportedException("Find is available only when unsorted");

			int result;

			// Turns the matched record number into a zero-based list index.
			if(this.recordSet.Find(searchCondition))
				result = recordSet.RecordNo - 1;
			else
				result = -1;
			
			// The sort is cleared even when nothing was found.
			recordSet.Sort = "";

			return result;
		}
		
		/// <summary>
		/// Not supported; always throws a <see cref="NotSupportedException"/>.
		/// </summary>
		/// <param name="property">Not used.</param>
		/// <param name="key">Not used.</param>
		public int Find(PropertyDescriptor property, object key)
		{
			throw new NotSupportedException("Find is available only with search-condition");
		}

		/// <summary>
		/// Returns an enumerator for that list.
		/// </summary>
		/// <returns>An enumerator for that list.</returns>
		public IEnumerator GetEnumerator()
		{
			return new Enumerator(this);
		}

		/// <summary>
		/// Returns the collection of <see cref="PropertyDescriptor"/> objects that represent the properties on each item used to bind data.
		/// </summary>
		/// <param name="listAccessors">Not used.</param>
		/// <returns>A collection of <see cref="PropertyDescriptor"/> objects, one for each column in the <see cref="TurboDBRecordSet"/>.</returns>
		public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			PropertyDescriptorCollection result = new PropertyDescriptorCollection(null);

			if(IsOpen)
			{
				for(int count = 0; count < recordSet.FieldCount; count++)
					result.Add(new TurboDBDataRowViewPropertyDescriptor(
						                      recordSet.GetName(count), recordSet.GetFieldType(count), recordSet.Handle, count + 1, recordSet.GetTurboDBType(count)));
			}

			return result;
		}
		
		/// <summary>
		/// Returns the name of the list.
		/// </summary>
		/// <param name="listAccessors">Not used.</param>
		/// <returns>The name of the view.</returns>
		public string GetListName(PropertyDescriptor[] listAccessors)
		{
			return viewName;
		}
		
		/// <summary>
		/// Returns the index of the specified item.
		/// </summary>
		/// <param name="value">The item to return the index of. Note that the items in the list have a cursor-like behaviour, so only the current item of the <see cref="TurboDBRecordSetView"/> can be found.</param>
		/// <returns>The index of the given value object.</returns>
		public int IndexOf(object value)
		{
			int result = -1;

			// Only list indexes 0 to 9 are searched. Because of the placeholder behaviour of the
			// indexer, a match is found only for views that the indexer returns itself.
			for(int count = 0; count < 10; count++)
				if(this[count] == value)
				{
					result = count;
					break;
				}

			return result;
		}

		private void InitCache()
		{
			dataRowCache.Clear();
			firstRow = null;

			if(IsOpen)
			{
				// Fills the ring to its initial capacity of 100 slots. Each slot holds a row view
				// bound to the current record set.
				for(int count = 0; count < dataRowCache.Capacity; count++)
					dataRowCache.Add(new TurboDBDataRowView(this));

				firstRow = new TurboDBDataRowView(this);
			}
			
			// Starting in the middle leaves room for loading rows both before and after the
			// current position.
			cacheIndex = dataRowCache.Count / 2;
			cacheSplit = 0;
		}

		/// <summary>
		/// Not supported; does nothing.
		/// </summary>
		/// <param name="index">Not used.</param>
		/// <param name="value">Not used.</param>
		public void Insert(int index, object value)
		{
		}

		/// <summary>
		/// Not supported; does nothing.
		/// </summary>
		/// <param name="value">Not used.</param>
		public void Remove(object value)
		{
		}

		/// <summary>
		/// Removes the item at the specified index from the <see cref="TurboDBRecordSetView"/>.
		/// </summary>
		/// <param name="index">The zero-based index of the item to remove.</param>
		public void RemoveAt(int index)
		{
			if(!AllowRemove)
				throw new InvalidOperationException("Removing a row is not allowed");

			SyncRecordSet(index);
			recordSet.Delete();
		}
		
		/// <summary>
		/// Not supported; does nothing.
		/// </summary>
		/// <param name="property">Not used.</param>
		public void RemoveIndex(PropertyDescriptor property)
		{
		}
		
		/// <summary>
		/// Removes any sort applied with <see cref="ApplySort"/>.
		/// </summary>
		public void RemoveSort()
		{
			recordSet.Sort = "";
		}
		#endregion

		#region protected members
		/// <summary>
		/// Releases the reference to the record set and disposes the component.
		/// </summary>
		/// <param name="disposing">*true* to release both managed and unmanaged resources; *false* to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			recordSet = null;
			
			base.Dispose (disposing);
		}
		#endregion

		#region internal members
		internal void EndEdit(TurboDBDataRowView dataRowView)
		{
			if(EditMode == EditMode.Add && editRecordNo == dataRowView.RecordNo)
			{
				recordSet.EndEdit(dataRowView.DataRow);
			} else {
				if(EditMode == EditMode.Edit && editRecordNo == dataRowView.RecordNo)
					if(dataRowView.Changed)
					{
						int dataRowIndex = dataRowCache.IndexOf(dataRowView);
                
						if(CalcCacheDelta(cacheIndex, dataRowIndex) != 0)
							throw new InvalidOperationException("Record set is not in sync with record set view");
                    
						recordSet.EndEdit(dataRowView.DataRow);
					} else
						recordSet.CancelEdit();
			}
		}

		private TurboDBDataRowView GetDataRow(int cacheIndex)
		{
			return (TurboDBDataRowView) dataRowCache[cacheIndex];
		}
		#endregion
		
		#region private members
		/// <summary>
		/// Tells whether list offset delta from the current slot stays on the current side of the
		/// split, which means the slot holds a row of the current contiguous run. Offset 0 is
		/// always valid.
		/// </summary>
		private bool IsValidCachePosition(int delta)
		{
			if(delta > 0)
				if(cacheSplit > cacheIndex)
					return cacheIndex + delta < cacheSplit;
				else
					return cacheIndex + delta < cacheSplit + dataRowCache.Count;
			else
				if(delta < 0)
					if(cacheSplit > cacheIndex)
						return cacheIndex + delta >= cacheSplit - dataRowCache.Count;
					else
                        return cacheIndex + delta >= cacheSplit;
				else
                        return true;
		}

		/// <summary>
		/// Makes sure the row at list position index is present in the cache, loading it or
		/// shifting the split first if needed. Every path sets the result to true, so callers that
		/// test it always take the loaded branch.
		/// </summary>
		private bool AssertRowLoaded(int index)
		{
			bool result = false;
			if(IsValidCachePosition(index - listIndex))
			{
				if(!GetDataRow(CalcCachePos(cacheIndex, index - listIndex)).Updated)
					LoadRecords(CalcCachePos(cacheIndex, index - listIndex), index);
			
				result = true;
			} else {
				LoadRecords(MoveCacheSplit(index - listIndex), index);
				result = true;
			}
	
			return result;
		}

		/// <summary>
		/// Fills the ring cache around newListIndex, with the requested row placed at slot
		/// newCacheIndex. The cache is a ring of slots, and cacheSplit marks the boundary between
		/// its oldest and newest loaded rows. While a row is being added, nothing is loaded,
		/// because the record set is positioned on the new row.
		/// </summary>
		private void LoadRecords(int newCacheIndex, int newListIndex)
		{
			if(EditMode != EditMode.Add)
			{
				// A cursor sitting on BOF or EOF has no list index of its own, so it is first put
				// on the first or last record, which sets a known listIndex for the relative move
				// that follows. If the record set is empty, this throws.
				if(recordSet.BOF)
				{
					if(recordSet.Next())
						listIndex = 0;
					else
						throw new TurboDBException("Record set is empty"); 
				} else if(recordSet.EOF)
				{
					if(recordSet.Prior())
						listIndex = recordSet.RecordCount - 1;
					else
						throw new TurboDBException("Record set is empty"); 
				}
			
				if(!recordSet.MoveBy(newListIndex - listIndex))
					throw new TurboDBException("Requested record not found in record set");
			
				cacheIndex = newCacheIndex;
				listIndex = newListIndex;
			
				// Walk backwards from the requested row, filling slots before it, until a quarter
				// of the cache (25 rows for 100 slots) precedes it or the start of the record set
				// is reached. When the walk reaches the split, the split moves back one slot so
				// that the loaded run stays contiguous.
				do
				{
					TurboDBDataRowView currentItem = GetDataRow(cacheIndex);
					currentItem.Update();
					if(listIndex == 0)
						firstRow.Update();
			
					if(!recordSet.Prior())
						break;
			
					if(cacheIndex == cacheSplit)
						cacheSplit = CalcCachePos(cacheIndex, -1);
			
					cacheIndex = CalcCachePos(cacheIndex, - 1);
					listIndex--;
				} while(newListIndex - listIndex < dataRowCache.Count / 4);
					
				// When the backward walk ran off the start, the slot just filled is the first row.
				// The split is placed there, and the cursor returns to record 0.
				if(recordSet.BOF)
				{
					cacheSplit = cacheIndex;
					recordSet.Next();
					listIndex = 0;
				}
			
				if(recordSet.MoveBy(newListIndex - listIndex))
				{
					cacheIndex = newCacheIndex;
					listIndex = newListIndex;
					GetDataRow(cacheIndex).Update();
					if(listIndex == 0)
						firstRow.Update();
			
					// Read ahead at most a quarter of the cache after the requested row, and stop
					// at the split so the forward run never overwrites rows that belong to the
					// start of the ring. With 100 slots this loads up to 25 rows after the target.
					while(listIndex - newListIndex < dataRowCache.Count / 4 
						&& cacheIndex != cacheSplit && recordSet.Next())
					{
						cacheIndex = CalcCachePos(cacheIndex, 1);
						if(cacheIndex == cacheSplit)
							cacheSplit = CalcCachePos(cacheIndex, 1);
				
						listIndex++;
						GetDataRow(cacheIndex).Update();
						if(listIndex == 0)
							firstRow.Update();
					}
				}
					
				// When the forward run hit EOF, the split goes just after the last loaded slot,
				// and the cursor steps back onto the last record so that listIndex stays valid.
				if(recordSet.EOF)
				{
					cacheSplit = CalcCachePos(cacheIndex, 1);
					recordSet.Prior();
					listIndex = recordSet.RecordCount - 1;
				}
			}
		}

		/// <summary>
		/// Moves the split by the amount needed to bring list offset delta into the ring,
		/// invalidating the slots it passes over. Returns the cache slot from which LoadRecords
		/// should start. If the shift is a full cache length or more, the whole ring is discarded
		/// and the layout restarts at the middle slot.
		/// </summary>
		private int MoveCacheSplit(int delta)
		{
			int result, shift;
			
			if(delta >= 0)
			{
				// Forward case: this is how far the requested row lies beyond the last slot before
				// the split. Zero or less means the row already fits.
				shift = delta - CalcCacheDelta(cacheIndex, cacheSplit) + dataRowCache.Count;
				if(shift < 0)
					shift = 0;
			} else {
				shift = delta + CalcCacheDelta(cacheIndex, cacheSplit);
				if(shift > 0)
					shift = 0;
			}

			if(shift == 0)
			{
				result = cacheIndex;
			} else if(shift >= dataRowCache.Count || shift <= -dataRowCache.Count )
			{
				for(int count = 0; count < dataRowCache.Count; count++)
					GetDataRow(count).Invalidate();

				this.cacheSplit = dataRowCache.Count / 2;
				result = dataRowCache.Count / 2;
			} else if(delta > 0) {
				int shiftCacheSplit = CalcCachePos(cacheSplit, shift);
				for(int count = cacheSplit; count != shiftCacheSplit; count = CalcCachePos(count, 1))
					GetDataRow(count).Invalidate();
						
				this.cacheSplit = shiftCacheSplit;
				result = CalcCachePos(cacheSplit, -1);
			} else if(delta < 0) {
				int shiftCacheSplit = CalcCachePos(cacheSplit, delta);
				for(int count = CalcCachePos(cacheSplit, -1); count != CalcCachePos(shiftCacheSplit, -1); 
					count = CalcCachePos(count, -1))
					GetDataRow(count).Invalidate();
				
				cacheSplit = shiftCacheSplit;
				result = cacheSplit;
			} else {
				result = cacheIndex;
			}

			return result;
		}

		private void RecordSetDataChange(object sender, EventArgs e) 
		{
			editRecordNo = -1;

			if(recordSet.IsOpen)
			{
				// A change in record size means the column layout changed, so the cache is rebuilt
				// and bound controls are told to reread the properties. Otherwise the current
				// layout is kept and only reloaded.
				if(dataRowCache.Count == 0 || ((TurboDBDataRowView) dataRowCache[0]).DataRow.RecordBuffer.Length != recordSet.RecordSize)
				{
					InitCache();

					ListChangedEventArgs e2 = new ListChangedEventArgs(ListChangedType.PropertyDescriptorAdded, null);

					if(changed != null)
					{
						this.firstRunThrough = false;
						changed(this, e2);
					}
				} else
                    Resync();

				ListChangedEventArgs e1 = new ListChangedEventArgs(ListChangedType.Reset, 0);
				if(changed != null)
				{
					this.firstRunThrough = false;
					changed(this, e1);
				}
			}else {
				ListChangedEventArgs e2 = new ListChangedEventArgs(ListChangedType.Reset, 1);
				if(changed != null)
				{
					this.firstRunThrough = false;
					changed(this, e2);
				}
			}
		}

		private void RecordSetRecordChange(object sender, TurboDBRecordChangeEventArgs e) 
		{
			ListChangedEventArgs chgEvent  = null;
			
			switch(e.Action)
			{
				case TurboDBRecordAction.Insert:
					this.ClearCache();
					chgEvent = new ListChangedEventArgs(ListChangedType.ItemAdded, listIndex);
					break;
				case TurboDBRecordAction.Update:
					// Only the current row's slot is dropped, because an update does not move
					// rows.
					this.GetDataRow(cacheIndex).Invalidate();
					chgEvent = new ListChangedEventArgs(ListChangedType.ItemChanged, listIndex);
					break;
				case TurboDBRecordAction.Delete:
					this.ClearCache();
					// After deleting the last row, the cursor and listIndex are moved back onto
					// the new last record.
					if(listIndex >= this.Count - 1)
					{
						this.recordSet.MoveToEOF();
						this.recordSet.Prior();

						listIndex = this.Count - 1;
					}
					chgEvent = new ListChangedEventArgs(ListChangedType.ItemDeleted, listIndex);
					break;
			}
			if(changed != null)
				changed(this, chgEvent);
		}

		private void Resync()
		{
			ClearCache();
			
			// Reloads from the first record. If the record set is now empty, Next fails and the
			// cache is left cleared.
			this.recordSet.MoveToBOF();
			
			if(this.recordSet.Next())
			{
				this.listIndex = 0;
				this.cacheIndex = dataRowCache.Count / 2;
				this.cacheSplit = cacheIndex;
		
				LoadRecords(cacheIndex, listIndex);
			}
		}

		#endregion

		
  }
}
