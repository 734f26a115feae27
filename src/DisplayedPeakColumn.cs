/*
 * Describes one column of a peak table: which peak property it shows (propertyName), its width,
 * and whether users may edit it. Columns normally live in a DisplayedPeakColumnList. When ReadOnly
 * changes, the column reports an ItemChanged event through the list stored in OwnerList, which
 * that list sets when the column is inserted. The two-argument constructor fills in the width and
 * edit flag from a fixed table keyed by property name. Serialize and DeSerialize write and read
 * the base data and then the three settings in the same order, so the two methods must stay in
 * step.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace ProTitration
{
    //======================
    // 顯示波峰的欄位
    //======================
	[Serializable] public class DisplayedPeakColumn : MBRObj
	{
        // 欄位寬度
        public Int32              width                = -1;

        //---------------------------
        // 顯示波峰的欄位的相關設定值
        //---------------------------
        public String             propertyName         = "Name";
        public Boolean            readOnly             = false;

        #region Properties..
        /// <summary>
        /// Back-reference to the list that holds this column. DisplayedPeakColumnList assigns it
        /// when an insert completes. While it is null, OnRecordChanged raises nothing.
        /// </summary>
        internal DisplayedPeakColumnList OwnerList
        {
            get { return this.ownerList; }
            set { this.ownerList = value; }
        }
        DisplayedPeakColumnList ownerList               = null;

        /// <summary>
        /// Position comes from the base-class parent, cast to DisplayedPeakColumnList, not from
        /// OwnerList. The cast fails if the parent is some other type, and a column missing from
        /// that list gets -1.
        /// </summary>
        public Int32              IndexInList
        {
            get { return ((DisplayedPeakColumnList) parent).IndexOf(this); }
        }

        /// <summary>
        /// The same position counted from 1, so the first column gives 1 and a column not in the
        /// list gives 0.
        /// </summary>
        public Int32              IndexInList_1_Based
        {
            get { return ((DisplayedPeakColumnList) parent).IndexOf(this)+1; }
        }

        public String             PropertyName
        {
            get { return this.propertyName; }
        }

        /// <summary>
        /// Returns the raw propertyName unchanged, the same value as PropertyName.
        /// </summary>
        public String             PropertyName_Through_phraseList
        {
            get { return this.propertyName; }
        }

        public Boolean            ReadOnly
        {
            get { return this.readOnly; } 
            // A real change sets the field, tells the owner list through OnRecordChanged, and
            // marks the object modified, in that order.
            set 
            {
                // Setting the value it already has returns at once, so no change event is raised
                // and MemberModified is left as it was.
                if (this.ReadOnly == value) return; else     this.readOnly     = value;
                this.OnRecordChanged();
                this.MemberModified = true;
            } 
        }
        #endregion Properties..

        #region OnRecordChanged..
        //========================
        // 觸發 "記錄值改變" 的事件
        //========================
        public void OnRecordChanged()
        {
            // Sends ItemChanged with this column's current index in OwnerList, so grid bindings
            // listening to the list can refresh that row.
            if (this.OwnerList != null)
                this.OwnerList.OnRecordChanged(new System.ComponentModel.ListChangedEventArgs(ListChangedType.ItemChanged, this.OwnerList.IndexOf(this)));  // ListChangedType.ItemChanged = 4
        }
        #endregion OnRecordChanged..

        //===========
        // 建構元
        //===========
		public DisplayedPeakColumn(object parent) : base (parent)
		{
		}

        /// <summary>
        /// Unlike the one-argument constructor, this one applies the per-property defaults. The
        /// one-argument form keeps the field initializers: width -1, "Name", and editable.
        /// </summary>
        public DisplayedPeakColumn(object parent, String propertyName) : base (parent)
        {
            this.propertyName               = propertyName;
            this.SetDefaultMemberValues();
        }

        /// <summary>
        /// Chooses width and readOnly by exact, case-sensitive match on propertyName. For example,
        /// "Time" gives width 80 and read-only, "Name" gives 100 and editable, and the 1-based
        /// index column gives 30 and read-only. Description, Color and Colored stay editable. A
        /// name not in the table leaves both fields untouched, so a new column keeps width -1.
        /// </summary>
        public void SetDefaultMemberValues()
        {
            if      (this.propertyName == "IndexInList_Filtered_FromAll_1_Based")
            {
                readOnly                    = true;
                width                       = 30;
            }

            else if (this.propertyName == "Name")
            {
                readOnly                    = false;
                width                       = 100;
            }

            else if (this.propertyName == "Time")
            {
                this.readOnly               = true;
                width                       = 80;
            }

            else if (this.propertyName == "Area")
            {
                this.readOnly               = true;
                width                       = 80;
            }

            else if (this.propertyName == "PercentArea")
            {
                readOnly                    = true;
                width                       = 80;
            }

            else if (this.propertyName == "Height")
            {
                readOnly                    = true;
                width                       = 80;
            }

            else if (this.propertyName == "PercentHeight")
            {
                readOnly                    = true;
                width                       = 80;
            }

            else if (this.propertyName == "TweentyHeightWidth")
            {
                readOnly                    = true;
                width                       = 80;
            }

            else if (this.propertyName == "TenthHeightWidth")
            {
                readOnly                    = true;
                width                       = 80;
            }

            else if (this.propertyName == "HalfHeightWidth")
            {
                readOnly                    = true;
                width                       = 80;
            }

            else if (this.propertyName == "Asysmentry")
            {
                readOnly                    = true;
                width                       = 80;
            }

            else if (this.propertyName == "PlateNumbers")
            {
                readOnly                    = true;
                width                       = 80;
            }

            else if (this.propertyName == "Resolution")
            {
                readOnly                    = true;
                width                       = 80;
            }

            else if (this.propertyName == "CapacityFactor")
            {
                readOnly                    = true;
                width                       = 80;
            }

            else if (this.propertyName == "SignalToNoiseRatio")
            {
                readOnly                    = true;
                width                       = 80;
            }

            else if (this.propertyName == "Descriptions")
            {
                readOnly                    = false;
                width                       = 80;
            }

            else if (this.propertyName == "Color")
            {
                readOnly                    = false;
                width                       = 80;
            }

            else if (this.propertyName == "Colored")
            {
                readOnly                    = false;
                width                       = 80;
            }
        }

        /// <summary>
        /// Copies only the three settings. OwnerList and the parent are not touched, no change
        /// event is raised, and MemberModified is not set.
        /// </summary>
        public void CopyFrom(DisplayedPeakColumn displayedPeakColumn)
        {
            propertyName = displayedPeakColumn.propertyName;
            width        = displayedPeakColumn.width;
            readOnly     = displayedPeakColumn.readOnly;
        }

        //======================
        // 將本物件寫入到檔案中
        //======================
        public override void  Serialize(System.IO.Stream stream, System.Runtime.Serialization.IFormatter formatter)
        { 
            // Write order: base data, then propertyName, width, readOnly. DeSerialize reads back
            // in exactly this order, so any new field must be added at the same point in both
            // methods.
            base.Serialize(stream, formatter);

            formatter.Serialize(stream, this.propertyName);
            formatter.Serialize(stream, this.width);
            formatter.Serialize(stream, this.readOnly);
        }

        //============================
        // 從檔案中，讀出來放到本物件
        //============================
        public override bool  DeSerialize(System.IO.Stream stream, System.Runtime.Serialization.IFormatter formatter)
        { 
            // Each cast must match the type written at the same position by Serialize. If the
            // order differs, the cast throws.
            base.DeSerialize(stream, formatter);

            this.propertyName     = (String)  formatter.Deserialize(stream);
            this.width            = (Int32)   formatter.Deserialize(stream);
            this.readOnly         = (Boolean) formatter.Deserialize(stream);

		    // A freshly loaded column counts as unmodified, so loading does not mark the document
		    // as changed.
		    this.MemberModified   = false;

            return true;
        }
    }
}
