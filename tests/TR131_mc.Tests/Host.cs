using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EIBA.Interop.EtecDOM;
using EIBA.Interop.Falcon;

namespace TR131_mc.Tests
{
    /// <summary>
    /// Plays the host as the example does: loads the example's project and radio world, calls the
    /// plug-in's start on this thread, and runs the test's script on another thread while HomeForm
    /// is open, acting on the forms as a user would. HomeForm is closed when the script ends.
    /// </summary>
    internal static class Host
    {
        internal static void Run(Action<HomeForm> script, Action<IDevice> editCoupler = null)
        {
            List<IDevice> listDevices;
            IDevice coupler = ProjectFile.Load("project.xml", out listDevices);
            if (editCoupler != null)
            {
                editCoupler(coupler);
            }
            SimulatedBus.Load(coupler.IndividualAddressText, "rfworld.txt");
            Exception error = null;
            Thread thread = new Thread(delegate ()
            {
                HomeForm home = (HomeForm)WaitForm(f => f is HomeForm);
                try
                {
                    script(home);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => !(f is HomeForm)).ToList())
                {
                    form.BeginInvoke(new MethodInvoker(form.Close));
                }
                home.BeginInvoke(new MethodInvoker(home.Close));
            });
            thread.Start();
            PlugIn.Start(coupler, listDevices);
            thread.Join();
            // The closed forms' drawing objects are finalized now, while no window draws.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (error != null)
            {
                throw new Exception("script failed", error);
            }
        }

        internal static Form WaitForm(Func<Form, bool> match)
        {
            return WaitFor(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.IsHandleCreated && f.Visible && match(f)));
        }

        internal static void WaitClosed(Form form)
        {
            WaitFor(() => form.IsDisposed || !form.Visible ? form : null);
        }

        internal static T WaitFor<T>(Func<T> found) where T : class
        {
            for (int i = 0; i < 300; i++)
            {
                T value = found();
                if (value != null)
                {
                    return value;
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException();
        }

        /// <summary>
        /// The named control or field of a form.
        /// </summary>
        internal static T Get<T>(Form form, string sName)
        {
            return (T)form.GetType().GetField(sName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Runs on the form's thread and waits for the result.
        /// </summary>
        internal static T Ui<T>(Form form, Func<T> job)
        {
            return (T)form.Invoke(job);
        }

        internal static void Ui(Form form, MethodInvoker job)
        {
            form.Invoke(job);
        }

        /// <summary>
        /// Clicks without waiting: a click may open a modal window or run long.
        /// </summary>
        internal static void Click(Form form, string sButton)
        {
            ToolStripItem button = Get<ToolStripItem>(form, sButton);
            form.BeginInvoke(new MethodInvoker(button.PerformClick));
        }

        /// <summary>
        /// Opens Scr1Form from HomeForm for the project device at sIA.
        /// </summary>
        internal static Form OpenDeviceList(HomeForm home, string sIA)
        {
            ListView listDevices = Get<ListView>(home, "listDevices");
            Ui(home, () => listDevices.Items.Cast<ListViewItem>().First(i => i.Text == sIA).Selected = true);
            Click(home, "toolStripButton1");
            return WaitForm(f => f is Scr1Form);
        }

        /// <summary>
        /// Clicks the scan and waits for the waiting dialog to come and go.
        /// </summary>
        internal static void Scan(Form scr1)
        {
            Click(scr1, "toolStripButton2");
            WaitClosed(WaitForm(f => f is Scr2Form));
            Ui(scr1, () => { });
        }

        /// <summary>
        /// Rows of Scr1Form's list: serial number and colour.
        /// </summary>
        internal static List<ListViewItem> Rows(Form scr1)
        {
            ListView list = Get<ListView>(scr1, "listScr1");
            return Ui(scr1, () => list.Items.Cast<ListViewItem>().ToList());
        }

        internal static void Select(Form scr1, string sSN)
        {
            ListView list = Get<ListView>(scr1, "listScr1");
            scr1.BeginInvoke(new MethodInvoker(() => list.Items.Cast<ListViewItem>().First(i => i.SubItems[3].Text == sSN).Selected = true));
        }

        internal static string Param(string sIA, string sName)
        {
            object oValue;
            ParametersProc.Instance().GetParamValue(sIA, sName, out oValue);
            return (string)oValue;
        }

        internal static RadioDevice Radio(string sSN)
        {
            return SimulatedBus.Instance().Devices.First(d => d.SN == sSN);
        }

        /// <summary>
        /// The texts of the event panel.
        /// </summary>
        internal static List<string> Events(HomeForm home)
        {
            ListView list = Get<ListView>(home, "listEvents");
            return Ui(home, () => list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToList());
        }
    }
}
