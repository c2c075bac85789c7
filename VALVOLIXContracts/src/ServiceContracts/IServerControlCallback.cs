/*
 * One-way callbacks the server invokes on clients connected through IServerControl's duplex
 * session. The server sends each without waiting for a reply, so every method returns void.
 */
using System.ServiceModel;
using VALVOLIX.Contracts.EventArgs;

namespace VALVOLIX.Contracts.ServiceContracts
{
    [ServiceContract]
    public interface IServerControlCallback
    {
        [OperationContract(IsOneWay = true)]
        void HostAlertCollectionChanged(HostAlertCollectionEventArgs eventArgs);

        [OperationContract(IsOneWay = true)]
        void OrganizationCollectionChanged();

        [OperationContract(IsOneWay = true)]
        void ServerModeChanged(ServerModeEventArgs eventArgs);
  
        [OperationContract(IsOneWay = true)]
        void AuditCollectionChanged();

        [OperationContract(IsOneWay = true)]
        void ForceLogout(ForceLogoutEventArgs eventArgs);
    }
}
