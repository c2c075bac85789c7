// Namespaces that the files import but whose types this agent does not hold.
namespace VALVOLIX.Agent.Watcher { }
namespace VALVOLIX.Contracts.Agent.Watcher { }
namespace VALVOLIX.Agent.Communications.Interfaces { }
namespace VALVOLIX.Agent.Plus.IO { }
namespace VALVOLIX.Agent.Plus.Log { }
namespace VALVOLIX.Agent.Plus.Scanners.Implementations { }
namespace VALVOLIX.Agent.Plus.Utils { }
namespace VALVOLIX.Agent.Threads.Base { }
namespace VALVOLIX.Common.ViPNet.DataContracts { }
