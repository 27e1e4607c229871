/*
 * Holds descriptive data for one device as plain get/set properties with no validation or logic of
 * their own. Most string fields start as empty strings, but m_DD2 starts as null. The number, date
 * and flag fields start at their type defaults.
 */
using System;
using EIBA.Interop.EtecDOM;
using EIBA.Interop.EtecFwk;
using EIBA.Interop.EtecHawk;

namespace TR131_mc
{
    internal class ETSDevice
    {
        private string m_IA = "";

        internal string IA
        {
            get { return m_IA; }
            set { m_IA = value; }
        }
        private string m_SN = "";

        internal string SN
        {
            get { return m_SN; }
            set { m_SN = value; }
        }
        /// <summary>
        /// Unlike the other string fields, this one has no initializer, so DD2 returns null until
        /// something assigns it.
        /// </summary>
        private string m_DD2;

        internal string DD2
        {
            get { return m_DD2; }
            set { m_DD2 = value; }
        }
        private string m_Name = "";

        internal string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        private string m_Order = "";

        internal string Order
        {
            get { return m_Order; }
            set { m_Order = value; }
        }

        private string m_Room = "";

        internal string Room
        {
            get { return m_Room; }
            set { m_Room = value; }
        }

        private string m_Desc = "";

        internal string Desc
        {
            get { return m_Desc; }
            set { m_Desc = value; }
        }

        /// <summary>
        /// Defaults to 0 until assigned.
        /// </summary>
        private short m_APVer;

        internal short APVer
        {
            get { return m_APVer; }
            set { m_APVer = value; }
        }

        private string m_DType = "";

        internal string DevType
        {
            get { return m_DType; }
            set { m_DType = value; }
        }

        /// <summary>
        /// Both DateTime fields default to DateTime.MinValue until assigned, so readers cannot tell
        /// an unset time from a real one without extra checks.
        /// </summary>
        private System.DateTime m_DLTime;

        internal System.DateTime DLTime
        {
            get { return m_DLTime; }
            set { m_DLTime = value; }
        }

        private System.DateTime m_ModifTime;

        internal System.DateTime ModifTime
        {
            get { return m_ModifTime; }
            set { m_ModifTime = value; }
        }

        private string m_RFDirType = "";

        internal string RFDirType
        {
            get { return m_RFDirType; }
            set { m_RFDirType = value; }
        }

        private bool m_InRFWorld;

        internal bool InRFWorld
        {
            get { return m_InRFWorld; }
            set { m_InRFWorld = value; }
        }

        /// <summary>
        /// Both RF repeat flags default to false, and nothing here keeps them consistent with each
        /// other; callers set each one independently.
        /// </summary>
        private bool m_RFRepeatAble = false;

        internal bool IsRFRepeatAble
        {
            get { return m_RFRepeatAble; }
            set { m_RFRepeatAble = value; }
        }

        private bool m_RFRepeatON = false;

        internal bool IsRFRepeatON
        {
            get { return m_RFRepeatON; }
            set { m_RFRepeatON = value; }
        }

        private string m_ImgPath = "";

        internal string ImgPath
        {
            get { return m_ImgPath; }
            set { m_ImgPath = value; }
        }
        private bool m_LongFrame = false;

        internal bool UseLongFrame
        {
            get { return m_LongFrame; }
            set { m_LongFrame = value; }
        }

        /// <summary>
        /// The property appears before its backing field m_IO, which C# allows; the field is still
        /// initialized to an empty string before any access.
        /// </summary>
        internal string IO
        {
            get { return m_IO; }
            set { m_IO = value; }
        }

        private string m_IO = "";

        private bool m_isNewStyle = false;

            /// <summary>
            /// Defaults to false; only callers decide when a device counts as new style.
            /// </summary>
            internal bool IsNewStyle
        {
            get { return m_isNewStyle; }
            set { m_isNewStyle = value; }
        }


    }
}
