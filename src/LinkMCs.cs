/*
 * Keeps LinkMC objects in a dictionary keyed by each one's ToString() text, so links with equal
 * text count as one entry; removal looks them up by that same text.
 */
using System.Collections.Generic;

namespace TR131_mc
{
    class LinkMCs
    {
        #region Attributes
        private Dictionary<string, LinkMC> mTrTable;

        private RFMediaCoupler rfmc=new RFMediaCoupler();
        #endregion Attributes

        #region Constructor
        internal LinkMCs()
        {
            mTrTable = new Dictionary<string, LinkMC>();
        }
        #endregion Constructor

        #region Methods
        internal void AddEntry(LinkMC ParLinkMC)
        {
            string Key = ParLinkMC.ToString();
            // On a duplicate key the existing entry stays and the new object is dropped without
            // error.
            if (mTrTable.ContainsKey(Key) == false)
            {
                mTrTable.Add(Key, ParLinkMC);
            }
        }
        internal void RemoveLink(LinkMC ParLinkMC)
        {
            mTrTable.Remove(ParLinkMC.ToString());
        }
        #endregion Methods

        #region Properties
        /// <summary>
        /// Returns the live dictionary, so edits made through it skip AddEntry's duplicate check.
        /// </summary>
        internal Dictionary<string, LinkMC> Dictionnary
        {
            get
            {
                return mTrTable;
            }
        }
        #endregion Properties
    }
}
