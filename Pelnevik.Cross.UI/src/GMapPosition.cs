/*
 * Value records for maps: a position, a two-corner region, a titled pin.
 */
namespace Pelnevik.Cross.UI;

public record GMapPosition(double Latitude, double Longitude);

public record GMapRegion(GMapPosition Min, GMapPosition Max);

public record GMapPin(GMapPosition Position, string Title);
