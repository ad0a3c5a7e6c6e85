namespace Pelnevik.Cross.UI;

public interface IMap : IControl
{
    /// <summary>
    /// Raised with the index of the clicked pin.
    /// </summary>
    GEvent PinClicked { get; }
    GEvent RegionChanged { get; }
    GMapRegion Region { set; }
    GMapPosition UserPosition { set; }

    void Add(int index, GMapPin pin);
    void Clear();
    void Remove(int index);
}
