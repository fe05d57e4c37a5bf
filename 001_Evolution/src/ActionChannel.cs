using System;
using System.Collections.Generic;

namespace Evolution
{
    /// <summary>
    /// Static class representing all available application broadcast channels. 
    /// Use those static channels to invoke some actions or register to those channels
    /// to listen for executed actions.
    /// </summary>
    public static class SfApplication
    {
        /// <summary>
        /// Represents one ActionChannel. Use it to broadcast actions or register to be
        /// notified when an ActionData has been sent through this channel.
        /// </summary>
        public sealed class ActionChannel
        {
            Action<ActionData> _Action;

            internal ActionChannel()
            {

            }

            /// <summary>
            /// The delegate is copied to a local because delegates are immutable. A listener that
            /// adds or removes handlers during the call does not change this dispatch.
            /// </summary>
            internal void Invoke(ActionData data)
            {
                var listeners = _Action;
                if (listeners != null)
                {
                    // Listeners run in subscription order. An exception from one stops the rest.
                    listeners(data);
                }
            }

            /// <summary>
            /// Adds the specified Action delegate to the channel to be invoked when an ActionData is invoked on this channel.
            /// </summary>
            /// <param name="action">The Action to Invoke.</param>
            public void Add(Action<ActionData> action)
            {
                _Action += action;
            }

            /// <summary>
            /// Removes the specified Action delegate from this invocation channel.
            /// </summary>
            /// <param name="action">The Action to be removed.</param>
            public void Remove(Action<ActionData> action)
            {
                _Action -= action;
            }

            /// <summary>
            /// These operators change this channel and return it. `channels["x"] += h` keeps the
            /// existing subscribers.
            /// </summary>
            public static ActionChannel operator +(ActionChannel channel, Action<ActionData> action)
            {
                channel._Action += action;
                return channel;
            }

            public static ActionChannel operator -(ActionChannel channel, Action<ActionData> action)
            {
                channel._Action -= action;
                return channel;
            }
        }

        /// <summary>
        /// Represents a collection of ActionChannels. Use the ActionChannelCollection to broadcast and add listeners to each channel.
        /// </summary>
        public class ActionChannelCollection
        {
            readonly Dictionary<string, ActionChannel> _Channels = new Dictionary<string, ActionChannel>();

            /// <summary>
            /// The indexer creates a channel on first access, so listeners can subscribe before
            /// anything is ever sent.
            /// </summary>
            public ActionChannel this[string channel]
            {
                get
                {
                    ActionChannel action;
                    if (!_Channels.TryGetValue(channel, out action))
                    {
                        _Channels.Add(channel, action = new ActionChannel());
                    }

                    return action;
                }
            }

            /// <summary>
            /// Unlike the indexer, sending never creates a channel.
            /// </summary>
            internal void Invoke(string channel, ActionData data)
            {
                ActionChannel action;
                if (_Channels.TryGetValue(channel, out action))
                {
                    action.Invoke(data);
                }
            }
        }

        /// <summary>
        /// Gets The action channels.
        /// </summary>
        public static ActionChannelCollection ActionChannels { get; private set; }

        static Action _levelLeft;

        /// <summary>
        /// Event reciever which fire when the level has been left.
        /// </summary>
        public static event Action LevelLeft
        {
            add { _levelLeft += value; }
            remove { _levelLeft -= value; }
        }

        static SfApplication()
        {
            ActionChannels = new ActionChannelCollection();
        }

        /// <summary>
        /// Shows only the two largest units. 90061 gives "01d 01h " with a trailing space, 3700
        /// gives "01h 01m", and 59 gives "59s".
        /// </summary>
        public static string GetTimeStringFromSeconds(int seconds)
        {
            var t = TimeSpan.FromSeconds(seconds);

            if (t.Days > 0)
                return string.Format("{0:D2}d {1:D2}h ", t.Days, t.Hours);
            if (t.Hours > 0)
                return string.Format("{0:D2}h {1:D2}m", t.Hours, t.Minutes);
            if (t.Minutes > 0)
                return string.Format("{0:D2}m {1:D2}s", t.Minutes, t.Seconds);

            return string.Format("{0:D2}s", t.Seconds);
        }
    }
}
