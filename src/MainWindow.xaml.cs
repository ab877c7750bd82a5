using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;

using Thinix.Web;

namespace RetroUIStart
{
    /// <summary>
    /// The start screen's window, hosting every view over App.rvm.
    /// </summary>
    public partial class MainWindow : Window
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        /// <summary>
        /// Nothing in this build selects the student edition.
        /// </summary>
        public bool isStudentVersion = false;

        public Retrolytics myretrolytics = new Retrolytics();

        public MainWindow()
        {
            InitializeComponent();
            DataContext = App.rvm;
            mymodernview.shutdown.UpdateText();
        }

        /// <summary>
        /// Takes the start screen out of the way without ending the program; the user brings it
        /// back from the taskbar. The programs pages go back to their root.
        /// </summary>
        public void HideMe()
        {
            WindowState = WindowState.Minimized;
            mymodernview.programs.ResetView();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
        }

        /// <summary>
        /// Saves the pins, so those made outside edit mode survive a restart.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Edit mode is left first, so its transient "AddBlank" tile is not saved.
            if (App.rvm.EditMode)
            {
                App.rvm.SetEditMode();
            }
            App.rvm.Save();
            base.OnClosing(e);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // A drive that arrives or leaves changes the Computer list.
            if (msg == WM_DEVICECHANGE && (wParam.ToInt32() == DBT_DEVICEARRIVAL || wParam.ToInt32() == DBT_DEVICEREMOVECOMPLETE))
            {
                App.rvm.RefreshComputerDrives();
            }
            return IntPtr.Zero;
        }
    }
}
