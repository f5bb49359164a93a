
/*
 * Calls Refresh in the constructor, so enumeration runs once on creation.
 */
namespace gardaLia.Devices
{
    public unsafe partial class MFSpeakerManager : SpeakerManager
    {
        public MFSpeakerManager()
        {
            this.Refresh();
        }
    }
}
