using System;
using System.Collections.Generic;

namespace Pelnevik.Cross.UI;

/// <summary>
/// An event of a control or service; Invoke calls the handlers in the order they were added.
/// </summary>
public class GEvent
{
    private readonly List<Action<object>> handlers = new List<Action<object>>();

    public void Add(Action<object> handler)
    {
        handlers.Add(handler);
    }

    public void Invoke(object argument)
    {
        foreach (var handler in handlers.ToArray())
            handler(argument);
    }
}
