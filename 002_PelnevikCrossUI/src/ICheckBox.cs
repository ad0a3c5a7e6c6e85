namespace Pelnevik.Cross.UI;

public interface ICheckBox : IControl, IForeground, IFont
{
    string Text { get; set; }
    bool IsChecked { get; set; }
    GEvent Changed { get; }
}
