/*
 * Edges of a control; values 0 to 3 index GLayout's bounds.
 */
namespace Pelnevik.Cross.UI;

public enum AnchorBound { Left, Top, Right, Bottom }
