using System;
using System.IO;
using System.Runtime.Serialization;

namespace ProTitration
{
	/// <summary>
	/// PRCS(成分峰確認準則): peak recognition criteria of one DetectorData. The nine criteria are
	/// edited in PRCSForm and saved inside the DetectorData record; BeginSlope and EndSlope are
	/// derived from them by UpdateSlopes before each identification pass.
	/// </summary>
	[Serializable]
	public class PRCS : MBRObj
	{
		public enum enum_BaseLineType
		{
			Baseline
		}

		#region Variables
		public float noiseAmplititude = 0.1f;	// mV
		public float noiseFrequency = 10f;		// counts/min
		public float baseLineDrift = 0f;		// mV/min
		public float minPeakArea = 0.1f;		// mV*s
		public float maxPeakArea = 100000f;
		public float minPeakWidth = 0.1f;		// min
		public float maxPeakWidth = 100f;
		public float minPeakHeight = 0.1f;		// mV
		public float maxPeakHeight = 1000f;

		// Slopes in response per second, as DetectorData.DO_PeakIdentification computes them.
		public float beginSlope = 0f;
		public float endSlope = 0f;
		#endregion

		#region Constructor
		public PRCS(object parent)
			: base(parent)
		{
		}
		#endregion

		#region Copy
		/// <summary>
		/// Copies all nine criteria: PRCSForm uses it for its working copy, paste and apply to all.
		/// </summary>
		public void CopyFrom_NoiseLevels(PRCS pRCS)
		{
			noiseAmplititude = pRCS.noiseAmplititude;
			noiseFrequency = pRCS.noiseFrequency;
			baseLineDrift = pRCS.baseLineDrift;
			minPeakArea = pRCS.minPeakArea;
			maxPeakArea = pRCS.maxPeakArea;
			minPeakWidth = pRCS.minPeakWidth;
			maxPeakWidth = pRCS.maxPeakWidth;
			minPeakHeight = pRCS.minPeakHeight;
			maxPeakHeight = pRCS.maxPeakHeight;

			MemberModified = true;
		} // CopyFrom_NoiseLevels
		#endregion

		#region Slopes
		/// <summary>
		/// Noise of amplitude A at f counts/min rises by A in half a period, a slope of 2*A*f per
		/// minute. A peak begins when the slope rises above the baseline drift plus that noise
		/// slope, and ends when it climbs back above the drift minus the noise slope.
		/// </summary>
		public void UpdateSlopes()
		{
			float noiseSlope = 2f * noiseAmplititude * noiseFrequency / 60f;
			beginSlope = baseLineDrift / 60f + noiseSlope;
			endSlope = baseLineDrift / 60f - noiseSlope;
		} // UpdateSlopes

		public float BeginSlope
		{
			get { return beginSlope; }
		}

		public float EndSlope
		{
			get { return endSlope; }
		}
		#endregion

		#region Serialize/DeSerialize
		public override void Serialize(Stream stream, IFormatter formatter)
		{
			base.Serialize(stream, formatter);

			formatter.Serialize(stream, noiseAmplititude);
			formatter.Serialize(stream, noiseFrequency);
			formatter.Serialize(stream, baseLineDrift);
			formatter.Serialize(stream, minPeakArea);
			formatter.Serialize(stream, maxPeakArea);
			formatter.Serialize(stream, minPeakWidth);
			formatter.Serialize(stream, maxPeakWidth);
			formatter.Serialize(stream, minPeakHeight);
			formatter.Serialize(stream, maxPeakHeight);
		} // Serialize

		public override bool DeSerialize(Stream stream, IFormatter formatter)
		{
			base.DeSerialize(stream, formatter);

			noiseAmplititude = (float)formatter.Deserialize(stream);
			noiseFrequency = (float)formatter.Deserialize(stream);
			baseLineDrift = (float)formatter.Deserialize(stream);
			minPeakArea = (float)formatter.Deserialize(stream);
			maxPeakArea = (float)formatter.Deserialize(stream);
			minPeakWidth = (float)formatter.Deserialize(stream);
			maxPeakWidth = (float)formatter.Deserialize(stream);
			minPeakHeight = (float)formatter.Deserialize(stream);
			maxPeakHeight = (float)formatter.Deserialize(stream);

			// Set memberModfied to false.
			MemberModified = false;

			return true;
		} // DeSerialize
		#endregion

		#region Properties
		public float NoiseAmplititude
		{
			get { return noiseAmplititude; }
			set
			{
				if (NoiseAmplititude == value) return;
				noiseAmplititude = value;
				MemberModified = true;
			}
		}

		public float NoiseFrequency
		{
			get { return noiseFrequency; }
			set
			{
				if (NoiseFrequency == value) return;
				noiseFrequency = value;
				MemberModified = true;
			}
		}

		public float BaseLineDrift
		{
			get { return baseLineDrift; }
			set
			{
				if (BaseLineDrift == value) return;
				baseLineDrift = value;
				MemberModified = true;
			}
		}

		public float MinPeakArea
		{
			get { return minPeakArea; }
			set
			{
				if (MinPeakArea == value) return;
				minPeakArea = value;
				MemberModified = true;
			}
		}

		public float MaxPeakArea
		{
			get { return maxPeakArea; }
			set
			{
				if (MaxPeakArea == value) return;
				maxPeakArea = value;
				MemberModified = true;
			}
		}

		public float MinPeakWidth
		{
			get { return minPeakWidth; }
			set
			{
				if (MinPeakWidth == value) return;
				minPeakWidth = value;
				MemberModified = true;
			}
		}

		public float MaxPeakWidth
		{
			get { return maxPeakWidth; }
			set
			{
				if (MaxPeakWidth == value) return;
				maxPeakWidth = value;
				MemberModified = true;
			}
		}

		public float MinPeakHeight
		{
			get { return minPeakHeight; }
			set
			{
				if (MinPeakHeight == value) return;
				minPeakHeight = value;
				MemberModified = true;
			}
		}

		public float MaxPeakHeight
		{
			get { return maxPeakHeight; }
			set
			{
				if (MaxPeakHeight == value) return;
				maxPeakHeight = value;
				MemberModified = true;
			}
		}
		#endregion
	} // class PRCS
} // namespace ProTitration
