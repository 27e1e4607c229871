/*
 * Wraps calls into the running host application. A static constructor runs once per process and
 * reads the host's default LCID. It then checks whether group addresses format with two levels,
 * and registers the window message used to ask the host for a function address. SendMsgToEts walks
 * from a window to its owner and sends that message with the text "GetLifeDeviceConnection". It
 * then calls the returned address through a marshalled delegate. The other static members turn a
 * communication-object length code into a bit size and find the device parameter that controls an
 * object's visibility.
 */
using System;
using System.Runtime.InteropServices;
using EIBA.Interop.EtecDOM;
using EIBA.Interop.EtecHawk;
using EIBA.Interop.EtecFwk;

namespace TR131_mc
{
    public class Ets3Helper
    {
        /// <summary>
        /// The delegate's parameter types and order must match the native function whose address
        /// SendMsgToEts receives. If they differ, the marshalled call passes its arguments wrongly.
        /// </summary>
        private delegate int GetLifeDeviceConnection(EIBA.Interop.EtecDOM.IDevice device, bool localConnection, bool connectionless, uint accessKey, ref System.Guid riid, out EIBA.Interop.EtecHawk.IDeviceManagement2 deviceManagement);
        [DllImport("User32.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern int SendMessageA(IntPtr hwnd, int message, int wparam, string lparam);

        [DllImport("User32.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern uint RegisterWindowMessageA(string messageName);

        [System.Runtime.InteropServices.DllImportAttribute("user32.dll")]
        public static extern int FindWindowEx(int hwndParent, int hwndEnfant, int lpClasse, string lpTitre);

        [System.Runtime.InteropServices.DllImportAttribute("user32.dll")]
        public static extern System.IntPtr GetWindow(System.IntPtr hWndChild, uint uCmd);

        /// <summary>
        /// Values are passed as the uCmd argument of GetWindow; only GW_OWNER is used in this
        /// class.
        /// </summary>
        private enum eCmd : uint
        {
            GW_HWNDFIRST = 0,
            GW_HWNDLAST = 1,
            GW_HWNDNEXT = 2,
            GW_HWNDPREV = 3,
            GW_OWNER = 4,
            GW_CHILD = 5
        }

        /// <summary>
        /// Holds 0 only until the static constructor has run ReadLCIDfromEts3.
        /// </summary>
        private static uint s_ets3LCID = 0;
        private static bool s_twoLevelGroups = false;
        /// <summary>
        /// RegisterWindowMessageA returns the same id for the same name within a session, which
        /// lets the host recognize the request.
        /// </summary>
        private static uint s_windowMessageHotParameter;

        /// <summary>
        /// Runs once, before the first use of any static member. If one of the component calls
        /// throws, the type fails to initialize, and every later use of Ets3Helper throws
        /// TypeInitializationException.
        /// </summary>
        static Ets3Helper()
        {
            Ets3Helper.ReadLCIDfromEts3();
            Ets3Helper.ReadTwoLevelGroupAddresses();
            s_windowMessageHotParameter = RegisterWindowMessageA("ETS3:GETAPPPROC");
        }

        public static int SendMsgToEts(IntPtr hWnd, EIBA.Interop.EtecDOM.IDevice device, bool localConnection, bool connectionless, uint accessKey, ref Guid riid, out EIBA.Interop.EtecHawk.IDeviceManagement2 deviceManagement)
        {
            // The request goes to the owner of the given window, not to the window itself.
            IntPtr result = Ets3Helper.GetWindow(hWnd, (uint)eCmd.GW_OWNER);

            // The host's reply to this message is taken as the address of the named function and
            // is held in an int.
            int pointer = SendMessageA(result, (int)s_windowMessageHotParameter, 0, "GetLifeDeviceConnection");//pointer for the function GetLifeDeviceConnection

            IntPtr ptr = new System.IntPtr(pointer);

            // Turns the raw address into a callable delegate with the GetLifeDeviceConnection
            // signature.
            GetLifeDeviceConnection l_GetLifeDeviceConnection = (GetLifeDeviceConnection)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(GetLifeDeviceConnection));

            // Returns the native function's result unchanged; deviceManagement is whatever that
            // function writes to its out argument.
            return (l_GetLifeDeviceConnection(device, localConnection, connectionless, accessKey, ref riid, out deviceManagement));
        }

        /// <summary>
        /// Codes 0 to 7 map to code plus one bit, so 3 gives 4. Codes 8 to 14 map to 16, 24, 32,
        /// 48, 64, 80 and 112 bits. Any other code, including negative ones, falls through and
        /// returns -1.
        /// </summary>
        public static short ConvertCommunicationLengthToSizeInBits(short communicationObjectLength)
        {
            switch (communicationObjectLength)
            {
                case 0:
                    return 1;
                case 1:
                    return 2;
                case 2:
                    return 3;
                case 3:
                    return 4;
                case 4:
                    return 5;
                case 5:
                    return 6;
                case 6:
                    return 7;
                case 7:
                    return 8;
                case 8:
                    return 16;
                case 9:
                    return 24;
                case 10:
                    return 32;
                case 11:
                    return 48;
                case 12:
                    return 64;
                case 13:
                    return 80;
                case 14:
                    return 112;
            }
            return -1;
        }

        public static uint CurrentRunningEts3Language
        {
            get
            {
                return s_ets3LCID;
            }
        }

        /// <summary>
        /// Takes the object's ParentParameter and scans the parent device's DeviceParameters for
        /// the entry whose Parameter is that same object, using reference comparison. Returns the
        /// first match, or null if none matches. The cast throws InvalidCastException if Parent is
        /// not an IDevice.
        /// </summary>
        public static IDeviceParameter GetVisibilityParameterFor(IDeviceCommunicationObject deviceCommObject)
        {
            EIBA.Interop.EtecDOM.IUIParameter visibleParam =  deviceCommObject.CommunicationObject.ParentParameter;

            foreach (EIBA.Interop.EtecDOM.IDeviceParameter deviceParam in ((EIBA.Interop.EtecDOM.IDevice)deviceCommObject.Parent).DeviceParameters)
            {
                if (deviceParam.Parameter == visibleParam)
                {
                    return deviceParam;
                }
            }

            return null;
        }

        public static bool UsesTwoLevelGroupaddresses
        {
            get
            {
                return s_twoLevelGroups;
            }
        }

        private static void ReadLCIDfromEts3()
        {
            EIBA.Interop.EtecFwk.ILocalise localizeTool = new EIBA.Interop.EtecFwk.LocaliseClass();
            // The 1033 seed is only a starting value; the out argument of GetDefaultLCID replaces
            // it.
            uint lcid = 1033;
            localizeTool.GetDefaultLCID(out lcid);
            s_ets3LCID = lcid;
        }

        private static void ReadTwoLevelGroupAddresses()
        {
            EIBA.Interop.EtecFwk.FormatterParserClass FormatterClass = new EIBA.Interop.EtecFwk.FormatterParserClass();
            // Formats the value 1 as a group address and counts the '/'-separated parts. For
            // example, "0/1" has two parts and sets the flag to true, while "0/0/1" has three and
            // leaves it false.
            string groupAddress = FormatterClass.Format(1, "eteC.GroupAddress", 0);
            s_twoLevelGroups = groupAddress.Split('/').Length == 2;
        }

    }
}
