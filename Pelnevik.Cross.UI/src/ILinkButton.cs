/*
 * A button type of its own, adding no members to IButton.
 */
namespace Pelnevik.Cross.UI;

public interface ILinkButton : IButton
{
}
