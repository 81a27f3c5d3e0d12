// Stand-in for the eye tracker's gaze SDK (Tobii.TecSDK.Client), a device this machine doesn't
// have. It tracks no eyes: it keeps the interaction mode and each control's gaze settings as state.
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Tobii.TecSDK.Client
{
    public enum InteractionMode { Interactive, NotInteractive }

    public static class TecClient
    {
        public static InteractionMode InteractionMode { get; set; } = InteractionMode.Interactive;
    }
}

namespace Tobii.TecSDK.Client.Interaction.Forms
{
    public class InteractionRegion
    {
        public bool IsInteractive { get; set; }
        public bool IsInteractionRegion { get; set; } = true;
        public bool AlwaysInteractive { get; set; }
    }

    public static class ControlExtensions
    {
        private static readonly ConditionalWeakTable<Control, InteractionRegion> regionen = new ConditionalWeakTable<Control, InteractionRegion>();

        public static InteractionRegion GetInteractionRegion(this Control control)
        {
            return regionen.GetOrCreateValue(control);
        }

        public static void SetIsInteractive(this Control control, bool wert)
        {
            control.GetInteractionRegion().IsInteractive = wert;
        }

        public static void SetIsInteractionRegion(this Control control, bool wert)
        {
            control.GetInteractionRegion().IsInteractionRegion = wert;
        }
    }
}
