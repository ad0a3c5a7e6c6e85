/*
 * Starts the WPF app. It creates the application, a main window titled from App.Instance, a
 * factory and navigation over that window, and a service provider with one platform implementation
 * per service interface. The single encryption service is registered itself and is also handed to
 * the biometric service, so both share one instance. The app's own Run starts only once the window
 * has loaded, and application.Run keeps the message loop going until the window closes.
 */
using System;
using System.Windows;
using Crypta.Cross;
using Pelnevik.Cross;
using Pelnevik.Cross.UI;
using Pelnevik.Cross.UI.WPF;
using Pelnevik.Cross.WPF;

namespace Crypta.WPF
{
    /// <summary>
    /// The start: the window, its factory and navigation, and every service that Crypta calls.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// WPF needs a single-threaded apartment on its UI thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            var application = new Application();
            var window = new GBaseWindow() { Title = App.Instance.Title };
            var factory = new GFactory(window);
            var encryption = new GEncryptionService();

            var services = new GServiceProvider();
            services.Add<INavigationService>(new GNavigationService(window, factory));
            services.Add<IShowMessageService>(new GShowMessageService(window));
            services.Add<IAppLifecycleService>(new GAppLifecycleService(window));
            services.Add<IEncryptionService>(encryption);
            services.Add<ILocalStorageService>(new GLocalStorageService("Crypta"));
            services.Add<IHttpFactory>(new GHttpFactory());
            services.Add<IClipboardService>(new GClipboardService());
            services.Add<IOpenUrlService>(new GOpenUrlService());
            services.Add<IFileOpenPickerService>(new GFileOpenPickerService());
            services.Add<IFileSavePickerService>(new GFileSavePickerService());
            services.Add<IBiometricAuthenticationService>(new GBiometricAuthenticationService("Crypta", encryption));
            services.Add<IMailSenderService>(new GMailSenderService());

            window.Loaded += async (s, e) => await App.Instance.Run(services);
            application.Run(window);
        }
    }
}
