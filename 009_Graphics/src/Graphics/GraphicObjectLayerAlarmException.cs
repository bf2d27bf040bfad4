/*
 * Declares an exception type that can be thrown with or without a text message.
 */
using System;

namespace Graphics
{
    public class GraphicObjectLayerAlarmException : Exception
    {
        public GraphicObjectLayerAlarmException()
        {

        }

        /// <summary>
        /// The message goes to the base Exception, which exposes it through Message.
        /// </summary>
        public GraphicObjectLayerAlarmException(string message) : base(message)
        {

        }
    }
}
