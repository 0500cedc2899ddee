// Test fakes for the few WPF members that the compiled 025 sources name; WPF does not run under
// Mono. They do nothing beyond holding values.
using System;

namespace System.Windows
{
    public enum TextWrapping { NoWrap, Wrap }

    public class Application
    {
        public static Application Current { get; } = new Application();
        public Threading.Dispatcher Dispatcher { get; } = new Threading.Dispatcher();
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        public void Invoke(Action action) => action();
    }
}

namespace System.Windows.Controls
{
    public class TextBlock
    {
        public string Text { get; set; }
        public TextWrapping TextWrapping { get; set; }
    }

    public class Button
    {
        public event EventHandler Click;
    }
}

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A, R, G, B;
        public static bool operator ==(Color a, Color b) => a.A == b.A && a.R == b.R && a.G == b.G && a.B == b.B;
        public static bool operator !=(Color a, Color b) => !(a == b);
        public override bool Equals(object obj) => obj is Color c && c == this;
        public override int GetHashCode() => (A << 24) | (R << 16) | (G << 8) | B;
    }

    public static class Colors
    {
        public static Color Black => new Color { A = 255 };
    }
}

namespace FirstFloor.ModernUI.Windows.Controls
{
    using System.Windows.Controls;

    public class ModernDialog
    {
        public object Content { get; set; }
        public Button[] Buttons { get; set; }
        public Button OkButton { get; } = new Button();
        public Button NoButton { get; } = new Button();
        public bool? DialogResult { get; set; }

        /// <summary>Counts the dialogs that would have been shown.</summary>
        public static int Shown;

        public bool? ShowDialog()
        {
            Shown++;
            return DialogResult;
        }
    }
}
