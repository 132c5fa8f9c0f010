/*
 * Implements the printer queue and queue-event interfaces with empty results: a null property bag
 * and name, a zero handle, and bidi queries that throw.
 */
using System;
using PrinterExtensionLib;

namespace TouchBasedUI.Common
{
    class DummyPrinterQueue : PrinterQueue, IPrinterQueue, IPrinterQueueEvent_Event
    {
        #region IPrinterQueue Members

        /// <summary>
        /// Callers get null rather than an empty bag, so they must check before reading properties.
        /// </summary>
        public IPrinterPropertyBag GetProperties()
        {
            return null;
        }

        public IntPtr Handle
        {
            get
            {
                return IntPtr.Zero;
            }
        }

        public string Name
        {
            get
            {
                return null;
            }
        }

        public void SendBidiQuery(string bstrBidiQuery)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IPrinterQueueEvent_Event Members

        /// <summary>
        /// Nothing in this class raises this event, so subscribers never get bidi responses from
        /// it.
        /// </summary>
        public event IPrinterQueueEvent_OnBidiResponseReceivedEventHandler OnBidiResponseReceived;

        #endregion
    }
}
