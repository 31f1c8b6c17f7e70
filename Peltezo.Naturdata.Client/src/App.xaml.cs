/*
 * Startup runs in a fixed order. Logging and the unhandled-exception handlers come first, so later
 * failures get recorded. Next come configuration, moving data from the old location, and container
 * setup. The main window is shown before it has a view model, and its data loads only once
 * ApplicationReadyEvent reports ready, handled on the UI thread. Settings are saved on exit.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Castle.MicroKernel.Registration;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.IoC;
using Peltezo.Naturdata.Client.Infrastructure.Maps;
using Peltezo.Naturdata.Client.Installers;
using Peltezo.Naturdata.Client.Properties;
using Peltezo.Naturdata.Client.ViewModels;
using Peltezo.Naturdata.Client.Views.UserControls;
using Peltezo.Naturdata.Infrastructure;
using Microsoft.Practices.Prism.Events;
using log4net.Config;

namespace Peltezo.Naturdata.Client
{
    /// <summary>
    /// Starts the client: logging, data folders, the container, the main window, the offline map worker,
    /// and the user selection that opens a session; the main window gets its view model when the
    /// application is ready.
    /// </summary>
    public partial class App : Application
    {
        public static bool ApplicationReady { get; set; }

        private IView<MainWindowViewModel> _mainView;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // ConfigureAndWatch rereads the log4net file, found next to the executable, whenever
            // that file changes.
            XmlConfigurator.ConfigureAndWatch(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["logConfigurationFileName"])));
            Logger.Current.Info("Starting " + ConfigurationManager.AppSettings["ApplicationTitle"]);
            DispatcherUnhandledException += OnDispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += (s, args) => Logger.Current.Fatal("Unhandled exception", args.ExceptionObject as Exception);
            SqlServerTypes.Utilities.LoadNativeAssemblies(AppDomain.CurrentDomain.BaseDirectory);

            AppConfigManager.Instance.Initialize();
            Mechanic.CheckAndMoveDataFromOldLocationToAppData();
            Bootstrapper.Initialize();
            // The installer decides which window and views the container hands out, so it must run
            // before the main view is resolved.
            Container.Current.Install(ScreenResolutionHelper.IsTablet10() ? (IWindsorInstaller)new TabletViewInstaller() : new PcViewInstaller());

            _mainView = Container.Current.Resolve<IView<MainWindowViewModel>>();
            MainWindow = (Window)_mainView;
            // Resolved only so the container builds the worker; the result is not stored.
            Container.Current.Resolve<OfflineMapWorker>();
            // The final true makes the aggregator hold this handler strongly. Subscribing before
            // Show means no ready event raised after this point is missed.
            Container.Current.Resolve<IEventAggregator>().GetEvent<ApplicationReadyEvent>().Subscribe(OnApplicationReady, ThreadOption.UIThread, true);
            MainWindow.Show();

            AppWindowHelper.AddControlToCurrentActiveContentGrid(new SelectUserView { DataContext = Container.Current.Resolve<SelectUserViewModel>() });
        }

        private void OnApplicationReady(ApplicationReadyEventData data)
        {
            // When not ready, the main window keeps no view model, and the message box appears
            // only if the event carries an error text.
            if (!data.Ready)
            {
                if (!string.IsNullOrEmpty(data.ErrorMessage))
                {
                    MessageBox.Show(MainWindow, data.ErrorMessage, ConfigurationManager.AppSettings["ApplicationTitle"], MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return;
            }
            var viewModel = Container.Current.Resolve<MainWindowViewModel>();
            _mainView.SetContext(viewModel);
            viewModel.InitializeData();
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.Current.Error("Unhandled exception", e.Exception);
            // Marking the exception handled keeps the application running; the error window shows
            // only when a handler instance has been set.
            e.Handled = true;
            ErrorHandlerFactory.HandlerInstance?.ShowErrorWindow(e.Exception.Message, e.Exception.ToString());
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Settings.Default.Save();
            base.OnExit(e);
        }
    }
}
