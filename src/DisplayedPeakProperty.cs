using System;
using System.Drawing;

namespace ProTitration
{
	/// <summary>
	/// Constructor half of the partial class DisplayedPeakProperty (PeakInfo.cs): one column of a
	/// peak table. Strings and the font are never null, as Serialize writes them and
	/// BinaryFormatter refuses null.
	/// </summary>
	public partial class DisplayedPeakProperty
	{
		public DisplayedPeakProperty(DisplayedPeakPropertyList parent) : this(parent, "")
		{
		}

		// Names SetDefaultMemberValues does not know keep 10 characters with 2 fraction digits.
		public DisplayedPeakProperty(DisplayedPeakPropertyList parent, string propertyName) : base(parent)
		{
			this.propertyName = propertyName;
			caption = "";
			font = new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte)136);
			color = Color.Black;
			backColor = Color.White;
			totalCharacters = 10;
			fractionDigits = 2;
			SetDefaultMemberValues();
		}
	}
}
