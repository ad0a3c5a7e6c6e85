using System;

namespace Pelnevik.Cross.UI;

public interface IDateBox : IControl, IFont
{
    /// <summary>
    /// DateTime.MinValue when no date is chosen.
    /// </summary>
    DateTime Date { get; set; }
    GEvent Changed { get; }
}
