/*
 * Holds the ordered columns of a peak table for one PeakList usage. It reports every insert,
 * removal, clear and column edit through a ListChanged event that satisfies the DevExpress
 * IXtraListNotify contract. When an insert completes, the list becomes the column's OwnerList, so
 * a later ReadOnly change on that column also comes out of this list's event. CopyFrom builds
 * fresh columns that belong to this list. Serialize writes the usage, a count and then each column
 * in order. DeSerialize reads that stream back into new columns.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Runtime.Serialization;

using DevExpress.Data;

namespace ProTitration
{
	//===========================
	// 顯示波峰的列的列表
	//===========================
	[Serializable] public class DisplayedPeakColumnList : CC_CollectionBase, IXtraListNotify
	{
        // 用途
        public PeakList.enum_Usage                  usage                                = PeakList.enum_Usage.Generic;

        #region ListChanged event
        /// <summary>
        /// Backing delegate for ListChanged. OnRecordChanged invokes it only when at least one
        /// handler is attached.
        /// </summary>
        private ListChangedEventHandler             _XtraListChanged;
        public  event ListChangedEventHandler ListChanged
        {
            add    { this._XtraListChanged += value; }
            remove { this._XtraListChanged -= value; }
        }
        #endregion ListChanged event

        /// <summary>
        /// withHeaderColumns is accepted but not read here. Only usage is stored, and the list
        /// starts empty.
        /// </summary>
        public DisplayedPeakColumnList(object parent, PeakList.enum_Usage usage, bool withHeaderColumns)
			: base (parent)
		{
            this.usage  = usage;
        }

        //=================================
        // 複製一份 DisplayedPeakColumnList
        //=================================
        public void CopyFrom(DisplayedPeakColumnList displayedPeakColumnList)
        {
            // Usage is copied first. The existing columns are then cleared, which raises a Reset
            // event.
            this.usage                                               = displayedPeakColumnList.usage;

            this.Clear();

            // 執行屬性型態的內容複製
		    for (int i=0; i<displayedPeakColumnList.Count; i++)
            {
                // Each copy is a new column whose parent is this list, so IndexInList on the copy
                // refers to this list and not the source. The source columns are not shared.
                DisplayedPeakColumn displayedPeakColumn = new DisplayedPeakColumn(this);
                displayedPeakColumn.CopyFrom(displayedPeakColumnList[i]);
                this.Add(displayedPeakColumn);
            }
        }

        //======================
        // 將本物件寫入到檔案中
        //======================
        public new void  Serialize(System.IO.Stream stream, System.Runtime.Serialization.IFormatter formatter)
        {
            // Stream layout: base data, then usage, then the column count, then each column's own
            // block in list order. DeSerialize relies on the count to know how many column blocks
            // follow.
            base.Serialize(stream, formatter);

            formatter.Serialize(stream, this.usage);

		    // The count must come before the columns so the reader can size its loop.
		    formatter.Serialize(stream, this.Count);                                                                        // 物件個數
		    for (int i=0; i<this.Count; i++)                    this[i]   .Serialize(stream, formatter);                    // 將物件寫入到檔案
        }

        //============================
        // 從檔案中，讀出來放到本物件
        //============================
        public new bool  DeSerialize(System.IO.Stream stream, System.Runtime.Serialization.IFormatter formatter)
        {
            // Reads in the same order that Serialize writes. Because the method is declared with
            // new, only calls made through a DisplayedPeakColumnList reference reach it.
            base.DeSerialize(stream, formatter);

            this.usage                                      = (PeakList.enum_Usage) formatter.Deserialize(stream);

		    // 回復欄位列表
		    this.Clear();
            // The count is read once, in the loop initializer. A count of 0 leaves the list empty.
            for (int i=0, count=(int) formatter.Deserialize(stream); i<count; i++)
            {
		        // The empty column is added before its data is read, so this[i] refers to it. The
		        // ItemAdded event for it fires while it still holds the constructor defaults.
		        this.Add(new DisplayedPeakColumn(this));
                this[i]                         .DeSerialize(stream, formatter);
            }

		    // After loading, the list counts as unmodified, even though the Clear and Add calls
		    // above set the flag.
		    this.MemberModified                             = false;

		    return true;
        }

        //===============================================
	    // 攔截 "插入(Insert)" 和 "增加(Add)" 功能的作用
        //===============================================
        protected override void OnInsertComplete(int index, Object value)
        {
            // Only DisplayedPeakColumn values receive the back-reference. Other objects are still
            // announced but get no owner.
            base.OnInsertComplete(index, value);

            DisplayedPeakColumn displayedPeakColumn = value as DisplayedPeakColumn;                                         // 將值型態的物件，從 "Object" 轉換成 特定的實例型態
            if (displayedPeakColumn != null)
                displayedPeakColumn.OwnerList = this;

            // Reports ItemAdded at the insert index. For an Add this is the last position, for
            // example 3 when the list held three columns.
            OnRecordChanged(new System.ComponentModel.ListChangedEventArgs(ListChangedType.ItemAdded,   index));            // ListChangedType.ItemAdded   = 1

            this.MemberModified                 = true;
        }

        //============================================
        // 攔截 "移除(Remove)" 和 "清除(Clear)" 功能的作用
        //============================================
        protected override void OnRemoveComplete(int index, Object value)
        {
            // Removal raises ItemDeleted at the old index. The removed column's OwnerList is not
            // cleared here.
            base.OnRemoveComplete(index, value);

            OnRecordChanged(new System.ComponentModel.ListChangedEventArgs(ListChangedType.ItemDeleted, index));           // ListChangedType.ItemDeleted = 2

            this.MemberModified             = true;
        }
        protected override void OnClearComplete()
        {
            base.OnClearComplete();

            // Clear sends Reset with index -1, because no single row applies. MemberModified is
            // set by the public Clear wrapper, not here.
            OnRecordChanged(new System.ComponentModel.ListChangedEventArgs(ListChangedType.Reset, -1));                    // ListChangedType.Reset       = 0
        }

        //==============================
        // 傳出事件，以便讓父母物件接收
        //==============================
        internal protected void OnRecordChanged(System.ComponentModel.ListChangedEventArgs e)
        {
            // Sender is the list itself. With no subscribers the event is simply skipped.
            if (this._XtraListChanged != null)
                this._XtraListChanged(this, e);
        }

        #region Methods..
        //===========================
        // 將一個欄位，增加到列表中
        //===========================
		public int  Add(DisplayedPeakColumn displayedPeakColumn)
		{
            // The flag is set before the insert. Returns the new item's index from the underlying
            // list.
            this.MemberModified     = true;
			return base.List.Add(displayedPeakColumn);
		}

        //=========================
        // 檢查列表中，是否有某元件
        //=========================
		public bool Contains(DisplayedPeakColumn displayedPeakColumn)
		{
			return base.List.Contains(displayedPeakColumn);
		}
        /// <summary>
        /// Linear, case-sensitive search on propertyName. Returns true at the first match, so
        /// duplicates do not change the answer.
        /// </summary>
        public bool Contains(string propertyName)
		{
            for (int i=0; i<this.Count; i++)
			    if (this[i].propertyName == propertyName)
                    return true;
            return false;
		}

        //=======================
        // 從列表中，移除某欄位
        //=======================
		public void Remove(DisplayedPeakColumn displayedPeakColumn)
		{
			// Removing a column that is not in the list still sets MemberModified.
			base.List.Remove(displayedPeakColumn);

		    this.MemberModified             = true;
		}
        //=======================
        // 清除列表
        //=======================
		public void Clear()
		{
			base.List.Clear();

		    this.MemberModified             = true;
		}

		public void Insert(int index, DisplayedPeakColumn displayedPeakColumn)
		{
			base.List.Insert(index, displayedPeakColumn);

		    this.MemberModified             = true;
		}

		/// <summary>
		/// Takes any object. Returns -1 when the value is not present.
		/// </summary>
		public int IndexOf(object value)
		{
			return(base.List.IndexOf(value));
		}

		//===================================
		// 索引子 (以列表元件當作索引的根據)
		//===================================
		public DisplayedPeakColumn this[int index]
		{
			get
			{
				return (DisplayedPeakColumn)base.List[index];
			}
			// Replacing an entry does not go through OnInsertComplete, so this class does not
			// assign OwnerList to the new column here.
			set
			{
			    base.List[index] = value;
			}
		}

        //===================================
        // 索引子 (以列表元件當作索引的根據)
        //===================================
        public DisplayedPeakColumn this[string propertyName]
        {
            // Returns the first column with that exact propertyName, or null when none matches.
            // Later duplicates are unreachable through this indexer.
            get
            {
                for (int i=0; i<this.Count; i++)
                    if (this[i].propertyName == propertyName)
                        return this[i];
                return null;
            }
        }

        //==================
        // 找出下個欄位
        //==================
        public DisplayedPeakColumn NextDisplayedPeakColumn(DisplayedPeakColumn displayedPeakColumn)
        {
            int Index = this.IndexOf(displayedPeakColumn);
            // Null when the column is absent (index -1) or already last. With three columns, the
            // column at index 2 gives null.
            if (Index >= 0  &&  (Index + 1) < this.Count)
                return this[Index + 1];
		    return null;
        }

        //==================
        // 找出上個欄位
        //==================
        public DisplayedPeakColumn PreviousDisplayedPeakColumn(DisplayedPeakColumn displayedPeakColumn)
        {
            int Index = this.IndexOf(displayedPeakColumn);
		    // An absent column gives index -1, and then -2 fails the test, so the result is null,
		    // the same as for the first column at index 0.
		    if ((Index - 1) >= 0)
                return this[Index - 1];
		    return null;
        }
        #endregion Methods..
	}
}
