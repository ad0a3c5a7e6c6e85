/*
 * Builds one form for every cloud account operation, and the view model's Status decides which
 * fields appear, the OK caption, the password label and where focus starts. OnGetPage creates
 * every possible control once. It binds the text boxes two-way to the view model, wires the
 * buttons to its commands and registers a Status handler that enables or hides controls.
 * GetControlList is the single mapping from a status to the ordered controls on screen. The Status
 * handler uses it to set visibility, OnGetLayout uses it to stack controls top to bottom, and
 * GetPage uses it to choose focus. The label and caption strings are computed once from Status
 * when the page is created.
 */
using Pelnevik.Cross;
using Pelnevik.Cross.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using static Crypta.Cross.CloudViewModel;

namespace Crypta.Cross
{
    class CloudView : BaseView<CloudViewModel>
    {

        /// <summary>
        /// Each field is assigned once in OnGetPage, so the Status handler, the focus choice and
        /// the layout all work on the same control instances.
        /// </summary>
        ILabel lusername;
        IEmailBox username;
        ILabel loldPassword;
        ILabel lpassword;
        ILabel lconfirmPassword;
        ILabel ltoken;
        IPasswordBox oldPassword;
        IPasswordBox password;
        IPasswordBox confirmPassword;
        ITextBox token;
        IButton ok;
        IButton cancel;
        ILinkButton resetPassword;
        ILabel linfo;

        public CloudView(CloudViewModel viewModel) : base("Cloud", viewModel)
        {
            
        }

        public override void OnGetPage(IFactory f)
        {
            
            // Controls for all statuses are created here regardless of Status. Adding a control
            // means creating it here and also placing it in the right GetControlList cases, or it
            // is never shown.
            Controls.Add(lusername = f.Label("Email address for Landevik Cloud"));
            Controls.Add(username = f.EmailBox());

            Controls.Add(loldPassword = f.Label("Old password"));
            Controls.Add(oldPassword = f.PasswordBox());

            // This text and the OK caption are fixed at creation. The Status handler below toggles
            // visibility and never rewrites them.
            Controls.Add(lpassword = f.Label(GetPasswordText()));
            Controls.Add(password = f.PasswordBox());

            Controls.Add(lconfirmPassword = f.Label("Confirm the password"));
            Controls.Add(confirmPassword = f.PasswordBox());

            Controls.Add(ltoken = f.Label("Confirmation code received by email"));
            Controls.Add(token = f.TextBox());

            Controls.Add(ok = f.Button(GetOkText()));

            Controls.Add(cancel = f.Button("Cancel"));
            Controls.Add(resetPassword = f.LinkButton("Forgot password?"));
            Controls.Add(linfo = f.Label("A confirmation code will be sent by email"));

            // Each binding pairs a property name with a getter that fills the box from the view
            // model and a setter that writes user edits back.
            Bindings.Add(nameof(CloudViewModel.Username), username, () => ViewModel.Username, x => ViewModel.Username = x);
            Bindings.Add(nameof(CloudViewModel.OldPassword), oldPassword, () => ViewModel.OldPassword, x => ViewModel.OldPassword = x);
            Bindings.Add(nameof(CloudViewModel.Password), password, () => ViewModel.Password, x => ViewModel.Password = x);
            Bindings.Add(nameof(CloudViewModel.ConfirmPassword), confirmPassword, () => ViewModel.ConfirmPassword, x => ViewModel.ConfirmPassword = x);
            Bindings.Add(nameof(CloudViewModel.Token), token, () => ViewModel.Token, x => ViewModel.Token = x);
            Bindings.Add(ok.Clicked, ViewModel.OkCommand);
            Bindings.Add(cancel.Clicked, ViewModel.CancelCommand);
            Bindings.Add(resetPassword.Clicked, ViewModel.ResetPasswordCommand);
            // This runs on Status changes and keeps IsEnabled and IsVisible in step with
            // GetControlList, so visibility has one source of truth.
            Bindings.Add(nameof(CloudViewModel.Status), obj =>
            {
                var controls = GetControlList();

                // Username is editable in every status except ChangePassword and
                // ConfirmResetPassword. In those two it arrives preset, from configuration in the
                // constructor or from the previous step's object initializer.
                username.IsEnabled = ViewModel.Status == StatusEnum.Login || ViewModel.Status == StatusEnum.PreRegister ||
                    ViewModel.Status == StatusEnum.ConfirmRegistration || ViewModel.Status == StatusEnum.PreResetPassword ||
                    ViewModel.Status == StatusEnum.Unregister;

                // lusername, username and ok appear in every status list, so only the optional
                // controls are toggled. Cancel is in no list and is not touched here.
                loldPassword.IsVisible = controls.Contains(loldPassword);
                oldPassword.IsVisible = controls.Contains(oldPassword);
                lpassword.IsVisible = controls.Contains(lpassword);
                password.IsVisible = controls.Contains(password);
                lconfirmPassword.IsVisible = controls.Contains(lconfirmPassword);
                confirmPassword.IsVisible = controls.Contains(confirmPassword);
                ltoken.IsVisible = controls.Contains(ltoken);
                token.IsVisible = controls.Contains(token);
                resetPassword.IsVisible = controls.Contains(resetPassword);
                linfo.IsVisible = controls.Contains(linfo);
            });
        }

