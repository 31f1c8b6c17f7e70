/*
 * Entry point: it shows a splash screen and then checks versions on startup. If the remote version
 * is newer than the installed client, it opens the main window modally. In every case it then
 * tries to start the client executable and shuts down. Unhandled dispatcher exceptions are logged
 * and swallowed.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Peltezo.Naturdata.Bootstrapper.Logging;

namespace Peltezo.Naturdata.Bootstrapper
{
	public class App : Application
	{
		public App()
		{
			this.DispatcherUnhandledException += (this.App_DispatcherUnhandledException);
		}
		private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			// Marking the exception handled keeps the dispatcher from ending the process.
			e.Handled = true;
			try
			{
				Logger.Error(e.Exception);
			}
			catch (Exception)
			{
			}
		}
		protected override void OnStartup(StartupEventArgs e)
		{
			try
			{
				base.OnStartup(e);
				Logger.Info("OnStartup");
				if (ProductHelper.HasLatestVersion())
				{
					MainWindow mainWindow = new MainWindow();
					// ShowDialog blocks, so the client is started only after this window closes.
					mainWindow.ShowDialog();
				}
			}
			catch (Exception ex)
			{
				try
				{
					Logger.Error(ex);
				}
				catch (Exception)
				{
				}
			}
			finally
			{
				try
				{
					System.Diagnostics.Process.Start(ProductHelper.GetAppExecutableFilePath());
				}
				catch (Exception ex)
				{
					try
					{
						Logger.Error(ex);
					}
					catch (Exception)
					{
					}
				}
				// This sits in finally, so the bootstrapper exits after the launch attempt even if
				// startup threw.
				this.Shutdown();
			}
		}
		[STAThread]
		public static void Main()
		{
			SplashScreen splashScreen = new SplashScreen("images/splashscreen.png");
			splashScreen.Show(true);
			App app = new App();
			app.Run();
		}
	}
}
