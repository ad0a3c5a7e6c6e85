using System.Text;
using System.Windows.Input;
using Crypta.Cross;
using Pelnevik.Cross;
using Pelnevik.Cross.UI;
using Pelnevik.Cross.WPF;

namespace Crypta.Tests;

/// <summary>
/// The program as the start joins it, with the real encryption and storage on a temporary folder
/// and stand-ins for what needs the Windows desktop.
/// </summary>
sealed class Host : IDisposable
{
    public readonly string Folder = Directory.CreateTempSubdirectory("crypta").FullName;
    public readonly GServiceProvider Services = new();
    public readonly TestNavigation Navigation;
    public readonly TestMessages Messages = new();
    public readonly TestBiometric Biometric = new();
    public readonly TestDesktop Desktop = new();
    public readonly GEncryptionService Encryption = new();

    public Host()
    {
        App.Instance = new App();
        Services.Add<INavigationService>(Navigation = new TestNavigation(new TestFactory()));
        Services.Add<IShowMessageService>(Messages);
        Services.Add<IEncryptionService>(Encryption);
        Services.Add<ILocalStorageService>(new GLocalStorageService(Folder));
        Services.Add<IHttpFactory>(new GHttpFactory());
        Services.Add<IBiometricAuthenticationService>(Biometric);
        Services.Add<IClipboardService>(Desktop);
        Services.Add<IOpenUrlService>(Desktop);
        Services.Add<IFileOpenPickerService>(Desktop);
        Services.Add<IFileSavePickerService>(Desktop);
        Services.Add<IMailSenderService>(Desktop);
        Services.Add<IAppLifecycleService>(Desktop);
    }

    public string DatabasePath => Path.Combine(Folder, App.Instance.DatabaseFilename);

    /// <summary>
    /// A host whose database holds this JSON for the password "secret", logged in.
    /// </summary>
    public static Host LoggedIn(string json)
    {
        var host = new Host();
        host.WriteDatabase(json, "secret");
        host.Start();
        host.Login("secret");
        return host;
    }

    /// <summary>
    /// A new start of the program on the same folder.
    /// </summary>
    public void Restart()
    {
        App.Instance = new App();
        Start();
    }

    public void Start() => Ui.Run(async () => await App.Instance.Run(Services));

    public void Execute(ICommand command, object parameter = null) => Ui.Run(() => command.Execute(parameter));

    public T View<T>() where T : GBaseView => Assert.IsType<T>(Navigation.View, false);

    /// <summary>
    /// Clicks the shown control with this text, as the user would.
    /// </summary>
    public void Click(string text) => Ui.Run(() => Control(text).Click());

    public TestControl Control(string text) => Navigation.Page.Controls.Cast<TestControl>().Single(x => x.Text == text && x.IsVisible);

    public void Login(string password)
    {
        var login = View<LoginView>().ViewModel;
        login.Password = password;
        Execute(login.LoginCommand);
    }

    public void WriteDatabase(string json, string password) =>
        File.WriteAllBytes(DatabasePath, Encryption.Encrypt(Encoding.UTF8.GetBytes(json), password).Result);

    /// <summary>
    /// Holds the database file open, as another program may, so that saving it fails meanwhile.
    /// </summary>
    public IDisposable LockDatabase() => File.Open(DatabasePath, FileMode.Open, FileAccess.Read, FileShare.None);

    public string ReadDatabase(string password) =>
        Encoding.UTF8.GetString(Encryption.Decrypt(File.ReadAllBytes(DatabasePath), password).Result);

    public void Dispose() => Directory.Delete(Folder, true);
}

/// <summary>
/// Keeps the history as the WPF navigation does and shows each view as the window does: a new
/// page, its layout on a 400 x 600 rectangle, then OnLoaded.
/// </summary>
sealed class TestNavigation(TestFactory factory) : INavigationService
{
    readonly List<(GBaseView View, ICommand Forward)> history = new();
    ICommand forward;
    TaskCompletionSource<int> dialog;

    public GBaseView View;
    public TestPage Page;
    public Dictionary<IControl, GRect> Layout;

