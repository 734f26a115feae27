/*
 * Represents one peak found in a run of detector points: its boundary indices and straight
 * baseline, the figures derived from them, averaged statistics, display flags and drawing paths.
 * CalcBasicPeakData is the main calculation. It scans the points from indexInMatrix_Begin to
 * indexInMatrix_End and computes area, height, three widths, asymmetry, plate numbers and
 * signal-to-noise. It then calls UpdateResolutionAndCapacityFactor to compare the peak with the
 * previous filtered peak, and finally sets function to Filtered or Original. The PeakList and
 * DetectorData above the peak are looked up through Get_ParentObject; Time, IndexInList,
 * serialization and the calculation all depend on them. Every public setter returns early on an
 * unchanged value; otherwise it stores the field, reports ItemChanged through OwnerList and sets
 * MemberModified. Serialize and DeSerialize move the fields in one fixed sequence, and function
 * and the owning list's usage decide which optional blocks that sequence contains.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.XtraGrid.Columns;

namespace ProTitration
{
	/// <summary>
	/// Public fields hold the raw values and the matching properties add change notification, so
	/// code that writes a field directly skips OnRecordChanged and MemberModified.
	/// </summary>
	[Serializable]
	public class Peak : MBRObj
	{
		/// <summary>
		/// Static, so one value is shared by every Peak and a change applies to all instances at
		/// once.
		/// </summary>
		public static int graphicsPath_BaselineEdgesRadious = 5 ;

		////////////////////////////////////////////////////////////////////
		#region Enum
		public enum enum_SupportedFunctions
		{
			/// <summary>
			/// The formatter writes these enum values with the peak, so the numbers 0, 1, 10 and 11
			/// must stay as they are for saved streams to load with the same meaning.
			/// </summary>
			Original,
			Filtered,
			/// <summary>
			/// Explicit values keep this pair apart from Original and Filtered; of the two, only
			/// Filtered_GPC puts the m_ fields into the stream.
			/// </summary>
			Original_GPC	 = 10,
			Filtered_GPC	 = 11
		} ;
		#endregion

		#region GraphicsPaths for drawing
		public bool haveToFillGraphPath = false ;

		/// <summary>
		/// Each drawing path is created or reset by CreateGraphicsPaths and released by
		/// ClearGraphicsPaths, and each has a matching _Drawed flag.
		/// </summary>
		public GraphicsPath graphicsPath_Boundary = null ;
		/// <summary>
		/// Only ClearGraphicsPaths resets these _Drawed flags; CreateGraphicsPaths leaves them as
		/// they were.
		/// </summary>
		public bool graphicsPath_Boundary_Drawed = false ;

		public GraphicsPath graphicsPath_BaselineLeft	= null ;
		public GraphicsPath graphicsPath_BaselineRight	= null ;

		public GraphicsPath graphicsPath_PeakData			= null ;

		public bool graphicsPath_BaselineLeft_Drawed	= false ;
		public bool graphicsPath_BaselineRight_Drawed	= false ;
		public bool graphicsPath_PeakData_Drawed		= false ;
		#endregion

		#region instance variabls

		/// <summary>
		/// Decides which optional block Serialize writes: Filtered adds the display and assay
		/// values, Filtered_GPC adds the m_ values, and Original or Original_GPC add neither.
		/// CalcBasicPeakData overwrites it on every call.
		/// </summary>
		public enum_SupportedFunctions function = enum_SupportedFunctions.Original ;

		public int randomID_StdComponet = -1 ;		// used only for StdComponet, while do manul calibration, and unKown compare

		/// <summary>
		/// CalcBasicPeakData draws a straight baseline through these two responses at the begin and
		/// end times; for example, 10 and 14 at times 2.0 and 3.0 give a slope of 4 per time unit.
		/// </summary>
		public float baseLineBeginResponse = 0 ;
		public float baseLineEndResponse = 0 ;

		/// <summary>
		/// Begin and End bound the peak inclusively in the detector point list and must be valid
		/// indices before CalcBasicPeakData runs; -1 means not yet set.
		/// </summary>
		public int    indexInMatrix_Begin = -1 ;
		public int    indexInMatrix_End   = -1 ;
		/// <summary>
		/// Max and Min are written by the first scan in CalcBasicPeakData. The Time property reads
		/// the point at Max, so it needs that scan to have run.
		/// </summary>
		public int    indexInMatrix_Max   = -1 ;	
		public int    indexInMatrix_Min   = -1 ;
		public int    indexInMatrix_RT    = -1 ;	

		public bool manualRecognized = false ;
		public float metaData_ByArea = 0 ;							// the data searched from standard component db.
		public float metaData_ByHeight = 0 ;						// the data searched from standard component db.
		public float metaData_AsUnkown_ByArea = 0 ;					// the data searched from previously peak process result db.
		public float metaData_AsUnkown_ByHeight = 0 ;				// the data searched from previously peak process result db.

		/// <summary>
		/// Persisted only inside the averaged block of Serialize, so it survives a save only when
		/// the owning list has one of the averaged usages.
		/// </summary>
		public bool averagedReady = false ;
		/// <summary>
		/// The widths stay at -1 until CalcBasicPeakData measures them from the detector points.
		/// </summary>
		public float tweentyHeightWidth = -1 ;
		public float tenthHeightWidth = -1 ;
		public float halfHeightWidth = -1 ;

		/// <summary>
		/// Stays at -1 until CalcBasicPeakData divides height by the noise amplitude.
		/// </summary>
		public float signalToNoiseRatio = -1 ;
		
		/// <summary>
		/// color, colored and selected are written and read back only for a Filtered peak. Other
		/// peaks keep their current values on load, which are LightBlue and false for a new Peak.
		/// </summary>
		public Color color = Color.LightBlue ;
		public bool colored = false ;
		public bool selected = false ;

		/// <summary>
		/// Saved only for Filtered peaks, together with assay_ByArea and assay_ByHeight;
		/// ClearAssayData resets both flags to false.
		/// </summary>
		public bool extraPolated_ByArea = false ;
		public bool extraPolated_ByHeight = false ;

		// no matter the calc method, the same peak give out the same assay data
		// so the assay data doen't need to recalc each time change the calc method
		// o r it's possible the averaged assay has different value while matching different method
		// see tmp1.xml in FormPeakProcessStd.cs

		public float assay_ByArea = 0 ;
		/// <summary>
		/// The Averaged, SD and RSD triples go into the stream only when the owning PeakList's
		/// usage is one of the four averaged usages tested in Serialize.
		/// </summary>
		public float assay_ByArea_Averaged = 0 ;
		public float assay_ByArea_SD = 0 ;
		public float assay_ByArea_RSD = 0 ;

		public float assay_ByHeight = 0 ;
		public float assay_ByHeight_Averaged = 0 ;
		public float assay_ByHeight_SD = 0 ;
		public float assay_ByHeight_RSD = 0 ;

		/// <summary>
		/// CalcBasicPeakData computes area and height; percentHeight and percentArea are only
		/// stored, persisted and displayed by this class.
		/// </summary>
		public float area ;
		public float height ;
		public float percentHeight ;
		public float percentArea ;

		/// <summary>
		/// This class stores, persists and formats the _Averaged, _SD and _RSD values but never
		/// computes them.
		/// </summary>
		public float time_Averaged ;
		public float time_SD ;
		public float time_RSD ;

		public float area_Averaged ;
		public float area_SD ;
		public float area_RSD ;

		public float height_Averaged ;
		public float height_SD ;
		public float height_RSD ;

		public float percentHeight_Averaged ;
		public float percentHeight_SD ;
		public float percentHeight_RSD ;

		public float percentArea_Averaged ;
		public float percentArea_SD ;
		public float percentArea_RSD ;

		/// <summary>
		/// Filled by CalcBasicPeakData. Resolution and capacityFactor come from
		/// UpdateResolutionAndCapacityFactor and are -999 when there is no previous filtered peak.
		/// </summary>
		public float asysmentry ;
		public float plateNumbers ;
		public float resolution ;
		public float capacityFactor ;

		public float tweentyHeightWidth_Averaged ;
		public float tweentyHeightWidth_SD ;
		public float tweentyHeightWidth_RSD ;

		public float tenthHeightWidth_Averaged ;
		public float tenthHeightWidth_SD ;
		public float tenthHeightWidth_RSD ;

		public float halfHeightWidth_Averaged ;
		public float halfHeightWidth_SD ;
		public float halfHeightWidth_RSD ;

		public float asysmentry_Averaged ;
		public float asysmentry_SD ;
		public float asysmentry_RSD ;

		public float plateNumbers_Averaged ;
		public float plateNumbers_SD ;
		public float plateNumbers_RSD ;

		public float resolution_Averaged ;
		public float resolution_SD ;
		public float resolution_RSD ;

		public float capacityFactor_Averaged ;
		public float capacityFactor_SD ;
		public float capacityFactor_RSD ;

		public float signalToNoiseRatio_Averaged ;
		public float signalToNoiseRatio_SD ;
		public float signalToNoiseRatio_RSD ;

		/// <summary>
		/// Present in the stream only when function is Filtered_GPC; for any other function they
		/// are neither written nor read back.
		/// </summary>
		public float m_Mp ;
		public float m_Mw ;
		public float m_Mn ;
		public float m_Mv ;
		public float m_Mz ;
		public float m_Mz1 ;
		public float m_KCnst ;
		public float m_aCnst ;
		public float m_MwDvdMn ;
		public float m_MvDvdMn ;
		public float m_MzDvdMn ;
		public float m_Mz1DvdMn ;
		public float m_IV ;
		#endregion

		#region for report
		/// <summary>
		/// Set through the internal OwnerList property, and OnRecordChanged uses it to reach the
		/// list. IndexInList, Time and serialization instead look up the PeakList through
		/// Get_ParentObject.
		/// </summary>
		private PeakList ownerList = null ;
		/// <summary>
		/// Cache for ParentDetectorData. It is public, so a caller may preset it, and otherwise it
		/// stays null until that property is first read.
		/// </summary>
		public DetectorData parentDetectorData		= null ;
		#endregion

		#region Constructors/Destructors
		//--------------------------------------------------------------------
		public Peak(object parent) : base(parent)
		{
		}
		//--------------------------------------------------------------------
		#endregion

		// Serialize/DeSerialize, object save to/load from file, 		//
		#region Serialize/DeSerialize
		//--------------------------------------------------------------------
		public override void Serialize(Stream stream, IFormatter formatter)
		{
			// The base data goes first so DeSerialize can read it first. After that the formatter
			// writes each value as a separate unnamed object, so this sequence must match
			// DeSerialize item for item.
			base.Serialize(stream, formatter);

			// Written early because DeSerialize needs it before deciding whether the Filtered and
			// Filtered_GPC blocks are present.
			formatter.Serialize(stream, function);

			formatter.Serialize(stream, randomID_StdComponet);

			formatter.Serialize(stream, baseLineBeginResponse);
			formatter.Serialize(stream, baseLineEndResponse);

			formatter.Serialize(stream, indexInMatrix_Begin);
			formatter.Serialize(stream, indexInMatrix_End);
			formatter.Serialize(stream, indexInMatrix_Max);
			formatter.Serialize(stream, indexInMatrix_Min);
			formatter.Serialize(stream, indexInMatrix_RT);

			formatter.Serialize(stream, manualRecognized);
			formatter.Serialize(stream, metaData_ByArea);
			formatter.Serialize(stream, metaData_ByHeight);
			formatter.Serialize(stream, metaData_AsUnkown_ByArea);
			formatter.Serialize(stream, metaData_AsUnkown_ByHeight);

			formatter.Serialize(stream, area);
			formatter.Serialize(stream, height);
			formatter.Serialize(stream, tweentyHeightWidth);
			formatter.Serialize(stream, tenthHeightWidth);
			formatter.Serialize(stream, halfHeightWidth);
			formatter.Serialize(stream, asysmentry);
			formatter.Serialize(stream, plateNumbers);
			formatter.Serialize(stream, resolution);
			formatter.Serialize(stream, capacityFactor);
			formatter.Serialize(stream, signalToNoiseRatio);
			formatter.Serialize(stream, percentHeight);
			formatter.Serialize(stream, percentArea);

			// Only a Filtered peak writes these seven values; Original, Original_GPC and
			// Filtered_GPC peaks skip them.
			if (function == enum_SupportedFunctions.Filtered)
			{
				formatter.Serialize(stream, color);
				formatter.Serialize(stream, colored);
				formatter.Serialize(stream, selected);

				formatter.Serialize(stream, extraPolated_ByArea);
				formatter.Serialize(stream, extraPolated_ByHeight);

				formatter.Serialize(stream, assay_ByArea);
				formatter.Serialize(stream, assay_ByHeight);
			}

			// Cannot overlap with the block above because function holds one value; a Filtered_GPC
			// peak writes these thirteen values instead.
			if (function == enum_SupportedFunctions.Filtered_GPC)
			{
				formatter.Serialize(stream, m_Mp);
				formatter.Serialize(stream, m_Mw);
				formatter.Serialize(stream, m_Mn);
				formatter.Serialize(stream, m_Mv);
				formatter.Serialize(stream, m_Mz);
				formatter.Serialize(stream, m_Mz1);
				formatter.Serialize(stream, m_KCnst);
				formatter.Serialize(stream, m_aCnst);
				formatter.Serialize(stream, m_MwDvdMn);
				formatter.Serialize(stream, m_MvDvdMn);
				formatter.Serialize(stream, m_MzDvdMn);
				formatter.Serialize(stream, m_Mz1DvdMn);
				formatter.Serialize(stream, m_IV);
			} 

			// This block depends on the owning list rather than on the peak. Get_ParentObject must
			// yield a PeakList here, and its usage at load time must equal its usage at save time,
			// or every later read will take the wrong value.
			PeakList peakList	= (PeakList) Get_ParentObject("PeakList") ;
			if (peakList.usage == PeakList.enum_Usage.Generic_Averaged ||
				peakList.usage == PeakList.enum_Usage.Averaged_Statistics ||
				peakList.usage == PeakList.enum_Usage.Averaged_Validation ||
				peakList.usage == PeakList.enum_Usage.Averaged_Validation_Statistics)
			{
				formatter.Serialize(stream, assay_ByArea_Averaged);
				formatter.Serialize(stream, assay_ByArea_SD);
				formatter.Serialize(stream, assay_ByArea_RSD);

				formatter.Serialize(stream, assay_ByHeight_Averaged);
				formatter.Serialize(stream, assay_ByHeight_SD);
				formatter.Serialize(stream, assay_ByHeight_RSD);

				formatter.Serialize(stream, area_Averaged);
				formatter.Serialize(stream, area_SD);
				formatter.Serialize(stream, area_RSD);

				formatter.Serialize(stream, height_Averaged);
				formatter.Serialize(stream, height_SD);
				formatter.Serialize(stream, height_RSD);

				// averagedReady sits between the height and time triples; DeSerialize reads a bool
				// at the same spot.
				formatter.Serialize(stream, averagedReady);
				formatter.Serialize(stream, time_Averaged);
				formatter.Serialize(stream, time_SD);
				formatter.Serialize(stream, time_RSD);

				formatter.Serialize(stream, percentHeight_Averaged);
				formatter.Serialize(stream, percentHeight_SD);
				formatter.Serialize(stream, percentHeight_RSD);

				formatter.Serialize(stream, percentArea_Averaged);
				formatter.Serialize(stream, percentArea_SD);
				formatter.Serialize(stream, percentArea_RSD);

				formatter.Serialize(stream, tweentyHeightWidth_Averaged);
				formatter.Serialize(stream, tweentyHeightWidth_SD);
				formatter.Serialize(stream, tweentyHeightWidth_RSD);

				formatter.Serialize(stream, tenthHeightWidth_Averaged);
				formatter.Serialize(stream, tenthHeightWidth_SD);
				formatter.Serialize(stream, tenthHeightWidth_RSD);

				formatter.Serialize(stream, halfHeightWidth_Averaged);
				formatter.Serialize(stream, halfHeightWidth_SD);
				formatter.Serialize(stream, halfHeightWidth_RSD);

				formatter.Serialize(stream, asysmentry_Averaged);
				formatter.Serialize(stream, asysmentry_SD);
				formatter.Serialize(stream, asysmentry_RSD);

				formatter.Serialize(stream, plateNumbers_Averaged);
				formatter.Serialize(stream, plateNumbers_SD);
				formatter.Serialize(stream, plateNumbers_RSD);

				formatter.Serialize(stream, resolution_Averaged);
				formatter.Serialize(stream, resolution_SD);
				formatter.Serialize(stream, resolution_RSD);

				formatter.Serialize(stream, capacityFactor_Averaged);
				formatter.Serialize(stream, capacityFactor_SD);
				formatter.Serialize(stream, capacityFactor_RSD);

				formatter.Serialize(stream, signalToNoiseRatio_Averaged);
				formatter.Serialize(stream, signalToNoiseRatio_SD);
				formatter.Serialize(stream, signalToNoiseRatio_RSD);
			}
		}
		//--------------------------------------------------------------------
		public override bool DeSerialize(Stream stream, IFormatter formatter)
		{
			// Reads back in exactly the order Serialize writes. Each cast must match the type that
			// was written, so changing a field's type on one side needs the same change on the
			// other.
			base.DeSerialize(stream, formatter);

			// Read before the optional blocks below, because it decides whether they are present.
			function = (enum_SupportedFunctions) formatter.Deserialize(stream);

			randomID_StdComponet = (int) formatter.Deserialize(stream);

			baseLineBeginResponse = (float) formatter.Deserialize(stream);
			baseLineEndResponse   = (float) formatter.Deserialize(stream);
			
			indexInMatrix_Begin = (int) formatter.Deserialize(stream);
			indexInMatrix_End   = (int) formatter.Deserialize(stream);
			indexInMatrix_Max   = (int) formatter.Deserialize(stream);
			indexInMatrix_Min	= (int) formatter.Deserialize(stream);
			indexInMatrix_RT    = (int) formatter.Deserialize(stream); 

			manualRecognized		= (bool) formatter.Deserialize(stream);
			metaData_ByArea			= (float) formatter.Deserialize(stream);
			metaData_ByHeight		= (float) formatter.Deserialize(stream);
			metaData_AsUnkown_ByArea	= (float) formatter.Deserialize(stream);
			metaData_AsUnkown_ByHeight	= (float) formatter.Deserialize(stream);

			area							= (float) formatter.Deserialize(stream);
			height							= (float) formatter.Deserialize(stream);
			tweentyHeightWidth				= (float) formatter.Deserialize(stream); 
			tenthHeightWidth				= (float) formatter.Deserialize(stream); 
			halfHeightWidth					= (float) formatter.Deserialize(stream); 
			asysmentry						= (float) formatter.Deserialize(stream); 
			plateNumbers					= (float) formatter.Deserialize(stream); 
			resolution						= (float) formatter.Deserialize(stream); 
			capacityFactor					= (float) formatter.Deserialize(stream); 
			signalToNoiseRatio				= (float) formatter.Deserialize(stream);
			percentHeight					= (float) formatter.Deserialize(stream);
			percentArea						= (float) formatter.Deserialize(stream);

			// Same conditions as Serialize: the Filtered block for Filtered peaks and the m_ block
			// for Filtered_GPC peaks.
			if (function == enum_SupportedFunctions.Filtered)
			{
				color						= (Color) formatter.Deserialize(stream);
				colored						= (bool) formatter.Deserialize(stream);
				selected					= (bool) formatter.Deserialize(stream);	

				extraPolated_ByArea			= (bool) formatter.Deserialize(stream);
				extraPolated_ByHeight		= (bool) formatter.Deserialize(stream);

				assay_ByArea				= (float) formatter.Deserialize(stream);
				assay_ByHeight				= (float) formatter.Deserialize(stream);
			}

			if (function == enum_SupportedFunctions.Filtered_GPC)
			{
				m_Mp  = (float) formatter.Deserialize(stream);
				m_Mw  = (float) formatter.Deserialize(stream);
				m_Mn  = (float) formatter.Deserialize(stream);
				m_Mv  = (float) formatter.Deserialize(stream);
				m_Mz  = (float) formatter.Deserialize(stream);
				m_Mz1 = (float) formatter.Deserialize(stream);
				m_KCnst   = (float) formatter.Deserialize(stream);
				m_aCnst   = (float) formatter.Deserialize(stream);
				m_MwDvdMn = (float) formatter.Deserialize(stream);
				m_MvDvdMn = (float) formatter.Deserialize(stream);
				m_MzDvdMn = (float) formatter.Deserialize(stream);
				m_Mz1DvdMn = (float) formatter.Deserialize(stream);
				m_IV = (float) formatter.Deserialize(stream);
			}

			// Same usage test as Serialize, so the list's usage must already be set correctly
			// before its peaks are read.
			PeakList peakList	= (PeakList) Get_ParentObject("PeakList") ;
			if (peakList.usage == PeakList.enum_Usage.Generic_Averaged ||
				peakList.usage == PeakList.enum_Usage.Averaged_Statistics ||
				peakList.usage == PeakList.enum_Usage.Averaged_Validation ||
				peakList.usage == PeakList.enum_Usage.Averaged_Validation_Statistics)
			{
				assay_ByArea_Averaged		= (float) formatter.Deserialize(stream);
				assay_ByArea_SD				= (float) formatter.Deserialize(stream);
				assay_ByArea_RSD			= (float) formatter.Deserialize(stream);

				assay_ByHeight_Averaged		= (float) formatter.Deserialize(stream);
				assay_ByHeight_SD			= (float) formatter.Deserialize(stream);
				assay_ByHeight_RSD			= (float) formatter.Deserialize(stream);

				area_Averaged				= (float) formatter.Deserialize(stream);
				area_SD						= (float) formatter.Deserialize(stream);
				area_RSD					= (float) formatter.Deserialize(stream);

				height_Averaged				= (float) formatter.Deserialize(stream);
				height_SD					= (float) formatter.Deserialize(stream);
				height_RSD					= (float) formatter.Deserialize(stream);

				averagedReady				= (bool) formatter.Deserialize(stream);
				time_Averaged				= (float) formatter.Deserialize(stream);
				time_SD						= (float) formatter.Deserialize(stream);
				time_RSD					= (float) formatter.Deserialize(stream);

				percentHeight_Averaged		= (float) formatter.Deserialize(stream);
				percentHeight_SD			= (float) formatter.Deserialize(stream);
				percentHeight_RSD			= (float) formatter.Deserialize(stream);

				percentArea_Averaged		= (float) formatter.Deserialize(stream);
				percentArea_SD				= (float) formatter.Deserialize(stream);
				percentArea_RSD				= (float) formatter.Deserialize(stream);

				tweentyHeightWidth_Averaged	= (float) formatter.Deserialize(stream);
				tweentyHeightWidth_SD		= (float) formatter.Deserialize(stream);
				tweentyHeightWidth_RSD		= (float) formatter.Deserialize(stream);

				tenthHeightWidth_Averaged	= (float) formatter.Deserialize(stream);
				tenthHeightWidth_SD			= (float) formatter.Deserialize(stream);
				tenthHeightWidth_RSD		= (float) formatter.Deserialize(stream);

				halfHeightWidth_Averaged	= (float) formatter.Deserialize(stream);
				halfHeightWidth_SD			= (float) formatter.Deserialize(stream);
				halfHeightWidth_RSD			= (float) formatter.Deserialize(stream);

				asysmentry_Averaged			= (float) formatter.Deserialize(stream);
				asysmentry_SD				= (float) formatter.Deserialize(stream);
				asysmentry_RSD				= (float) formatter.Deserialize(stream);

				plateNumbers_Averaged		= (float) formatter.Deserialize(stream);
				plateNumbers_SD				= (float) formatter.Deserialize(stream);
				plateNumbers_RSD			= (float) formatter.Deserialize(stream);

				resolution_Averaged			= (float) formatter.Deserialize(stream);
				resolution_SD				= (float) formatter.Deserialize(stream);
				resolution_RSD				= (float) formatter.Deserialize(stream);

				capacityFactor_Averaged		= (float) formatter.Deserialize(stream);
				capacityFactor_SD			= (float) formatter.Deserialize(stream);
				capacityFactor_RSD			= (float) formatter.Deserialize(stream);

				signalToNoiseRatio_Averaged	= (float) formatter.Deserialize(stream);
				signalToNoiseRatio_SD		= (float) formatter.Deserialize(stream);
				signalToNoiseRatio_RSD		= (float) formatter.Deserialize(stream);
			}

			// The assignments above went straight to fields, so the freshly loaded peak is marked
			// as unmodified.
			MemberModified = false;
			return true;
		}
		//--------------------------------------------------------------------
		#endregion

		#region properties

		public virtual string Name
		{
			// Returns before doing anything when the value is unchanged, so repeated sets raise no
			// ItemChanged notice and leave MemberModified alone. The backing field name is not
			// declared in this class.
			set
			{
				if (Name == value) { return ; }
				name = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return name ;
			}
		}

		/// <summary>
		/// Same pattern as Name; GetDisplayedPeakPropertyString returns this text unformatted for
		/// the Descriptions column.
		/// </summary>
		public virtual string Descriptions
		{
			set
			{
				if (Descriptions == value) { return ; }
				descriptions = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return descriptions ;
			}
		}

		public float Time
		{
			// Looked up afresh on each read rather than through the ParentDetectorData cache. It
			// is the time of the point at indexInMatrix_Max, so it relies on CalcBasicPeakData
			// having moved that index off its default of -1.
			get
			{
				DetectorData detectorData = (DetectorData) Get_ParentObject("DetectorData") ;
				return detectorData.detectorPointList[indexInMatrix_Max].Time ;
			}
		}

		public bool AveragedReady
		{
			// Only this setter notifies; Serialize and DeSerialize move the field directly.
			set
			{
				if (AveragedReady == value) { return ; }
				averagedReady = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return averagedReady ;
			}
		}

		public float Time_Averaged
		{
			set
			{
				// Uses float ==, so setting NaN never matches and notifies on every call, while
				// setting the same 0.1f twice returns early the second time.
				if (Time_Averaged == value) { return ; }
				time_Averaged = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return time_Averaged ;
			}
		}

		public float Time_SD
		{
			set
			{
				if (Time_SD == value) { return ; }
				time_SD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return time_SD ;
			}
		}

		public float Time_RSD
		{
			set
			{
				if (Time_RSD == value) { return ; }
				time_RSD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return time_RSD ;
			}
		}

		/// <summary>
		/// Like the other averaged values, this keeps its default of 0 after loading from a list
		/// without an averaged usage, because the triple is not in that stream.
		/// </summary>
		public float Area_Averaged
		{
			set
			{
				if (Area_Averaged == value) { return ; }
				area_Averaged = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return area_Averaged ;
			}
		}

		public float Area_SD
		{
			set
			{
				if (Area_SD == value) { return ; }
				area_SD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return area_SD ;
			}
		}

		public float Area_RSD
		{
			set
			{
				if (Area_RSD == value) { return ; }
				area_RSD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return area_RSD ;
			}
		}

		/// <summary>
		/// Written directly by DeSerialize and through this setter by other code; only the setter
		/// path raises ItemChanged.
		/// </summary>
		public float Height_Averaged
		{
			set
			{
				if (Height_Averaged == value) { return ; }
				height_Averaged = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return height_Averaged ;
			}
		}

		public float Height_SD
		{
			set
			{
				if (Height_SD == value) { return ; }
				height_SD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return height_SD ;
			}
		}

		public float Height_RSD
		{
			set
			{
				if (Height_RSD == value) { return ; }
				height_RSD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return height_RSD ;
			}
		}

		/// <summary>
		/// Saved inside the averaged block next to the percent-area triple, in the same order as
		/// DeSerialize reads it.
		/// </summary>
		public float PercentHeight_Averaged
		{
			set
			{
				if (PercentHeight_Averaged == value) { return ; }
				percentHeight_Averaged = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return percentHeight_Averaged ;
			}
		}

		public float PercentHeight_SD
		{
			set
			{
				if (PercentHeight_SD == value) { return ; }
				percentHeight_SD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return percentHeight_SD ;
			}
		}

		public float PercentHeight_RSD
		{
			set
			{
				if (PercentHeight_RSD == value) { return ; }
				percentHeight_RSD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return percentHeight_RSD ;
			}
		}
		public float PercentArea_Averaged
		{
			set
			{
				if (PercentArea_Averaged == value) { return ; }
				percentArea_Averaged = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return percentArea_Averaged ;
			}
		}

		public float PercentArea_SD
		{
			set
			{
				if (PercentArea_SD == value) { return ; }
				percentArea_SD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return percentArea_SD ;
			}
		}

		public float PercentArea_RSD
		{
			set
			{
				if (PercentArea_RSD == value) { return ; }
				percentArea_RSD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return percentArea_RSD ;
			}
		}

		/// <summary>
		/// The tweenty, tenth and half width triples are averaged counterparts of the widths that
		/// CalcBasicPeakData measures, but nothing here links them automatically.
		/// </summary>
		public float TweentyHeightWidth_Averaged
		{
			set
			{
				if (TweentyHeightWidth_Averaged == value) { return ; }
				tweentyHeightWidth_Averaged = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return tweentyHeightWidth_Averaged ;
			}
		}

		public float TweentyHeightWidth_SD
		{
			set
			{
				if (TweentyHeightWidth_SD == value) { return ; }
				tweentyHeightWidth_SD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return tweentyHeightWidth_SD ;
			}
		}

		public float TweentyHeightWidth_RSD
		{
			set
			{
				if (TweentyHeightWidth_RSD == value) { return ; }
				tweentyHeightWidth_RSD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return tweentyHeightWidth_RSD ;
			}
		}

		public float TenthHeightWidth_Averaged
		{
			set
			{
				if (TenthHeightWidth_Averaged == value) { return ; }
				tenthHeightWidth_Averaged = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return tenthHeightWidth_Averaged ;
			}
		}

		public float TenthHeightWidth_SD
		{
			set
			{
				if (TenthHeightWidth_SD == value) { return ; }
				tenthHeightWidth_SD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return tenthHeightWidth_SD ;
			}
		}

		public float TenthHeightWidth_RSD
		{
			set
			{
				if (TenthHeightWidth_RSD == value) { return ; }
				tenthHeightWidth_RSD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return tenthHeightWidth_RSD ;
			}
		}

		public float HalfHeightWidth_Averaged
		{
			set
			{
				if (HalfHeightWidth_Averaged == value) { return ; }
				halfHeightWidth_Averaged = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return halfHeightWidth_Averaged ;
			}
		}

		public float HalfHeightWidth_SD
		{
			set
			{
				if (HalfHeightWidth_SD == value) { return ; }
				halfHeightWidth_SD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return halfHeightWidth_SD ;
			}
		}

		public float HalfHeightWidth_RSD
		{
			set
			{
				if (HalfHeightWidth_RSD == value) { return ; }
				halfHeightWidth_RSD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return halfHeightWidth_RSD ;
			}
		}
		
		public float Asysmentry_Averaged
		{
			set
			{
				if (Asysmentry_Averaged == value) { return ; }
				asysmentry_Averaged = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return asysmentry_Averaged ;
			}
		}

		public float Asysmentry_SD
		{
			set
			{
				if (Asysmentry_SD == value) { return ; }
				asysmentry_SD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return asysmentry_SD ;
			}
		}

		public float Asysmentry_RSD
		{
			set
			{
				if (Asysmentry_RSD == value) { return ; }
				asysmentry_RSD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return asysmentry_RSD ;
			}
		}

		/// <summary>
		/// Setting the averaged plate numbers does not touch plateNumbers itself; the two are
		/// stored and shown separately.
		/// </summary>
		public float PlateNumbers_Averaged
		{
			set
			{
				if (PlateNumbers_Averaged == value) { return ; }
				plateNumbers_Averaged = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return plateNumbers_Averaged ;
			}
		}

		public float PlateNumbers_SD
		{
			set
			{
				if (PlateNumbers_SD == value) { return ; }
				plateNumbers_SD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return plateNumbers_SD ;
			}
		}

		public float PlateNumbers_RSD
		{
			set
			{
				if (PlateNumbers_RSD == value) { return ; }
				plateNumbers_RSD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return plateNumbers_RSD ;
			}
		}

		public float Resolution_Averaged
		{
			set
			{
				if (Resolution_Averaged == value) { return ; }
				resolution_Averaged = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return resolution_Averaged ;
			}
		}

		public float Resolution_SD
		{
			set
			{
				if (Resolution_SD == value) { return ; }
				resolution_SD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return resolution_SD ;
			}
		}

		public float Resolution_RSD
		{
			set
			{
				if (Resolution_RSD == value) { return ; }
				resolution_RSD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return resolution_RSD ;
			}
		}

		public float CapacityFactor_Averaged
		{
			set
			{
				if (CapacityFactor_Averaged == value) { return ; }
				capacityFactor_Averaged = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return capacityFactor_Averaged ;
			}
		}

		public float CapacityFactor_SD
		{
			set
			{
				if (CapacityFactor_SD == value) { return ; }
				capacityFactor_SD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return capacityFactor_SD ;
			}
		}

		public float CapacityFactor_RSD
		{
			set
			{
				if (CapacityFactor_RSD == value) { return ; }
				capacityFactor_RSD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return capacityFactor_RSD ;
			}
		}

		public float SignalToNoiseRatio_Averaged
		{
			set
			{
				if (SignalToNoiseRatio_Averaged == value) { return ; }
				signalToNoiseRatio_Averaged = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return signalToNoiseRatio_Averaged ;
			}
		}

		public float SignalToNoiseRatio_SD
		{
			set
			{
				if (SignalToNoiseRatio_SD == value) { return ; }
				signalToNoiseRatio_SD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return signalToNoiseRatio_SD ;
			}
		}

		public float SignalToNoiseRatio_RSD
		{
			set
			{
				if (SignalToNoiseRatio_RSD == value) { return ; }
				signalToNoiseRatio_RSD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return signalToNoiseRatio_RSD ;
			}
		}

		public Color Color
		{
			set
			{
				// Color equality compares name and state as well as ARGB, so changing Color.Red to
				// Color.FromArgb(255, 0, 0) is treated as a change and notifies.
				if (Color == value) { return ; }
				color = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return color ;
			}
		}

		public bool Colored
		{
			set
			{
				// Persisted only for Filtered peaks, but a change on any peak still notifies the
				// list.
				if (Colored == value) { return ; }
				colored = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return colored ;
			}
		}

		public bool Selected
		{
			set
			{
				// Like Colored, this is saved only when function is Filtered.
				if (Selected == value) { return ; }
				selected = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return selected ;
			}
		}

		public int IndexInList
		{
			// Zero-based position in the PeakList from Get_ParentObject, recomputed on every read
			// so it follows any reordering of the list.
			get
			{
				PeakList peakList	= (PeakList) Get_ParentObject("PeakList") ;
				return peakList.IndexOf(this) ;
			}
		}
		public int IndexInList_1_Based
		{
			get
			{
				// Adds 1 for display, so the first peak shows as 1.
				PeakList peakList	= (PeakList) Get_ParentObject("PeakList") ;
				return peakList.IndexOf(this) + 1 ;
			}
		}

		public DetectorData ParentDetectorData
		{
			get
			{
				// The lookup runs only while the cache is null; if Get_ParentObject yields null,
				// the next read tries again.
				if (parentDetectorData == null)
				{
					parentDetectorData = (DetectorData) Get_ParentObject("DetectorData") ;
				}
				return parentDetectorData	;
			}
		}

		public bool ManualRecognized
		{
			set
			{
				if (ManualRecognized == value) { return ; }
				manualRecognized = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return manualRecognized ;
			}
		}

		public float Area
		{
			set
			{
				// Assigning through Area notifies at once, while CalcBasicPeakData writes the
				// field and sends a single notice at its end.
				if (Area == value) { return ; }
				area = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return area ;
			}
		}

		public float PercentArea
		{
			set
			{
				if (PercentArea == value) { return ; }
				percentArea = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return percentArea ;
			}
		}

		public float Height
		{
			set
			{
				if (Height == value) { return ; }
				height = value ;
				OnRecordChanged() ;

				MemberModified = true ;
			}
			get
			{
				return height ;
			}
		}

		public float PercentHeight
		{
			set
			{
				if (PercentHeight == value) { return ; }
				percentHeight = value ;
				OnRecordChanged() ;

				MemberModified = true ;
			}
			get
			{
				return percentHeight ;
			}
		}

		/// <summary>
		/// ClearAssayData resets the field without notice; this setter is the path that notifies.
		/// </summary>
		public bool ExtraPolated_ByArea
		{
			set
			{
				if (ExtraPolated_ByArea == value) { return ; }
				extraPolated_ByArea = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return extraPolated_ByArea ;
			}
		}

		public bool ExtraPolated_ByHeight
		{
			set
			{
				if (ExtraPolated_ByHeight == value) { return ; }
				extraPolated_ByHeight = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return extraPolated_ByHeight ;
			}
		}

		/// <summary>
		/// Saved only for Filtered peaks, unlike the averaged assay triple, whose presence in the
		/// stream follows the list usage.
		/// </summary>
		public float Assay_ByArea
		{
			set
			{
				if (Assay_ByArea == value) { return ; }
				assay_ByArea = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return assay_ByArea ;
			}
		}

		/// <summary>
		/// ClearAssayData also zeroes this, together with its SD and RSD, without raising a notice.
		/// </summary>
		public float Assay_ByArea_Averaged
		{
			set
			{
				if (Assay_ByArea_Averaged == value) { return ; }
				assay_ByArea_Averaged = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return assay_ByArea_Averaged ;
			}
		}

		public float Assay_ByArea_SD
		{
			set
			{
				if (Assay_ByArea_SD == value) { return ; }
				assay_ByArea_SD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return assay_ByArea_SD ;
			}
		}

		public float Assay_ByArea_RSD
		{
			set
			{
				if (Assay_ByArea_RSD == value) { return ; }
				assay_ByArea_RSD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return assay_ByArea_RSD ;
			}
		}

		public float Assay_ByHeight
		{
			set
			{
				if (Assay_ByHeight == value) { return ; }
				assay_ByHeight = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return assay_ByHeight ;
			}
		}

		public float Assay_ByHeight_Averaged
		{
			set
			{
				if (Assay_ByHeight_Averaged == value) { return ; }
				assay_ByHeight_Averaged = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return assay_ByHeight_Averaged ;
			}
		}

		public float Assay_ByHeight_SD
		{
			set
			{
				if (Assay_ByHeight_SD == value) { return ; }
				assay_ByHeight_SD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return assay_ByHeight_SD ;
			}
		}

		public float Assay_ByHeight_RSD
		{
			set
			{
				if (Assay_ByHeight_RSD == value) { return ; }
				assay_ByHeight_RSD = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return assay_ByHeight_RSD ;
			}
		}

		public string ProcessStatus
		{
			// Always returns an empty string.
			get
			{ return "" ; }
		}

		public float TweentyHeightWidth
		{
			set
			{
				// Feeds resolution, USP plate numbers and asymmetry, but setting it alone does not
				// recompute any of them.
				if (TweentyHeightWidth == value) { return ; }
				tweentyHeightWidth = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return tweentyHeightWidth ;
			}
		}

		public float TenthHeightWidth
		{
			set
			{
				if (TenthHeightWidth == value) { return ; }
				tenthHeightWidth = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return tenthHeightWidth ;
			}
		}

		/// <summary>
		/// Feeds the EUP and JP plate numbers; a manual set does not recompute them.
		/// </summary>
		public float HalfHeightWidth
		{
			set
			{
				if (HalfHeightWidth == value) { return ; }
				halfHeightWidth = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return halfHeightWidth ;
			}
		}
		
		public float Asysmentry
		{
			set
			{
				if (Asysmentry == value) { return ; }
				asysmentry = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return asysmentry ;
			}
		}

		/// <summary>
		/// A stored value only: changing a width afterwards leaves it as computed.
		/// </summary>
		public float PlateNumbers
		{
			set
			{
				if (PlateNumbers == value) { return ; }
				plateNumbers = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return plateNumbers ;
			}
		}

		/// <summary>
		/// -999 marks a peak for which UpdateResolutionAndCapacityFactor found no previous filtered
		/// peak.
		/// </summary>
		public float Resolution
		{
			set
			{
				if (Resolution == value) { return ; }
				resolution = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return resolution ;
			}
		}

		public float CapacityFactor
		{
			set
			{
				if (CapacityFactor == value) { return ; }
				capacityFactor = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return capacityFactor ;
			}
		}
		
		public float SignalToNoiseRatio
		{
			set
			{
				if (SignalToNoiseRatio == value) { return ; }
				signalToNoiseRatio = value ;
				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				return signalToNoiseRatio ;
			}
		}
		#endregion

		public void CreateGraphicsPaths()
		{
			// Reuses existing paths through Reset instead of allocating new ones, so repeated
			// calls keep the same GDI+ objects. The _Drawed flags are left as they were.
			if (graphicsPath_Boundary == null)
			{
				graphicsPath_Boundary = new GraphicsPath() ;
			}
			else
			{
				graphicsPath_Boundary.Reset() ;
			}

			if (graphicsPath_BaselineLeft == null)
			{
				graphicsPath_BaselineLeft = new GraphicsPath() ;
			}
			else
			{
				graphicsPath_BaselineLeft.Reset() ;
			}

			if (graphicsPath_BaselineRight == null)
			{
				graphicsPath_BaselineRight = new GraphicsPath() ;
			}
			else
			{
				graphicsPath_BaselineRight.Reset() ;
			}

			if (graphicsPath_PeakData == null)
			{
				graphicsPath_PeakData = new GraphicsPath() ;
			}
			else
			{
				graphicsPath_PeakData.Reset() ;
			}
		}

		public void ClearGraphicsPaths()
		{
			// Disposes each path to release its GDI+ resources and nulls it, so a later
			// CreateGraphicsPaths builds fresh ones. Each released path's _Drawed flag goes back
			// to false; a path that was already null leaves its flag unchanged.
			if (graphicsPath_Boundary != null)
			{
				graphicsPath_Boundary.Dispose() ;
				graphicsPath_Boundary = null ;
				graphicsPath_Boundary_Drawed = false ;
			}
			if (graphicsPath_BaselineLeft != null)
			{
				graphicsPath_BaselineLeft.Dispose() ;
				graphicsPath_BaselineLeft = null ;
				graphicsPath_BaselineLeft_Drawed = false ;
			}
			if (graphicsPath_BaselineRight != null)
			{
				graphicsPath_BaselineRight.Dispose() ;
				graphicsPath_BaselineRight = null ;
				graphicsPath_BaselineRight_Drawed = false ;
			}
			if (graphicsPath_PeakData != null)
			{
				graphicsPath_PeakData.Dispose() ;
				graphicsPath_PeakData = null ;
				graphicsPath_PeakData_Drawed = false ;
			}
		}
		public virtual void OnRecordChanged()
		{
			// When the peak has an OwnerList, reports ItemChanged at this peak's index in that
			// list; a peak without OwnerList raises nothing.
			if (OwnerList != null)
			{
				OwnerList.OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, OwnerList.IndexOf(this))) ;
			}
		}

		internal virtual PeakList OwnerList
		{
			set
			{
				// Plain assignment with no notification; OnRecordChanged reads this value on each
				// call.
				ownerList = value ;
			}
			get
			{
				return ownerList ;
			}
		}
		
		public string Function
		{
			set
			{
				// Compares against the string the getter produces, and the matching below is exact
				// and case-sensitive, so "filtered" becomes Original. For example, with function
				// already Original, setting "xyz" passes this check because "Original" differs
				// from "xyz", stores Original again and still notifies.
				if (Function == value) { return ; }

				if (value == enum_SupportedFunctions.Original.ToString())
				{
					function = enum_SupportedFunctions.Original ;
				}
				else if (value == enum_SupportedFunctions.Filtered.ToString())
				{
					function = enum_SupportedFunctions.Filtered ;
				}
				else if (value == enum_SupportedFunctions.Original_GPC.ToString())
				{
					function = enum_SupportedFunctions.Original_GPC ;
				}
				else if (value == enum_SupportedFunctions.Filtered_GPC.ToString())
				{
					function = enum_SupportedFunctions.Filtered_GPC ;
				}
				else 
				{ 					
					function = enum_SupportedFunctions.Original ;
				}

				OnRecordChanged() ;
				MemberModified = true ;
			}
			get
			{
				// Maps each enum value to its name; a value outside the four, which an int cast
				// could produce, reads as "Original".
				if (function == enum_SupportedFunctions.Original)
				{
					return enum_SupportedFunctions.Original.ToString() ;
				}
				else if (function == enum_SupportedFunctions.Filtered)
				{
					return enum_SupportedFunctions.Filtered.ToString() ;
				}
				else if (function == enum_SupportedFunctions.Original_GPC)
				{
					return enum_SupportedFunctions.Original_GPC.ToString() ;
				}
				else if (function == enum_SupportedFunctions.Filtered_GPC)
				{
					return enum_SupportedFunctions.Filtered_GPC.ToString() ;
				}
				else 
				{ 					
					return enum_SupportedFunctions.Original.ToString() ;
				}
			}
		}

		// public functions

		//-----------------------------------------------------------------------
		public void UpdateResolutionAndCapacityFactor()
		{
			// Both fields are written directly, so this method alone raises no ItemChanged notice;
			// CalcBasicPeakData sends one after calling it.
			PeakList peakList	= (PeakList) Get_ParentObject("PeakList") ;

			// PreviousPeak_Filtered supplies the left neighbour. The Time and tweentyHeightWidth
			// of both peaks must already be computed, which CalcBasicPeakData ensures for this
			// peak before calling here.
			Peak left = peakList.PreviousPeak_Filtered(this) ;
			if (left != null)
			{
				// Resolution is twice the time gap over the sum of the two widths measured at
				// height/20. For example, times 5 and 6 with widths 0.4 and 0.6 give 2 * 1 / 1.0 =
				// 2.0, and capacityFactor gives 6 / 5 - 1 = 0.2. This is float division, so a zero
				// denominator yields infinity or NaN rather than an exception.
				resolution = 2 * (this.Time - left.Time) / (left.tweentyHeightWidth + this.tweentyHeightWidth) ;
				capacityFactor = this.Time / left.Time - 1 ;
			}
			else
			{
				// -999 stands for having no left neighbour; GetDisplayedPeakPropertyString formats
				// it like any other value, for example "-999.00".
				resolution = -999 ;
				capacityFactor = -999 ;
			}
		}

		//-----------------------------------------------------------------------
		public void CalcBasicPeakData(DetectorPointList detectorPointList, 
									  bool haveToBefiltered, 
									  PRCS.enum_BaseLineType baseLineType)
		{
			// The SampleRun supplies the plate-number standard chosen further down.
			SampleRun sampleRun = (SampleRun) Get_ParentObject("SampleRun") ;

			float maxResponse = 0 ;
			float minResponse = 0 ;

			// find max and min response of point whitin peak boundary
			
			for (int i = indexInMatrix_Begin ; i <= indexInMatrix_End ; i ++)
			{
				// One pass over Begin..End inclusive finds the highest and lowest response. Only a
				// strictly larger or smaller value replaces the current extreme, so ties keep the
				// earlier index; for example, responses 3, 9, 9, 2 starting at index 40 give Max
				// 41 and Min 43.
				DetectorPoint dp = detectorPointList[i] ;
				if (i == indexInMatrix_Begin)
				{
					// The first point seeds both extremes, so the result does not depend on the
					// zero starting values, which would be wrong for an all-negative signal.
					maxResponse = dp.Response ;
					indexInMatrix_Max = i ;

					minResponse = dp.Response ;
					indexInMatrix_Min = i ;
				}
				else
				{
					if (dp.Response > maxResponse)
					{
						maxResponse = dp.Response ;
						indexInMatrix_Max = i ;
					}

					if (dp.Response < minResponse)
					{
						minResponse = dp.Response ;
						indexInMatrix_Min = i ;
					}
				}
			}

			 // y = ax + b
			float a = (baseLineEndResponse - baseLineBeginResponse) / (detectorPointList[indexInMatrix_End].Time - detectorPointList[indexInMatrix_Begin].Time) ;
			// a is the slope from (time at Begin, baseLineBeginResponse) to (time at End,
			// baseLineEndResponse), and b places the line exactly through the end point. For
			// example, 10 and 14 at times 2.0 and 3.0 give a = 4 and b = 14 - 12 = 2. If the two
			// times are equal, the float division makes a infinite or NaN.
			float b = baseLineEndResponse - a * detectorPointList[indexInMatrix_End].Time ;

			// Area
			float mArea = 0 ;
			// Only the X part, the previous point's time, is used in the sum.
			PointF prevPointF = new PointF(0,0) ;
			// False only while the first point is handled, so that point adds no area because it
			// has no previous time.
			bool isFirstTime = false ;
			for (int i = indexInMatrix_Begin ; i <= indexInMatrix_End ; i ++)
			{
				DetectorPoint dp = detectorPointList[i] ;
				PointF tmpPointF = new PointF(dp.Time, dp.Time * a + b) ;

				if (!isFirstTime)
				{
					isFirstTime = true ;
				}
				else
				{
					// Each later point adds a strip: its height above the baseline at its own
					// time, times the step from the previous time, scaled by 60. For example,
					// times 1.0, 1.1 and 1.2 with responses 10, 20 and 10 on a flat baseline of 10
					// give 0 + 10 * 0.1 * 60 + 0 = 60. Points below the baseline subtract area.
					mArea =  mArea + (dp.response - tmpPointF.Y) * (dp.Time - prevPointF.X) * 60 ;
				}
				prevPointF = tmpPointF ;
			}
			// Written to the field, so no notice yet; the one OnRecordChanged at the end covers
			// every value computed here.
			area = mArea ;

			// Height

			DetectorPoint dp1 = detectorPointList[indexInMatrix_Max] ;
			PointF tmpPointF1 = new PointF(dp1.Time, dp1.Time * a + b);

			// Height is measured from the baseline at the apex time, not from zero, and
			// tmpPointF1.Y, that baseline value, is also the base for the width levels below.
			height = dp1.response - tmpPointF1.Y ;

			// TweentyHeightWidth
			float tweentyLeftTime ;
			{
				// Searches the rising side (Begin..Max) and the falling side (Max..End) for the
				// index that GetNerestIndexInMatrix_Response returns at the level baseline +
				// height/20; the width is the time between the two. For example, baseline 10 and
				// height 100 set the level at 15, and points found at times 4.8 and 5.3 give 0.5.
				int x1 = detectorPointList.GetNerestIndexInMatrix_Response(indexInMatrix_Begin, indexInMatrix_Max, tmpPointF1.Y + height / 20) ;
				float x1Time = detectorPointList[x1].Time ;

				int x2 = detectorPointList.GetNerestIndexInMatrix_Response(indexInMatrix_Max, indexInMatrix_End, tmpPointF1.Y + height / 20) ;
				float x2Time = detectorPointList[x2].Time ;
				tweentyHeightWidth = x2Time - x1Time ;
				// The left time is kept for the asymmetry formula that follows the half-height
				// width.
				tweentyLeftTime = x1Time ;
			}

			// TenthHeightWidth
			{
				// Same search at baseline + height/10, which is 20 with the numbers above.
				int x1 = detectorPointList.GetNerestIndexInMatrix_Response(indexInMatrix_Begin, indexInMatrix_Max, tmpPointF1.Y + height / 10) ;
				float x1Time = detectorPointList[x1].Time ;

				int x2 = detectorPointList.GetNerestIndexInMatrix_Response(indexInMatrix_Max, indexInMatrix_End, tmpPointF1.Y + height / 10) ;
				float x2Time = detectorPointList[x2].Time ;

				tenthHeightWidth = x2Time - x1Time ;
			}

			// HalfHeightWidth
			{
				// Same search at baseline + height/2, which is 60 with the numbers above.
				int y1 = detectorPointList.GetNerestIndexInMatrix_Response(indexInMatrix_Begin, indexInMatrix_Max, tmpPointF1.Y + height / 2) ;
				float y1Time = detectorPointList[y1].Time ;

				int y2 = detectorPointList.GetNerestIndexInMatrix_Response(indexInMatrix_Max, indexInMatrix_End, tmpPointF1.Y + height / 2) ;
				float y2Time = detectorPointList[y2].Time ;
				
				halfHeightWidth = y2Time - y1Time ;
			}
			// Asysmentry

			asysmentry = tweentyHeightWidth / (dp1.Time - tweentyLeftTime) / 2 ;

			// PlateNumbers;
			
			if (sampleRun.theoreticalPlateNumberStandard == SampleRun.enum_TheoreticalPlateNumberStandard.USP)
			{
				// Asymmetry, set just before this branch, is the width at height/20 divided by
				// twice its leading part, the apex time minus tweentyLeftTime; width 0.4 with a
				// leading part of 0.2 gives 0.4 / 0.2 / 2 = 1.0. Under USP, plate numbers are 16 *
				// (apex time / width at height/20) squared, so apex time 5 and width 0.5 give 16 *
				// 100 = 1600.
				float ratio = dp1.Time / tweentyHeightWidth ;
				plateNumbers = 16 * ratio * ratio ;
			}
			else if (sampleRun.theoreticalPlateNumberStandard == SampleRun.enum_TheoreticalPlateNumberStandard.EUP)
			{
				// EUP uses the half-height width with factor 5.54, so apex time 5 and half width
				// 0.5 give 554. If the standard matches none of the three branches, plateNumbers
				// keeps its earlier value.
				float ratio = dp1.Time / halfHeightWidth ;
				plateNumbers = 5.54f * ratio * ratio ;
			}
			else if (sampleRun.theoreticalPlateNumberStandard == SampleRun.enum_TheoreticalPlateNumberStandard.JP)
			{
				float ratio = dp1.Time / halfHeightWidth ;
				// JP differs from EUP only in the factor 5.55, which gives 555 for the same
				// numbers.
				plateNumbers = 5.55f * ratio * ratio ;
			}

			// Resolution and CapacityFactor;

			UpdateResolutionAndCapacityFactor() ;

			// SignalToNoiseRatio ;

			DetectorData detectorData = (DetectorData) Get_ParentObject("DetectorData") ;
			// Float division by the noise amplitude from the detector data's pRCS; height 100 and
			// amplitude 0.5 give 200.
			signalToNoiseRatio = height / detectorData.pRCS.NoiseAmplititude ;

			// Peak function

			function = enum_SupportedFunctions.Filtered ;

			// Function was just set to Filtered. When filtering is requested, an area or a height
			// outside its inclusive Min..Max limits demotes the peak to Original, and either test
			// alone is enough; for example, area limits 50..500 and an area of 40 give Original
			// even if the height passes. Without filtering, every peak ends as Filtered.
			if (haveToBefiltered)
			{
				if (this.area < detectorData.pRCS.MinPeakArea || this.area >  detectorData.pRCS.MaxPeakArea)
				{
					function = enum_SupportedFunctions.Original ;
				}

				if (this.height < detectorData.pRCS.MinPeakHeight || this.height > detectorData.pRCS.MaxPeakHeight)
				{
					function = enum_SupportedFunctions.Original ;
				}
			}
			OnRecordChanged() ;		// the values above are set as fields: the peak's list (and the peak grid) learns of them here
			MemberModified = true ;
		}

		//-----------------------------------------------------------------------

		public void ClearAssayData()
		{
			// Writes the fields directly, so it raises no ItemChanged notice and leaves
			// MemberModified unchanged.
			assay_ByArea = 0 ;
			assay_ByArea_Averaged = 0 ;
			assay_ByArea_SD = 0 ;
			assay_ByArea_RSD = 0 ;
			extraPolated_ByArea = false ;

			assay_ByHeight = 0 ;
			assay_ByHeight_Averaged = 0 ;
			assay_ByHeight_SD = 0 ;
			assay_ByHeight_RSD = 0 ;
			extraPolated_ByHeight = false ;
		}

		//-----------------------------------------------------------------------

		public string GetDisplayedPeakPropertyString(DisplayedPeakProperty displayedPeakProperty)
		{
			// A new NumberFormatInfo is culture-independent, so the output uses "." for decimals
			// and "," for groups whatever the user's locale; only the number of decimals comes
			// from the DisplayedPeakProperty.
			NumberFormatInfo nfi = new NumberFormatInfo() ;
			nfi.NumberDecimalDigits = displayedPeakProperty.fractionDigits ;

			// Stays empty when the property name matches none of the branches below; matching is
			// exact and case-sensitive.
			string displayedString = "" ;

			if (displayedPeakProperty.propertyName == "IndexInList_1_Based")
			{
				// The 1-based and 0-based indices use plain ToString, so fractionDigits does not
				// apply to them.
				displayedString = IndexInList_1_Based.ToString() ;
			}
			else if (displayedPeakProperty.propertyName == "IndexInList")
			{
				displayedString = IndexInList.ToString() ;
			}
			else if (displayedPeakProperty.propertyName == "Name")
			{
				// Name is returned as is, without the number format.
				displayedString = Name  ;
			}
			else if (displayedPeakProperty.propertyName == "Time")
			{
				// "N" rounds to the set digits and adds group separators, so with fractionDigits 2
				// the value 12345.678 becomes "12,345.68". Time reads the detector point at
				// indexInMatrix_Max.
				displayedString = Time.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Area")
			{
				displayedString = Area.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Assay_ByArea")
			{
				displayedString = Assay_ByArea.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "PercentArea")
			{
				displayedString = PercentArea.ToString("N", nfi) ;
			}			
			else if (displayedPeakProperty.propertyName == "Height")
			{
				displayedString = Height.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Assay_ByHeight")
			{
				displayedString = Assay_ByHeight.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "PercentHeight")
			{
				displayedString = PercentHeight.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "TweentyHeightWidth")
			{
				displayedString = TweentyHeightWidth.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "TenthHeightWidth")
			{
				displayedString = TenthHeightWidth.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "HalfHeightWidth")
			{
				displayedString = HalfHeightWidth.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Asysmentry")
			{
				displayedString = Asysmentry.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "PlateNumbers")
			{
				displayedString = PlateNumbers.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Resolution")
			{
				// A peak with no previous filtered neighbour shows -999.00 here with two digits,
				// and the same in the CapacityFactor row.
				displayedString = Resolution.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "CapacityFactor")
			{
				displayedString = CapacityFactor.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "SignalToNoiseRatio")
			{
				displayedString = SignalToNoiseRatio.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Time_Averaged")
			{
				// The averaged rows show 0 unless those values were set or loaded, since this
				// class never computes them.
				displayedString = Time_Averaged.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Time_SD")
			{
				displayedString = Time_SD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Time_RSD")
			{
				displayedString = Time_RSD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Area_Averaged")
			{
				displayedString = Area_Averaged.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Area_SD")
			{
				displayedString = Area_SD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Area_RSD")
			{
				displayedString = Area_RSD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Assay_ByArea_Averaged")
			{
				displayedString = Assay_ByArea_Averaged.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Assay_ByArea_SD")
			{
				displayedString = Assay_ByArea_SD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Assay_ByArea_RSD")
			{
				displayedString = Assay_ByArea_RSD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Height_Averaged")
			{
				displayedString = Height_Averaged.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Height_SD")
			{
				displayedString = Height_SD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Height_RSD")
			{
				displayedString = Height_RSD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "PercentArea_Averaged")
			{
				displayedString = PercentArea_Averaged.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "PercentArea_SD")
			{
				displayedString = PercentArea_SD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "PercentArea_RSD")
			{
				displayedString = PercentArea_RSD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "PercentHeight_Averaged")
			{
				displayedString = PercentHeight_Averaged.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "PercentHeight_SD")
			{
				displayedString = PercentHeight_SD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "PercentHeight_RSD")
			{
				displayedString = PercentHeight_RSD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Assay_ByHeight_Averaged")
			{
				displayedString = Assay_ByHeight_Averaged.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Assay_ByHeight_SD")
			{
				displayedString = Assay_ByHeight_SD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Assay_ByHeight_RSD")
			{
				displayedString = Assay_ByHeight_RSD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "TweentyHeightWidth_Averaged")
			{
				displayedString = TweentyHeightWidth_Averaged.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "TweentyHeightWidth_SD")
			{
				displayedString = TweentyHeightWidth_SD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "TweentyHeightWidth_RSD")
			{
				displayedString = TweentyHeightWidth_RSD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "TenthHeightWidth_Averaged")
			{
				displayedString = TenthHeightWidth_Averaged.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "TenthHeightWidth_SD")
			{
				displayedString = TenthHeightWidth_SD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "TenthHeightWidth_RSD")
			{
				displayedString = TenthHeightWidth_RSD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "HalfHeightWidth_Averaged")
			{
				displayedString = HalfHeightWidth_Averaged.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "HalfHeightWidth_SD")
			{
				displayedString = HalfHeightWidth_SD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "HalfHeightWidth_RSD")
			{
				displayedString = HalfHeightWidth_RSD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Asysmentry_Averaged")
			{
				displayedString = Asysmentry_Averaged.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Asysmentry_SD")
			{
				displayedString = Asysmentry_SD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Asysmentry_RSD")
			{
				displayedString = Asysmentry_RSD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "PlateNumbers_Averaged")
			{
				displayedString = PlateNumbers_Averaged.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "PlateNumbers_SD")
			{
				displayedString = PlateNumbers_SD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "PlateNumbers_RSD")
			{
				displayedString = PlateNumbers_RSD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Resolution_Averaged")
			{
				displayedString = Resolution_Averaged.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Resolution_SD")
			{
				displayedString = Resolution_SD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Resolution_RSD")
			{
				displayedString = Resolution_RSD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "CapacityFactor_Averaged")
			{
				displayedString = CapacityFactor_Averaged.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "CapacityFactor_SD")
			{
				displayedString = CapacityFactor_SD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "CapacityFactor_RSD")
			{
				displayedString = CapacityFactor_RSD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "SignalToNoiseRatio_Averaged")
			{
				displayedString = SignalToNoiseRatio_Averaged.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "SignalToNoiseRatio_SD")
			{
				displayedString = SignalToNoiseRatio_SD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "SignalToNoiseRatio_RSD")
			{
				displayedString = SignalToNoiseRatio_RSD.ToString("N", nfi) ;
			}
			else if (displayedPeakProperty.propertyName == "Descriptions")
			{
				displayedString = Descriptions ;
			}

			// Any name without a branch, such as "Function" or "m_Mw", returns an empty string.
			return displayedString ;
		}

	}
}
