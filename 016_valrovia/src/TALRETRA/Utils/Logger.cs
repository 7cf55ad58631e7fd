using UnityEngine;
using System.Collections.Generic;
using System.Linq;



namespace TALRETRA.Utils
{
    /// <summary>
    /// Keeps a message history for each named channel. A channel's on/off flag controls only
    /// whether its messages reach the Unity console.
    /// </summary>
    public static class Logger 
    {
        /// <summary>
        /// This is a global switch that overrides every channel flag. History is still recorded
        /// when it is off.
        /// </summary>
        public static bool m_IsActivated = true;

        /// <summary>
		/// Log the specified message in _channel.
		/// </summary>
		/// <param name="_message">Message.</param>
		/// <param name="_channel">Channel.</param>
        public static void Log(string _message, string _channel = "main")
        {
            //add new channel if it doesn't exist.
            if (!m_DChannels.ContainsKey(_channel))
                AddChannel(_channel);
            //add to history
            m_DLogChannels[_channel].Add(_message);
            //log depending if active
            if(m_IsActivated && m_DChannels[_channel])
                Debug.Log(_message);
        }

        /// <summary>
		/// Adds the _channel if doesn't exist.
		/// </summary>
		/// <param name="_channel">Channel.</param>
        /// <param name="_isActive">If set to <c>true</c> _is active.</param>
        public static void AddChannel(string _channel, bool _isActive = true)
        {
            //add channel if doesn't exist
            if (!m_DChannels.ContainsKey(_channel))
            {
                //active or not
                m_DChannels.Add(_channel, _isActive);
                //history
                m_DLogChannels.Add(_channel, new List<string>());
            }
        }


        /// <summary>
		/// Enable the _channel.
		/// </summary>
		/// <param name="_channel">Channel.</param>
        public static void ActiveChannel(string _channel, bool _isActive)
        {
            // An unknown channel is created with the requested state instead of being ignored.
            if (m_DChannels.ContainsKey(_channel))
            {
                m_DChannels[_channel] = _isActive;
            }
            else
                AddChannel(_channel, _isActive);
        }

        /// <summary>
        /// Gets the history.
        /// </summary>
        /// <returns>The history.</returns>
        /// <param name="_channel">Channel.</param>
        public static string GetHistory(string _channel)
        {
            string rslt = "";
            // Aggregate throws on an empty sequence, so an unknown or empty channel returns "".
            if (m_DChannels.ContainsKey(_channel) && m_DLogChannels[_channel].Count > 0)
            {
                // Messages are joined oldest first with newlines, e.g. ["a","b"] gives "a\nb".
                rslt = m_DLogChannels[_channel].Aggregate((i, j) => i + "\n" + j);
            }
            return rslt;
        }

        private static Dictionary<string, bool> m_DChannels = new Dictionary<string, bool>();
        private static Dictionary<string, List<string>> m_DLogChannels = new Dictionary<string, List<string>>();

        
    }
}
