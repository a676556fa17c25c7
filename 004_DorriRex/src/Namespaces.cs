// Namespaces that files import and that hold nothing they use.
namespace DorriRex.Repositories { }
namespace DorriRex.Models { }
namespace DorriRex.Config { }
namespace DorriRex.DBObjects { }
