// Stand-in for ScriptHookVDotNet v3's GTA.UI.Notification: the message is printed and kept for the host.
using System;

namespace GTA.UI
{
    public static class Notification
    {
        public static void Show(string message)
        {
            Console.WriteLine("Notification: " + message);
            Host.Notifications.Add(message);
        }
    }
}
