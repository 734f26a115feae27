// Stand-in for the DevExpress suite (DevExpress.Data), written from ProTitration's calls only.
using System.ComponentModel;

namespace DevExpress.Data
{
    /// <summary>A list that tells bound grids when its records are added, deleted or changed.</summary>
    public interface IXtraListNotify { event ListChangedEventHandler ListChanged; }
}
