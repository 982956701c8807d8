// Stand-in for the UI Automation core of Windows (UIAutomationCore.dll), which can't be had here:
// it passes the events that the providers raise to the clients that listen.
using System;

namespace UIAutomationCore
{
    public static class UiaCore
    {
        public static event Action<object, int> AutomationEventRaised;

        public static event Action<object, int, object, object> AutomationPropertyChangedEventRaised;

        public static void UiaRaiseAutomationEvent(object provider, int eventId)
        {
            AutomationEventRaised?.Invoke(provider, eventId);
        }

        public static void UiaRaiseAutomationPropertyChangedEvent(object provider, int propertyId, object oldValue, object newValue)
        {
            AutomationPropertyChangedEventRaised?.Invoke(provider, propertyId, oldValue, newValue);
        }
    }
}
