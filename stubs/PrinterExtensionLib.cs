// Stand-in for the Windows printer-extension type library (PrinterExtensionLib): hand-written
// declarations of the interfaces DummyPrinterQueue implements.
using System;

namespace PrinterExtensionLib
{
    public interface IPrinterPropertyBag
    {
    }

    public delegate void IPrinterQueueEvent_OnBidiResponseReceivedEventHandler(string bstrResponse, int hrStatus);

    public interface IPrinterQueue
    {
        IntPtr Handle { get; }
        string Name { get; }
        void SendBidiQuery(string bstrBidiQuery);
        IPrinterPropertyBag GetProperties();
    }

    public interface IPrinterQueueEvent_Event
    {
        event IPrinterQueueEvent_OnBidiResponseReceivedEventHandler OnBidiResponseReceived;
    }

    public interface PrinterQueue : IPrinterQueue, IPrinterQueueEvent_Event
    {
    }
}
