/*
 * Keeps the time axes of a curve display, persists them, and draws each as a ruler of tick marks
 * and value labels. DisplayedTimeAxisList writes and reads its axes in order, and raises
 * ListChanged when an axis is added, removed or edited. Each DisplayedTimeAxis holds a visible
 * range (displayedBegin to displayedEnd) and a linear value-to-pixel mapping that
 * UpdateMappingData rebuilds from that range and the width of locatedRectangle. DisplayAxis draws
 * under a mutex and records each drawn range so BackToPreviuosDisplayedDataRanges can step back.
 * The scroll bar and zoom handlers change the range through the DisplayedBegin and DisplayedEnd
 * properties, then ask detectorCurvePictureBox to relayout and refresh.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.DXErrorProvider;

namespace ProTitration
{
	/// <summary>
	/// Ordered collection of axes that tracks edits in MemberModified and reports changes to
	/// ListChanged subscribers, such as bound editors.
	/// </summary>
	[Serializable]
	public class DisplayedTimeAxisList : CC_CollectionBase, DevExpress.Data.IXtraListNotify
	{
		/// <summary>
		/// The parent is handed to the base collection; items added later reach their ancestors
		/// through this list.
		/// </summary>
		public DisplayedTimeAxisList(Object parent): base(parent)
		{}

		/// <summary>
		/// Writes the base data, then the count, then each axis in index order; DeSerialize reads
		/// the stream back in exactly this order.
		/// </summary>
		public override void Serialize(Stream stream, IFormatter formatter)
		{
			base.Serialize(stream,formatter);
			formatter.Serialize(stream,this.Count);
			for(int Index=0;Index<this.Count;Index++)
			{
                this[Index].Serialize(stream,formatter);
			}
		}

		/// <summary>
		/// Rebuilds the list from a stream written by Serialize and returns true.
		/// </summary>
		public bool DeSerialize(Stream stream, IFormatter formatter)
		{
			base.DeSerialize(stream,formatter);
			// Existing axes are dropped first so the loaded ones are not appended after them.
			this.Clear();
			int Count=(int)(formatter.Deserialize(stream));
			for(int Index=0;Index<Count;Index++)
			{
                // Each axis is added before it reads its data, because
                // DisplayedTimeAxis.DeSerialize looks up its DisplayedCurveList ancestor through
                // this list. The list was just cleared, so the new axis sits at Index.
                this.Add(new DisplayedTimeAxis(this));
                this[Index].DeSerialize(stream,formatter);
			}
            // Clear, Add and OnInsertComplete all set the flag; resetting it here marks a freshly
            // loaded list as unchanged.
            this.MemberModified=false;
			return true;
		}

		/// <summary>
		/// This method gets called in the process of a new record being added.
		/// </summary>
		///
		protected override void OnInsertComplete(int index, object value) 
		{
			// Giving the axis its OwnerList lets its own property setters raise ItemChanged
			// through this list. Values that are not a DisplayedTimeAxis are skipped here but
			// still announced.
			base.OnInsertComplete(index, value);
            DisplayedTimeAxis displayedTimeAxis=value as DisplayedTimeAxis;
			if(displayedTimeAxis!=null) displayedTimeAxis.OwnerList=this;
			// fire the list changed event
			OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemAdded ,index));
            this.MemberModified=true;
		}

		/// <summary>
		/// This method gets called in the process of a record being removed.
		/// </summary>
		/// 
		protected override void OnRemoveComplete(int index, object value) 
		{
			// Subscribers get ItemDeleted with the index the axis had before removal.
			base.OnRemoveComplete(index,value);
			OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted ,index));
            this.MemberModified=true;
		}

		/// <summary>
		/// This event is fired when something in a record is changed.
		/// </summary>
		/// 
        #region >>> ListChanged Event <<<
		public event ListChangedEventHandler ListChanged=null;
		#endregion

		/// <summary>
		/// Axes call this through OwnerList to report their own edits; with no subscribers nothing
		/// happens.
		/// </summary>
		protected internal void OnRecordChanged(ListChangedEventArgs e) 
		{
			if (ListChanged != null) 
			{
				ListChanged(this, e);
			}
		}

		/// <summary>
		/// Returns the index the new axis got; the insert hook above also runs and sets its
		/// OwnerList.
		/// </summary>
		public int Add(DisplayedTimeAxis displayedTimeAxis) 
		{
			this.MemberModified=true;
			return List.Add(displayedTimeAxis);
		}

		/// <summary>
		/// Delegates to the inner list, which compares items with Equals.
		/// </summary>
		public bool Contains(DisplayedTimeAxis displayedTimeAxis) 
		{
			return List.Contains(displayedTimeAxis);
		}

		/// <summary>
		/// Marks the list modified after the removal, including when the removal raises
		/// ItemDeleted.
		/// </summary>
		public void Remove(DisplayedTimeAxis displayedTimeAxis) 
		{
			List.Remove(displayedTimeAxis);
			this.MemberModified=true;
		}

		/// <summary>
		/// Marks the list modified even when it was already empty.
		/// </summary>
		public void Clear()
		{
			List.Clear();
			this.MemberModified=true;
		}

		/// <summary>
		/// The insert hook runs here as well, so ItemAdded is raised with the given index.
		/// </summary>
		public  void Insert(int index, DisplayedTimeAxis displayedTimeAxis) 
		{
			List.Insert(index,displayedTimeAxis);
			this.MemberModified=true;
		}

		/// <summary>
		/// Returns -1 when the value is absent; the Next and Previous lookups below rely on that.
		/// </summary>
		public int IndexOf(object value) 
		{
			return List.IndexOf(value);
		}

		/// <summary>
		/// The setter stores through the inner list but does not touch MemberModified itself.
		/// </summary>
		public DisplayedTimeAxis this[int index]
		{
			get 
			{
                return (DisplayedTimeAxis)(List[index]);
			}
			set 
			{
				List[index]=value;
			}
		}
        
        /// <summary>
        /// Returns null for the last axis and for an axis that is not in the list (IndexOf gives
        /// -1). With three axes, passing the one at index 2 gives 3, which is not below Count, so
        /// null.
        /// </summary>
        public DisplayedTimeAxis NextDisplayedTimeAxis(DisplayedTimeAxis displayedTimeAxis)
        {
            int Index=IndexOf(displayedTimeAxis);
            if(Index>=0 && (Index+1)<this.Count) return this[Index+1];
            else return null;
        }

        /// <summary>
        /// An absent axis gives -1 and the first axis gives 0; both make Index-1 negative, so null
        /// is returned.
        /// </summary>
        public DisplayedTimeAxis PreviousDisplayedTimeAxis(DisplayedTimeAxis displayedTimeAxis)
        {
            int Index=IndexOf(displayedTimeAxis);
            if(Index-1>=0) return this[Index-1];
            else return null;
        }
    }

	[Serializable]
	public partial class DisplayedTimeAxis:MBRObj
	{
        /// <summary>
        /// DisplayAxis waits on this for the whole drawing and releases it before each return, so
        /// it must be assigned before any drawing.
        /// </summary>
        public Mutex tobeExclusivelyUsed;
        
        /// <summary>
        /// When null, the position tip, the scroll bar setup and the relayout requests are all
        /// skipped.
        /// </summary>
        public DetectorCurvePictureBox detectorCurvePictureBox;

        /// <summary>
        /// Floating box that shows the value under the pointer; its font is replaced on every tip
        /// and the old one disposed.
        /// </summary>
        public PictureBox pictureBox_Slider;
        public Font pictureBox_Slider_Font;

        /// <summary>
        /// These controls are released by DisposeZommingAndScrollingControls.
        /// </summary>
        public DevExpress.XtraEditors.HScrollBar hScrollBar;
        public DevExpress.XtraEditors.SimpleButton simpleButton_ZoomIn;
        public DevExpress.XtraEditors.SimpleButton simpleButton_ZoomOut;

        public Object sourceObject;
        
        /// <summary>
        /// Area of the axis in the picture box: its width drives the mapping, its left edge
        /// converts pointer x into axis coordinates, and its height sizes the labels.
        /// </summary>
        public Rectangle locatedRectangle;
        /// <summary>
        /// Applied as the Graphics transform during DisplayAxis so the axis can be drawn from a
        /// local origin of 0,0.
        /// </summary>
        public Matrix translateMatrix;

        public String sourceObjectTypeName;

        public int sourceIndex;

        public String axisText;
        public Color axisColor;
        
        /// <summary>
        /// Visible range in axis units. Writing the fields directly skips change events and
        /// MemberModified; the properties do both.
        /// </summary>
        public float displayedBegin, displayedEnd;
        /// <summary>
        /// A value v maps to pixel mappingFactor*v + mappingDisplace; GetPointedValue inverts this.
        /// </summary>
        public float mappingFactor, mappingDisplace;
        /// <summary>
        /// Ranges recorded by DisplayAxis; they stay null until the first complete draw.
        /// </summary>
        public IndexedFloatValueList displayedBegin_RecentList, displayedEnd_RecentList;

        /// <summary>
        /// Bounds of the data: a repeated label resets the range to them, and SetData_hScrollBar
        /// clamps to them.
        /// </summary>
        public float minimum, maximum;

        private DisplayedTimeAxisList ownerList;

        /// <summary>
        /// Time of the last scroll event that was acted on, used to drop events arriving within 10
        /// ms of it.
        /// </summary>
        public DateTime prev_hScrollBar_Scroll;
        
        /// <summary>
        /// Raises ItemChanged with this axis's position; an axis that was never inserted into a
        /// list raises nothing.
        /// </summary>
        public void OnRecordChanged()
        {
                if(OwnerList!=null) OwnerList.OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemChanged ,OwnerList.IndexOf(this)));
        }
           
        /// <summary>
        /// Copies the persisted and range values by field, so no change event is raised and
        /// MemberModified is left as it was. Controls, mutex, rectangle, history and owner are not
        /// copied.
        /// </summary>
        public void CopyFrom (DisplayedTimeAxis displayedTimeAxis)
        {
            sourceObjectTypeName=displayedTimeAxis.sourceObjectTypeName;
            sourceIndex=displayedTimeAxis.sourceIndex;
            axisText=displayedTimeAxis.axisText;
            axisColor=displayedTimeAxis.axisColor; 
            displayedBegin=displayedTimeAxis.displayedBegin;
            displayedEnd=displayedTimeAxis.displayedEnd;
            minimum=displayedTimeAxis.minimum;
            maximum=displayedTimeAxis.maximum;
            mappingFactor=displayedTimeAxis.mappingFactor;
            mappingDisplace=displayedTimeAxis.mappingDisplace;
        }
			
       	/// <summary>
       	/// Exact float comparison of both ends; ranges that differ only by rounding count as
       	/// different.
       	/// </summary>
       	public bool IsEqual_DisplayedRange (DisplayedTimeAxis displayedTimeAxis)
        {
            if(this.displayedBegin!=displayedTimeAxis.displayedBegin) return false;
            if(this.displayedEnd!=displayedTimeAxis.displayedEnd) return false;
            return true;
        }
        
        /// <summary>
        /// Field order here must match DeSerialize: type name, index, text, color, begin, end,
        /// factor, displacement.
        /// </summary>
        public override void Serialize(Stream stream, IFormatter formatter)
        {
            base.Serialize(stream,formatter);
            formatter.Serialize(stream, this.sourceObjectTypeName);
            formatter.Serialize(stream, this.sourceIndex);
            formatter.Serialize(stream, this.axisText);
            formatter.Serialize(stream, this.axisColor);
            formatter.Serialize(stream, this.displayedBegin);
            formatter.Serialize(stream, this.displayedEnd);
            formatter.Serialize(stream, this.mappingFactor);
            formatter.Serialize(stream, this.mappingDisplace);
        }

        /// <summary>
        /// The DisplayedCurveList is looked up among the parents, so this axis may be deserialized
        /// in it or in a DisplayedTimeAxisList that it holds.
        /// </summary>
        public override bool DeSerialize(Stream stream, IFormatter formatter)
        {
            base.DeSerialize(stream,formatter);
            this.sourceObjectTypeName=(String)(formatter.Deserialize(stream));
            this.sourceIndex=(int)(formatter.Deserialize(stream));
            this.axisText=(String)(formatter.Deserialize(stream));
            this.axisColor=(Color)(formatter.Deserialize(stream));

            // Needs a DisplayedCurveList ancestor; its DisplayedRangeSaved flag decides whether
            // the stored range replaces the current one.
            DisplayedCurveList D_DisplayedCurveList=(DisplayedCurveList)this.Get_ParentObject("DisplayedCurveList");
            if(D_DisplayedCurveList.DisplayedRangeSaved)
            {
                this.displayedBegin=(float)(formatter.Deserialize(stream));
                this.displayedEnd=(float)(formatter.Deserialize(stream));
            }
            else
            {
                // The two range values are still read when not wanted, so the mapping values that
                // follow line up in the stream.
                float Dummy0=(float)(formatter.Deserialize(stream));
                float Dummy1=(float)(formatter.Deserialize(stream));
            }
            this.mappingFactor=(float)(formatter.Deserialize(stream));
            this.mappingDisplace=(float)(formatter.Deserialize(stream));

            // Assigning by field raised nothing, and the object is marked unchanged after loading.
            this.MemberModified=false;
            return true;
        }
        
        #region >>> OwnerList Property <<<
        /// <summary>
        /// Set by DisplayedTimeAxisList when the axis is inserted; used only to report changes.
        /// </summary>
        internal DisplayedTimeAxisList OwnerList
        {
            get {return ownerList;}
            
	    set {ownerList=value;}
        }
        #endregion

        #region >>> AxisColor Property <<<
        /// <summary>
        /// Setting the same color does nothing; a new color raises ItemChanged and marks the axis
        /// modified.
        /// </summary>
        public Color AxisColor
        {
            get {return axisColor;}
            
            set
            {
                if(this.AxisColor== value) return;
                axisColor= value;
                OnRecordChanged();
                this.MemberModified=true;
            }
        }
        #endregion

       #region >>> IndexInList Property (read-only) <<<
        /// <summary>
        /// Reads the base parent rather than OwnerList and requires it to be a
        /// DisplayedTimeAxisList; otherwise the cast throws.
        /// </summary>
        public int IndexInList
        {
            get
            {
                DisplayedTimeAxisList OwnerList=(DisplayedTimeAxisList)(this.parent);
                return OwnerList.IndexOf(this);
            }
        }
	    #endregion

        #region >>> DisplayedRanges(Begin/End) Property Test <<<
        /// <summary>
        /// Does not rebuild the mapping; ExpandDisplayedDataRange, TranslateDisplayedDataRange and
        /// DisplayAxis call UpdateMappingData for that. The axis is marked modified only when the
        /// DisplayedCurveList saves ranges, since DeSerialize discards them otherwise.
        /// </summary>
        public float DisplayedBegin
        {
            get 
            {
                return this.displayedBegin;
            }
 
            set
            {
                if(this.DisplayedBegin== value) return;
                this.displayedBegin= value;
                OnRecordChanged();
                DisplayedCurveList D_DisplayedCurveList=(DisplayedCurveList)this.Get_ParentObject("DisplayedCurveList");
                if(D_DisplayedCurveList.DisplayedRangeSaved==true)
                    this.MemberModified=true;
            }
        }

        /// <summary>
        /// Same rules as DisplayedBegin: equal values are ignored, subscribers are told, and a
        /// DisplayedCurveList ancestor is required.
        /// </summary>
        public float DisplayedEnd
        {
            get 
            {
                return this.displayedEnd;
            }
 
            set
            {
               if(this.DisplayedEnd== value) return; 
               this.displayedEnd= value;
               this.OnRecordChanged();
               DisplayedCurveList D_DisplayedCurveList=(DisplayedCurveList)this.Get_ParentObject("DisplayedCurveList");
               if(D_DisplayedCurveList.DisplayedRangeSaved==true)
                   this.MemberModified=true;
            }
        }
        #endregion
       
        #region >>> DisposeZommingAndScrollingControls  <<<
        /// <summary>
        /// Each control is nulled after disposal, so calling this again does nothing and null
        /// checks elsewhere see the control is gone.
        /// </summary>
        public void DisposeZommingAndScrollingControls()
        {
            if(this.hScrollBar!=null)
            {
                hScrollBar.Dispose();
                hScrollBar=null;
            }
            if(this.pictureBox_Slider!=null)
            {
                pictureBox_Slider.Dispose();
                pictureBox_Slider=null;
            }
            if(this.simpleButton_ZoomIn!=null)
            {
                simpleButton_ZoomIn.Dispose();
                simpleButton_ZoomIn=null;
            }
            if(this.simpleButton_ZoomOut!=null)
            {
                simpleButton_ZoomOut.Dispose();
                simpleButton_ZoomOut=null;
            }
        }
        #endregion

       #region >>> DisplayAxis <<<
        /// <summary>
        /// Draws ticks, value labels, a baseline and the title for the current range. It returns
        /// true after drawing or for a zero-width range. It returns false when two drawn labels
        /// read the same; in that case it resets the range to minimum..maximum and asks for a
        /// relayout.
        /// </summary>
        public bool DisplayAxis(Graphics gf, DetectorData detectorData)
        {
            // Every return below releases this mutex; any new early return must do the same, or
            // the next draw blocks.
            tobeExclusivelyUsed.WaitOne();

            DisplayedCurveList D_DisplayedCurveList=(DisplayedCurveList)(this.Get_ParentObject("DisplayedCurveList"));
            SampleRun sampleRun=(SampleRun)D_DisplayedCurveList.Get_ParentObject("SampleRun");

            bool IsDisplaySpectra=false; 
            
            // The mapping must match the current range and width before tick values are turned
            // into pixels.
            this.UpdateMappingData();

            // Local coordinates start at 0,0 because translateMatrix moves the origin to the axis
            // area.
            Rectangle displayRectangle=new Rectangle(0, 0, this.locatedRectangle.Width, this.locatedRectangle.Height);

            // The caller's clip and transform are restored before each return.
            Region OriginalClip=gf.Clip;
            Matrix originalMatrix=gf.Transform;

            gf.Transform=translateMatrix;

            // One pixel is added to width and height so a line drawn at x = Width, like the right
            // end of the baseline, is not clipped.
            gf.Clip=new Region(new Rectangle(displayRectangle.Left, displayRectangle.Top, displayRectangle.Width +1, displayRectangle.Height +1));

            // The layout splits half the height into tenths. For a height of 40: ticks are 4 px
            // long from the top, labels start at y = 6 with at most 16 px height, and the title
            // starts at y = 22.
            int YPlacement=displayRectangle.Top;
            
            int Long_Line_LengthHeight = (displayRectangle.Height/2)*2/10;
            int Long_Line_YPlacement = YPlacement;
            
            int Volt_MaximumStringHeight = (displayRectangle.Height/2)*8/10;

            int VoltString_YPlacement = Long_Line_YPlacement + Long_Line_LengthHeight +displayRectangle.Height/2 * 1/10;
            int Volt_StringHeight = (displayRectangle.Height/2)*8/10;

            int TitleString_YPlacement = displayRectangle.Height - (displayRectangle.Height/2)*9/10;

            SizeF MeasuredSizeF;
            
            // Starts at 72 pt and steps down until axisText measures shorter than the allowed
            // height, stopping at 1 pt. The font is created before the 1 pt check, so the loop
            // always leaves a usable font.
            int TitleFontSize=72;
            Font TitleFont=null;
            String MeasuredString=this.axisText;
            while(true)
            {
                TitleFont=new Font("Arial",TitleFontSize,FontStyle.Regular,GraphicsUnit.Point,(byte)136);

                if(TitleFontSize==1) break;
                
                MeasuredSizeF=gf.MeasureString(MeasuredString, TitleFont);
                if(MeasuredSizeF.Height< Volt_StringHeight) break;
                TitleFont.Dispose();
                TitleFontSize--;
            }
            
            // The label font is sized the same way, and also by measuring axisText.
            TitleFontSize=72;
            Font Volt_Font=null;
            String prev_String="";
            while(true)
            {
                Volt_Font=new Font("Arial",TitleFontSize,FontStyle.Regular,GraphicsUnit.Point,(byte)136);
                
                if(TitleFontSize==1) break;
                
                MeasuredSizeF=gf.MeasureString(MeasuredString, Volt_Font);
                if(MeasuredSizeF.Height< Volt_MaximumStringHeight) break;
                Volt_Font.Dispose();
                TitleFontSize--;
            }
            
            SolidBrush Axis_SolidBrush=new SolidBrush(Color.Black);
            
            
            // Absolute width of the visible range; it picks the tick spacing below.
            float delta = Math.Abs(this.displayedEnd - this.displayedBegin);

            // A zero-width range draws nothing; the caller's clip and transform are put back.
            if(delta==0) 
            {
                gf.Clip=OriginalClip;
                gf.Transform=originalMatrix;
                this.tobeExclusivelyUsed.ReleaseMutex();
                return true;
            }

            // Resolution is ticks per unit. Above 1 it is found from the number of integer digits:
            // for delta 250, 250/10=25, 250/100=2, 250/1000=0, so i=3 and Resolution=1/100 (a tick
            // every 100). At or below 1 the smallest i with delta*10^i above 1 is used: delta 0.05
            // gives 0.5, then 5, so Resolution=100 (a tick every 0.01).
            float Resolution=1;
            if(delta > 1)
            {
                double i=1.0; 
                while(true)
                {
                    if(((int)delta/(int)Math.Pow(10d, i))==0)
                    {
                        Resolution=1f/ (float)Math.Pow(10d,(i-1d));
                        break;
                    }
                    else 
                        i +=1.0;
                }
            }
            else
            {
                double i=1.0;
                while(true)
                {
                    if((delta * Math.Pow(10d, i))>1)
                    {
                        Resolution=(float)Math.Pow(10d, i);
                        break;
                    }
                    else 
                        i ++;
                }
            }

            // Ends converted to tick indices and truncated toward zero. For the range 130..380 at
            // Resolution 1/100 this gives 1 and 3.
            int Begin_Ind = (int)(this.displayedBegin * Resolution);
            int End_Ind = (int)(this.displayedEnd * Resolution);
            
            SizeF GetSizeF;

            // Union of the areas claimed by labels drawn so far; new labels must stay clear of it.
            Region prev_Drawned_LocatedStringRegion=new Region();
            prev_Drawned_LocatedStringRegion.MakeEmpty();
            int drawnStringCount=0;
            
            // Fraction of one tick step added to every index. Passes after the first move it to
            // place labels between the main ticks.
            float GoingTo_DisplayVirtualPointValue=0;
            
            // The first time the loop falls short of 61 labels, IsChanged switches on refinement
            // in tenths of a step (Dense_Factor 10); Display_Count counts the refinement passes.
            bool IsChanged=false;
            int Dense_Factor=1;
			int Display_Count=0;
            
            while(true)
            {
                // One extra index on each side catches ticks lost to truncation. Values outside
                // the range are skipped, so for 130..380 indices 0 to 4 give 0..400 and only 200
                // and 300 remain.
                for(int XIndex=Begin_Ind-1;XIndex<=End_Ind+1;XIndex++)
                {
                    float Pointed_X=(XIndex + GoingTo_DisplayVirtualPointValue)/Resolution;
                    if(Pointed_X<this.displayedBegin || Pointed_X> this.displayedEnd) continue;

                    float GoingTo_DisplayRealPointValue_X=this.GetMappedDisplayedValue(Pointed_X);

                    // Rounds to 2 decimals, then 4, 6 and so on until the result is not zero, so
                    // tiny values still show digits. For example 0.0003 rounds to 0 at 2 decimals
                    // and to 0.0003 at 4. A zero value skips the loop and prints 0.
                    float Value_Keep_9Digits=0;
                    int roundingIndex=2;
                    while(Pointed_X!=0)
                    {
                        Value_Keep_9Digits=(float)(Math.Round(Pointed_X, roundingIndex));
                        if(Value_Keep_9Digits!=0) break;
                        roundingIndex+=2;
                    }
                    
                    MeasuredString=Value_Keep_9Digits.ToString();
            
                    // The label is centered on its tick but pushed inside the axis. With a width
                    // of 300, a 40 px label at x=290 would end at 310, so it is placed at 260.
                    GetSizeF=gf.MeasureString(MeasuredString, Volt_Font);
                    
                    RectangleF ChangedRectangleF;
                    if((int)(GoingTo_DisplayRealPointValue_X-(GetSizeF.Width/2)+GetSizeF.Width)>displayRectangle.Width) 
                         ChangedRectangleF=new RectangleF(displayRectangle.Width-GetSizeF.Width, VoltString_YPlacement, GetSizeF.Width, GetSizeF.Height);
                    else if((int)(GoingTo_DisplayRealPointValue_X-GetSizeF.Width/2)<0) 
                         ChangedRectangleF=new RectangleF(0, VoltString_YPlacement, GetSizeF.Width, GetSizeF.Height);
                    else ChangedRectangleF=new RectangleF(GoingTo_DisplayRealPointValue_X-GetSizeF.Width/2, VoltString_YPlacement, GetSizeF.Width, GetSizeF.Height);
                    
                    // The collision area is the label widened to twice its width around the same
                    // center. Two labels of width w therefore need centers at least 2w apart,
                    // leaving a gap of w between the texts.
                    RectangleF locatedStringRectangleF=ChangedRectangleF; float tempWidth=locatedStringRectangleF.Width; float tempLeft=locatedStringRectangleF.Left+(locatedStringRectangleF.Width)/2;
                    tempWidth=tempWidth *2; locatedStringRectangleF.X=tempLeft -(tempWidth/2); locatedStringRectangleF.Width=tempWidth; 
                    Region locatedStringRegion=new Region(locatedStringRectangleF);
                    bool forThisTime=false;
                    // The first label is drawn unconditionally and starts the claimed area.
                    if(prev_Drawned_LocatedStringRegion.IsEmpty(gf)==true)
                    {
                        gf.DrawString(MeasuredString, Volt_Font, Axis_SolidBrush, ChangedRectangleF);
                        prev_Drawned_LocatedStringRegion=locatedStringRegion;
                        drawnStringCount+=1;
                        // An identical consecutive label means the step is finer than the rounding
                        // can show. The range is reset and a relayout is requested; the clip and
                        // transform are put back and the mutex is released before returning.
                        if(MeasuredString==prev_String)
                            {this.DisplayedBegin=this.minimum; this.DisplayedEnd=this.maximum; if(this.detectorCurvePictureBox!=null) {this.detectorCurvePictureBox.haveToReArrangeLayOut.Set(); this.detectorCurvePictureBox.Refresh();} gf.Clip=OriginalClip; gf.Transform=originalMatrix; this.tobeExclusivelyUsed.ReleaseMutex(); return false;}
                        // Only the most recently drawn label is kept for the repeat test, so only
                        // consecutive drawn labels are compared.
                        prev_String=MeasuredString;
                        forThisTime=true;
                    }
                    else
                    {
                        // Intersect changes locatedStringRegion in place, so a fresh region is
                        // built for the union below.
                        locatedStringRegion.Intersect(prev_Drawned_LocatedStringRegion);
                        if(locatedStringRegion.IsEmpty(gf)==true)
                        {
                            gf.DrawString(MeasuredString, Volt_Font, Axis_SolidBrush, ChangedRectangleF);
                            prev_Drawned_LocatedStringRegion.Union(new Region(locatedStringRectangleF));
                            drawnStringCount+=1;
                            // Same repeat test and reset as for the first label.
                            if(MeasuredString==prev_String)
                                {this.DisplayedBegin=this.minimum; this.DisplayedEnd=this.maximum; if(this.detectorCurvePictureBox!=null) {this.detectorCurvePictureBox.haveToReArrangeLayOut.Set(); this.detectorCurvePictureBox.Refresh();} gf.Clip=OriginalClip; gf.Transform=originalMatrix; this.tobeExclusivelyUsed.ReleaseMutex(); return false;}
                            prev_String=MeasuredString;
                            forThisTime=true;
                        }
                    }
                    // A tick line is drawn only where a label was placed, reaching down
                    // Long_Line_LengthHeight from the top edge.
                    if(forThisTime==true)
                    {
                        gf.DrawLine(new Pen(new SolidBrush(System.Drawing.Color.Black), 1), GoingTo_DisplayRealPointValue_X, Long_Line_YPlacement, GoingTo_DisplayRealPointValue_X, Long_Line_YPlacement + Long_Line_LengthHeight);
                    }
                }
				
                // Stops once 61 labels exist. Otherwise the first shortfall sets Dense_Factor to
                // 10 and reruns offset 0, where every label collides with its own earlier one.
                // Later passes use offsets 0.1 to 0.9 of a step; when Display_Count reaches 10 the
                // loop ends before drawing offset 1.0.
                if(drawnStringCount >= 61) break;
                if(IsChanged==false)
                {
                    Dense_Factor*=10;
                    Display_Count=0;
                    IsChanged=true;
                }
                else
                {
                    Display_Count+=1;
                    GoingTo_DisplayVirtualPointValue=1.0f/Dense_Factor *Display_Count;
                    if(Display_Count==Dense_Factor) break;
                }
            }
            
            // Baseline along the top edge across the full width, where the ticks hang from.
            gf.DrawLine(new Pen(new SolidBrush(System.Drawing.Color.Black), 1), 0, YPlacement, displayRectangle.Width, YPlacement);
            
            // IsDisplaySpectra is false here, so the title is axisText.
            if(IsDisplaySpectra==false)
                MeasuredString=this.axisText;
            else MeasuredString="Potential / V";
            MeasuredSizeF=gf.MeasureString(MeasuredString, TitleFont);
            // The title is centered horizontally in the lower part of the axis.
            RectangleF Volt_StringRectangleF=new RectangleF(displayRectangle.Width/2-MeasuredSizeF.Width/2, TitleString_YPlacement, MeasuredSizeF.Width, MeasuredSizeF.Height);
            gf.DrawString(MeasuredString, TitleFont, Axis_SolidBrush, Volt_StringRectangleF);
            TitleFont.Dispose();
            Volt_Font.Dispose();
            
            
            gf.Clip=OriginalClip;
            gf.Transform=originalMatrix;
            
            // The history lists are created on the first full draw, without a parent.
            if(this.displayedBegin_RecentList==null)
            {
                this.displayedBegin_RecentList=new IndexedFloatValueList(null);
                this.displayedEnd_RecentList=new IndexedFloatValueList(null);
            }
            // Each completed draw appends its range, so the last entry is the range now on screen.
            this.displayedBegin_RecentList.Add(new IndexedFloatValue(this.displayedBegin_RecentList,this.DisplayedBegin), 5);
            this.displayedEnd_RecentList.Add(new IndexedFloatValue(this.displayedEnd_RecentList,this.DisplayedEnd), 5);

            this.tobeExclusivelyUsed.ReleaseMutex();

            return true;
        }
        #endregion

       #region >>> BackToPreviuosDisplayRanges <<<
        /// <summary>
        /// The last entry is the range now shown, so it is dropped and the one before it is
        /// restored through the properties. Returns false when no earlier range remains.
        /// DisplayAxis must have run once, because it creates the lists.
        /// </summary>
        public bool BackToPreviuosDisplayedDataRanges()
        {
            if(this.displayedBegin_RecentList.Count>0) {this.displayedBegin_RecentList.RemoveAt(this.displayedBegin_RecentList.Count-1); this.displayedEnd_RecentList.RemoveAt(this.displayedEnd_RecentList.Count-1);}
            if(this.displayedBegin_RecentList.Count>0)
            {
                DisplayedBegin=this.displayedBegin_RecentList[this.displayedBegin_RecentList.Count-1].FloatValue;
                DisplayedEnd=this.displayedEnd_RecentList[this.displayedEnd_RecentList.Count-1].FloatValue;
                return true;
            }
            else return false;
        }
        #endregion

       #region >>> Display_PositionTip <<<
       /// <summary>
       /// Shows the value under the pointer in a 50 px box just right of point.X, covering the
       /// upper half of the axis. Drawing goes through CreateGraphics, so the next repaint of the
       /// box erases it; Refresh runs first to clear the old tip.
       /// </summary>
       public void Display_PositionTip(Point point)
       {
            if(this.detectorCurvePictureBox==null) return;

            // pictureBox_Slider must exist whenever detectorCurvePictureBox is set, or this
            // throws.
            this.pictureBox_Slider.Visible=true;
            this.pictureBox_Slider.Location=new Point(point.X+2, this.locatedRectangle.Top+1);
            this.pictureBox_Slider.Size=new Size(50, (this.locatedRectangle.Height/2-1));
            this.pictureBox_Slider.Refresh();
            
            Graphics gf=this.pictureBox_Slider.CreateGraphics();
            
            // One pixel is taken off each size because DrawRectangle paints one pixel past its
            // width and height.
            Rectangle displayRectangle=new Rectangle(0, 0, this.pictureBox_Slider.ClientRectangle.Width-1, this.pictureBox_Slider.ClientRectangle.Height-1);
            
            SolidBrush Axis_SolidBrush=new SolidBrush(this.AxisColor);
            Pen Axis_pen=new Pen(Axis_SolidBrush,1);

            gf.DrawRectangle(Axis_pen, displayRectangle);

            // Pointer x is made relative to the axis before it is inverted through the mapping.
            float Pointed_X=this.GetPointedValue(point.X - this.locatedRectangle.Left);

            // Same decimal stepping as the tick labels; starting from Pointed_X makes a zero value
            // print as 0.
            float Value_Keep_9Digits=Pointed_X; int roundingIndex=2;
            while(Pointed_X!=0)
            {
                Value_Keep_9Digits=(float)(Math.Round(Pointed_X, roundingIndex));
                if(Value_Keep_9Digits!=0) break;
                roundingIndex+=2;
            }
            // The field owns this font, so the previous one is disposed before it is replaced.
            if(this.pictureBox_Slider_Font!=null) this.pictureBox_Slider_Font.Dispose();
            this.pictureBox_Slider_Font=GraphicRelateds.CalculateFontHeightAndWidth(gf,Value_Keep_9Digits.ToString(),displayRectangle.Width, displayRectangle.Height);
            gf.DrawString(Value_Keep_9Digits.ToString(), this.pictureBox_Slider_Font, Axis_SolidBrush, displayRectangle);
            Axis_pen.Dispose(); Axis_SolidBrush.Dispose(); gf.Dispose();
        }
        #endregion

       #region >>> Invisible_PositionTip <<<
       /// <summary>
       /// Hides the tip; an axis without a picture box returns early.
       /// </summary>
       public void Invisible_PositionTip()
       {
           if(this.detectorCurvePictureBox==null && this.detectorCurvePictureBox==null) return;
            if(this.pictureBox_Slider!=null)
                this.pictureBox_Slider.Visible=false;
       }
       #endregion

       #region >>> UpdateDisplayedDataRange <<<
        /// <summary>
        /// Turns the left and right edges of a selection, in picture-box pixels, into axis values
        /// using the current mapping. With factor 2, displacement -100 and an axis left of 10, a
        /// selection from 60 to 160 becomes 75..125.
        /// </summary>
        public void UpdateDisplayedDataRange(Rectangle selectedRectangle)
        {
            this.DisplayedBegin=GetPointedValue(selectedRectangle.Left - this.locatedRectangle.Left);
            this.DisplayedEnd=GetPointedValue(selectedRectangle.Right - this.locatedRectangle.Left);
        }
        #endregion

       #region >>> ExpandDisplayedDataRange <<<
        public void ExpandDisplayedDataRange(float factor) // 1보다 작으면 확대, 1보다 크면 축소, 1인 경우는 일관성을 위한것으로 이용하지 않는다.
        {
            
            float scaledRange=this.displayedEnd - this.displayedBegin;
            scaledRange *= factor;

            // Below 1 the begin stays and the span is scaled: 100..200 with 0.5 becomes 100..150.
            // Above 1 the scaled span is added to the end: 100..200 with 2 becomes 100..400.
            if(factor<1) this.DisplayedEnd=this.DisplayedBegin + scaledRange;
            else if(factor>1) this.DisplayedEnd += scaledRange;


            this.UpdateMappingData();
        }
        #endregion

       #region >>> TranslateDisplayedDataRange <<<
        /// <summary>
        /// Both ends move by the same amount, so the span is kept, and the mapping is rebuilt
        /// afterwards.
        /// </summary>
        public void TranslateDisplayedDataRange(float displacement)
        {
            this.DisplayedBegin= this.displayedBegin + displacement;
            this.DisplayedEnd= this.displayedEnd + displacement;
            
            this.UpdateMappingData();
        }
        #endregion
        
       #region >>> UpdateMappingData <<<
        /// <summary>
        /// Scales the range across the axis width and anchors displayedEnd to the right edge, so
        /// displayedBegin lands at 0. For width 300 and range 50..200, the factor is 2 and the
        /// displacement -100; 50 maps to 0 and 200 to 300. A zero span uses factor 1.
        /// </summary>
        public void UpdateMappingData()
        {
            Rectangle displayRectangle=new Rectangle(0,0,this.locatedRectangle.Width,this.locatedRectangle.Height);
            
            if(this.displayedEnd-this.displayedBegin!=0)
                this.mappingFactor = (displayRectangle.Width)/(this.displayedEnd - this.displayedBegin);
            else this.mappingFactor = (1);

            this.mappingDisplace = displayRectangle.Width - this.mappingFactor * this.displayedEnd;
        }
        #endregion

       #region >>> GetMappedDisplayedValue <<<
        /// <summary>
        /// Needs DisplayedCurveList and SampleRun ancestors because both lookups run. The result is
        /// in axis-local pixels; for the mapping above, 125 gives 150.
        /// </summary>
        public float GetMappedDisplayedValue(float rawTime) // 측정시간에 대응되는 화면의 Pixel 위치값을 구한다.
        {
            DisplayedCurveList D_DisplayedCurveList=(DisplayedCurveList)this.Get_ParentObject("DisplayedCurveList");
            SampleRun sampleRun=(SampleRun)D_DisplayedCurveList.Get_ParentObject("SampleRun");
            
            return this.mappingFactor * rawTime + this.mappingDisplace;
        }
        #endregion

       #region >>> GetPointedValue <<< 
        /// <summary>
        /// Inverts the mapping: with factor 2 and displacement -100, pixel 150 gives 125. Returns 0
        /// when the factor is 0.
        /// </summary>
        public float GetPointedValue(float pointed_X)
        {
            if(this.mappingFactor!=0) return ((pointed_X - this.mappingDisplace) /this.mappingFactor);
            else return 0;
        }
        #endregion
        
       #region >>> SetData_hScrollBar <<<
        /// <summary>
        /// Syncs the scroll bar with the range. Each correction changes the range through the
        /// properties and returns false before the scroll bar is set; true means the range was
        /// already valid or there is no picture box. With min 0, max 100 and range -20..30, the
        /// span stays 50 and the range becomes 0..50.
        /// </summary>
        public bool SetData_hScrollBar()
        {
            if(detectorCurvePictureBox!=null)
            {
                this.hScrollBar.Maximum=(int)maximum;
                this.hScrollBar.Minimum=(int)minimum;

                // The span is capped at the data span so a clamped range cannot overrun the
                // bounds.
                float Range_ForDisplayed=this.displayedEnd - this.displayedBegin;
                if(Range_ForDisplayed>this.maximum - this.minimum) Range_ForDisplayed=this.maximum - this.minimum;

                if(displayedBegin<this.minimum)
                {
                    this.DisplayedBegin=this.minimum;
                    this.DisplayedEnd=this.displayedBegin+Range_ForDisplayed;
                    return false;
                }

                if(displayedBegin>this.maximum)
                {
                    this.DisplayedBegin=this.maximum;
                    this.DisplayedEnd=this.displayedBegin+Range_ForDisplayed;
                    return false;
                }
                
                if(displayedEnd<this.displayedBegin)
                {
                    this.DisplayedEnd=this.displayedBegin;
                    return false;
                }

                if(displayedEnd>this.maximum)
                {
                    this.DisplayedEnd=this.maximum;
                    return false;
                }
                
                // The thumb sits at the truncated begin.
                this.hScrollBar.Value=(int)this.displayedBegin;

                // SmallChange is a tenth of the span and LargeChange a third, each at least 1. A
                // span of 60 gives 6 and 20; a span of 15 gives 1 and 5.
                Range_ForDisplayed=this.displayedEnd - this.displayedBegin;
                if((int)((Range_ForDisplayed)/10)/1>1) this.hScrollBar.SmallChange=(int)((Range_ForDisplayed)/10);
                else this.hScrollBar.SmallChange=1; 
                if((int)((Range_ForDisplayed)/(3*1))>1) this.hScrollBar.LargeChange=(int)(Range_ForDisplayed/(3*1));
                else this.hScrollBar.LargeChange=1; 
                
                
                float maximumTime=-1;
                if(detectorCurvePictureBox!=null) maximumTime=detectorCurvePictureBox.detectorData.GetMaximumTime_In_displayedCurveList_detectorPointList(null,true);
                else if(detectorCurvePictureBox!=null) maximumTime=detectorCurvePictureBox.detectorData.GetMaximumTime_In_displayedCurveList_detectorPointList(null,true);

                // Scrolling is disabled when the range already covers everything from 0 to the
                // latest time in the detector data.
                if(this.displayedBegin<=0 && this.displayedEnd>=maximumTime) this.hScrollBar.Enabled=false;
                else this.hScrollBar.Enabled=true;
            }
            
            return true;
        }
        #endregion

       #region >>> hScrollBar_Scroll <<<
        /// <summary>
        /// Moves the window to the thumb while keeping its span, and pins it to the latest data
        /// time. With span 50, latest time 300 and thumb at 280, the target 330 is too far, so the
        /// range becomes 250..300 and the thumb moves back to 250.
        /// </summary>
        public void hScrollBar_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
        {
            if((DateTime.Now-prev_hScrollBar_Scroll).TotalMilliseconds<10) return;
            prev_hScrollBar_Scroll=DateTime.Now;

            float Range_ForDisplayed=this.displayedEnd - this.displayedBegin;

            float maximumTime=-1;
            if(detectorCurvePictureBox!=null) maximumTime=detectorCurvePictureBox.detectorData.GetMaximumTime_In_displayedCurveList_detectorPointList(null,true);
            else if(detectorCurvePictureBox!=null) maximumTime=detectorCurvePictureBox.detectorData.GetMaximumTime_In_displayedCurveList_detectorPointList(null,true);

            float targetValue=this.hScrollBar.Value + Range_ForDisplayed;
            if(targetValue>maximumTime)
            {
                this.DisplayedEnd=maximumTime;
                // The end is set first so the begin can be computed from the pinned end.
                this.DisplayedBegin=DisplayedEnd-Range_ForDisplayed;
                this.hScrollBar.Value=(int)DisplayedBegin;
            }
            else
            {
                this.DisplayedBegin=this.hScrollBar.Value;
                this.DisplayedEnd=displayedBegin + Range_ForDisplayed;
            }
            
            // A relayout is requested and the box refreshed so the new range is drawn.
            if(this.detectorCurvePictureBox!=null)
                {this.detectorCurvePictureBox.haveToReArrangeLayOut.Set(); this.detectorCurvePictureBox.Refresh();}
        }
        #endregion

       #region >>> simpleButton_ZoomIn_Click <<<
        /// <summary>
        /// Halves the span and keeps the begin, then redraws through the picture box.
        /// </summary>
        public void simpleButton_ZoomIn_Click(object sender, System.EventArgs e)
        {
            this.ExpandDisplayedDataRange(0.5f);
            if(this.detectorCurvePictureBox!=null)
                {this.detectorCurvePictureBox.haveToReArrangeLayOut.Set(); this.detectorCurvePictureBox.Refresh();}
        }
        #endregion

       #region >>> simpleButton_ZoomOut_Click <<<
        /// <summary>
        /// Factor 2 adds twice the span to the end, so 100..200 becomes 100..400, then the picture
        /// box is redrawn.
        /// </summary>
        public void simpleButton_ZoomOut_Click(object sender, System.EventArgs e)
        {
            this.ExpandDisplayedDataRange(2f);
            if(this.detectorCurvePictureBox!=null)
                {this.detectorCurvePictureBox.haveToReArrangeLayOut.Set(); this.detectorCurvePictureBox.Refresh();}
        }
       #endregion
    }
}
