/*
 * Span indicator kinds, and a margin indicator variant that adds a span kind and the foreground
 * and background colors used to draw the span.
 */
using System.Drawing;
using NorleNo.Common.Base;

namespace NorleNo.Framework.DocumentManager {
    public enum CySpanIndicatorType {
        Breakpoint,
        StackFramElement,
        CurrentStackFrame,
        CurrentLine,
        ColorModifier,
        Error,
    }

    public interface ICySpanIndicator : ICyMarginIndicator {
        CySpanIndicatorType Type { get; }
        Color ForeGround { get; }
        Color BackGround { get; }
    }
}
