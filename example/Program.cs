using System;
using System.Collections.Generic;
using EIBA.Interop.EtecDOM;
using EIBA.Interop.Falcon;

namespace EtsHost
{
    /// <summary>
    /// The host's part, as ETS3 plays it: loads the project file and the radio-world file into the
    /// stand-in, then calls the plug-in's start with the coupler and the project's devices.
    /// Usage: EtsHost.exe project.xml rfworld.txt
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            List<IDevice> listDevices;
            IDevice coupler = ProjectFile.Load(args[0], out listDevices);
            SimulatedBus.Load(coupler.IndividualAddressText, args[1]);
            TR131_mc.PlugIn.Start(coupler, listDevices);
        }
    }
}
