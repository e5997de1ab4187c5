// Stand-in for WPF's PresentationCore.dll, which Mono lacks: only the colour a conductor of
// LorroRio's mechanical calculation is drawn in (Color, Colors.DarkBlue, Colors.Red), so that
// ConductorMechViewModel and CalculationViewModel load and their lines can be calculated under Mono.
// Input, routed events and UI elements are not here: WPF windows still do not run under Mono.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows.Media
{
    public struct Color
    {
        private readonly uint argb;

        internal Color(uint argb)
        {
            this.argb = argb;
        }
    }

    public sealed class Colors
    {
        public static Color DarkBlue
        {
            get { return new Color(0xFF00008B); }
        }

        public static Color Red
        {
            get { return new Color(0xFFFF0000); }
        }
    }
}
