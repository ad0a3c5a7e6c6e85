/*
 * Lets a control's foreground colour be set but not read.
 */
namespace Pelnevik.Cross.UI;

public interface IForeground
{
    GColor Foreground { set; }
}
