namespace Pelnevik.Cross.UI;

public interface IPasswordBox : ITextBox
{
    /// <summary>
    /// Asks for a numeric PIN where the platform offers one.
    /// </summary>
    bool UsePin { set; }
}
