// Namespaces that resolvers import and that hold no type yet.
namespace SmartAgentCommon.Config { }
namespace SmartAgentCommon.Dtos { }
namespace SmartAgent.Properties { }