        public override IPage GetPage(IFactory f)
        {
            // The focus checks below read fields assigned in OnGetPage. For example, in Login
            // focus goes to username. In ChangePassword username is disabled, so focus goes to
            // oldPassword. In ConfirmResetPassword username is disabled and oldPassword is not
            // listed, so focus goes to password.
            var page = base.GetPage(f);

            // oldPassword shows only in ChangePassword, so elsewhere it is passed over.
            if (username.IsEnabled)
            {
                page.Focus = username;
            }
            else if (oldPassword.IsEnabled && GetControlList().Contains(oldPassword))
            {
                page.Focus = oldPassword;
            }
            else if (password.IsEnabled)
            {
                page.Focus = password;
            } else
            {
                page.Focus = token;
            }
                
            // OK is the default button in every status.
            page.DefaultButton = ok;


            return page;
        }


        /// <summary>
        /// Statuses that set a password (PreRegister, ChangePassword, ConfirmResetPassword) ask for
        /// a new one. Login and Unregister, which check an existing password, get the plain label.
        /// </summary>
        private string GetPasswordText()
        {
            if (ViewModel.Status == CloudViewModel.StatusEnum.PreRegister || ViewModel.Status == CloudViewModel.StatusEnum.ChangePassword || ViewModel.Status == CloudViewModel.StatusEnum.ConfirmResetPassword)
            {
                return "Enter a new password";
            } else
            {
                return "Password";
            }
        }

        /// <summary>
        /// All seven StatusEnum values have a case, so the "OK" fallback only shows for a status
        /// with no case here.
        /// </summary>
        private string GetOkText()
        {
            var text = "OK";
            switch (ViewModel.Status)
            {
                case CloudViewModel.StatusEnum.Login:
                    text = "Login";
                    break;
                case CloudViewModel.StatusEnum.PreRegister:
                    text = "Create account";
                    break;
                case CloudViewModel.StatusEnum.ConfirmRegistration:
                    text = "Confirm account";
                    break;
                case CloudViewModel.StatusEnum.ChangePassword:
                case CloudViewModel.StatusEnum.ConfirmResetPassword:
                    text = "Change password";
                    break;
                case CloudViewModel.StatusEnum.Unregister:
                    text = "Delete account";
                    break;
                case CloudViewModel.StatusEnum.PreResetPassword:
                    text = "Reset password";
                    break;
                // This leaves the "OK" initial value in place.
                default:

                    break;
            }

            return text;
        }

        /// <summary>
        /// The controls are stacked vertically in GetControlList order with 8-unit gaps, starting 8
        /// from the top. Hidden statuses' controls are absent from the list and take no space.
        /// </summary>
        public override void OnGetLayout(GRect rect)
        {
            var controls = GetControlList();

            Layout.AnchorTop(lusername, 8);
            // Everything except OK stretches to both sides with 8-unit margins. OK keeps its own
            // width, anchored left, so Cancel can sit beside it.
            Layout.AnchorLeftRight(controls.Where(x => x != ok), 8, 8);
            Layout.AnchorVertical(controls, 8);
            Layout.AnchorLeft(ok, 8);
            // Cancel is not in the stacked list, so it is placed only relative to OK: top-aligned
            // with it and 8 units to its right.
            Layout.AnchorToControl(cancel, AnchorBound.Top, ok, AnchorBound.Top, 0);
            Layout.AnchorToControl(cancel, AnchorBound.Left, ok, AnchorBound.Right, 8);
        }

        /// <summary>
        /// List order is display order. In Login, for instance, resetPassword comes after ok, so
        /// the link sits below the OK/Cancel row.
        /// </summary>
        private List<IControl> GetControlList()
        {
            // This empty list is returned only for a status with no case below, which leaves every
            // optional control hidden.
            var controls = new List<IControl>();
            switch (ViewModel.Status)
            {
                case CloudViewModel.StatusEnum.Login:
                    controls = new List<IControl> { lusername, username, lpassword, password, ok, resetPassword};
                    break;
                case CloudViewModel.StatusEnum.Unregister:
                    controls = new List<IControl> { lusername, username, lpassword, password, ok };
                    break;
                case CloudViewModel.StatusEnum.PreRegister:
                    controls = new List<IControl> { lusername, username, lpassword, password, lconfirmPassword, confirmPassword, ok, linfo };
                    break;
                case CloudViewModel.StatusEnum.ChangePassword:
                    controls = new List<IControl> { lusername, username, loldPassword, oldPassword, lpassword, password, lconfirmPassword, confirmPassword, ok };
                    break;
                case CloudViewModel.StatusEnum.ConfirmRegistration:
                    controls = new List<IControl> { lusername, username, ltoken, token, ok };
                    break;
                case CloudViewModel.StatusEnum.PreResetPassword:
                    controls = new List<IControl> { lusername, username, ok, linfo };
                    break;
                case CloudViewModel.StatusEnum.ConfirmResetPassword:
                    controls = new List<IControl> { lusername, username, lpassword, password, lconfirmPassword, confirmPassword, ltoken, token, ok };
                    break;

            }

            return controls;
        }
    }

}
