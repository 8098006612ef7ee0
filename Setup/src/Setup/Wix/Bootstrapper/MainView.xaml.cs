/*
 * Code-behind that gives MainViewModel the handler, the packages and a close callback, and drags
 * the window on a left-button press.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Setup.Wix.Bootstrapper
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView
    {
        public MainView(BootstrapperHandler bootstrapper, IEnumerable<PackageProperties> packages, IApplicationParameters parameters)
        {
            DataContext = new MainViewModel(bootstrapper, packages, CloseView, parameters);
            // On close, the engine gets its exit code before the dispatcher shuts down, which ends
            // the UI thread's message loop.
            Closed += (sender, args) =>
            {
                bootstrapper.Quit();
                Dispatcher.InvokeShutdown();
            };

            MouseDown += Window_MouseDown;

            InitializeComponent();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        private void CloseView()
        {
            // Runs Close on the window's dispatcher thread, so callers on other threads can use
            // it.
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(Close));
        }
    }
}
