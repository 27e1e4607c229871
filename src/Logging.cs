/*
 * Writes three kinds of trace (errors, RF translations and CSV frames) to three static
 * StreamWriters, so every Logging instance shares them. TheDevice.Instance().iTraceLevel is read
 * from the registry or forced. It decides whether StartLogMode opens the error file, and where
 * ErrorManagement sends each message. Log, LogRf and Csv do nothing until the matching Start
 * method has opened a writer. They also do nothing after the Stop method has closed it. Stop
 * writes a footer before closing.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using Microsoft.Win32;

namespace TR131_mc
{
    /// <summary>
    /// The values 0, 1 and 2 back Globals.TypeTraceLevel, so the numbers stored as TraceLevel
    /// depend on this order.
    /// </summary>
    enum TypeLog
    {
        Nothing = 0,
        WriteFile,          // Log file
        MsgBox              // MessageBox
    }

    enum messageStyle
    {
        NORMAL = 0,
        SUCCESS,
        ERROR,
        INFO
    }

    class Logging
    {

        internal static StreamWriter logSw;
        internal static StreamWriter logRf;
        internal static StreamWriter csvSw;

        // Ouverture de la session
        // ***********************
        // Obtention de l'etat du Trace Level stoqué dans la Registry
        private void GetRegistryTraceModeLevel()
        {
            // OpenSubKey with one argument opens the key read-only. A missing key leaves
            // iTraceLevel unchanged.
            RegistryKey rk = Registry.LocalMachine;
            rk = rk.OpenSubKey("Software\\Hager\\TR131 PlugIn");

            if (rk != null)
            {
                // Configuration du mode de fonctionement
                object oValue = rk.GetValue("TraceLevel");           
                // The TraceLevel value must exist and parse as a 16-bit integer; otherwise this
                // line throws out of StartLogMode. Both a string "2" and a DWORD 2 give 2.
                TheDevice.Instance().iTraceLevel = Int16.Parse(oValue.ToString());
                rk.Close();
            }
        }

        // Open the session
        // ****************
        internal void StartLogMode(bool bForcedTrace)
        {
            // A forced trace ignores the registry and uses Error (1).
            if (!bForcedTrace)
                GetRegistryTraceModeLevel();
            else
                TheDevice.Instance().iTraceLevel = (int)Globals.TypeTraceLevel.Error;

            // Any non-zero level opens the file, including MsgBox and EtecManagerTraces. However,
            // ErrorManagement writes to the file only at Error level.
            if (TheDevice.Instance().iTraceLevel != (int)Globals.TypeTraceLevel.NoTrace)
            {
                // Creation du nom complet du fichier a logguer
                string sDate = DateTime.Now.ToShortDateString();
                string sHeure = DateTime.Now.ToShortTimeString();

                // Only "/" and ":" are removed, so other culture separators stay in the name. Two
                // sessions started in the same minute get the same name, and the new StreamWriter
                // overwrites the earlier file.
                string sName = (sDate.Replace("/", "")) + "_" + (sHeure.Replace(":", "")) + ".log";

                string sRepertoire = "";
                string[] tsRep = System.Reflection.Assembly.GetExecutingAssembly().Location.Split('\\');

                // Rejoins every backslash-separated segment except the last. This turns the
                // assembly's full path into its folder with a trailing backslash, so the log lands
                // beside the assembly.
                for (int i = 0; i < tsRep.Length - 1; i++)
                    sRepertoire = sRepertoire + tsRep[i] + "\\";

                sRepertoire += sName;
                       
                logSw = new StreamWriter(sRepertoire);
                logSw.WriteLine("***--- TR131 PLUG-IN ERRORS TRACE LOGGING ---***");
                logSw.WriteLine(Environment.NewLine);
                logSw.WriteLine("Session started on {0} at {1}", DateTime.Now.ToShortDateString(),
                    DateTime.Now.ToShortTimeString());
                logSw.WriteLine("--------------------------------------");
                logSw.WriteLine(Environment.NewLine);

                TheDevice.Instance().bLog = true;
            }
        }

        // Open Rftranslation Log session
        // ******************************
        internal void StartLogMode()
        {

            // This sets the shared level to Error, so later ErrorManagement calls write to the
            // error file too.
            TheDevice.Instance().iTraceLevel = (int)Globals.TypeTraceLevel.Error;

            // Creation du nom complet du fichier a logguer
            string sDate = DateTime.Now.ToShortDateString();
            string sHeure = DateTime.Now.ToShortTimeString();

            string sName = (sDate.Replace("/", "")) + "_" + (sHeure.Replace(":", "")) + ".log";

            string sRepertoire = "";
            string[] tsRep = System.Environment.GetFolderPath(
                    Environment.SpecialFolder.ApplicationData).Split('\\');

            for (int i = 0; i < tsRep.Length-1; i++)
                sRepertoire = sRepertoire + tsRep[i] + "\\";

            sRepertoire += sName;

            logRf = new StreamWriter(sRepertoire);
            logRf.WriteLine("***--- TR131 PLUG-IN RFTRANSLATIONS TRACE LOGGING ---***");
            logRf.WriteLine(Environment.NewLine);
            logRf.WriteLine("Session started on {0} at {1}", DateTime.Now.ToShortDateString(),
                DateTime.Now.ToShortTimeString());
            logRf.WriteLine("--------------------------------------");
            logRf.WriteLine(Environment.NewLine);

            TheDevice.Instance().bLog = true;
        }

        // Logging routines
        // ****************

        /// <summary>
        /// This method is the main entry point for all errors - logs and displays errors
        /// </summary>
        /// <param name="sMsg">The message string</param>
        internal void ErrorManagement(string sMsg)
        {
            // Depending on the trace level:
            // 1.Write Message into log file
            if (TheDevice.Instance().iTraceLevel ==
                (int)Globals.TypeTraceLevel.Error)
            {
                // At Error level the message goes to the file, and at MsgBox level to a box.
                // NoTrace and EtecManagerTraces do neither, but the event viewer below still gets
                // the message.
                Log(sMsg);
            }
            // 2.Error Message Box
            else if (TheDevice.Instance().iTraceLevel ==
                (int)Globals.TypeTraceLevel.MsgBox)
            {
                MessageBox.Show(sMsg);
            }
            // else 3.Do nothing...

            // Additionally, log error in error trace panel
            if (TheDevice.Instance().EvtViewer != null)
                TheDevice.Instance().EvtViewer.writeLine(sMsg, messageStyle.ERROR);
        }

        internal void Log(string sMsg)
        {
            // StreamWriter.BaseStream is null after Close, so this check also makes Log a no-op
            // after StopLogMode.
            if (logSw != null && logSw.BaseStream != null)
            {
                // Each line is "date;time;message", with time to the minute.
                logSw.WriteLine(DateTime.Now.ToShortDateString() + ";" +
                    DateTime.Now.ToShortTimeString() + ";" + sMsg);
            }
        }

        internal void LogRf(string sMsg)
        {
            if (logRf != null && logRf.BaseStream != null)
            {
                logRf.WriteLine(DateTime.Now.ToShortDateString() + ";" +
                    DateTime.Now.ToShortTimeString() + ";" + sMsg);
            }
        }

        /// <summary>
        /// Closes the log file
        /// </summary>
        internal void StopLogMode()
        {
            // Both closes share one try, so an exception while closing the error log skips closing
            // the RF log.
            try
            {
                // Fermeture fichier de trace des erreurs
                if (logSw != null && logSw.BaseStream != null)
                {
                    logSw.WriteLine(Environment.NewLine);
                    logSw.WriteLine("Session stopped on {0} at {1}", DateTime.Now.ToShortDateString(),
                        DateTime.Now.ToShortTimeString());
                    logSw.WriteLine("--------------------------------------");

                    // Only this branch clears bLog; closing the RF log leaves it as it is.
                    TheDevice.Instance().bLog = false;
                    logSw.Close();
                }

                // Fermeture du fichier des trames Rftranslations d'EtecManager
                if (logRf != null && logRf.BaseStream != null)
                {
                    logRf.WriteLine(Environment.NewLine);
                    logRf.WriteLine("Session stopped on {0} at {1}", DateTime.Now.ToShortDateString(),
                        DateTime.Now.ToShortTimeString());
                    logRf.WriteLine("--------------------------------------");
                    logRf.Close();
                }

            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
        }

        /// <summary>
        /// sFullPath is filled even when the user cancels, from FileName resolved by FileInfo
        /// against the current directory. Callers must check the returned DialogResult first.
        /// </summary>
        private DialogResult PromptSaveFile(string sDefaultName, out string sFullPath)
        {
            // Setup dialog box for saving file
            SaveFileDialog dlgSave = new SaveFileDialog();
            dlgSave.DefaultExt = "csv";
            dlgSave.Filter = "Comma-Separated Values file (*.csv)|*.csv|Text file (*.txt)|*.txt|XML file (*.xml)|*.xml";
            dlgSave.AddExtension = true;
            // RestoreDirectory puts the process's current directory back after the dialog closes,
            // so choosing a folder here does not move it.
            dlgSave.RestoreDirectory = true;
            dlgSave.FileName = sDefaultName;
            dlgSave.InitialDirectory = @"C:\";

            // Display save file dialog
            DialogResult ret = dlgSave.ShowDialog();

            // This gets the full path of the file saved
            FileInfo fi = new FileInfo(dlgSave.FileName);
            sFullPath = fi.FullName;

            dlgSave.Dispose();
            dlgSave = null;
            
            return ret;
        }

        /// <summary>
        /// Returns true only when the user confirms the dialog. The same text is written whichever
        /// extension was picked.
        /// </summary>
        internal bool StartCsvMode()
        {
            // Creation du nom complet du fichier a logguer (non compris le nom c:/...)
            string sDate = DateTime.Now.ToShortDateString();
            string sHeure = DateTime.Now.ToShortTimeString();

            string sDefaultName = (sDate.Replace("/", "")) + "_" + (sHeure.Replace(":", "")) + ".csv";
            string sFullPath = "";

            DialogResult dr = PromptSaveFile(sDefaultName, out sFullPath);
            if (DialogResult.OK == dr)
            {
                // Ouverture du fichier
                csvSw = new StreamWriter(sFullPath);
                csvSw.WriteLine("***--- TR131 PLUG-IN RF FRAMES TRACE LOGGING ---***");
                csvSw.WriteLine(Environment.NewLine);
                // Seconds are added in two digits, e.g. second 5 prints as ":05".
                csvSw.WriteLine("Session started on {0} at {1}:{2}",
                    DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString(),
                    DateTime.Now.Second.ToString("D2"));
                csvSw.WriteLine("--------------------------------------");
                csvSw.WriteLine(Environment.NewLine);
                return true;
            }
            return false;
        }
        internal void Csv(string sMsg)
        {
            if (csvSw != null && csvSw.BaseStream != null)
            {
                // The row is "message;date;hh:mm:ss:fff;". For example, second 5 and millisecond
                // 42 give "hh:mm:05:042".
                csvSw.WriteLine(sMsg + ";" + DateTime.Now.ToShortDateString() + ";" +
                    DateTime.Now.ToShortTimeString() + ":" +
                    DateTime.Now.Second.ToString("D2") + ":" +
                    DateTime.Now.Millisecond.ToString("D3") + ";");
            }
        }
        // Fermeture du fichier Csv
        internal void StopCsvMode()
        {
            // Errors while writing the footer or closing are shown in a message box, not rethrown.
            try
            {
                // Fermeture fichier de trace des erreurs
                if (csvSw != null && csvSw.BaseStream != null)
                {
                    csvSw.WriteLine(Environment.NewLine);
                    csvSw.WriteLine("Session stopped on {0} at {1}:{2}",
                    DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString(),
                    DateTime.Now.Second.ToString("D2"));
                    csvSw.WriteLine("--------------------------------------");
                    csvSw.Close();
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
        }

    }
}
