/*
 * Internal contract for hearing about specification changes, with a message report and an
 * ISynchronizeInvoke object for marshalling.
 */
using System.ComponentModel;
using Obtanix.DataAccess;

namespace Obtanix.ToolKit.Tool
{
internal interface ISpecificationChangeListener
{
    void SpecificationChanged(DeviceApplications deviceApplications, IUserMessages specificationChangedReport, ISynchronizeInvoke synchronizingObject);
}
}
