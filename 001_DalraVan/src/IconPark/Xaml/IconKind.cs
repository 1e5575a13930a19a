// IconPark's icon kinds and their outlines (path data on the 48x48 grid the Icon control scales).
using System.Collections.Generic;

namespace IconPark.Xaml
{
    public enum IconKind { None, Add, Minus, Close, Check, Left, Right }

    partial class IconDataFactory
    {
        static readonly Dictionary<IconKind, string> data = new Dictionary<IconKind, string>
        {
            [IconKind.Add] = "M24 8V40M8 24H40",
            [IconKind.Minus] = "M8 24H40",
            [IconKind.Close] = "M10 10L38 38M38 10L10 38",
            [IconKind.Check] = "M8 24L20 36L40 12",
            [IconKind.Left] = "M31 36L19 24L31 12",
            [IconKind.Right] = "M17 12L29 24L17 36",
        };

        /// <summary>The outline of a kind; null for None.</summary>
        public string get(IconKind kind) => data.TryGetValue(kind, out var d) ? d : null;
    }
}
