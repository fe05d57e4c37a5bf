using System;

namespace Evolution
{
    /// <summary>
    /// Represents an action which propgated from one sender through a channel.
    /// </summary>
    public class ActionData
    {
        /// <summary>
        /// Gets the Sender of the ActionData.
        /// </summary>
        /// <value>The Sender of the ActionData.</value>
        public object Sender
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Name of the ActionData.
        /// </summary>
        /// <value>The Name of the ActionData.</value>
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the ActionState of the ActionData.
        /// </summary>
        public ActionState State
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Tag of the ActionData which can be a specific different object which has to be invoked.
        /// </summary>
        public object Tag
        {
            get;
            private set;
        }

        /// <summary>
        /// This send-once guard makes each instance single-use.
        /// </summary>
        bool _HasBeenSent = false;

        /// <summary>
        /// Initializes a new instance of a ActionData object.
        /// </summary>
        /// <param name="sender">Sender of the ActionData.</param>
        /// <param name="name">Name of the ActionData.</param>
        /// <param name="state">State of the ActionData.</param>
        /// <param name="tag">Tag which allows to pass a specific object command.</param>
        public ActionData(object sender, string name, ActionState state, object tag = null)
        {
            Sender = sender;
            Name = name;
            State = state;
            Tag = tag;
        }

        /// <summary>
		/// Sends the action to a specified channel.
        /// </summary>
        /// <param name="channel">Channel where the action will be sent to.</param>
        /// <exception cref="System.InvalidOperationException">Thrown if the action has already been sent to any channel.</exception>
        public void Send(string channel = "DEFAULT")
        {
            if (_HasBeenSent)
                throw new InvalidOperationException("Cannot sent a ActionData twice");

            // The flag is set before listeners run, so a listener that resends this same instance
            // gets the exception.
            _HasBeenSent = true;
            // If nothing has ever touched this channel through the indexer, it does not exist and
            // the action is dropped silently.
            SfApplication.ActionChannels.Invoke(channel, this);
        }

        public override string ToString()
        {
            return string.Format("[Sender:{0} Name:{1} State:{2} Tag:{3}]", Sender, Name, State, Tag);
        }

        /// <summary>
        /// Builds a fresh instance each call, so it can be called repeatedly without hitting the
        /// send-once guard.
        /// </summary>
        public static void Broadcast(string channel, object sender, string name, ActionState state, object tag = null)
        {
            var d = new ActionData(sender, name, state, tag);
            d.Send(channel);
        }
    }
}
