using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelnevik.Cross.UI;

/// <summary>
/// Records anchors in call order; Evaluate applies them to a page rectangle and the controls' sizes.
/// An anchor to another control reads that control's rectangle as the anchors before it made it.
/// A control with two opposite bounds anchored stretches; with one it keeps its size; with none it
/// sits at the page's left or top, or at the centre when centred.
/// </summary>
public class GLayout
{
    private const int Center = 4;

    private readonly List<Action<Evaluation>> anchors = new List<Action<Evaluation>>();

    public void AnchorTop(IControl control, int margin)
    {
        Set(control, (int)AnchorBound.Top, e => e.Rect.Top + margin);
    }

    public void AnchorBottom(IControl control, int margin)
    {
        Set(control, (int)AnchorBound.Bottom, e => e.Rect.Bottom - margin);
    }

    public void AnchorBottom(int margin, params IControl[] controls)
    {
        foreach (var control in controls)
            AnchorBottom(control, margin);
    }

    public void AnchorLeft(IControl control, int margin)
    {
        Set(control, (int)AnchorBound.Left, e => e.Rect.Left + margin);
    }

    public void AnchorRight(IControl control, int margin)
    {
        Set(control, (int)AnchorBound.Right, e => e.Rect.Right - margin);
    }

    public void AnchorLeftRight(IControl control, int left, int right)
    {
        AnchorLeft(control, left);
        AnchorRight(control, right);
    }

    public void AnchorLeftRight(IEnumerable<IControl> controls, int left, int right)
    {
        foreach (var control in controls)
            AnchorLeftRight(control, left, right);
    }

    public void AnchorCenterHorizontally(IControl control, int offset = 0)
    {
        Set(control, Center, e => offset);
    }

    /// <summary>
    /// The bound of the control is set to the other's bound, plus the margin for Left and Top,
    /// minus it for Right and Bottom.
    /// </summary>
    public void AnchorToControl(IControl control, AnchorBound bound, IControl other, AnchorBound otherBound, int margin)
    {
        var sign = bound == AnchorBound.Left || bound == AnchorBound.Top ? 1 : -1;
        Set(control, (int)bound, e => e.Bound(other, otherBound) + sign * margin);
    }

    public void AnchorTopLeftToControl(IControl control, IControl other, int top, int left = 0)
    {
        AnchorToControl(control, AnchorBound.Top, other, AnchorBound.Bottom, top);
        AnchorToControl(control, AnchorBound.Left, other, AnchorBound.Left, left);
    }

    public void AnchorTopLeftToControlRight(IControl control, IControl other, int margin)
    {
        AnchorToControl(control, AnchorBound.Top, other, AnchorBound.Top, 0);
        AnchorToControl(control, AnchorBound.Left, other, AnchorBound.Right, margin);
    }

    public void AnchorBottomToControl(IControl control, IControl other, int margin)
    {
        AnchorToControl(control, AnchorBound.Bottom, other, AnchorBound.Top, margin);
    }

    /// <summary>
    /// Each control after the first goes under the one before it.
    /// </summary>
    public void AnchorVertical(IEnumerable<IControl> controls, int margin)
    {
        IControl previous = null;
        foreach (var control in controls)
        {
            if (previous != null)
                AnchorToControl(control, AnchorBound.Top, previous, AnchorBound.Bottom, margin);
            previous = control;
        }
    }

    /// <summary>
    /// The rectangle of every anchored control; size gives a control's width and height.
    /// </summary>
    public Dictionary<IControl, GRect> Evaluate(GRect rect, Func<IControl, (int Width, int Height)> size)
    {
        var evaluation = new Evaluation(rect, size);
        foreach (var anchor in anchors)
            anchor(evaluation);
        return evaluation.Bounds.Keys.ToDictionary(x => x, evaluation.Resolve);
    }

    private void Set(IControl control, int bound, Func<Evaluation, int> value)
    {
        anchors.Add(e => e.Get(control)[bound] = value(e));
    }

    private class Evaluation(GRect rect, Func<IControl, (int Width, int Height)> size)
    {
        public readonly GRect Rect = rect;
        public readonly Dictionary<IControl, int?[]> Bounds = new Dictionary<IControl, int?[]>();

        public int?[] Get(IControl control)
        {
            if (!Bounds.TryGetValue(control, out var bounds))
                Bounds[control] = bounds = new int?[5];
            return bounds;
        }

        public int Bound(IControl control, AnchorBound bound)
        {
            var r = Resolve(control);
            return bound switch
            {
                AnchorBound.Left => r.Left,
                AnchorBound.Top => r.Top,
                AnchorBound.Right => r.Right,
                _ => r.Bottom,
            };
        }

        public GRect Resolve(IControl control)
        {
            var b = Get(control);
            var (width, height) = size(control);
            var x = b[Center] is int offset ? (Rect.Left + Rect.Right - width) / 2 + offset : Rect.Left;
            var (left, right) = Span(b[(int)AnchorBound.Left], b[(int)AnchorBound.Right], width, x);
            var (top, bottom) = Span(b[(int)AnchorBound.Top], b[(int)AnchorBound.Bottom], height, Rect.Top);
            return new GRect(left, top, right, bottom);
        }

        private static (int, int) Span(int? start, int? end, int length, int origin)
        {
            if (start.HasValue && end.HasValue) return (start.Value, end.Value);
            if (start.HasValue) return (start.Value, start.Value + length);
            if (end.HasValue) return (end.Value - length, end.Value);
            return (origin, origin + length);
        }
    }
}
