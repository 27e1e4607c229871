/*
 * Application exception that carries only a message text.
 */
using System;

namespace TR131_mc
{
    public class CSVReaderException : System.ApplicationException
    {
        public CSVReaderException(string message)
            : base(message)
        {
        }
    }
}
