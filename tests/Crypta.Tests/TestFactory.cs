/*
 * Supplies in-memory controls and pages to the app's views, so tests can find controls by text,
 * set their values, click them and read their sizes. Each factory method makes a TestControl,
 * which implements every control interface, and Page keeps the controls in the order given. A list
 * control builds each row's page with the same factory when the row is inserted.
 */
using Pelnevik.Cross.UI;

namespace Crypta.Tests;

/// <summary>
/// Controls that hold their values: setting Text, IsChecked, Number or Date raises Changed as a
/// user's edit would; Click raises Clicked. A list builds the page of each row it gets.
/// </summary>
sealed class TestFactory : IFactory
{
    /// <summary>
    /// Works only on controls made by this factory, since it casts to TestControl.
    /// </summary>
    public static (int Width, int Height) Size(IControl control) => (((TestControl)control).Width, ((TestControl)control).Height);

    /// <summary>
    /// A height of 0 or less becomes 20.
    /// </summary>
    TestControl Make(int height, string text = "") => new() { Height = height > 0 ? height : 20, Text = text, Factory = this };

    public ILabel Label(string text = "", int height = 0) => Make(height, text);
    public ILabel Label(int height) => Make(height);
    public IButton Button(string text, int height = 0) => Make(height, text);
    public ILinkButton LinkButton(string text, int height = 0) => Make(height, text);
    public ITextBox TextBox(int height = 0) => Make(height);
    public IPasswordBox PasswordBox(int height = 0) => Make(height);
    public IEmailBox EmailBox(int height = 0) => Make(height);
    public ICheckBox CheckBox(string text, int height = 0) => Make(height, text);
    public IDecimalBox DecimalBox(int height = 0) => Make(height);
    public ICurrencyBox CurrencyBox(int height = 0) => Make(height);
    public IDateBox DateBox(int height = 0) => Make(height);
    /// <summary>
    /// A list keeps the default height of 20.
    /// </summary>
    public IListView ListView(GBaseView itemView) => new TestControl { ItemView = itemView, Factory = this };
    /// <summary>
    /// The controls are copied into a list so tests can index them in page order.
    /// </summary>
    public IPage Page(IEnumerable<IControl> controls) => new TestPage { Controls = controls.ToList() };
    /// <summary>
    /// Always reports a hardware keyboard.
    /// </summary>
    public bool HasHardwareKeyboard() => true;
}

sealed class TestPage : IPage
{
    /// <summary>
    /// The page's controls in the order the view gave them.
    /// </summary>
    public List<IControl> Controls;
    public IControl Focus { get; set; }
    public IButton DefaultButton { get; set; }
    public IButton CancelButton { get; set; }
}

/// <summary>
/// One class implements all the control interfaces, so every factory method can return it.
/// </summary>
sealed class TestControl : ILabel, ILinkButton, IPasswordBox, IEmailBox, ICurrencyBox, ICheckBox, IDateBox, IListView
{
    string text = "";
    bool isChecked;
    DateTime date;

    public TestFactory Factory;
    public int Height = 20;
    /// <summary>
    /// The rows' views in list order, as Insert, RemoveAt and Clear leave them.
    /// </summary>
    public readonly List<GBaseView> Rows = new();

    public bool IsVisible { get; set; } = true;
    public bool IsEnabled { get; set; } = true;
    /// <summary>
    /// 100 until set.
    /// </summary>
    public int Width { get; set; } = 100;
    public GColor Background { get; set; }
    public GColor Foreground { get; set; }
    public int FontSize { get; set; }
    public GHorizontalAlignment HorizontalContentAlignment { get; set; }
    public GVerticalAlignment VerticalContentAlignment { get; set; }
    /// <summary>
    /// Both setters ignore the value, so Changed is raised on every changed value.
    /// </summary>
    public bool FireChanges { set { } }
    public bool UsePin { set { } }
    public GEvent Changed { get; } = new();
    public GEvent Clicked { get; } = new();
    public GEvent ItemClicked { get; } = new();
    public GBaseView ItemView { get; init; }

    public string Text { get => text; set => Change(ref text, value); }
    public bool IsChecked { get => isChecked; set => Change(ref isChecked, value); }
    public DateTime Date { get => date; set => Change(ref date, value); }
    /// <summary>
    /// Text that does not parse reads as 0; setting a Number goes through Text, so Changed fires.
    /// </summary>
    public decimal Number { get => decimal.TryParse(Text, out var n) ? n : 0; set => Text = value.ToString(); }

    public void Click() => Clicked.Invoke(null);

    /// <summary>
    /// Each row builds its page before it is stored.
    /// </summary>
    public void Insert(int index, GBaseView row)
    {
        row.GetPage(Factory);
        Rows.Insert(index, row);
    }

    public void RemoveAt(int index) => Rows.RemoveAt(index);
    public void Clear() => Rows.Clear();

    void Change<T>(ref T field, T value)
    {
        // Setting the value a control already holds raises no Changed.
        if (EqualityComparer<T>.Default.Equals(field, value))
            return;
        field = value;
        Changed.Invoke(null);
    }
}
