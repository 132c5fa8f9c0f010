// SKELETON (being replaced by issue 7): the application base that app.xaml names.
using System;
using System.Windows;

namespace TouchBasedUI.Common
{
    public abstract partial class BaseApplication : Application
    {
        protected BaseApplication(string[] args) { throw new NotImplementedException(); }

        protected abstract Window OnCreateWindow(StartupContext startupContext);
    }
}
