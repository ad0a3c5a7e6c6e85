/*
 * Builds the page for viewing and editing one password entry. OnGetPage creates the controls,
 * binds each text box to a property of the view model's Item and each button click to a view-model
 * command, and registers a "Status" handler that switches the page between view and edit mode.
 * GetPage reads the title, save and cancel fields that OnGetPage assigns. OnGetLayout then stacks
 * the rows top to bottom, anchoring each label under the input above it and each input under its
 * label.
 */
using Pelnevik.Cross;
using Pelnevik.Cross.UI;

namespace Crypta.Cross;

internal class ItemView(ItemViewModel viewModel) : BaseView<ItemViewModel>("Password", viewModel)
{
    ILabel ltitle;
    ILabel lusername;
    ILabel lpassword;
    ILabel lpin;
    ILabel lurl;
    ILabel lnotes;
    ITextBox title;
    ITextBox username;
    ITextBox password;
    ITextBox pin;
    ITextBox url;
    ITextBox notes;
    /// <summary>
    /// The password and pin each have a plain text box and a masked box laid out in the same place.
    /// The Status handler keeps at most one of each pair visible.
    /// </summary>
    IPasswordBox hiddenPassword;
    IPasswordBox hiddenPin;
    IButton save;
    IButton cancel;
    IButton delete;
    IButton edit;
    IButton copyUsername;
    IButton copyUrl;
    IButton copyNotes;
    IButton copyPassword;
    IButton generatePassword;
    IButton showPassword;
    IButton hidePassword;
    IButton copyPin;
    IButton generatePin;
    IButton showPin;
    IButton hidePin;
    IButton openUrl;

