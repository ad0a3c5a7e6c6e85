/*
 * A control type with no members beyond those of IControl.
 */
namespace Pelnevik.Cross.UI;

public interface IScroller : IControl
{
}
