/*
 * Builds the change-password form: three password boxes with labels plus two buttons, bound to
 * ChangePasswordViewModel's fields and commands. GetPage and OnGetLayout both read the control
 * fields that OnGetPage fills, so those fields stay null until it has run.
 */
using Pelnevik.Cross.UI;

namespace Crypta.Cross
{
	class ChangePasswordView : BaseView<ChangePasswordViewModel>
	{
		public ChangePasswordView(ChangePasswordViewModel viewModel) : base("Change password", viewModel) { }

		private ILabel passwordLabel;
		private IPasswordBox password;
		private ILabel newPasswordLabel;
		private IPasswordBox newPassword;
		private ILabel confirmPasswordLabel;
		private IPasswordBox confirmPassword;
		private IButton ok;
		private IButton cancel;

		public override void OnGetPage(IFactory f)
		{
			Controls.Add(passwordLabel = f.Label("Enter your old master password", 36));
			Controls.Add(password = f.PasswordBox(36));
			Controls.Add(newPasswordLabel = f.Label("Enter a new master password", 36));
			Controls.Add(newPassword = f.PasswordBox(36));
			Controls.Add(confirmPasswordLabel = f.Label("Confirm the password", 36));
			Controls.Add(confirmPassword = f.PasswordBox(36));
			Controls.Add(ok = f.Button("Change password", 36));
			Controls.Add(cancel = f.Button("Cancel", 36));
			// Each binding pairs a name with a getter and setter, so typed text reaches the view
			// model and view-model values reach the box.
			Bindings.Add("Password", password, () => ViewModel.Password, (string x) => { ViewModel.Password = x; });
			Bindings.Add("NewPassword", newPassword, () => ViewModel.NewPassword, (string x) => { ViewModel.NewPassword = x; });
			Bindings.Add("ConfirmPassword", confirmPassword, () => ViewModel.ConfirmPassword, (string x) => { ViewModel.ConfirmPassword = x; });
			Bindings.Add(ok.Clicked, ViewModel.ChangeCommand);
			Bindings.Add(cancel.Clicked, ViewModel.CancelCommand);
		}

		/// <summary>
		/// Puts initial focus on the old-password box and makes ok and cancel the page's default
		/// and cancel buttons.
		/// </summary>
		public override IPage GetPage(IFactory f)
		{
			IPage page = base.GetPage(f);
			page.Focus = password;
			page.DefaultButton = ok;
			page.CancelButton = cancel;
			return page;
		}

		/// <summary>
		/// Controls are stacked top to bottom, each anchored beneath the previous one and 8 from
		/// the right edge. Cancel sits beside OK with a gap of 8.
		/// </summary>
		public override void OnGetLayout(GRect rect)
		{
			Layout.AnchorTop(passwordLabel, 0);
			Layout.AnchorLeftRight(passwordLabel, 8, 0);
			Layout.AnchorTopLeftToControl(password, passwordLabel, 0, 0);
			Layout.AnchorRight(password, 8);
			Layout.AnchorTopLeftToControl(newPasswordLabel, password, 0, 0);
			Layout.AnchorRight(newPasswordLabel, 8);
			Layout.AnchorTopLeftToControl(newPassword, newPasswordLabel, 8, 0);
			Layout.AnchorRight(newPassword, 8);
			Layout.AnchorTopLeftToControl(confirmPasswordLabel, newPassword, 0, 0);
			Layout.AnchorRight(confirmPasswordLabel, 8);
			Layout.AnchorTopLeftToControl(confirmPassword, confirmPasswordLabel, 8, 0);
			Layout.AnchorRight(confirmPassword, 8);
			Layout.AnchorTopLeftToControl(ok, confirmPassword, 8, 0);
			Layout.AnchorTopLeftToControlRight(cancel, ok, 8);
		}
	}
}
