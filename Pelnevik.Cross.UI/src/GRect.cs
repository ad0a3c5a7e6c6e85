/*
 * Edges of a rectangle; Right and Bottom are edges, not width or height.
 */
namespace Pelnevik.Cross.UI;

public readonly record struct GRect(int Left, int Top, int Right, int Bottom);
