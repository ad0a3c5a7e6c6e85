/*
 * Holds the application's shared state and drives startup and storage. Run stores the service
 * provider, hooks suspend and resume, then calls Init, which loads the configuration and routes to
 * the login view when a database file exists, or to the first-run wizard otherwise. The database
 * is JSON encrypted with the master password, while the configuration is plain JSON whose cloud
 * password alone is encrypted with a fixed key. All files go through GetStorageService, which
 * prefers roaming storage over local. The saving, restoring, resetting and password-changing paths
 * also rewrite the configuration, so the stored PIN flag and cloud password follow the current
 * master password.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Pelnevik.Cross;
using Pelnevik.Cross.UI;
using Newtonsoft.Json;
using IServiceProvider = Pelnevik.Cross.IServiceProvider;

namespace Crypta.Cross
{
    public class App
    {
        /// <summary>
        /// Assigned by Run, and every service lookup below goes through it, so any member that
        /// resolves a service hits a null reference if Run has not been called yet.
        /// </summary>
        internal IServiceProvider ServiceProvider;
        /// <summary>
        /// Resolved from the provider on each access rather than cached in a field.
        /// </summary>
        internal IHttpFactory HttpFactory => ServiceProvider.UseService<IHttpFactory>();
        internal bool IsReadOnly = false;

        public string Name = "Crypta";
        public string Title = "Crypta";

        internal string Version = "Version 2.3.1 of 28 May 2025";
        internal string CopyrightYears = "2017-2025";
        internal string PrivacyUrl = "https://www.landevik.example/crypta/contract-en.html";

        internal string OkText = "OK";
        internal string CancelText = "Cancel";
        internal string ErrorText = "Error";

        internal string DatabaseFilename = "Database.Crypta";
        private const string ConfigurationFilename = "Configuration.json";

        internal Configuration Configuration = new Configuration();
        internal Database Database = new Database();
        internal string Password = "";
        /// <summary>
        /// True only when the saved configuration enables cloud sync and it has not been switched
        /// off for this session. For example, if the configuration enables it and the setter was
        /// given false, this returns false while IsCloudSyncTemporaryDisabled returns true.
        /// </summary>
        internal bool IsCloudSync
        {
            get => Configuration.IsCloudSync() && isCloudSync;
            set => isCloudSync = value;
        }
        /// <summary>
        /// Session-only flag kept on App and not in Configuration, so it is never serialized and
        /// starts as true for each new App.
        /// </summary>
        private bool isCloudSync = true;

        internal bool IsCloudSyncTemporaryDisabled => Configuration.IsCloudSync() && !IsCloudSync;

        /// <summary>
        /// Fixed key used only for the cloud password inside the configuration file; the database
        /// itself is encrypted with the master password instead.
        /// </summary>
        const string key = "ENCRYPTION_KEY_PLACEHOLDER";

        /// <summary>
        /// The provider is stored before the lifecycle hooks are added and before Init runs,
        /// because both resolve services through it. Lifecycle hooks are optional: when GetService
        /// returns null, no suspend timeout is enforced.
        /// </summary>
        public async Task Run(IServiceProvider serviceProvider)
        {
            this.ServiceProvider = serviceProvider;

            var appLifecycleService = serviceProvider.GetService<IAppLifecycleService>();
            if (appLifecycleService != null)
            {
                appLifecycleService.Suspended.Add(async x => await Suspend());
                appLifecycleService.Resumed.Add(async x => await Resume());
            }

            await Init();
        }


        /// <summary>
        /// Also re-run from Resume after a long suspension. Any exception while reading the
        /// configuration or checking for the database is shown on an error view instead of
        /// propagating to the caller.
        /// </summary>
        internal async Task Init()
        {
            var navigationService = ServiceProvider.UseService<INavigationService>();

            try
            {
                await LoadConfiguration();
                var exists = await DatabaseExists();
                if (exists)
                {
                    navigationService.Navigate(new LoginView(new LoginViewModel(false)), false, null);
                }
                else
                {
                    DisplayWelcomeWizard(navigationService);
                }
            }
            catch (Exception ex)
            {
                navigationService.Navigate(new ErrorView(new ErrorViewModel(ex.Message)), false, null);
            }
        }

        /// <summary>
        /// Resume re-runs Init only when the app stayed suspended for at least this long.
        /// </summary>
        private static readonly TimeSpan SuspendTimeOut = TimeSpan.FromMinutes(5);
        private DateTime? suspendedTime = null;


        /// <summary>
        /// Records only the moment of suspension and returns an already-completed task.
        /// </summary>
        private Task Suspend()
        {
            suspendedTime = DateTime.Now;
            return Task.FromResult(0);
        }

        /// <summary>
        /// Example: after 6 minutes suspended the elapsed time is at least 5 minutes, so Init runs
        /// again, but only while a master password is held. The timestamp is cleared either way, so
        /// a later resume without a matching suspend does nothing.
        /// </summary>
        private async Task Resume()
        {
            if (suspendedTime.HasValue)
            {
                var time = DateTime.Now - suspendedTime;
                if (time >= SuspendTimeOut)
                {
                    if (!string.IsNullOrEmpty(Password))
                        await Init();
                }
                suspendedTime = null;
            }
        }

        /// <summary>
        /// Builds all four pages up front, then chains them: each page receives a command that,
        /// when invoked, navigates to the next one. The result is three text pages followed by
        /// registration, and the registration step gets no follow-up command.
        /// </summary>
        internal void DisplayWelcomeWizard(INavigationService navigationService)
        {
            var title1 = "Welcome to Crypta";
            var text1 =
"""
Write your passwords and manage your money here and you'll never forget them!

All data are encrypted and stored on your device and nobody can read them, neither we at Landevik.


""";
            var page1 = new GSimpleView(ServiceProvider, title1, text1);

            var title2 = "How to begin";
            var text2 =
"""
To enter the app you will need a master password and only you will be able to display or change the data.

In the next page you will enter the master password and create the encrypted database.

All data are encrypted using your master password.

Remember that if you forget your master password you will not be able to decrypt your data.
""";
            var page2 = new GSimpleView(ServiceProvider, title2, text2);

            var title3 = "Landevik Cloud";
            var text3 =
"""
Using our Landevik Cloud free and optional service you will be able to backup your passwords and restore them to this device or to another device.

The service will use an email address as account name and a password. This password should be different from your master password.


""";
            var page3 = new GSimpleView(ServiceProvider, title3, text3);
            var registerView = new RegisterView(new RegisterViewModel());


            navigationService.Navigate(page1, false,
            new GCommand(() =>
            {
                navigationService.Navigate(page2, true,
                new GCommand(() =>
                {
                    navigationService.Navigate(page3, true,
                    new GCommand(() =>
                    {
                        navigationService.Navigate(registerView, true, null);
                    }));
                }));
            }));
        }

        /// <summary>
        /// Two-page HTML variant of the wizard that ends at the same registration view. Its second
        /// page also mentions restoring a backup from the menu.
        /// </summary>
        internal void _DisplayWelcomeWizard(INavigationService navigationService)
        {
            var text1 =
                "<head><style>:root { color-scheme: light; }</style></head>" +
                "<span style='font-size:24px;'>" +
                "<span style='font-size:40px;color:blue'>Welcome to Crypta</span>" +
                "<hr />" +
                "<p>Write your passwords and manage your money here and you'll never forget them!</p>" +
                "<p>All data are encrypted and stored on your device and nobody can read them, neither we at Landevik.</p>" +
                "</span>";
            var page1 = new GHtmlView("Welcome", new GHtmlViewModel(ServiceProvider) { Text = text1 });

            var text2 =
                "<span style='font-size:24px'>" +
                "<span style='font-size:40px;color:blue'>How to begin</span>" +
                "<hr />" +
                "<span>To enter the app you will need a </span><strong>master password</strong><span> and only you will be able to display or change the data.</span>" +
                "<p>In the next page you will enter one new master password and create a new encrypted database.</p>" +
                "<p>All data are encrypted using your master password.</p>" +
                "<p>Remember that if you forget your master password you will not be able to decrypt your data.</p>" +
                "<p>In case this is not your first time, you can use the Menu on the next page to restore the database from a previous backup.</p>" +
                "</span>";
            var page2 = new GHtmlView("Begin", new GHtmlViewModel(ServiceProvider) { Text = text2 });
            var registerView = new RegisterView(new RegisterViewModel());

            navigationService.Navigate(page1, false, new GCommand(() =>
            {
                navigationService.Navigate(page2, true, new GCommand(() =>
                {
                    navigationService.Navigate(registerView, true, null);
                }));
            }));
        }


        /// <summary>
        /// Checks the same store that GetStorageService picks, so a database in roaming storage
        /// counts as existing.
        /// </summary>
        internal async Task<bool> DatabaseExists()
        {
            var storageService = GetStorageService();
            return await storageService.FileExists(DatabaseFilename);
        }

        /// <summary>
        /// The in-memory cloud password stays plaintext. It is swapped for its encrypted form only
        /// while serializing, and the finally block restores it even when encryption or writing
        /// throws. UsePin records whether the master password parses as an int: "1234" gives true,
        /// while "12a4" or an empty password gives false.
        /// </summary>
        internal async Task SaveConfiguration()
        {
            var cloudPassword = Configuration.CloudPassword;
            try
            {
                Configuration.UsePin = int.TryParse(Password, out _);
                Configuration.CloudPassword = await Encrypt(cloudPassword);

                var json = JsonConvert.SerializeObject(Configuration);
                var data = Encoding.UTF8.GetBytes(json);
                var storageService = GetStorageService();
                await storageService.WriteFile(ConfigurationFilename, data);
            }
            finally
            {
                Configuration.CloudPassword = cloudPassword;
            }
        }

        /// <summary>
        /// Empty text maps to empty without calling the service, so an unset cloud password is
        /// stored as "". Other text is UTF-8 encoded, encrypted with the fixed key, then Base64
        /// encoded so it fits in a JSON string.
        /// </summary>
        private async Task<string> Encrypt(string text)
        {
            if (text == "")
            {
                return "";
            }

            var encryptionService = this.ServiceProvider.UseService<IEncryptionService>();
            return Convert.ToBase64String(await encryptionService.Encrypt(Encoding.UTF8.GetBytes(text), key));
        }

        /// <summary>
        /// Inverse of Encrypt. Malformed Base64 or a failed decryption throws, and
        /// LoadConfiguration turns that into an empty cloud password.
        /// </summary>
        private async Task<string> Decrypt(string text)
        {
            if (text == "")
            {
                return "";
            }

            var encryptionService = this.ServiceProvider.UseService<IEncryptionService>();
            var data = await encryptionService.Decrypt(Convert.FromBase64String(text), key);
            return Encoding.UTF8.GetString(data, 0, data.Length);
        }

        /// <summary>
        /// Uses roaming storage when the platform provides it, since GetService may return null,
        /// and otherwise falls back to local storage through UseService.
        /// </summary>
        private IStorageService GetStorageService()
        {
            IStorageService storageService = ServiceProvider.GetService<IRoamingStorageService>();
            storageService ??= this.ServiceProvider.UseService<ILocalStorageService>();
            return storageService;
        }


        /// <summary>
        /// When there is no file, or the file's JSON is null, the current Configuration is kept.
        /// The loaded object is installed before decrypting, so a decryption failure leaves it in
        /// place with the cloud password cleared instead of failing startup.
        /// </summary>
        private async Task LoadConfiguration()
        {
            var storageService = GetStorageService();
            var exists = await storageService.FileExists(ConfigurationFilename);
            if (exists)
            {
                var data = await storageService.ReadFile(ConfigurationFilename);
                var json = Encoding.UTF8.GetString(data, 0, data.Length);
                var configuration = JsonConvert.DeserializeObject<Configuration>(json);
                if (configuration != null)
                {
                    this.Configuration = configuration;
                    try
                    {
                        configuration.CloudPassword = await Decrypt(configuration.CloudPassword);
                    }
                    catch
                    {
                        configuration.CloudPassword = "";
                    }
                }
            }
        }


        /// <summary>
        /// Order matters here. The password and configuration are cleared and saved first, so the
        /// saved file has UsePin false and no cloud password. Only then is the in-memory database
        /// replaced and its file deleted.
        /// </summary>
        internal async Task Reset()
        {
            this.Password = "";
            Configuration = new Configuration();
            await SaveConfiguration();

            Database = new Database();
            var storageService = GetStorageService();
            await storageService.DeleteFile(DatabaseFilename);
        }

        /// <summary>
        /// Reads the encrypted file and decrypts it with the given password. Returns true when an
        /// old-layout file was converted.
        /// </summary>
        internal async Task<bool> LoadDatabase(string password)
        {
            var data = await LoadDatabase();
            return await LoadDatabase(data, password);
        }

        internal Task<byte[]> LoadDatabase()
        {
            var storageService = GetStorageService();
            return storageService.ReadFile(DatabaseFilename);
        }

        /// <summary>
        /// Any failure while decrypting or decoding is replaced by "Access denied.", so a wrong
        /// password and a corrupt file look the same to the caller.
        /// </summary>
        private async Task<bool> LoadDatabase(byte[] data, string password)
        {
            var converted = false;

            var encryptionService = this.ServiceProvider.UseService<IEncryptionService>();
            byte[] decrypted = null;
            string content = "";
            try
            {
                decrypted = await encryptionService.Decrypt(data, password);
                content = Encoding.UTF8.GetString(decrypted, 0, decrypted.Length);
            }
            catch
            {
                throw new Exception("Access denied.");
            }

            // Content starting with '[' is a bare JSON array of items. The other layout is a JSON
            // object holding Passwords and MoneyAccounts.
            if (content.StartsWith("["))
            {
                var showMessage = ServiceProvider.UseService<IShowMessageService>();
                // A result of 1, the index of the "No" button, refuses the conversion and aborts
                // with an error before anything is rewritten.
                var result = await showMessage.ShowMessage("Warning", "The database will be converted and won't be able to be used with older version of the app.", new[] { "Convert", "No" }, 1, 1);
                if (result == 1)
                {
                    throw new Exception("The database is too old and cannot be used by this app.");
                }
                converted = true;
                Database = new Database();
                this.Database.Passwords = JsonConvert.DeserializeObject<GObservableCollection<Item>>(content);
                // Rewrites the file in the object layout with the same password, which also sets
                // Password and saves the configuration.
                await SaveDatabase(password);
            }
            else
            {
                this.Database = JsonConvert.DeserializeObject<Database>(content);
                if (this.Database.MoneyAccounts != null)
                {
                    foreach (var moneyAccount in this.Database.MoneyAccounts)
                    {
                        // Balance is recomputed from the operations on every load; for example,
                        // amounts 100 and -30 give 70.
                        moneyAccount.Balance = moneyAccount.Operations.Sum(x => x.Amount);
                    }
                }
            }
            return converted;
        }


        /// <summary>
        /// The file is written before Password is updated, so a failed write leaves the held
        /// password unchanged. Saving the configuration afterwards refreshes UsePin and re-encrypts
        /// the cloud password.
        /// </summary>
        internal async Task SaveDatabase(string password)
        {
            var data = await GetData(password);
            await SaveDatabase(data);

            Password = password;
            await SaveConfiguration();
        }

        private async Task SaveDatabase(byte[] data)
        {
            var storageService = GetStorageService();
            await storageService.WriteFile(DatabaseFilename, data);
        }

        /// <summary>
        /// Writes the given bytes as the database file without decrypting or checking them, and
        /// clears Password so the user must log in again against the restored file. With
        /// resetAuthorization, biometric login that was Enabled drops back to Ask, and other modes
        /// stay as they are.
        /// </summary>
        internal async Task RestoreDatabase(byte[] data, bool resetAuthorization)
        {
            await this.SaveDatabase(data);
            this.Password = "";
            if (resetAuthorization && this.Configuration.AuthorizationMode == Configuration.BiometricAuthorizationMode.Enabled)
                this.Configuration.AuthorizationMode = Configuration.BiometricAuthorizationMode.Ask;
            await SaveConfiguration();
        }


        /// <summary>
        /// Produces exactly the bytes that SaveDatabase writes: the in-memory database serialized
        /// to JSON and encrypted with the given password.
        /// </summary>
        internal async Task<byte[]> GetData(string password)
        {
            var json = JsonConvert.SerializeObject(this.Database);
            var encryptionService = this.ServiceProvider.UseService<IEncryptionService>();
            return await encryptionService.Encrypt(Encoding.UTF8.GetBytes(json), password);

        }

        /// <summary>
        /// Loading with the old password first throws "Access denied." when that password is wrong,
        /// so nothing is rewritten in that case. On success the load also replaces the in-memory
        /// database with the stored copy before it is re-encrypted.
        /// </summary>
        internal async Task ChangePassword(string oldPassword, string newPassword)
        {
            await LoadDatabase(oldPassword);
            await SaveDatabase(newPassword);

            this.Password = newPassword;
            await SaveConfiguration();
        }

        /// <summary>
        /// Shared instance that views read through BaseView.Context.
        /// </summary>
        static public App Instance = new App();
        public App() { }

    }
}
