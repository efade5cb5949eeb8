using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using WalletAccountant.MyModel;
using WalletAccountant.ViewMode;

namespace WalletAccountant
{
    public class App : Application
    {
        private static string code;
        private static MoneyViewModel viewModel;
        private bool phoneApplicationInitialized;
        private bool _contentLoaded;

        public static bool IsProtected { get; private set; }

        public static string Code
        {
            get { return code; }
            private set { code = value; }
        }

        public static bool IsTombstoned { get; set; }

        public static MoneyViewModel ViewMode
        {
            get { return viewModel; }
        }

        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            // Global handler for uncaught exceptions.
            UnhandledException += Application_UnhandledException;
            // Standard Silverlight initialization
            InitializeComponent();
            // Phone-specific initialization
            InitializePhoneApplication();
            // Show graphics profiling information while debugging.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
                // Prevent the screen from turning off while under the debugger by disabling
                // the application's idle detection.
                // Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
                // and consume battery power when the user is not using the phone.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
            // Database file in isolated storage; the same string is given to the view model below.
            string connectionstring = "Data Source=isostore:/data.sdf";
            using (DBContext db = new DBContext(connectionstring))
            {
                // The database is created on the first start and left as it is on later starts.
                if (!db.DatabaseExists()) db.CreateDatabase();
            }

            IsolatedStorageSettings appSettings = IsolatedStorageSettings.ApplicationSettings;
            if (appSettings.Contains("protected"))
            {
                bool temp;
                appSettings.TryGetValue<bool>("protected", out temp);
                IsProtected = temp;
                if (temp)
                {
                    // The passcode is read only when protection is on; otherwise Code stays null.
                    appSettings.TryGetValue<string>("code", out code);
                }
            }
            else
            {
                // Writes the default on the first start so later starts take the branch above.
                appSettings["protected"] = false;
                IsProtected = false;
            }
            viewModel = new MoneyViewModel(connectionstring);
            // Collections are loaded in the constructor, before any page is shown.
            viewModel.LoadCollectionsFromDB(null, true);
        }

        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            if (!e.IsApplicationInstancePreserved)
            {
                // IsTombstoned lets pages know the process was restarted, so they restore their
                // page State.
                IsTombstoned = true;
                // Protection is switched off after a tombstone, so the passcode check is not
                // repeated on return.
                IsProtected = false;
                object value;
                // Date is kept only in transient service State, so it survives a tombstone but not
                // a full restart.
                if (PhoneApplicationService.Current.State.TryGetValue("date", out value))
                    viewModel.Date = (DateTime)value;
            }
            else IsTombstoned = false;
        }

        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            PhoneApplicationService.Current.State["date"] = App.ViewMode.Date;
        }

        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // handles navigation failures.
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached) // A navigation has failed; break into the debugger
                System.Diagnostics.Debugger.Break();
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached) // An unhandled exception has occurred; break into the debugger
                System.Diagnostics.Debugger.Break();
            // Marks the error as handled so the app goes on and shows ErrorPage rather than
            // closing.
            e.Handled = true;
            ErrorPage.Ex = e.ExceptionObject;
            (RootVisual as PhoneApplicationFrame).Source = new Uri("/ErrorPage.xaml", UriKind.Relative);
        }

        // Initialize the phone application.
        private void InitializePhoneApplication()
        {
            // Avoid double-initialization
            if (!phoneApplicationInitialized)
            {
                // Create the frame but don't set it as RootVisual yet; this allows the splash
                // screen to remain active until the application is ready to render.
                RootFrame = new PhoneApplicationFrame();
                RootFrame.Navigated += CompleteInitializePhoneApplication;
                // Handle navigation failures
                RootFrame.NavigationFailed += RootFrame_NavigationFailed;
                phoneApplicationInitialized = true;
            }
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root frame as the 'RootVisual' so that the application can start rendering.
            if (!object.ReferenceEquals(RootVisual, RootFrame))
                RootVisual = RootFrame;
            // Remove the handler for the Navigated event.
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (!_contentLoaded)
            {
                _contentLoaded = true;
                //   从 XAML 文件加载该组件
                Application.LoadComponent(
                    this,
                    new Uri(
                        "/Money%20Watcher;component/App.xaml",
                        UriKind.Relative));
            }
        }
    }
}
