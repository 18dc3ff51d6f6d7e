/*
 * Event data that carries the Type of the service the event concerns.
 */
using System;

namespace Branonia.Framework.Rendering
{
    public class ServiceEventArgs : EventArgs
    {
        public Type ServiceType { get; private set; }

        public ServiceEventArgs(Type type)
        {
            ServiceType = type;
        }
    }
}
