// On-screen cheat feedback: Display replaces the message, Append adds a line; each message is also
// logged and stays listed in Messages for its duration (real time; 0 = default duration).
using System.Collections.Generic;
using UnityEngine;

namespace ELRENOR
{
    public static class CheatMessages
    {
        public const float DefaultDuration = 5f;

        private struct Message
        {
            public string text;
            public float endTime;
        }

        private static readonly List<Message> messages = new List<Message>();

        public static IEnumerable<string> Messages
        {
            get
            {
                messages.RemoveAll(m => m.endTime < Time.realtimeSinceStartup);
                foreach (Message message in messages)
                {
                    yield return message.text;
                }
            }
        }

        public static void Display(string text, float duration = 0f)
        {
            messages.Clear();
            Append(text, duration);
        }

        public static void Append(string text, float duration = 0f)
        {
            Debug.Log("[Cheat] " + text);
            messages.Add(new Message { text = text, endTime = Time.realtimeSinceStartup + (duration > 0f ? duration : DefaultDuration) });
        }
    }
}
