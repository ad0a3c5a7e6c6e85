/*
 * Horizontal placement of a control's content within its width.
 */
namespace Pelnevik.Cross.UI;

public enum GHorizontalAlignment { Left, Center, Right }
