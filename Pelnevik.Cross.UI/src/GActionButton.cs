/*
 * Pairs a label with the action to run for it; both are public fields that callers can change
 * after construction.
 */
using System;

namespace Pelnevik.Cross.UI
{
    public class GActionButton
    {
        //*** public
        public string Text;
        public Action Action;

        //*** ctor
        public GActionButton(string text, Action action)
        {
            Text = text;
            Action = action;
        }
    }
}
