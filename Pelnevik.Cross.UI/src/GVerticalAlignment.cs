/*
 * Vertical placement of a control's content within its height.
 */
namespace Pelnevik.Cross.UI;

public enum GVerticalAlignment { Top, Center, Bottom }
