// Stand-in for WPF's System.Windows types (PresentationFramework), which do not run under Mono.
using System;
using System.Windows;

namespace System.Windows
{
    public class Application
    {
        /// <summary>
        /// No WPF application runs in this process, so there is never a current one.
        /// </summary>
        public static Application Current
        {
            get { return null; }
        }

        public System.Windows.Threading.Dispatcher Dispatcher { get; } = System.Windows.Threading.Dispatcher.CurrentDispatcher;
    }

    public enum MessageBoxButton
    {
        OK
    }

    public enum MessageBoxImage
    {
        None,
        Error
    }
}
