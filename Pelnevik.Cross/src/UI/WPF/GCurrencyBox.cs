/*
 * Behaves exactly like a decimal box, under the currency box contract.
 */
namespace Pelnevik.Cross.UI.WPF
{
    using Pelnevik.Cross.WPF;

    public class GCurrencyBox : GDecimalBox, ICurrencyBox
    {
    }
}
