// Namespaces that the SDK's files import and that hold no type yet.
namespace CostantiSdC { }
namespace SdC_ConservazioneSDK.Resources { }
namespace SdC_ConservazioneSDK.Firme { }
