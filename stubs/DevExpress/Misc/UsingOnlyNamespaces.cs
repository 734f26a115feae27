// Stand-in for the DevExpress suite, written from ProTitration's calls only.
// src names these namespaces in `using` directives but calls nothing in them; a namespace exists in an
// assembly only through a type, so each holds one internal, empty marker type.
namespace DevExpress.LookAndFeel { internal static class UsingOnly { } }
namespace DevExpress.XtraTab { internal static class UsingOnly { } }
namespace DevExpress.XtraTab.ViewInfo { internal static class UsingOnly { } }
namespace DevExpress.XtraPrinting { internal static class UsingOnly { } }
namespace DevExpress.XtraGrid.Views.Layout { internal static class UsingOnly { } }
namespace DevExpress.XtraGrid.Views.Card { internal static class UsingOnly { } }
namespace DevExpress.Data.Filtering { internal static class UsingOnly { } }
namespace DevExpress.Utils.Win { internal static class UsingOnly { } }
namespace DevExpress.Utils.Menu { internal static class UsingOnly { } }
namespace DevExpress.Utils.Drawing { internal static class UsingOnly { } }
