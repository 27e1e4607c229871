// Stand-in for ETS3's device management (EIBA.Interop.EtecHawk): Ets3Helper.SendMsgToEts names
// this type only; the call itself needs ETS3's window and is not run here.
namespace EIBA.Interop.EtecHawk
{
    public interface IDeviceManagement2
    {
    }
}