    /// <inheritdoc/>
    public override void OnGetPage(IFactory f)
    {
        Controls.Add(ltitle = f.Label("Title"));
        Controls.Add(title = f.TextBox());
        Controls.Add(lusername = f.Label("Username"));
        Controls.Add(username = f.TextBox());
        Controls.Add(copyUsername = f.LinkButton("Copy"));
        Controls.Add(lpassword = f.Label("Password"));
        Controls.Add(password = f.TextBox());
        Controls.Add(hiddenPassword = f.PasswordBox());
        Controls.Add(copyPassword = f.LinkButton("Copy"));
        Controls.Add(generatePassword = f.LinkButton("Generate"));
        Controls.Add(showPassword = f.LinkButton("Show"));
        showPassword.HorizontalContentAlignment = GHorizontalAlignment.Right;
        Controls.Add(hidePassword = f.LinkButton("Hide"));
        hidePassword.HorizontalContentAlignment = GHorizontalAlignment.Right;
        Controls.Add(lpin = f.Label("Pin"));
        Controls.Add(pin = f.TextBox());
        Controls.Add(hiddenPin = f.PasswordBox());
        Controls.Add(copyPin = f.LinkButton("Copy"));
        Controls.Add(generatePin = f.LinkButton("Generate"));
        Controls.Add(showPin = f.LinkButton("Show"));
        showPin.HorizontalContentAlignment = GHorizontalAlignment.Right;
        Controls.Add(hidePin = f.LinkButton("Hide"));
        hidePin.HorizontalContentAlignment = GHorizontalAlignment.Right;
        Controls.Add(lurl = f.Label("URL"));
        Controls.Add(url = f.TextBox());
        Controls.Add(copyUrl = f.LinkButton("Copy"));
        Controls.Add(openUrl = f.LinkButton("Open"));
        Controls.Add(lnotes = f.Label("Notes"));
        Controls.Add(notes = f.TextBox());
        Controls.Add(copyNotes = f.LinkButton("Copy"));
        Controls.Add(save = f.Button("Save"));
        Controls.Add(cancel = f.Button("Cancel"));
        Controls.Add(delete = f.LinkButton("Delete"));
        // Read-only mode disables Delete and Edit here. The Status handler below only changes
        // their visibility, so in view mode they still appear, but disabled.
        delete.IsEnabled = !Context.IsReadOnly;
        delete.HorizontalContentAlignment = GHorizontalAlignment.Right;
        Controls.Add(edit = f.LinkButton("Edit"));
        edit.IsEnabled = !Context.IsReadOnly;
        // Without a clipboard service every Copy button is hidden. The Status handler never
        // touches their visibility, so they stay hidden in both modes.
        if (!Context.ServiceProvider.HasService<IClipboardService>())
        {
            copyUsername.IsVisible = false;
            copyPassword.IsVisible = false;
            copyPin.IsVisible = false;
            copyUrl.IsVisible = false;
            copyNotes.IsVisible = false;
        }
        Bindings.Add("Title", title, () => ViewModel.Item.Title, x => ViewModel.Item.Title = x);
        Bindings.Add("Username", username, () => ViewModel.Item.Username, x => ViewModel.Item.Username = x);
        Bindings.Add("Password", password, () => ViewModel.Item.Password, x => ViewModel.Item.Password = x);
        // The masked box has no two-way binding of its own. It is tied to the Password property
        // and the text box's Changed event, and refreshes its text from the item so it mirrors
        // what the plain box holds.
        Bindings.Add("Password", password.Changed, o => hiddenPassword.Text = ViewModel.Item.Password);
        Bindings.Add(copyUsername.Clicked, ViewModel.CopyUsernameCommand);
        Bindings.Add(copyPassword.Clicked, ViewModel.CopyPasswordCommand);
        Bindings.Add(generatePassword.Clicked, ViewModel.GeneratePasswordCommand);
        Bindings.Add(showPassword.Clicked, ViewModel.ShowPasswordCommand);
        Bindings.Add(hidePassword.Clicked, ViewModel.HidePasswordCommand);
        Bindings.Add("Pin", pin, () => ViewModel.Item.Pin, x => ViewModel.Item.Pin = x);
        // This keeps the masked pin box in step with the item's pin, in the same way as the
        // password above.
        Bindings.Add("Pin", pin.Changed, o => hiddenPin.Text = ViewModel.Item.Pin);
        Bindings.Add(copyPin.Clicked, ViewModel.CopyPinCommand);
        Bindings.Add(generatePin.Clicked, ViewModel.GeneratePinCommand);
        Bindings.Add(showPin.Clicked, ViewModel.ShowPinCommand);
        Bindings.Add(hidePin.Clicked, ViewModel.HidePinCommand);
        Bindings.Add("Url", url, () => ViewModel.Item.Url, x => ViewModel.Item.Url = x);
        Bindings.Add(copyUrl.Clicked, ViewModel.CopyUrlCommand);
        Bindings.Add(openUrl.Clicked, ViewModel.OpenUrlCommand);
        Bindings.Add("Notes", notes, () => ViewModel.Item.Notes, x => ViewModel.Item.Notes = x);
        Bindings.Add(copyNotes.Clicked, ViewModel.CopyNotesCommand);
        Bindings.Add(save.Clicked, ViewModel.SaveCommand);
        Bindings.Add(cancel.Clicked, ViewModel.CancelCommand);
        Bindings.Add(delete.Clicked, ViewModel.DeleteCommand);
        Bindings.Add(edit.Clicked, ViewModel.EditCommand);
        // isEdit uses equality while the show flags are tested with HasFlag. A status that
        // combines Edit with another flag therefore counts as view mode. For example, in Edit the
        // plain password box is shown and enabled, Generate is shown, and Show and Hide are
        // hidden. With ShowPassword alone the plain box is shown but disabled, the masked box is
        // hidden, and only Hide is shown.
        Bindings.Add("Status", o =>
        {
            var isEdit = ViewModel.Status == ItemViewModel.StatusEnum.Edit;
            title.IsEnabled = isEdit;
            username.IsEnabled = isEdit;
            password.IsEnabled = isEdit;
            password.IsVisible = isEdit || ViewModel.Status.HasFlag(ItemViewModel.StatusEnum.ShowPassword);
            // The masked boxes are always disabled, so they only display text and never take
            // input.
            hiddenPassword.IsEnabled = false;
            hiddenPassword.IsVisible = !isEdit && !ViewModel.Status.HasFlag(ItemViewModel.StatusEnum.ShowPassword);
            generatePassword.IsVisible = isEdit;
            // Show and Hide are each visible only outside edit mode, and the ShowPassword flag
            // decides which one. Because of this they are never visible together.
            showPassword.IsVisible = !isEdit && !ViewModel.Status.HasFlag(ItemViewModel.StatusEnum.ShowPassword);
            hidePassword.IsVisible = !isEdit && ViewModel.Status.HasFlag(ItemViewModel.StatusEnum.ShowPassword);
            pin.IsEnabled = isEdit;
            pin.IsVisible = isEdit || ViewModel.Status.HasFlag(ItemViewModel.StatusEnum.ShowPin);
            hiddenPin.IsEnabled = false;
            hiddenPin.IsVisible = !isEdit && !ViewModel.Status.HasFlag(ItemViewModel.StatusEnum.ShowPin);
            generatePin.IsVisible = isEdit;
            showPin.IsVisible = !isEdit && !ViewModel.Status.HasFlag(ItemViewModel.StatusEnum.ShowPin);
            hidePin.IsVisible = !isEdit && ViewModel.Status.HasFlag(ItemViewModel.StatusEnum.ShowPin);
            url.IsEnabled = isEdit;
            notes.IsEnabled = isEdit;
            // Save and Cancel appear only in edit mode, and Edit and Delete only outside it. The
            // two button pairs never show together.
            save.IsVisible = isEdit;
            cancel.IsVisible = isEdit;
            edit.IsVisible = !isEdit;
            delete.IsVisible = !isEdit;
        });
    }

    /// <inheritdoc/>
    public override IPage GetPage(IFactory f)
    {
        // The base page is taken first and then the focus, default and cancel buttons are set on
        // it. The default and cancel actions therefore reach the Save and Cancel commands bound in
        // OnGetPage.
        var page = base.GetPage(f);
        page.Focus = title;
        page.DefaultButton = save;
        page.CancelButton = cancel;
        return page;
    }

