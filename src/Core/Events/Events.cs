/*
 * General and UI events, each raised by a static sender that does nothing when no listener is
 * attached.
 */
using System;
namespace Core.Events
{
    public static class GeneralEvents
    {
        public static event Action SystemBackPressed;
        public static void SendSystemBackPressedEvent() => SystemBackPressed?.Invoke();
    }

    public static class UIEvents
    {
        public static event Action ItemEquipped;
        public static void SendItemEquippedEvent() => ItemEquipped?.Invoke();
    }
}
