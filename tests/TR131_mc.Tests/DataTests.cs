/*
 * Round-trips project data through DataExport, ProjectFile.Load and DataImport, and checks the
 * event panel and the log file that errors are written to. The import test edits the exported
 * coupler file as text before it loads it back. The log test uses a standalone Logging outside
 * Host.Run.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using EIBA.Interop.EtecDOM;
using Xunit;

namespace TR131_mc.Tests
{
    /// <summary>
    /// Export and import of the project and coupler data, the event panel and the error log.
    /// </summary>
    public class DataTests
    {
        [Fact]
        public void ExportedProjectAndCouplerLoadBackAndImportSetsTheCouplersValues()
        {
            Host.Run(home =>
            {
                // The value is changed before the export, so the file has to carry this value and
                // not the project's first one.
                ParametersProc.Instance().ModifyETSParamByIA("1.1.3", "RFPhyAddr", "1103");
                using (DataExport export = new DataExport("project_export.xml"))
                {
                    export.Export(false);
                }
                List<IDevice> listDevices;
                IDevice coupler = ProjectFile.Load("project_export.xml", out listDevices);
                Assert.Equal("1.1.0", coupler.IndividualAddressText);
                Assert.Equal(new[] { "1.1.1", "1.1.2", "1.1.3", "1.1.4" }, listDevices.Select(d => d.IndividualAddressText));
                // Index 2 is 1.1.3, by the order asserted just above.
                IDevice dimmer = listDevices[2];
                Assert.Equal("1103", dimmer.DeviceParameters.Cast<IDeviceParameter>().First(p => p.Name == "RFPhyAddr").Value);
                Assert.Equal(0x3003, dimmer.ApplicationProgram.DeviceType);

                using (DataExport export = new DataExport("coupler_export.xml"))
                {
                    // With true only the coupler is exported, so loading the file gives an empty
                    // device list.
                    export.Export(true);
                }
                ProjectFile.Load("coupler_export.xml", out listDevices);
                Assert.Empty(listDevices);

                // The PIN value 1234 becomes 4321, and a parameter numbered 99 is put in before
                // parameter 3, yet the import still has to set the coupler's values. The file is
                // written back as UTF-16 through Encoding.Unicode.
                File.WriteAllText("coupler_import.xml", File.ReadAllText("coupler_export.xml").Replace("<Value>1234</Value>", "<Value>4321</Value>")
                    .Replace("<Parameter Parameter.UniqueNumber=\"3\"", "<Parameter Parameter.UniqueNumber=\"99\"><Value>7</Value></Parameter><Parameter Parameter.UniqueNumber=\"3\""), Encoding.Unicode);
                using (DataImport import = new DataImport("coupler_import.xml"))
                {
                    import.Import();
                }
                Assert.Equal("4321", Host.Param("1.1.0", "RFPinCode"));
                Assert.Equal("000912345678", Host.Param("1.1.0", "RFDoA"));
            });
        }

        [Fact]
        public void ErrorsReachTheEventPanelWhichSavesToAFile()
        {
            Host.Run(home =>
            {
                // ErrorManagement on the shared TheDevice instance has to show the message in this
                // run's panel.
                TheDevice.Instance().LogFile.ErrorManagement("Coupler unreachable");
                Assert.Contains("Coupler unreachable", Host.Events(home));
                TheDevice.Instance().EvtViewer.SaveInFile("events.txt");
                string[] asLines = File.ReadAllLines("events.txt");
                // The saved file starts with a header and then has one line per event ending in
                // ";description;", with the startup event first.
                Assert.Equal("Time ; Description", asLines[0]);
                Assert.EndsWith(";Plug-in started;", asLines[1]);
                Assert.EndsWith(";Coupler unreachable;", asLines[2]);
            });
            // A line logged before the panel has a window is dropped.
            new InfoPanel(new ListView()).writeLine("Before the window");
        }

        [Fact]
        public void ForcedTraceWritesErrorsToTheSessionLogFile()
        {
            Logging log = new Logging();
            log.StartLogMode(true);
            log.ErrorManagement("Traced error");
            log.StopLogMode();
            // TheDevice is a shared singleton, so its trace level is set back to NoTrace after the
            // forced session, and later tests in the process start without tracing.
            TheDevice.Instance().iTraceLevel = (short)Globals.TypeTraceLevel.NoTrace;
            // The session log has no fixed name, so the test takes the newest *.log file in the
            // working directory.
            FileInfo file = new DirectoryInfo(".").GetFiles("*.log").OrderBy(f => f.LastWriteTime).Last();
            string sLog = File.ReadAllText(file.FullName);
            Assert.Contains(";Traced error", sLog);
            Assert.Contains("Session stopped", sLog);
        }
    }
}
