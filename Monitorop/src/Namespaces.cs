// Namespaces that XMLStatisticsWriter imports and uses nothing from: declared here so that its usings resolve.
namespace LANDETRO.Selm.UI.Lib { }
namespace LANDETRO.Sp.LandetroNetSpHostContext.Common { }
namespace MiscUtils.API { }
namespace SelmCrmiComponents.Operational { }
