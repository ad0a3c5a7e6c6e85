/*
 * Declares a service that shows a titled message with button labels, default and cancel indexes,
 * and asynchronously returns an integer.
 */
using System.Threading.Tasks;

namespace Pelnevik.Cross.UI;

public interface IShowMessageService : IService
{
    Task<int> ShowMessage(string title, string message, string[] buttons, int defaultButtonIndex, int cancelButtonIndex);

}
