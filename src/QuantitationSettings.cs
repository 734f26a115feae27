using System;
using System.IO;
using System.Runtime.Serialization;

namespace ProTitration
{
	/// <summary>
	/// Settings of the assay calculation (DetectorData.RecalculateAssay):
	/// Assay = titratorConc * titratorFactor * V / sampleAmount * 100 * calculationFactor * conversionFactor.
	/// Units, names and limits are stored for the form only. Defaults are the form's own items.
	/// </summary>
	[Serializable]
	public class QuantitationSettings : MBRObj
	{
		#region Variables
		public float sampleAmount = 5f;				// 樣品量, divisor of the assay, > 0
		public string sampleUnit = "mL";
		public float titratorConc = 0.1f;			// 滴定液濃度
		public string titratorUnit = "N";
		public string titratorName = "NaOH";
		public float titratorFactor = 1f;			// 滴定液 F 值
		public float conversionFactor = 0.0064f;	// 換算種類係數
		public string conversionName = "檸檬酸";
		public string conversionUnit = "%";
		public float calculationFactor = 1f;		// 運算係數
		public float assay_MinLimit = 10f;			// 定量下限
		public float assay_MaxLimit = 100f;			// 定量上限
		public string assayUnit = "%";
		#endregion

		#region Constructor
		public QuantitationSettings(object parent)
			: base(parent)
		{
		}
		#endregion

		#region Copy
		/// <summary>
		/// Copies all settings and marks the owner (run or sequence) modified, so it is saved again.
		/// </summary>
		public void CopyFrom(QuantitationSettings quantitationSettings)
		{
			sampleAmount = quantitationSettings.sampleAmount;
			sampleUnit = quantitationSettings.sampleUnit;
			titratorConc = quantitationSettings.titratorConc;
			titratorUnit = quantitationSettings.titratorUnit;
			titratorName = quantitationSettings.titratorName;
			titratorFactor = quantitationSettings.titratorFactor;
			conversionFactor = quantitationSettings.conversionFactor;
			conversionName = quantitationSettings.conversionName;
			conversionUnit = quantitationSettings.conversionUnit;
			calculationFactor = quantitationSettings.calculationFactor;
			assay_MinLimit = quantitationSettings.assay_MinLimit;
			assay_MaxLimit = quantitationSettings.assay_MaxLimit;
			assayUnit = quantitationSettings.assayUnit;

			MemberModified = true;
		} // CopyFrom
		#endregion

		#region Serialize/DeSerialize
		public override void Serialize(Stream stream, IFormatter formatter)
		{
			base.Serialize(stream, formatter);

			formatter.Serialize(stream, sampleAmount);
			formatter.Serialize(stream, sampleUnit);
			formatter.Serialize(stream, titratorConc);
			formatter.Serialize(stream, titratorUnit);
			formatter.Serialize(stream, titratorName);
			formatter.Serialize(stream, titratorFactor);
			formatter.Serialize(stream, conversionFactor);
			formatter.Serialize(stream, conversionName);
			formatter.Serialize(stream, conversionUnit);
			formatter.Serialize(stream, calculationFactor);
			formatter.Serialize(stream, assay_MinLimit);
			formatter.Serialize(stream, assay_MaxLimit);
			formatter.Serialize(stream, assayUnit);
		} // Serialize

		public override bool DeSerialize(Stream stream, IFormatter formatter)
		{
			base.DeSerialize(stream, formatter);

			sampleAmount = (float)formatter.Deserialize(stream);
			sampleUnit = (string)formatter.Deserialize(stream);
			titratorConc = (float)formatter.Deserialize(stream);
			titratorUnit = (string)formatter.Deserialize(stream);
			titratorName = (string)formatter.Deserialize(stream);
			titratorFactor = (float)formatter.Deserialize(stream);
			conversionFactor = (float)formatter.Deserialize(stream);
			conversionName = (string)formatter.Deserialize(stream);
			conversionUnit = (string)formatter.Deserialize(stream);
			calculationFactor = (float)formatter.Deserialize(stream);
			assay_MinLimit = (float)formatter.Deserialize(stream);
			assay_MaxLimit = (float)formatter.Deserialize(stream);
			assayUnit = (string)formatter.Deserialize(stream);

			// Set memberModfied to false.
			MemberModified = false;

			return true;
		} // DeSerialize
		#endregion
	} // class QuantitationSettings
} // namespace ProTitration
