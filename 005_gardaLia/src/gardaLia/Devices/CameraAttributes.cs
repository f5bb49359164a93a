namespace gardaLia.Devices
{
    /// <summary>
    /// One capture mode a camera offers: frame size, frame rate and the format it delivers.
    /// </summary>
    public class CameraAttributes
    {
        public int Width { get; protected set; }
        public int Height { get; protected set; }
        public long FrameRate { get; protected set; }
        public VideoFormat VideoFormat { get; protected set; }

        /// <summary>
        /// The DirectShow form of the mode; a mode known only to Media Foundation has none.
        /// </summary>
        public virtual unsafe _AMMediaType* GetMediaType()
        {
            return null;
        }

        public override string ToString()
        {
            return $"{Width} x {Height} {FrameRate} fps {VideoFormat}";
        }
    }
}
