/*
 * Contract that exposes a client's current Session and a SessionChanged event for listeners.
 */
using System;

namespace STUtils 
{
    public interface ISTClient
    {
        Session Session { get; }
        event EventHandler SessionChanged;
    }
}