    /// <inheritdoc/>
    public override void OnGetLayout(GRect rect)
    {
        // The title label sits at the top, with 8 units of margin on the left and right. Each
        // later label or input hangs below the control named in its anchor call, with a gap of 8.
        Layout.AnchorTop(ltitle, 0);
        Layout.AnchorLeftRight(ltitle, 8, 8);
        Layout.AnchorTopLeftToControl(title, ltitle, 8, 0);
        Layout.AnchorRight(title, 8);
        Layout.AnchorTopLeftToControl(lusername, title, 8, 0);
        Layout.AnchorTopLeftToControl(username, lusername, 8, 0);
        Layout.AnchorRight(username, 8);
        Layout.AnchorToControl(copyUsername, AnchorBound.Top, lusername, AnchorBound.Top, 0);
        Layout.AnchorToControl(copyUsername, AnchorBound.Right, lusername, AnchorBound.Bottom, 8);
        Layout.AnchorTopLeftToControl(lpassword, username, 8, 0);
        Layout.AnchorTopLeftToControl(password, lpassword, 8, 0);
        Layout.AnchorRight(password, 8);
        // The masked box takes exactly the same top, left and right anchors as the plain password
        // box. This lets the Status handler swap them in place.
        Layout.AnchorTopLeftToControl(hiddenPassword, lpassword, 8, 0);
        Layout.AnchorRight(hiddenPassword, 8);
        Layout.AnchorToControl(copyPassword, AnchorBound.Top, lpassword, AnchorBound.Top, 0);
        Layout.AnchorToControl(copyPassword, AnchorBound.Right, lpassword, AnchorBound.Bottom, 8);
        Layout.AnchorTopLeftToControlRight(generatePassword, copyPassword, 8);
        // Show and Hide share one spot at the right edge, level with the Copy button of the same
        // row. At most one of them is visible at a time, so they never overlap.
        Layout.AnchorToControl(showPassword, AnchorBound.Top, copyPassword, AnchorBound.Top, 0);
        Layout.AnchorRight(showPassword, 8);
        Layout.AnchorToControl(hidePassword, AnchorBound.Top, copyPassword, AnchorBound.Top, 0);
        Layout.AnchorRight(hidePassword, 8);
        // The pin row hangs below the plain password box, not the masked one. Both boxes share the
        // same top anchor, so the row lands in the same place in either mode.
        Layout.AnchorTopLeftToControl(lpin, password, 8, 0);
        Layout.AnchorTopLeftToControl(pin, lpin, 8, 0);
        Layout.AnchorRight(pin, 8);
        Layout.AnchorTopLeftToControl(hiddenPin, lpin, 8, 0);
        Layout.AnchorRight(hiddenPin, 8);
        Layout.AnchorToControl(copyPin, AnchorBound.Top, lpin, AnchorBound.Top, 0);
        Layout.AnchorToControl(copyPin, AnchorBound.Right, lpin, AnchorBound.Bottom, 8);
        Layout.AnchorTopLeftToControlRight(generatePin, copyPin, 8);
        Layout.AnchorToControl(showPin, AnchorBound.Top, copyPin, AnchorBound.Top, 0);
        Layout.AnchorRight(showPin, 8);
        Layout.AnchorToControl(hidePin, AnchorBound.Top, copyPin, AnchorBound.Top, 0);
        Layout.AnchorRight(hidePin, 8);
        // The URL row follows the plain pin box for the same reason. Open sits to the right of
        // Copy on this row.
        Layout.AnchorTopLeftToControl(lurl, pin, 8, 0);
        Layout.AnchorTopLeftToControl(url, lurl, 8, 0);
        Layout.AnchorRight(url, 8);
        Layout.AnchorToControl(copyUrl, AnchorBound.Top, lurl, AnchorBound.Top, 0);
        Layout.AnchorToControl(copyUrl, AnchorBound.Right, lurl, AnchorBound.Bottom, 8);
        Layout.AnchorTopLeftToControlRight(openUrl, copyUrl, 8);
        Layout.AnchorTopLeftToControl(lnotes, url, 8, 0);
        Layout.AnchorTopLeftToControl(notes, lnotes, 8, 0);
        Layout.AnchorRight(notes, 8);
        Layout.AnchorToControl(copyNotes, AnchorBound.Top, lnotes, AnchorBound.Top, 0);
        Layout.AnchorToControl(copyNotes, AnchorBound.Right, lnotes, AnchorBound.Bottom, 8);
        // Save goes under the notes box, with Cancel to its right. Delete is placed at the top
        // right and Edit at the top centre, both at the title label's height. They are visible
        // only outside edit mode, which is exactly when Save and Cancel are hidden.
        Layout.AnchorTopLeftToControl(save, notes, 8, 0);
        Layout.AnchorTopLeftToControlRight(cancel, save, 8);
        Layout.AnchorTop(delete, 0);
        Layout.AnchorRight(delete, 8);
        Layout.AnchorTop(edit, 0);
        Layout.AnchorCenterHorizontally(edit, 0);
    }
}
