/*
 * Contract for a view model that holds one container node and its child control descriptors. It
 * raises events as children are added or removed and as the node loads or changes.
 */
namespace Obtanix.ToolKit.Tool
{
using Obtanix.DataAccess;
using Obtanix.ToolKit.ToolGraph;

public interface IContainerViewModel
{
    event System.Action<IControlDescriptor> ChildAdded;
    event System.Action<IControlDescriptor> ChildRemoved;

    event System.Action<Node> ContainerNodeLoaded;
    event System.Action<Node> ContainerNodeChanged;
    Node ContainerNode { get; }
    int LayoutVersion { get; }

    ParameterDocumentUserRegistry ParameterDocumentUserRegistry { get; }
    ParameterDocumentUserRegistry.PollingGroupProviderDelegate PollingGroupProvider { get; }
    bool LoadingContainerNode { get; }
}
}
