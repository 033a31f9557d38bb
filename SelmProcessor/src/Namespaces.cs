// Namespaces that the service's files import and that hold nothing they use.
namespace Sp { }
namespace SelmInterface { }
namespace GD.LicensingProtocol { }
namespace NsmException { }
namespace landetro.NSM { }
