namespace Pelnevik.Cross.UI;

public interface IScroller : IControl
{
    IControl Content { set; }
    float ZoomFactor { get; set; }
}
