/*
 * Provides ITextView through GLabel, adding nothing beyond passing the text to the base
 * constructor.
 */
namespace Pelnevik.Cross.UI.WPF
{
    using Pelnevik.Cross;

    public class GTextView : GLabel, ITextView
    {
        public GTextView(string text)
            : base(text)
        {
        }
    }
}
