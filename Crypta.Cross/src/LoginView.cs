/*
 * Builds the login page: a prompt, a master password box, a login button, and links for biometric
 * login and the menu. These are bound to LoginViewModel and stacked from the top-left with 8-unit
 * gaps.
 */
using Pelnevik.Cross.UI;
using System.Threading.Tasks;

namespace Crypta.Cross
{
	class LoginView : BaseView<LoginViewModel>
	{
		ILabel passwordLabel;
		IPasswordBox password;
		IButton login;
		IButton loginBio;
		IButton menu;

		public override IPage GetPage(IFactory f)
		{
			var page = base.GetPage(f);

			// The password box gets focus and the login button acts as the default button.
			page.Focus = password;
			page.DefaultButton = login;
			return page;
		}

		public LoginView(LoginViewModel viewModel) : base("Login", viewModel)
		{
		}

		public override void OnGetPage(IFactory f)
		{
			base.OnGetPage(f);
			Controls.Add(passwordLabel = f.Label("Enter your master password", 36));
			Controls.Add(password = f.PasswordBox(36));
			// The box follows the configured UsePin setting.
			password.UsePin = Context.Configuration.UsePin;
			Controls.Add(login = f.Button("Login", 36));
			Controls.Add(loginBio = f.LinkButton("Login using " + ViewModel.GetBiometricAuthenticationDescription(), 36));
			Controls.Add(menu = f.LinkButton("Menu", 36));
			Bindings.Add(nameof(LoginViewModel.Password), password, () => ViewModel.Password, x => ViewModel.Password = x);
			Bindings.Add(login.Clicked, ViewModel.LoginCommand);
			Bindings.Add(loginBio.Clicked, ViewModel.LoginBioCommand);
			Bindings.Add(menu.Clicked, ViewModel.MenuCommand);
			// The biometric link is shown only when the biometric authorization mode is Enabled.
			loginBio.IsVisible = ViewModel.IsBioAuthenticationEnabled();
		}

		public override void OnGetLayout(GRect rect)
		{
			base.OnGetLayout(rect);
			Layout.AnchorTop(menu, 8);
			Layout.AnchorLeft(menu, 8);

			Layout.AnchorToControl(passwordLabel, AnchorBound.Top, menu, AnchorBound.Bottom, 8);
			Layout.AnchorLeftRight(passwordLabel, 8, 8);

			Layout.AnchorTopLeftToControl(password, passwordLabel, 8);
			Layout.AnchorRight(password, 8);

			Layout.AnchorTopLeftToControl(login, password, 8);

			Layout.AnchorTopLeftToControl(loginBio, login, 8);
		}

		public async override Task OnLoaded()
		{
			// Biometric unlock starts automatically on load, except when the page was reached by
			// logging out.
			if (!ViewModel.FromLogout)
			{
				await ViewModel.UseBioAuthenticationIfEnabled();
			}

			await base.OnLoaded();
		}
	}
}
