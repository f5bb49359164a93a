/*
 * Abstract base that pairs a public Microphones list with an abstract Refresh for subclasses to
 * implement.
 */
using System.Collections.Generic;


namespace gardaLia.Devices
{
    public abstract unsafe class MicrophoneManager
    {
        public List<Microphone> Microphones;

        public abstract void Refresh();
    }
}
