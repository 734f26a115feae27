/*
 * Holds an ordered, serializable list of DisplayedCurve items along with the display settings of
 * the surface they are drawn on: background colour, time axis, remarks, font and the saved-range
 * flag. Property setters and list mutators set MemberModified, and the insert and remove hooks
 * raise ListChanged so a bound list consumer learns of additions and deletions. Both CopyFrom
 * overloads and DeSerialize clear the list and rebuild it from new DisplayedCurve instances
 * created with this list as parent. DeSerialize must read values in exactly the order Serialize
 * writes them: base data, the four settings, the font, the time axis, then the curve count and
 * each curve.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraEditors.Repository;
using DevExpress.Data;


namespace ProTitration
	{
/////////////////////////////////////////////////////////////////////////////
[Serializable]
public class DisplayedCurveList : CC_CollectionBase, DevExpress.Data.IXtraListNotify
	{
    #region Public members definition

 	/// <summary>
 	/// Neither this field nor translateMatrix is written by Serialize or copied by CopyFrom, so
 	/// both must be set again after loading or copying.
 	/// </summary>
 	public Rectangle locatedRectangle				;	// Rectangle dans lequel la surface d'affichage est situe
	public Matrix translateMatrix				;	// Matrice de translation appliquer sur les graphiques, dpendant du rectangle prcdent (utile pour l'impression)
	public DisplayedTimeAxis  displayedTimeAxis				;	// Echelle de temps en haut de la surface de rendu des courbes
	/// <summary>
	/// Not serialized or copied; the constructor leaves it at 0.
	/// </summary>
	public int 		curChannel				;	// Voie courante affiche 
	public bool 		displayedRangeSaved			;	// Plage de visualisation sauvegarde
	public Color 		backColor				;	
	public bool 		timeAxisDisplayed			;	
	public bool 		remarksDisplayed			;	
	public Font 		font					;	// Police avec laquelle est crit ce qui est affich sur le graphique
    #endregion

    // Evenement
    public event ListChangedEventHandler ListChanged;

	/////////////////////////////////////////////////////////////////////////////
	public DisplayedCurveList(object parent) : base(parent)
		{
		// The time axis is created with this list as its parent and is never replaced afterwards;
		// CopyFrom and DeSerialize only fill in its contents.
		displayedTimeAxis	= new DisplayedTimeAxis(this)		;
		backColor			= Color.White						;
		timeAxisDisplayed	= true								;
		// The same character set value is passed again when CopyFrom rebuilds the font, so copied
		// fonts keep it.
		font				= new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte)136)	;
		}

	public bool DisplayedRangeSaved
		{
		get
			{
			return displayedRangeSaved	;
			}
		set
			{
			// The setter compares with the current value, so assigning the same value leaves
			// MemberModified unchanged; the other three setters below follow the same rule.
			if (DisplayedRangeSaved != value)
				{
				displayedRangeSaved = value		;
				MemberModified = true	;
				}
			}
		}
	public Color BackColor
		{
		get
			{
			return backColor	;
			}
		set
			{
			if (BackColor != value)
				{
				backColor = value		;
				MemberModified = true	;
				}
			}
		}
	public bool TimeAxisDisplayed
		{
		get
			{
			return timeAxisDisplayed	;
			}
		set
			{
			if (TimeAxisDisplayed != value)
				{
				timeAxisDisplayed = value		;
				MemberModified = true	;
				}
			}
		}

	public bool RemarksDisplayed
		{
		get
			{
			return remarksDisplayed	;
			}
		set
			{
			if (RemarksDisplayed != value)
				{
				remarksDisplayed = value		;
				MemberModified = true	;
				}
			}
		}
	/////////////////////////////////////////////////////////////////////////////
	public void CopyFrom(DisplayedCurveList displayedCurveList)
		{
		// Copies only the display settings; curChannel, locatedRectangle and translateMatrix keep
		// their current values.
		displayedRangeSaved	= displayedCurveList.displayedRangeSaved	;
		backColor				= displayedCurveList.backColor				;
		timeAxisDisplayed		= displayedCurveList.timeAxisDisplayed		;
		remarksDisplayed		= displayedCurveList.remarksDisplayed		;
        // Builds a new Font from the source's family, point size and style instead of sharing the
        // source's Font object, so disposing one list's font does not affect the other.
        font = new Font(displayedCurveList.font.FontFamily,
            displayedCurveList.font.SizeInPoints,
            displayedCurveList.font.Style, System.Drawing.GraphicsUnit.Point, (byte)136);
		displayedTimeAxis.CopyFrom(displayedCurveList.displayedTimeAxis)		;

		// Clear and each Add set MemberModified, so after a full copy the list counts as modified.
		Clear()																;
		for (int i=0; i<displayedCurveList.Count ; i++)
			{
			// Each copy is built with this list as its parent before its contents are copied, so
			// copied curves belong to this list and not to the source.
			DisplayedCurve  displayedCurve = new DisplayedCurve(this) ;
			displayedCurve.CopyFrom(displayedCurveList[i])					;
			Add(displayedCurve)												;
			}
		}
	/////////////////////////////////////////////////////////////////////////////
	public override void Serialize(System.IO.Stream stream, IFormatter formatter)
		{
		// The base data is written first, and DeSerialize reads it back first in the same
		// position.
		base.Serialize(stream,formatter);
        formatter.Serialize(stream, displayedRangeSaved				)	;		
		formatter.Serialize(stream, backColor						)	;
		formatter.Serialize(stream, timeAxisDisplayed				)	;
		formatter.Serialize(stream, remarksDisplayed				)	;		
		formatter.Serialize(stream, font							)	;		

		displayedTimeAxis.Serialize(stream, formatter)	;

		// The count precedes the curves so DeSerialize knows how many elements to read back.
		formatter.Serialize(stream,Count);
		for (int i=0;i<Count;i++)
			{
			this[i].Serialize(stream, formatter)			;
			}
		}
	/////////////////////////////////////////////////////////////////////////////
	public bool DeSerialize(System.IO.Stream stream, IFormatter formatter)
		{
		base.DeSerialize(stream,formatter);
		

		SampleRunForm sampleRunForm = (SampleRunForm)Get_ParentObject("SampleRunForm");

        displayedRangeSaved = (bool)formatter.Deserialize(stream);
        backColor = (Color)formatter.Deserialize(stream);
        timeAxisDisplayed = (bool)formatter.Deserialize(stream);
        remarksDisplayed = (bool)formatter.Deserialize(stream);
        font = (Font)formatter.Deserialize(stream);

		displayedTimeAxis.DeSerialize(stream, formatter);


		// The count is read before clearing, so the elements written by Serialize are consumed in
		// order right after it.
		int iCount = (int)formatter.Deserialize(stream);
		Clear()												;
		for (int i=0;i<iCount;i++)
			{
			// The empty curve is added first and then filled from the stream, so it is already in
			// this list when its own DeSerialize runs.
			Add(new DisplayedCurve(this))				;
			this[i].DeSerialize(stream, formatter)		;
			}

		// Clear and Add set MemberModified while loading, so it is reset here and a freshly loaded
		// list counts as unmodified.
		MemberModified = false;

		// Always returns true; a read error surfaces as an exception from the formatter or a
		// failing cast, not as false.
		return true;
		}
	/////////////////////////////////////////////////////////////////////////////
	public enum enum_Purposes_CopyFrom
		{
		ForImage,
		ForPrint,
		Default
		} // End of  Enum " enum_Purposes_CopyFrom"
	/////////////////////////////////////////////////////////////////////////////
	public void CopyFrom(DisplayedCurveList displayedCurveList,
		enum_Purposes_CopyFrom purposes_CopyFrom)
		{
		// Unlike the one-argument overload, this copies only the time axis and the curves;
		// backColor, font and the flags keep this list's values unless the purpose is ForImage.
		displayedTimeAxis.CopyFrom(displayedCurveList.displayedTimeAxis)		;

		Clear()																;

		for (int i=0; i<displayedCurveList.Count ; i++)
			{
			Add(new DisplayedCurve(this)											)	;
			// The purpose is passed on to each curve's own CopyFrom.
			this[i].CopyFrom(displayedCurveList[i], purposes_CopyFrom)				;
			}

		// Only ForImage changes list-level state, turning off the saved range, time axis and
		// remarks; ForPrint and Default leave them as they were.
		if (purposes_CopyFrom == enum_Purposes_CopyFrom.ForImage)
			{
			displayedRangeSaved		= false	;
			timeAxisDisplayed		= false	;	
			remarksDisplayed		= false	;	
			}
		}
	/////////////////////////////////////////////////////////////////////////////
	protected override void OnInsertComplete(int index, Object value)
		{
		base.OnInsertComplete(index,value);
		// An item that is not a DisplayedCurve gets no owner assignment but still raises
		// ItemAdded.
		DisplayedCurve displayedCurve = value as DisplayedCurve;
		if (displayedCurve != null)
			displayedCurve.OwnerList = this		;
		OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
		MemberModified = true	;
		}
	/////////////////////////////////////////////////////////////////////////////
	protected override void OnRemoveComplete(int index, Object value)
		{
		base.OnRemoveComplete(index,value);
		OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
		MemberModified = true	;
		}
	/////////////////////////////////////////////////////////////////////////////
	protected internal void OnRecordChanged(ListChangedEventArgs e)
		{
		// With no subscribers the event is skipped, so list changes made before binding raise
		// nothing.
		if (ListChanged != null)
			ListChanged(this, e);
		}
	/////////////////////////////////////////////////////////////////////////////
	#region add, contains and remove
	public int Add(DisplayedCurve displayedCurve)
		{
		MemberModified = true	;
		// Returns the new item's index.
		return List.Add(displayedCurve);
		}

	public bool Contains(DisplayedCurve displayedCurve)
		{
		return List.Contains(displayedCurve);
		}


	public void Remove(DisplayedCurve displayedCurve)
		{
		List.Remove(displayedCurve);
		MemberModified = true;
		}

	public void Clear()
		{
		List.Clear()				;
		MemberModified = true	;
		}

	public void Insert(int index, DisplayedCurve displayedCurve)
		{
		List.Insert(index, displayedCurve);
		MemberModified = true;
		}

	public int IndexOf(object value)
		{
		return List.IndexOf(value);
		}
	#endregion

	/////////////////////////////////////////////////////////////////////////////
	public DisplayedCurve this[int index]
		{
		get
			{
			return (DisplayedCurve)List[index];
			}
		set
			{
			// Unlike Add, Remove and Insert, the setter does not set MemberModified itself.
			List[index] = value;
			}
		}
	/////////////////////////////////////////////////////////////////////////////
	public DisplayedCurve NextDisplayedCurve(DisplayedCurve displayedCurve)
		{
		int index = IndexOf(displayedCurve);
		// With three curves, the curve at index 2 gives null, as does a curve that is not in the
		// list (index -1).
		if (index >= 0 && index+1 < Count)
			{
			return this[index+1];
			}
		else
			return null;
		}
	/////////////////////////////////////////////////////////////////////////////
	public DisplayedCurve PreviousDisplayedCurve(DisplayedCurve displayedCurve)
		{
		int index = IndexOf(displayedCurve);
		// A curve that is not found gives index -1, so the test is -2 >= 0 and the result is null,
		// the same result as for the first curve.
		if (index-1 >= 0)
			{
			return this[index-1];
			}
		else
			return null;
		}
	/////////////////////////////////////////////////////////////////////////////
	public int DisplayedAxisesCount
		{
		get
			{
			int displayedAxisesCount = 0;
			for (int i=0; i<Count; i++)
				{
				// Counts only curves that are both shown and have their axis shown; for example,
				// three curves with two shown and one of those with its axis give 1.
				if (this[i].CurveDisplayed
					&& this[i].AxisDisplayed)
					displayedAxisesCount++;
				}
			return displayedAxisesCount;
			}
		}		
	/////////////////////////////////////////////////////////////////////////////
	public void DisposeZommingAndScrollingControls()
		{
		for (int i=0; i<Count ; i++)
			{
			// Each curve's controls are released first and the time axis's controls last.
			this[i].DisposeZommingAndScrollingControls()	;
			}
		displayedTimeAxis.DisposeZommingAndScrollingControls();
		}
	/////////////////////////////////////////////////////////////////////////////
	public void SetAll_haveToFillGraphPathOfPeaks()
		{
		for (int i=0; i<Count ; i++)
			{
			// Calls Set on each curve currently in the list; curves added later are not affected.
			this[i].haveToFillGraphPathOfPeaks.Set();
			}
		}
	/////////////////////////////////////////////////////////////////////////////

	} // End of class "DisplayedCurveList"
}
