/*
 * Colours given as alpha, red, green and blue bytes. Each named colour here has alpha 255 and so
 * is fully opaque.
 */
namespace Pelnevik.Cross.UI;

public record GColor(byte A, byte R, byte G, byte B)
{
    public static readonly GColor White = new GColor(255, 255, 255, 255);
    public static readonly GColor Black = new GColor(255, 0, 0, 0);
    public static readonly GColor Red = new GColor(255, 255, 0, 0);
    public static readonly GColor Blue = new GColor(255, 0, 0, 255);
    public static readonly GColor LightBlue = new GColor(255, 173, 216, 230);
    public static readonly GColor LightGray = new GColor(255, 211, 211, 211);
}
