/*
 * Wraps the WPF Bing Maps control behind IMap and turns the shared region, user position and pin
 * calls into the map's view and child pushpins. Region and UserPosition only store their values
 * until the map raises Loaded. OnLoaded then applies the stored rectangle and user pin, and later
 * assignments take effect at once. The map's children hold both the blue user pin and the pins
 * added through Add. The pins list holds only the added pins, so their positions in it are the
 * indexes that PinClicked reports and Remove accepts.
 */
namespace Pelnevik.Cross.UI.WPF
{
    using System.Collections.Generic;
    using Pelnevik.Cross;

    public class GMap : GControl, IMap
    {
        private Microsoft.Maps.MapControl.WPF.Map map;
        /// <summary>
        /// Set by OnLoaded; SetRect and SetUserPin do nothing while it is false, so values assigned
        /// before Loaded are held and applied by OnLoaded.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// Last rectangle built by Region; while it is null, SetRect shows a fixed default view
        /// instead.
        /// </summary>
        private Microsoft.Maps.MapControl.WPF.LocationRect rect;
        private Microsoft.Maps.MapControl.WPF.Location userLocation;
        /// <summary>
        /// The pushpin now on the map for userLocation, kept so SetUserPin can take it off before
        /// adding a new one.
        /// </summary>
        private Microsoft.Maps.MapControl.WPF.Pushpin userPin;
        /// <summary>
        /// Added pins in order, separate from the user pin; a pin's position here is its index for
        /// PinClicked and Remove.
        /// </summary>
        private List<Microsoft.Maps.MapControl.WPF.Pushpin> pins = new List<Microsoft.Maps.MapControl.WPF.Pushpin>();

        public GEvent PinClicked { get; private set; } = new GEvent();

        public GEvent RegionChanged { get; private set; } = new GEvent();

        public GMap()
        {
            this.map = new Microsoft.Maps.MapControl.WPF.Map()
            {
                CredentialsProvider = new Microsoft.Maps.MapControl.WPF.ApplicationIdCredentialsProvider("YOUR_BING_MAPS_KEY"),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
            };
            this.map.Loaded += this.OnLoaded;
            this.NativeControl = this.map;
        }

        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.isLoaded = true;
            this.SetRect();
            this.SetUserPin();
        }

        private void SetRect()
        {
            if (this.isLoaded)
            {
                if (this.rect == null)
                {
                    this.map.SetView(1.0, 0.0);
                }
                else
                {
                    this.map.SetView(this.rect);
                }
            }
        }

        private void SetUserPin()
        {
            if (this.isLoaded)
            {
                if (this.userPin != null)
                {
                    // Taking the old pin off first keeps at most one user pin on the map when the
                    // position changes.
                    this.map.Children.Remove(this.userPin);
                }

                if (this.userLocation != null)
                {
                    this.userPin = new Microsoft.Maps.MapControl.WPF.Pushpin()
                    {
                        Location = this.userLocation,
                        Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue)
                    };

                    this.map.Children.Add(this.userPin);
                }
            }
        }

        public GMapRegion Region
        {
            set
            {
                // A null region is ignored and the current view stays.
                if (value != null)
                {
                    // Min and Max become opposite corners, so Min (10, 20) and Max (11, 21) give a
                    // box one degree on each side.
                    var min = new Microsoft.Maps.MapControl.WPF.Location(value.Min.Latitude, value.Min.Longitude);
                    var max = new Microsoft.Maps.MapControl.WPF.Location(value.Max.Latitude, value.Max.Longitude);

                    this.rect = new Microsoft.Maps.MapControl.WPF.LocationRect(min, max);
                    this.SetRect();
                }
            }
        }

        public GMapPosition UserPosition
        {
            set
            {
                // A null position is ignored, so the last user pin stays where it was.
                if (value != null)
                {
                    this.userLocation = new Microsoft.Maps.MapControl.WPF.Location(value.Latitude, value.Longitude);
                    this.SetUserPin();
                }
            }
        }

        public void Add(int index, GMapPin pin)
        {
            // Each pin is appended to both the map and the pins list, so the first pin added has
            // index 0 in PinClicked.
            var element = new Microsoft.Maps.MapControl.WPF.Pushpin()
            {
                Location = this.GetLocation(pin.Position),
                ToolTip = pin.Title
            };
            element.MouseDown += this.OnPinMouseDown;
            this.map.Children.Add(element);
            this.pins.Add(element);
        }

        private void OnPinMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender is Microsoft.Maps.MapControl.WPF.Pushpin pin)
            {
                // A pin no longer in the list gives -1 and raises nothing.
                var index = this.pins.IndexOf(pin);
                if (index >= 0)
                {
                    this.PinClicked.Invoke(index);
                }
            }
        }

        private Microsoft.Maps.MapControl.WPF.Location GetLocation(GMapPosition location)
        {
            return new Microsoft.Maps.MapControl.WPF.Location()
            {
                Latitude = location.Latitude,
                Longitude = location.Longitude,
            };
        }

        public void Clear()
        {
            // Clearing the children also removes the user pin; SetUserPin puts it back if a user
            // position is known and the map is loaded.
            this.map.Children.Clear();
            this.pins.Clear();
            this.SetUserPin();
        }

        /// <summary>
        /// Map children also hold the user pin, so the pin is removed by itself, not by index.
        /// </summary>
        public void Remove(int index)
        {
            this.map.Children.Remove(this.pins[index]);
            this.pins.RemoveAt(index);
        }
    }
}
