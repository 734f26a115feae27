/*
 * Holds the column layout of a peak table as an ordered list of column descriptors. Each
 * descriptor names a peak property and carries its relative width, character count, decimal
 * places, caption, font and colours. UpdateDefaultList fills the list with a preset for a usage,
 * Select marks which columns are selected, and Adjust_locationRatio_Width keeps the relative
 * widths from summing past 1 after a column is resized. Inserts, removals and setter changes on a
 * column are reported through the list's ListChanged event. Serialize and DeSerialize write and
 * read the list settings, the column count and then each column, in a fixed order that both sides
 * must keep in step.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Runtime.Serialization;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using DevExpress.XtraPrinting;
namespace ProTitration
{
	 /// <summary>
	 /// Ordered collection of DisplayedPeakProperty columns that also keeps table-wide settings and
	 /// the mouse state used while hovering over and resizing columns. Columns are bound to the
	 /// list through OwnerList when they are inserted, and they report their own changes back
	 /// through OnRecordChanged.
	 /// </summary>
	 [Serializable]
		public class DisplayedPeakPropertyList : CC_CollectionBase,DevExpress.Data.IXtraListNotify
	{
        

        /// <summary>
        /// These four settings are copied by CopyFrom and are persisted by Serialize ahead of the
        /// columns.
        /// </summary>
        public bool displayAllPeaks;
        public bool needSurroundingRectangle;
        public int begin_IndexInList_Filtered_FromAll_1_Based;
        public int end_IndexInList_Filtered_FromAll_1_Based;
        /// <summary>
        /// Neither persisted nor copied by CopyFrom, so it must be assigned separately after a copy
        /// or a load.
        /// </summary>
        public SampleRunForm sampleRunForm;

        /// <summary>
        /// Backing delegate for ListChanged. It is null while no handler is attached, which
        /// OnRecordChanged checks before invoking it.
        /// </summary>
        private System.ComponentModel.ListChangedEventHandler _onListChanged;
		/// <summary>
		/// This field and the mouse fields below are runtime state only: neither Serialize,
		/// DeSerialize nor CopyFrom touches them.
		/// </summary>
		public DisplayedPeakProperty displayedPeakProperty_Hovered;
        public Point point_MouseDown;
        public Point point_MouseMove_Pre;
        /// <summary>
        /// The three Move values are named after the three graphics paths a DisplayedPeakProperty
        /// keeps: its whole area, its left edge and its right edge.
        /// </summary>
        public enum enum_MouseStatus
        {
            Pointer,
            Move_DisplayedPeakProperty_graphicsPath,
            Move_DisplayedPeakProperty_graphicsPath_Left,
            Move_DisplayedPeakProperty_graphicsPath_Right
        }
        public enum_MouseStatus mouseStatus;
        public DisplayedPeakProperty displayedPeakProperty_Moving;

        public RectangleF locationRectangle_Prev_displayedPeakProperty_Moving;
        public bool drawed_locationRectangle_Prev_displayedPeakProperty_Moving;

        /// <summary>
        /// The parent is handed to the base collection. No columns exist until UpdateDefaultList,
        /// CopyFrom, DeSerialize or Add puts them in.
        /// </summary>
        public DisplayedPeakPropertyList(object parent) : base(parent)
        {
        }
        /// <summary>
        /// First clears the selected flag on every column, then, for the Generic usage only, sets
        /// it again on a fixed set of property names. Names not present in the list are skipped,
        /// because the string indexer returns null for them. Any other usage leaves every column
        /// unselected. The field is written directly rather than through Selected, so no
        /// ItemChanged event is raised and MemberModified is not set.
        /// </summary>
        public void Select(PeakList.enum_Usage usage)
        {
            DisplayedPeakProperty displayedPeakProperty_Temp = null;
            for (int i=0; i<this.Count; i++)
            {
                this[i].selected = false;
            }
            if (usage == PeakList.enum_Usage.Generic)
            {

                // Each lookup is a linear search on the exact, case-sensitive propertyName and
                // returns the first match.
                if ((displayedPeakProperty_Temp = this["IndexInList_1_Based"]) != null)
                {
                    displayedPeakProperty_Temp.selected = true;
                }
                if ((displayedPeakProperty_Temp = this["Name"]) != null)
                {
                    displayedPeakProperty_Temp.selected = true;
                }
                if ((displayedPeakProperty_Temp = this["Time"]) != null)
                {
                    displayedPeakProperty_Temp.selected = true;
                }
                if ((displayedPeakProperty_Temp = this["Area"]) != null)
                {
                    displayedPeakProperty_Temp.selected = true;
                }
                if ((displayedPeakProperty_Temp = this["PercentArea"]) != null)
                {
                    displayedPeakProperty_Temp.selected = true;
                }
                if ((displayedPeakProperty_Temp = this["Assay_ByArea"]) != null)
                {
                    displayedPeakProperty_Temp.selected = true;
                }

            }
        }
        
        /// <summary>
        /// Replaces all columns with the preset for the given usage; a usage with no branch leaves
        /// the list empty after the Clear. Columns are added in the order written, which becomes
        /// the column order, and only the width ratio is set here. Character counts and decimal
        /// places keep the constructor's values until SetDefaultMemberValues or the setters change
        /// them. Widths are not normalised here; Adjust_locationRatio_Width is what rescales a
        /// total above 1.
        /// </summary>
        public void UpdateDefaultList(PeakList.enum_Usage usage)
        {
            // Marks the list modified. Each Add below then reaches OnInsertComplete, which binds
            // the column's OwnerList and raises ItemAdded.
            this.Clear();

            if (usage == PeakList.enum_Usage.Generic)
            {
                DisplayedPeakProperty displayedPeakProperty_Temp;

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "IndexInList_Filtered_FromAll_1_Based");
                displayedPeakProperty_Temp.locationRatio_Width = 0.05f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Name");
                displayedPeakProperty_Temp.locationRatio_Width = 0.28f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Time");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Area");
                displayedPeakProperty_Temp.locationRatio_Width = 0.225f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "PercentArea");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1125f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Height");
                displayedPeakProperty_Temp.locationRatio_Width = 0.225f;
                this.Add(displayedPeakProperty_Temp); 
            }
            else if (usage == PeakList.enum_Usage.Generic_Validation)
            {
                DisplayedPeakProperty displayedPeakProperty_Temp;

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "IndexInList_Filtered_FromAll_1_Based");
                displayedPeakProperty_Temp.locationRatio_Width = 0.05f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Name");
                displayedPeakProperty_Temp.locationRatio_Width = 0.28f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "HalfHeightWidth");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "TenthHeightWidth");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "TweentyHeightWidth");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Asysmentry");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "PlateNumbers");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Resolution");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "CapacityFactor");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "SignalToNoiseRatio");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);
            }
            else if (usage == PeakList.enum_Usage.Generic_All)
            {
                DisplayedPeakProperty displayedPeakProperty_Temp;

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "IndexInList_1_Based");
                displayedPeakProperty_Temp.Caption = "#";
                displayedPeakProperty_Temp.locationRatio_Width = 0.05f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Name");
                displayedPeakProperty_Temp.locationRatio_Width = 0.28f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Time");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Area");
                displayedPeakProperty_Temp.locationRatio_Width = 0.225f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "PercentArea");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1125f;
                displayedPeakProperty_Temp.Caption = "%Area";
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Assay_ByArea");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1125f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Height");
                displayedPeakProperty_Temp.locationRatio_Width = 0.125f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "PercentHeight");
                displayedPeakProperty_Temp.locationRatio_Width = 0.0625f;
                displayedPeakProperty_Temp.Caption = "%Height";
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Assay_ByHeight");
                displayedPeakProperty_Temp.locationRatio_Width = 0.0625f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "HalfHeightWidth");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "TenthHeightWidth");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "TweentyHeightWidth");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Asysmentry");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "PlateNumbers");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Resolution");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "CapacityFactor");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "SignalToNoiseRatio");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);
            }
            else if (usage == PeakList.enum_Usage.Generic_Averaged)
            {
                DisplayedPeakProperty displayedPeakProperty_Temp;

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "IndexInList_Filtered_FromAll_1_Based");
                displayedPeakProperty_Temp.locationRatio_Width = 0.05f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Name");
                displayedPeakProperty_Temp.locationRatio_Width = 0.28f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Time_Averaged");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Area_Averaged");
                displayedPeakProperty_Temp.locationRatio_Width = 0.225f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "PercentArea_Averaged");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1125f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Assay_ByArea_Averaged");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1125f;
                this.Add(displayedPeakProperty_Temp);

            }
            else if (usage == PeakList.enum_Usage.Generic_Averaged_Summary)
            {
                DisplayedPeakProperty displayedPeakProperty_Temp;

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "IndexInList_Filtered_FromAll_1_Based");
                displayedPeakProperty_Temp.locationRatio_Width = 0.05f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "SampleName");
                displayedPeakProperty_Temp.locationRatio_Width = 0.093333334f;
                displayedPeakProperty_Temp.Selected = true;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "RunDateTime");
                displayedPeakProperty_Temp.locationRatio_Width = 0.093333334f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Assay_ByArea_Averaged");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1125f;
                displayedPeakProperty_Temp.Selected = true;
                this.Add(displayedPeakProperty_Temp);

            }

            else if (usage == PeakList.enum_Usage.Averaged_All)
            {
                DisplayedPeakProperty displayedPeakProperty_Temp;

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "IndexInList_Filtered_FromAll_1_Based");
                displayedPeakProperty_Temp.locationRatio_Width = 0.05f;
                displayedPeakProperty_Temp.Selected = true;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Name");
                displayedPeakProperty_Temp.locationRatio_Width = 0.28f;
                displayedPeakProperty_Temp.Selected = true;
                this.Add(displayedPeakProperty_Temp);


                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Time_Averaged");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                displayedPeakProperty_Temp.Selected = true;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Area_Averaged");
                displayedPeakProperty_Temp.locationRatio_Width = 0.225f;
                displayedPeakProperty_Temp.Selected = true;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "PercentArea_Averaged");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1125f;
                this.Add(displayedPeakProperty_Temp);
                
                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Assay_ByArea_Averaged");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1125f;
                displayedPeakProperty_Temp.Selected = true;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Height_Averaged");
                displayedPeakProperty_Temp.locationRatio_Width = 0.125f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "PercentHeight_Averaged");
                displayedPeakProperty_Temp.locationRatio_Width = 0.0625f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Assay_ByHeight_Averaged");
                displayedPeakProperty_Temp.locationRatio_Width = 0.0625f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "HalfHeightWidth_Averaged");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "TenthHeightWidth_Averaged");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "TweentyHeightWidth_Averaged");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Asysmentry_Averaged");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "PlateNumbers_Averaged");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Resolution_Averaged");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "CapacityFactor_Averaged");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "SignalToNoiseRatio_Averaged");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                this.Add(displayedPeakProperty_Temp);
            }
            else if (usage == PeakList.enum_Usage.CTCSampleList)
            {
                DisplayedPeakProperty displayedPeakProperty_Temp;

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "IndexInList_1_Based");
                displayedPeakProperty_Temp.locationRatio_Width = 0.05f;
                displayedPeakProperty_Temp.Selected = true;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "SampleName");
                displayedPeakProperty_Temp.locationRatio_Width = 0.28f;
                displayedPeakProperty_Temp.Selected = true;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Status_CTC");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                displayedPeakProperty_Temp.Selected = true;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Method_CTC");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                displayedPeakProperty_Temp.Selected = true;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Volume_CTC");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                displayedPeakProperty_Temp.Selected = true;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Tray_CTC");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                displayedPeakProperty_Temp.Selected = true;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "Vial");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                displayedPeakProperty_Temp.Selected = true;
                this.Add(displayedPeakProperty_Temp);

                displayedPeakProperty_Temp = new DisplayedPeakProperty(this, "SampleType_CTC");
                displayedPeakProperty_Temp.locationRatio_Width = 0.1555556f;
                displayedPeakProperty_Temp.Selected = true;
                this.Add(displayedPeakProperty_Temp);
            }    
        
            
        }
        /// <summary>
        /// Makes this list an independent copy. The four table settings are copied, then every
        /// column is rebuilt as a new DisplayedPeakProperty parented to this list and filled
        /// through its CopyFrom, so later edits to one list's columns do not reach the other.
        /// sampleRunForm, the mouse fields and each column's layout rectangle and graphics paths
        /// are not copied. If this list itself is passed, the Clear empties it before the loop
        /// reads its count of 0, so it ends up empty.
        /// </summary>
        public void CopyFrom(DisplayedPeakPropertyList displayedPeakPropertyList)
        {
            this.displayAllPeaks = displayedPeakPropertyList.displayAllPeaks;

            this.needSurroundingRectangle = displayedPeakPropertyList.needSurroundingRectangle;
            this.begin_IndexInList_Filtered_FromAll_1_Based =displayedPeakPropertyList.begin_IndexInList_Filtered_FromAll_1_Based; 
            this.end_IndexInList_Filtered_FromAll_1_Based  = displayedPeakPropertyList.end_IndexInList_Filtered_FromAll_1_Based;


            this.Clear();

            for (int i = 0; i < displayedPeakPropertyList.Count; i++)
            {
                // Constructed with this list as parent, so IndexInList on the copy searches this
                // list and not the source.
                DisplayedPeakProperty displayedPeakProperty_Temp = new DisplayedPeakProperty(this);

                displayedPeakProperty_Temp.CopyFrom(displayedPeakPropertyList[i]);

                this.Add(displayedPeakProperty_Temp);
 
            }
        }
    
        /// <summary>
        /// Writes base data, then displayAllPeaks, needSurroundingRectangle, the begin and end
        /// indices, the column count and each column in list order. DeSerialize reads exactly this
        /// sequence, so a field added here must be read at the same point there.
        /// </summary>
        public  void Serialize(Stream stream, IFormatter formatter)
		{
            base.Serialize(stream, formatter);
            formatter.Serialize(stream, displayAllPeaks);
            formatter.Serialize(stream, needSurroundingRectangle);
            formatter.Serialize(stream, begin_IndexInList_Filtered_FromAll_1_Based);
            formatter.Serialize(stream, end_IndexInList_Filtered_FromAll_1_Based);       

            
            
            // The count goes before the columns so that DeSerialize knows how many columns to read
            // back.
            formatter.Serialize(stream, this.Count);
            for (int i = 0; i < this.Count; i++)
            {
                this[i].Serialize(stream, formatter);
            }
        }

        /// <summary>
        /// Mirrors Serialize field by field and returns true when it finishes. A stream that holds
        /// a different type at any position fails at the matching cast.
        /// </summary>
        public  bool DeSerialize(Stream stream, IFormatter formatter)
        {
            base.DeSerialize(stream, formatter);
            displayAllPeaks = (bool)formatter.Deserialize(stream);
            needSurroundingRectangle =  (bool)formatter.Deserialize(stream);
            begin_IndexInList_Filtered_FromAll_1_Based = (int)formatter.Deserialize(stream);
            end_IndexInList_Filtered_FromAll_1_Based = (int)formatter.Deserialize(stream);

            // Existing columns are dropped before the count is read, so loading into a non-empty
            // list replaces its columns rather than appending to them.
            this.Clear();
            int count = (int)formatter.Deserialize(stream);
            
            for (int i = 0; i < count; i++)
            {
                // The column is added before it reads its own data, so its parent and OwnerList
                // already point at this list while its DeSerialize runs.
                this.Add(new DisplayedPeakProperty(this));
                this[i].DeSerialize(stream, formatter);
              
            }

            // Clear and Add set MemberModified during loading; resetting it afterwards makes the
            // freshly loaded list count as unchanged.
            MemberModified = false;
            return true;
        }

        /// <summary>
        /// Runs after each insert made through Add or Insert. It binds the column to this list so
        /// that the column's setters can report changes, then raises ItemAdded with the insert
        /// position. Values that are not DisplayedPeakProperty still raise the event but get no
        /// owner.
        /// </summary>
        protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);

            DisplayedPeakProperty displayedPeakProperty = value as DisplayedPeakProperty;
            if (displayedPeakProperty != null)
                displayedPeakProperty.OwnerList = this;
            
            OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));

            MemberModified = true;
		}

		/// <summary>
		/// Reports ItemDeleted with the position the column had before it was removed, then marks
		/// the list modified.
		/// </summary>
		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);

            OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));

            MemberModified = true;
		}

        /// <summary>
        /// Shared entry point for list events. It is called here on insert and removal, and by each
        /// column's OnRecordChanged for ItemChanged. It does nothing while no handler is attached.
        /// </summary>
        protected internal void OnRecordChanged(ListChangedEventArgs e)
        {
            if (_onListChanged != null)
                _onListChanged(this, e);
        }

        /// <summary>
        /// Returns the index at which the column was stored. MemberModified is set before the
        /// insert, and OnInsertComplete sets it again afterwards.
        /// </summary>
        public int Add(DisplayedPeakProperty displayedPeakProperty)
        {
            MemberModified = true;

            return List.Add(displayedPeakProperty);
        }

        public bool Contains(DisplayedPeakProperty displayedPeakProperty)
        {
            return List.Contains(displayedPeakProperty);
        }

        public void Remove(DisplayedPeakProperty displayedPeakProperty)
        {
            List.Remove(displayedPeakProperty);

            MemberModified = true;
        }

        /// <summary>
        /// Empties the list and marks it modified, even if it was already empty.
        /// </summary>
        public void Clear()
        {
            List.Clear();

            MemberModified = true;
        }

        public void Insert(int index, DisplayedPeakProperty displayedPeakProperty)
        {
            List.Insert(index, displayedPeakProperty);

            MemberModified = true;
        }

        public int IndexOf(Object value)
        {
            return List.IndexOf(value);
        }


        /// <summary>
        /// The setter replaces the item at the given index directly. OnInsertComplete does not run
        /// for a replacement, so the new column's OwnerList is not bound here.
        /// </summary>
        public DisplayedPeakProperty this[int index]
        {
            get { return (DisplayedPeakProperty)List[index]; }
            set { List[index] = value; }
        }


        /// <summary>
        /// Linear search comparing propertyName with ==, which is ordinal and case-sensitive. It
        /// returns the first match, so when names are duplicated the later ones are never returned,
        /// and it returns null when nothing matches. There is no setter.
        /// </summary>
        public DisplayedPeakProperty this[string propertyName]
		{
            get 
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].propertyName == propertyName)
                        return this[i];
                }

                return null;
            }
		}
		
        /// <summary>
        /// Returns the column after the given one, or null when the given one is last or not in the
        /// list. For a three-column list, passing the column at index 1 returns the one at index 2,
        /// and passing the one at index 2 returns null.
        /// </summary>
        public DisplayedPeakProperty NextDisplayedPeakProperty(DisplayedPeakProperty displayedPeakProperty)
        {
            int indexInList = this.IndexOf(displayedPeakProperty);

            if (indexInList >= 0)
            {
                if (indexInList + 1 < this.Count)
                    return this[indexInList + 1];
            }
            
            return null;
        }

        /// <summary>
        /// Returns the column before the given one, or null when it is the first or absent. In
        /// those cases IndexOf gives 0 or -1, and either makes indexInList - 1 negative.
        /// </summary>
        public DisplayedPeakProperty PreviousDisplayedPeakProperty(DisplayedPeakProperty displayedPeakProperty)
        {
            int indexInList = this.IndexOf(displayedPeakProperty);

            if (indexInList - 1 >= 0)
                return this[indexInList - 1];
            else
                return null;
        }

        /// <summary>
        /// Synchronized makes each add and each remove hold the lock on this instance while it
        /// runs. OnRecordChanged reads the delegate without taking that lock.
        /// </summary>
        public event ListChangedEventHandler ListChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				this._onListChanged += value;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				this._onListChanged -= value;
			}
		}
        /// <summary>
        /// Called with the column being resized. It first caps that column at 0.8. Then, only if
        /// all widths together exceed 1, it divides every width by the total so that they sum to 1
        /// and keep their proportions. Example: widths 0.8, 0.3 and 0.1 total 1.2 and become about
        /// 0.667, 0.25 and 0.083. A total at or below 1 is left as it is, and a null argument
        /// changes nothing. After scaling, the moved column can end up below 0.8.
        /// </summary>
        public void Adjust_locationRatio_Width(DisplayedPeakProperty displayedPeakProperty_Moving)
        {
            if (displayedPeakProperty_Moving != null)
            {
                // The cap is applied before totalling, so the capped value is the one that enters
                // the sum.
                if (displayedPeakProperty_Moving.locationRatio_Width>0.8f)
                {
                    displayedPeakProperty_Moving.locationRatio_Width =0.8f;
                }


                float totalLocationRatio_Width = this.Get_Total_locationRatio_Width();
                
                // Dividing every column by the same total keeps the ratios between them. The total
                // is above 1 inside this branch, so the divisor is never zero.
                if (totalLocationRatio_Width>1)
                    for (int i = 0; i < this.Count; i++)
                    {
                        this[i].locationRatio_Width = this[i].locationRatio_Width / totalLocationRatio_Width;
                    }
            }
        }
        /// <summary>
        /// Sums every column's width ratio; an empty list gives 0.
        /// </summary>
        public float Get_Total_locationRatio_Width()
        {
            float result = 0;
            for (int i = 0; i < this.Count; i++)
			{
			    result+=this[i].locationRatio_Width;
			}
            
            return result;
        }
    }
    
    [Serializable]
	public partial class DisplayedPeakProperty : MBRObj
	{
        /// <summary>
        /// One column of the peak table; propertyName is the key the list's string indexer, Select
        /// and SetDefaultMemberValues all match on exactly.
        /// </summary>
        public string propertyName;
        /// <summary>
        /// These raw fields are written directly by CopyFrom and DeSerialize, which therefore raise
        /// no ItemChanged events. TotalCharacters and FractionDigits are the setters that notify.
        /// </summary>
        public int totalCharacters;
        public int fractionDigits;
        public string caption;
        public bool selected;
        /// <summary>
        /// CopyFrom never shares this object; it builds a new Font from the source's family, point
        /// size and style.
        /// </summary>
        public Font font;
        public Color color;
        public Color backColor;
        /// <summary>
        /// Relative column width. Adjust_locationRatio_Width keeps the sum over the list at most 1
        /// after a resize. Only this width is persisted; locationRatio_Width_SummaryReport is
        /// neither serialized nor copied.
        /// </summary>
        public float locationRatio_Width;
        public float locationRatio_Width_SummaryReport;
        /// <summary>
        /// locationRectangle and the three paths are layout state and are neither serialized nor
        /// copied.
        /// </summary>
        public Rectangle locationRectangle;
        /// <summary>
        /// Created or emptied by CreateGraphicsPaths and disposed by ClearGraphicsPaths. The left
        /// and right paths get their edge bands from UpdateSizingGraphicsPaths.
        /// </summary>
        public GraphicsPath graphicsPath;
        public GraphicsPath graphicsPath_Left;
        public GraphicsPath graphicsPath_Right;

        /// <summary>
        /// Each value names one of the three paths, matching the fields above.
        /// </summary>
        public enum enum_HoveredPortion
        {
            DisplayedPeakProperty_graphicsPath,
            DisplayedPeakProperty_graphicsPath_Left,
            DisplayedPeakProperty_graphicsPath_Right

        }
        public enum_HoveredPortion hoveredPortion;
        /// <summary>
        /// Reports ItemChanged with this column's current index through its owner list. A column
        /// whose OwnerList is null raises nothing.
        /// </summary>
        public void OnRecordChanged()
        {
            if (this.OwnerList != null)
                OwnerList.OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemChanged,OwnerList.IndexOf(this)));
        }
        /// <summary>
        /// Assigns a preset width, character count and decimal places from the exact propertyName.
        /// The first matching branch wins, and the _SD and _RSD substring tests run only after
        /// every exact name has failed. A name that matches nothing keeps its current values.
        /// TotalCharacters and FractionDigits go through their setters, so they notify and mark the
        /// column modified only on a real change, while the width field is set silently. A null
        /// propertyName passes every equality test and then throws at IndexOf.
        /// </summary>
        public void SetDefaultMemberValues()
        {
            // The index, SampleName, RunDateTime and Name branches set no FractionDigits, so those
            // columns keep their current decimal places.
            if (this.propertyName == "IndexInList_Filtered_FromAll_1_Based")
            {
                this.locationRatio_Width = 0.05f;
                this.TotalCharacters = 2;
            }
            else if (this.propertyName == "SampleName")
            {
                this.locationRatio_Width = 0.15f;
                this.TotalCharacters = 15;
            }
            else if (this.propertyName == "RunDateTime")
            {
                this.locationRatio_Width = 0.15f;
                this.TotalCharacters = 26;
            }
            else if (this.propertyName == "Name")
            {
                this.locationRatio_Width = 0.28f;
                this.TotalCharacters = 15;
            }
            else if (this.propertyName == "Time")
            {
                this.locationRatio_Width = 0.12f;
                this.TotalCharacters = 8;
                this.FractionDigits = 2;
            }
            else if (this.propertyName == "Area")
            {
                this.locationRatio_Width = 0.15f;
                this.TotalCharacters = 10;
                this.FractionDigits = 3;
            }
            else if (this.propertyName == "Assay_ByArea")
            {
                this.locationRatio_Width = 0.15f;
                this.TotalCharacters = 8;
                this.FractionDigits = 3;
            }
            
            else if (this.propertyName == "PercentArea")
            {
                this.locationRatio_Width = 0.125f;
                this.TotalCharacters = 6;
                this.FractionDigits = 2;
            }
            else if (this.propertyName == "Height")
            {
                this.locationRatio_Width = 0.125f;
                this.TotalCharacters = 8;
                this.FractionDigits = 3;
            }
            else if (this.propertyName == "Assay_ByHeight")
            {
                this.locationRatio_Width = 0.15f;
                this.TotalCharacters = 8;
                this.FractionDigits = 3;
            }
            else if (this.propertyName == "PercentHeight")
            {
                this.locationRatio_Width = 0.125f;
                this.TotalCharacters = 5;
                this.FractionDigits = 2;
            }
            else if (this.propertyName == "TweentyHeightWidth")
            {
                this.locationRatio_Width = 0.125f;
                this.TotalCharacters = 5;
                this.FractionDigits = 2;

            }
            else if (this.propertyName == "TenthHeightWidth")
            {
                this.locationRatio_Width = 0.125f;
                this.TotalCharacters = 5;
                this.FractionDigits = 2;

            }
            else if (this.propertyName == "HalfHeightWidth")
            {
                this.locationRatio_Width = 0.125f;
                this.TotalCharacters = 5;
                this.FractionDigits = 2;

            }
            else if (this.propertyName == "Asysmentry")
            {
                this.locationRatio_Width = 0.125f;
                this.TotalCharacters = 5;
                this.FractionDigits = 3;
            }
            else if (this.propertyName == "PlateNumbers")
            {
                this.locationRatio_Width = 0.125f;
                this.TotalCharacters = 8;
                this.FractionDigits = 0;
            }
            else if (this.propertyName == "Resolution")
            {
                this.locationRatio_Width = 0.125f;
                this.TotalCharacters = 4;
                this.FractionDigits = 1;
            }
            else if (this.propertyName == "CapacityFactor")
            {
                this.locationRatio_Width = 0.125f;
                this.TotalCharacters = 4;
                this.FractionDigits = 1;
            }
            else if (this.propertyName == "SignalToNoiseRatio")
            {
                this.locationRatio_Width = 0.125f;
                this.TotalCharacters = 5;
                this.FractionDigits = 1;
            } 

            else if (this.propertyName == "Time_Averaged")
            {
                this.locationRatio_Width = 0.12f;
                this.TotalCharacters = 8;
                this.FractionDigits = 2;
            }
            else if (this.propertyName == "Area_Averaged")
            {
                this.locationRatio_Width = 0.15f;
                this.TotalCharacters = 12;
                this.FractionDigits = 3;
            }
            else if (this.propertyName == "Assay_ByArea_Averaged")
            {
                this.locationRatio_Width = 0.15f;
                this.TotalCharacters = 8;
                this.FractionDigits = 3;
            }
            
            else if (this.propertyName == "PercentArea_Averaged")
            {
                this.locationRatio_Width = 0.125f;
                this.TotalCharacters = 5;
                this.FractionDigits = 2;
            }
            else if (this.propertyName == "Height_Averaged")
            {
                this.locationRatio_Width = 0.125f;
                this.TotalCharacters = 8;
                this.FractionDigits = 3;
            }
            else if (this.propertyName == "Assay_ByHeight_Averaged")
            {
                this.locationRatio_Width = 0.15f;
                this.TotalCharacters = 8;
                this.FractionDigits = 3;
            }
            else if (this.propertyName == "PercentHeight_Averaged")
            {
                this.locationRatio_Width = 0.125f;
                this.TotalCharacters = 5;
                this.FractionDigits = 2;
            }
            else if (this.propertyName == "TweentyHeightWidth_Averaged")
            {
                this.locationRatio_Width = 0.125f;
                this.TotalCharacters = 5;
                this.FractionDigits = 2;

            }
            else if (this.propertyName == "TenthHeightWidth_Averaged")
            {
                this.locationRatio_Width = 0.125f;
                this.TotalCharacters = 5;
                this.FractionDigits = 2;

            }
            else if (this.propertyName == "HalfHeightWidth_Averaged")
            {
                this.locationRatio_Width = 0.125f;
                this.TotalCharacters = 5;
                this.FractionDigits = 2;

            }
            else if (this.propertyName == "Asysmentry_Averaged")
            {
                this.locationRatio_Width = 0.125f;
                this.TotalCharacters = 5;
                this.FractionDigits = 3;
            }
            else if (this.propertyName == "PlateNumbers_Averaged")
            {
                this.locationRatio_Width = 0.125f;
                this.TotalCharacters = 8;
                this.FractionDigits = 0;
            }
            else if (this.propertyName == "Resolution_Averaged")
            {
                this.locationRatio_Width = 0.125f;
                this.TotalCharacters = 4;
                this.FractionDigits = 1;
            }
            else if (this.propertyName == "CapacityFactor_Averaged")
            {
                this.locationRatio_Width = 0.125f;
                this.TotalCharacters = 4;
                this.FractionDigits = 1;
            }
            else if (this.propertyName == "SignalToNoiseRatio_Averaged")
            {
                this.locationRatio_Width = 0.125f;
                this.TotalCharacters = 5;
                this.FractionDigits = 1;
            } 
        
        
            else if (this.propertyName.IndexOf("_SD") > -1)
            {
                this.locationRatio_Width = 0.15f;
                this.TotalCharacters = 10;
                this.FractionDigits = 5;
            }
            else if (this.propertyName.IndexOf("_RSD") > -1)
            {
                this.locationRatio_Width = 0.15f;
                this.TotalCharacters = 8;
                this.FractionDigits = 6;
            }
            
        }
        /// <summary>
        /// Copies selection, name, formatting, caption, colours and width from another column by
        /// writing the fields directly. No ItemChanged event is raised and MemberModified is not
        /// touched. The source must have a non-null font, because its FontFamily is read. The
        /// layout rectangle, summary-report width, hovered portion and graphics paths are left
        /// unchanged.
        /// </summary>
        public void CopyFrom(DisplayedPeakProperty displayedPeakProperty)
        {
            this.selected = displayedPeakProperty.selected;

            this.propertyName = displayedPeakProperty.propertyName;
            this.totalCharacters = displayedPeakProperty.totalCharacters;
            this.fractionDigits = displayedPeakProperty.fractionDigits;

            this.caption = displayedPeakProperty.caption;

            // The Font constructor used here takes family, size and style only, so the size is in
            // points and other attributes take that constructor's defaults.
            this.font = new Font(displayedPeakProperty.font.FontFamily,displayedPeakProperty.font.SizeInPoints,displayedPeakProperty.font.Style);
            this.color = displayedPeakProperty.color;
            this.backColor = displayedPeakProperty.backColor;

            this.locationRatio_Width = displayedPeakProperty.locationRatio_Width;
        }
        /// <summary>
        /// Writes base data, then selected, propertyName, totalCharacters, fractionDigits, caption,
        /// font, color, backColor and locationRatio_Width. DeSerialize reads them back in exactly
        /// this order.
        /// </summary>
        public override void Serialize(Stream stream, IFormatter formatter)
		{
			base.Serialize(stream, formatter);
            formatter.Serialize(stream, this.selected);

			formatter.Serialize(stream, this.propertyName);
			formatter.Serialize(stream, this.totalCharacters);
			formatter.Serialize(stream, this.fractionDigits);
			formatter.Serialize(stream, this.caption);

			formatter.Serialize(stream, this.font);
			formatter.Serialize(stream, this.color);
			formatter.Serialize(stream, this.backColor);

			formatter.Serialize(stream, this.locationRatio_Width);

        }
		/// <summary>
		/// Reads the fields written by Serialize in the same order and casts each one to its type.
		/// Assigning the raw fields keeps loading from raising ItemChanged. MemberModified is
		/// cleared at the end so that a loaded column counts as unchanged.
		/// </summary>
		public override bool DeSerialize(Stream stream, IFormatter formatter)
		{
			base.DeSerialize(stream, formatter);
            SampleRunForm SampleRunForm = (SampleRunForm)Get_ParentObject("SampleRunForm");
            this.selected = (bool)formatter.Deserialize(stream);
            this.propertyName = (string)formatter.Deserialize(stream);
            this.totalCharacters = (int)formatter.Deserialize(stream);
            this.fractionDigits = (int)formatter.Deserialize(stream);
            this.caption = (string)formatter.Deserialize(stream);

            this.font = (Font)formatter.Deserialize(stream);
            this.color = (Color)formatter.Deserialize(stream);
            this.backColor = (Color)formatter.Deserialize(stream);

            this.locationRatio_Width = (float)formatter.Deserialize(stream);

            MemberModified = false;
            return true;
		}


        /// <summary>
        /// Bound by DisplayedPeakPropertyList.OnInsertComplete and used to route change
        /// notifications, while IndexInList works through parent instead.
        /// </summary>
        DisplayedPeakPropertyList ownerList;
        internal DisplayedPeakPropertyList OwnerList
        {
            get { return this.ownerList; }
            set { this.ownerList = value; }
        }
        /// <summary>
        /// Zero-based position, found by searching the parent list; it is -1 when this column is
        /// not in that list. The cast throws if the parent is not a DisplayedPeakPropertyList.
        /// </summary>
        public int IndexInList
        {
            get { return ((DisplayedPeakPropertyList)parent).IndexOf(this); }
        }
        /// <summary>
        /// One more than IndexInList, so a column at index 0 gives 1 and a column not in the list
        /// gives 0.
        /// </summary>
        public int IndexInList_1_Based
        {
            get { return ((DisplayedPeakPropertyList)parent).IndexOf(this) + 1; }
        } 
		
		/// <summary>
		/// A change is reported only when the new value differs. Setting the same number again
		/// raises no event and leaves MemberModified alone.
		/// </summary>
		public int TotalCharacters
		{
		    get {return totalCharacters;}
			set
			{	
                if (this.TotalCharacters != value)
                {
                    this.totalCharacters = value;
                    this.OnRecordChanged();
                    this.MemberModified = true;
                }
            }
		}

		
		/// <summary>
		/// Same change-only rule as TotalCharacters: notify and mark modified only when the digit
		/// count actually changes.
		/// </summary>
		public int FractionDigits
		{
            get { return fractionDigits; }
			set
			{
                if (this.FractionDigits != value)
                {
                    this.fractionDigits = value;
                    this.OnRecordChanged();
                    MemberModified = true;
                }
            }
		}

        /// <summary>
        /// Same change-only rule, using string equality, so assigning an equal text or null over
        /// null counts as no change.
        /// </summary>
        public string Caption
        {
            get { return this.caption; }
            set
            {
                if (this.Caption != value)
                {
                    this.caption = value;
                    this.OnRecordChanged();
                    MemberModified = true;
                }
            }
        }

        /// <summary>
        /// Returns propertyName unchanged.
        /// </summary>
        public string PropertyName_PhraseList
        {
            get
            {
                return this.propertyName;
            }
        }
        /// <summary>
        /// Raises ItemChanged on a real change but, unlike the other setters here, does not set
        /// MemberModified, so selecting a column does not by itself mark it modified.
        /// </summary>
        public bool Selected
        {
            get { return this.selected; }
            set
            {
                if (this.Selected != value)
                {
                    this.selected = value;
                    this.OnRecordChanged();
                }
            }
        }
        /// <summary>
        /// Makes sure all three paths exist and are empty: missing ones are created, existing ones
        /// are reset and reused. Call it before UpdateSizingGraphicsPaths, which appends to the
        /// side paths without resetting them.
        /// </summary>
        public void CreateGraphicsPaths()
        {
            if (this.graphicsPath == null)
                this.graphicsPath = new GraphicsPath();
            else
                this.graphicsPath.Reset();

            if (this.graphicsPath_Left == null)
                this.graphicsPath_Left = new GraphicsPath();
            else
                this.graphicsPath_Left.Reset();

            if (this.graphicsPath_Right == null)
                this.graphicsPath_Right = new GraphicsPath();
            else
                this.graphicsPath_Right.Reset();
        }
        /// <summary>
        /// Disposes each path and sets it to null, so calling it twice is harmless.
        /// CreateGraphicsPaths must run again before the paths are used.
        /// </summary>
        public void ClearGraphicsPaths()
        {
            if (this.graphicsPath != null)
            {
                this.graphicsPath.Dispose();
                this.graphicsPath = null;
            }
            if (this.graphicsPath_Left != null)
            {
                this.graphicsPath_Left.Dispose();
                this.graphicsPath_Left = null;
            }
            if (this.graphicsPath_Right != null)
            {
                this.graphicsPath_Right.Dispose();
                this.graphicsPath_Right = null;
            }
        }
        /// <summary>
        /// Builds the hit areas at the column's two vertical edges used for resizing. Each side
        /// gets a vertical line set in from the edge by Peak.graphicsPath_BaselineEdgesRadious,
        /// which Widen turns into a band twice that radius wide. With a radius of 3 and a rectangle
        /// from x = 100 to x = 250, the left band covers 100 to 106 and the right band 244 to 250.
        /// Both side paths must exist first; graphicsPath itself is not changed here.
        /// </summary>
        public void UpdateSizingGraphicsPaths(RectangleF drawedRectangleF)
        {
            this.graphicsPath_Left.AddLine(drawedRectangleF.Left + Peak.graphicsPath_BaselineEdgesRadious,
                drawedRectangleF.Top,
                drawedRectangleF.Left + Peak.graphicsPath_BaselineEdgesRadious,
                drawedRectangleF.Bottom);

            // Widen turns the line into the outline the pen would stroke. The pen supplies only
            // the width and is disposed straight away.
            using (Pen pen = new Pen(Color.Black, Peak.graphicsPath_BaselineEdgesRadious * 2)) this.graphicsPath_Left.Widen(pen);

            this.graphicsPath_Right.AddLine(
                drawedRectangleF.Right - Peak.graphicsPath_BaselineEdgesRadious,
                drawedRectangleF.Top,
                drawedRectangleF.Right - Peak.graphicsPath_BaselineEdgesRadious,
                drawedRectangleF.Bottom);

            // Same construction as the left edge, mirrored so that the band ends at the
            // rectangle's right side.
            using (Pen pen = new Pen(Color.Black, Peak.graphicsPath_BaselineEdgesRadious * 2)) this.graphicsPath_Right.Widen(pen);
        }

    }
}
