// A plain stand-in for the Bing Maps WPF control, which is not served: it draws no map, fetches
// nothing and ignores the view it is given; its pins are plain children.
namespace Microsoft.Maps.MapControl.WPF
{
    using System.Windows;
    using System.Windows.Controls;

    public class Location
    {
        public Location()
        {
        }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class LocationRect
    {
        public LocationRect(Location corner1, Location corner2)
        {
        }
    }

    public abstract class CredentialsProvider
    {
    }

    public class ApplicationIdCredentialsProvider : CredentialsProvider
    {
        public ApplicationIdCredentialsProvider(string applicationId)
        {
        }
    }

    public class Pushpin : ContentControl
    {
        public Location Location { get; set; }
    }

    public class Map : ContentControl
    {
        private readonly Canvas canvas = new Canvas();

        public Map()
        {
            Content = canvas;
        }

        public CredentialsProvider CredentialsProvider { get; set; }

        public UIElementCollection Children => canvas.Children;

        public void SetView(double zoomLevel, double heading)
        {
        }

        public void SetView(LocationRect rect)
        {
        }
    }
}
