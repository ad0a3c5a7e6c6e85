/*
 * A decimal box adding no members to IDecimalBox.
 */
namespace Pelnevik.Cross.UI;

public interface ICurrencyBox : IDecimalBox
{
}