    public void Navigate(GBaseView view, bool canGoBack = true, ICommand forwardCommand = null)
    {
        if (canGoBack && View != null)
            history.Add((View, forward));
        else
            history.Clear();
        Show(view, forwardCommand);
    }

    public void Back()
    {
        if (history.Count > 0)
        {
            var (view, command) = history[^1];
            history.RemoveAt(history.Count - 1);
            Show(view, command);
        }
        dialog?.TrySetResult(0);
        dialog = null;
    }

    public void Forward() => forward?.Execute(null);

    public Task<int> ShowDialog(GBaseView view)
    {
        dialog = new TaskCompletionSource<int>();
        Navigate(view);
        return dialog.Task;
    }

    public bool CanGoBack() => history.Count > 0;

    async void Show(GBaseView view, ICommand forwardCommand)
    {
        var old = View;
        View = view;
        forward = forwardCommand;
        if (old != null)
            await old.OnUnloaded();
        Page = (TestPage)view.GetPage(factory);
        var rect = new GRect(0, 0, 400, 600);
        Layout = view.GetLayout(rect).Evaluate(rect, TestFactory.Size);
        await view.OnLoaded();
    }
}

/// <summary>
/// Answers each message with the next scripted button text, else with the default button.
/// </summary>
sealed class TestMessages : IShowMessageService
{
    public readonly Queue<string> Answers = new();
    public readonly List<string> Texts = new();

    public Task<int> ShowMessage(string title, string message, string[] buttons, int defaultButtonIndex, int cancelButtonIndex)
    {
        Texts.Add(message);
        return Task.FromResult(Answers.Count > 0 ? Array.IndexOf(buttons, Answers.Dequeue()) : defaultButtonIndex);
    }
}

/// <summary>
/// Windows Hello as a dictionary of keys.
/// </summary>
sealed class TestBiometric : IBiometricAuthenticationService
{
    public readonly Dictionary<string, string> Keys = new();

    public bool Supported { get; set; }
    public Exception Failure;

    public string Name => "Windows Hello";

    public bool ProvidesUIConfirmation => true;

    public Task<bool> IsSupported() => Task.FromResult(Supported);

    public Task<bool> SaveKey(string key, string value)
    {
        Keys[key] = value;
        return Task.FromResult(true);
    }

    public Task<Tuple<bool, string>> LoadKey(string key) =>
        Failure != null ? Task.FromException<Tuple<bool, string>>(Failure) : Task.FromResult(Tuple.Create(Keys.TryGetValue(key, out var value), value));

    public Task<bool> RemoveKey(string key) => Task.FromResult(Keys.Remove(key));
}

/// <summary>
/// The Windows desktop services: a clipboard, the opened addresses, the mails handed over, file
/// pickers that give PickedFile and keep SavedFiles, and the window's minimise and restore.
/// </summary>
sealed class TestDesktop : IClipboardService, IOpenUrlService, IFileOpenPickerService, IFileSavePickerService, IMailSenderService, IAppLifecycleService
{
    public string Clipboard = "";
    public readonly List<string> Urls = new();
    public readonly List<(string Subject, Dictionary<string, byte[]> Attachments)> Mails = new();
    public byte[] PickedFile;
    public readonly Dictionary<string, byte[]> SavedFiles = new();

    public GEvent Suspended { get; } = new();
    public GEvent Resumed { get; } = new();

    public Task Copy(string text) => Task.FromResult(Clipboard = text);
    public Task<string> Paste() => Task.FromResult(Clipboard);

    public Task OpenUrl(string url)
    {
        Urls.Add(url);
        return Task.CompletedTask;
    }

    public Task<byte[]> Pick(string filename) => Task.FromResult(PickedFile);

    public Task<bool> Pick(string filename, byte[] data)
    {
        SavedFiles[filename] = data;
        return Task.FromResult(true);
    }

    public Task SendMail(string to, string cc, string bcc, string subject, string body, Dictionary<string, byte[]> attachments)
    {
        Mails.Add((subject, attachments));
        return Task.CompletedTask;
    }
}
