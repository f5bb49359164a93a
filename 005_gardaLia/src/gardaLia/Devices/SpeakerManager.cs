/*
 * Abstract base that pairs a public Speakers list with an abstract Refresh for subclasses to
 * implement.
 */
using System.Collections.Generic;

namespace gardaLia.Devices
{
    public abstract unsafe class SpeakerManager
    {
        public List<Speaker> Speakers;

        public abstract void Refresh();
    }
}
