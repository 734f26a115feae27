// Stand-in for the DevExpress suite (DevExpress.XtraEditors.DXErrorProvider), written from ProTitration's calls only.
// src names this namespace in a `using`; the vertical grid shows a refused cell value's error text with it.
namespace DevExpress.XtraEditors.DXErrorProvider
{
    /// <summary>Shows an error icon beside an editor, with the error text as its tool tip.</summary>
    public class DXErrorProvider : System.Windows.Forms.ErrorProvider { }
}
