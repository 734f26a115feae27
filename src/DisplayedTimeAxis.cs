using System;
using System.Drawing;
using System.Threading;

namespace ProTitration
{
	/// <summary>
	/// Constructor half of the partial class DisplayedTimeAxis (DisplayedTimeAxisList.cs): the
	/// volume axis under the curves. Its parent is the DisplayedCurveList that owns it.
	/// </summary>
	public partial class DisplayedTimeAxis
	{
		// Strings are written by Serialize, and BinaryFormatter refuses null.
		public DisplayedTimeAxis(Object parent) : base(parent)
		{
			tobeExclusivelyUsed = new Mutex();
			sourceObjectTypeName = "";
			axisText = "滴定體積(mL)";
			axisColor = Color.Black;
		}
	}
}
