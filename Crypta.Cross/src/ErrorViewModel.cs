/*
 * Holds an error message and a retry action. The constructor marks an error so the view shows
 * Retry.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Crypta.Cross
{
    class ErrorViewModel : BaseViewModel
    {
        public ErrorViewModel(string text)
        {
            Text = text;
            ErrorOccurred = true;
            RetryCommand = CatchCommand(async () => await Retry());
        }
        string _text = "";
        bool _errorOccurred;
        public bool ErrorOccurred { get => _errorOccurred; set => Set(ref _errorOccurred, value); }
        public string Text { get => _text; set => Set(ref _text, value); }
        public ICommand RetryCommand;

        /// <summary>
        /// This clears the message and hides Retry before restarting app initialization, so the
        /// button cannot be pressed again mid-retry.
        /// </summary>
        public async Task Retry()
        {
            Text = "";
            ErrorOccurred = false;
            await App.Instance.Init();
        }

    }
}
