namespace Pelnevik.Cross.UI;

public interface IDecimalBox : ITextBox
{
    /// <summary>
    /// The text as a number; 0 when it is not one.
    /// </summary>
    decimal Number { get; set; }
}
