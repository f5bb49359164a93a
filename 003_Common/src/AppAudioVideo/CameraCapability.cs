/*
 * Holds one chosen capture mode: frame rate, height, aspect-adjusted width, aspect ratio and the
 * camera's native width.
 */
namespace Common.AppAudioVideo
{
	public class CameraCapability
	{
        public long FrameRate { get; internal set; }
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public AspectRatios AspectRatio { get; internal set; }
        public int NativeWidth { get; internal set; }
    }
}
