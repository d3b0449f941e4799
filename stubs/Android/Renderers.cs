// Stand-in for Xamarin.Forms' Android renderer plumbing: [assembly: ExportRenderer], ElementChangedEventArgs
// and LabelRenderer. No native view exists; a LabelRenderer only gives the text the text screen prints.
using System;
using System.Linq;

namespace Xamarin.Forms
{
    /// <summary>Registers a renderer for an element type; TextScreen.GetRendererType reads it. As in
    /// Xamarin.Forms, the first argument (named handler) is the element type, the second the renderer.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute(Type handler, Type target) : HandlerAttribute(handler, target)
    {
        public Type ElementType { get; } = handler;
        public Type RendererType { get; } = target;
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>As on Android: the element a renderer is switched from and to.</summary>
    public class ElementChangedEventArgs<TElement>(TElement oldElement, TElement newElement) : EventArgs where TElement : Element
    {
        public TElement OldElement { get; } = oldElement;
        public TElement NewElement { get; } = newElement;
    }

    /// <summary>Stand-in for Android's LabelRenderer: holds a Label and gives the text to draw.</summary>
    public class LabelRenderer(global::Android.Content.Context context)
    {
        protected global::Android.Content.Context Context { get; } = context;

        public Label Element { get; private set; }

        public void SetElement(Label label)
        {
            var old = Element;
            Element = label;
            OnElementChanged(new ElementChangedEventArgs<Label>(old, label));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Label> e) { }

        /// <summary>The label's Text, or its FormattedText's spans joined.</summary>
        public virtual string GetDisplayText() =>
            Element?.FormattedText != null ? string.Concat(Element.FormattedText.Spans.Select(s => s.Text)) : Element?.Text ?? "";
    }
}
