/*
 * Shows timestamped event lines in a WinForms ListView and can save them to a semicolon-separated
 * text file. The constructor takes over the given list view and sets it up as a two-column details
 * view with a two-image list. writeLine picks a color and icon from the message style, builds the
 * row on the calling thread and adds it on the UI thread through Invoke. SaveInFile reads the rows
 * back out of the same list view.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;

namespace TR131_mc
{
    internal class InfoPanel
    {
        /// <summary>
        /// Fixed width in pixels of the Time column; the message column gets what is left.
        /// </summary>
        private const int CST_COL_TIME_SIZE = 140;
        private ListView mPanel;

        internal InfoPanel(ListView ParPanel) 
        {
            mPanel = ParPanel;
            mPanel.View = View.Details;
            mPanel.AllowColumnReorder = false;
            mPanel.BorderStyle = BorderStyle.Fixed3D;
            mPanel.LabelEdit = false;
            mPanel.LabelWrap = false;
            mPanel.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            mPanel.Columns.Add("Time", CST_COL_TIME_SIZE); 
            // For a panel 600 pixels wide this gives 600 − 140 − 45 = 415. The width is set once
            // here, so a later resize of the panel leaves it unchanged.
            mPanel.Columns.Add("Evenement", mPanel.Width - CST_COL_TIME_SIZE - 45);
            mPanel.MultiSelect = false;
            mPanel.FullRowSelect = true;
            ImageList imageList = new ImageList();
            // Image order matters: index 0 is the blank image and index 1 the error image,
            // matching the icon indexes chosen in writeLine.
            imageList.Images.Add(TR131_mc.Properties.Resources.Empty);
            imageList.Images.Add(TR131_mc.Properties.Resources.Error);
            mPanel.SmallImageList = imageList;
        }
        
        internal void writeLine(string ParData)
        {
            // Lines written without a style use NORMAL.
            writeLine(ParData, messageStyle.NORMAL);
        }

        internal void writeLine(string ParData, messageStyle ParStyle)
        {
            Color lNewMessageColor; 
            Color lBackColor;
            int lIconIndex;

            // Only ERROR uses the error icon. The other styles differ only by text color, every
            // style keeps a transparent background, and an unknown style looks like NORMAL.
            switch (ParStyle)
            {
                case messageStyle.NORMAL:
                    lNewMessageColor = Color.Black;
                    lBackColor = Color.Transparent;
                    lIconIndex = 0;
                    break;
                case messageStyle.ERROR:
                    lNewMessageColor = Color.Red;
                    lBackColor = Color.Transparent;
                    lIconIndex = 1;
                    break;
                case messageStyle.SUCCESS:
                    lNewMessageColor = Color.Green;
                    lBackColor = Color.Transparent;
                    lIconIndex = 0;
                    break;
                case messageStyle.INFO:
                    lNewMessageColor = Color.Blue;
                    lBackColor = Color.Transparent;
                    lIconIndex = 0;
                    break;
                default:
                    lNewMessageColor = Color.Black;
                    lBackColor = Color.Transparent;
                    lIconIndex = 0;
                    break;
            }

            // The first column holds the local date and time of writing, in the current culture's
            // short date and long time formats. The message goes into the second column as a
            // sub-item.
            ListViewItem wItem = new ListViewItem(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString());
            wItem.ForeColor = lNewMessageColor;
            wItem.BackColor = lBackColor;
            wItem.ImageIndex = lIconIndex;
            ListViewItem.ListViewSubItem wSubItem = new ListViewItem.ListViewSubItem();
            wSubItem.Text = ParData;
            wItem.SubItems.Add(wSubItem);
            // Invoke throws once the panel is disposed or before its handle exists, for example
            // while the form is closing, so the line is dropped then.
            if (mPanel.IsDisposed || !mPanel.IsHandleCreated)
            {
                return;
            }
            // Invoke runs the delegate on the thread that owns the panel and waits for it.
            // writeLine can therefore be called from worker threads, but it blocks until the UI
            // thread has added the line.
            mPanel.Invoke(new MethodInvoker(delegate
                                                {
                                                    // The checks are repeated on the UI thread because
                                                    // the panel can be disposed between the outer check
                                                    // and the moment this runs.
                                                    if (!mPanel.IsDisposed && mPanel.IsHandleCreated)
                                                    {
                                                        mPanel.Items.Add(wItem);
                                                        // Setting TopItem scrolls the list so the newest
                                                        // line shows, and Refresh repaints at once.
                                                        mPanel.TopItem = wItem;
                                                        mPanel.Refresh();
                                                    }
                                                }));
        }

        /// <summary>
        /// Writes a header and then one line per item, with each non-empty cell followed by ';'.
        /// Any exception closes the writer and is thrown on to the caller.
        /// </summary>
        internal void SaveInFile(string fileName)
        {
            StreamWriter wStreamWriter = null;
            try
            {
                wStreamWriter = new StreamWriter(fileName);
                if ((wStreamWriter != null) && (wStreamWriter.BaseStream != null))
                {
                    //on ecrit les entetes de colonnes
                    wStreamWriter.WriteLine("Time ; Description");
                    // Each row gives its time text and its message, so a row with time T and
                    // message M is written as "T;M;".
                    foreach (ListViewItem wItem in mPanel.Items)
                    {
                        foreach (ListViewItem.ListViewSubItem wCol in wItem.SubItems)
                        {
                            // Empty cells are skipped entirely, so a row with an empty message
                            // holds only its time and one ';'.
                            if (wCol.Text != "")
                                wStreamWriter.Write(wCol.Text + ";");
                        }
                        wStreamWriter.WriteLine(); // on fini l'ecriture de la ligne
                    }
                }
                // Close flushes the buffered text into the file.
                wStreamWriter.Close();
            }
            catch (Exception)
            {
                if (wStreamWriter != null)
                    wStreamWriter.Close();
                throw;
            }
        } 
    }
}
