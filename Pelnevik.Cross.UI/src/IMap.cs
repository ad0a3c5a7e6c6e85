/*
 * A control type for maps, with no members beyond IControl.
 */
namespace Pelnevik.Cross.UI;

public interface IMap : IControl
{
}
