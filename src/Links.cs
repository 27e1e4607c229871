using System.Collections.Generic;

namespace TR131_mc
{
    /// <summary>
    /// A Links is a link represenation dor DETAnalyser usage
    /// </summary>
    internal class Links
    {
        /// <summary>
        /// Links are keyed by Link.ToString(), so two links with the same text count as one.
        /// </summary>
        private Dictionary<string, Link> mLinks;
        
        /// <summary>
        /// Constructor
        /// </summary>
        internal Links()
        {
            mLinks = new Dictionary<string, Link>();
        }

        /// <summary>
        /// Ask for the insertion of a new link
        /// </summary>
        /// <param name="ParLink">Link to add</param>
        internal void AddEntry(Link ParLink)
        {
            string lLinkToString = ParLink.ToString();
            if (!mLinks.ContainsKey(lLinkToString))
            {
                // A duplicate add is ignored and the first instance is kept.
                mLinks.Add(lLinkToString, ParLink);
            }
        }

        /// <summary>
        /// Ask for the removel of a link
        /// </summary>
        /// <param name="ParLink">Link to remove</param>
        internal void RemoveLink(Link ParLink)
        {
            // Removes by text form. Removing an absent link does nothing.
            mLinks.Remove(ParLink.ToString());
        }

        /// <summary>
        /// Returns the live dictionary, so callers' changes affect this object.
        /// </summary>
        internal Dictionary<string, Link> Dictionnary
        {
            get { return mLinks; }
        }

        
    }
}
