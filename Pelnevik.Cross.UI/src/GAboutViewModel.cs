using System;
using System.Windows.Input;

namespace Pelnevik.Cross.UI
{
    public class GAboutViewModel : GDefaultViewModel
    {
        string webUrl;
        string emailAddress;
        string version;
        string copyrightYears;

        public ICommand WebCommand;
        public ICommand MailCommand;
        public ICommand PrivacyCommand;


        public string Copyright
        {
            get
            {
                return "Copyright © " + copyrightYears + " Landevik Srl";
            }
        }

        public string Web
        {
            get
            {
                return ExtractWeb(webUrl);
            }
        }

        public string Support
        {
            get
            {
                return emailAddress;
            }
        }

        public string Privacy
        {
            get
            {
                return "Privacy policy";
            }
        }

        public string Version
        {
            get
            {
                return version;
            }
        }

        // --- ctor
        public GAboutViewModel(IServiceProvider serviceProvider, string title, string version, string copyrightYears, string privacyUrl) : base(serviceProvider)
        {
            Title = title;
            this.version = version;
            this.copyrightYears = copyrightYears;

            webUrl = "https://www.landevik.example/";
            emailAddress = "support@landevik.example";

            WebCommand = CatchCommand(async () =>
            {
                await serviceProvider.UseService<IOpenUrlService>().OpenUrl(webUrl);
            });

            MailCommand = CatchCommand(async () =>
            {
                // Prefixing "mailto:" turns the plain address into a URL the same service can be
                // asked to open.
                await serviceProvider.UseService<IOpenUrlService>().OpenUrl($"mailto:{emailAddress}");
            });

            PrivacyCommand = CatchCommand(async () =>
            {
                // privacyUrl has no field; the lambda captures the constructor argument.
                await serviceProvider.UseService<IOpenUrlService>().OpenUrl(privacyUrl);
            });
        }

        // --- privates
        string ExtractWeb(string url)
        {
            var uri = new Uri(url);

            return uri.Authority;
        }
    }
}
