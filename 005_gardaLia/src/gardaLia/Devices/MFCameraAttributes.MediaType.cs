/*
 * Builds a capture mode from a Media Foundation media type. It later frees what it holds: the
 * media type reference and the DirectShow copy of that type.
 */
namespace gardaLia.Devices
{
    public partial class MFCameraAttributes
    {
        /// <summary>
        /// Takes over the media type; the DirectShow form is made from it here and both are
        /// released in dispose().
        /// </summary>
        public unsafe MFCameraAttributes(IMFMediaType* mediaType)
        {
            uint width, height, numerator, denominator;
            _AMMediaType* representation;
            m_mediaType = mediaType;
            mediaType->GetFrameSize(&width, &height);
            mediaType->GetFrameRate(&numerator, &denominator);
            Width = (int)width;
            Height = (int)height;
            // The frame rate is a ratio, and integer division drops the fraction: 30000/1001 gives
            // 29. A zero denominator gives 0 instead of throwing DivideByZeroException.
            FrameRate = denominator == 0 ? 0 : numerator / denominator;
            VideoFormat = mediaType->GetSubtype();
            if (mediaType->GetRepresentation(&representation) >= 0)
                m_pDShowRepresentation = representation;
        }

        private unsafe void dispose()
        {
            // The DirectShow form is freed with CoTaskMemFree, not released the way the media type
            // is.
            if (m_pDShowRepresentation != null)
                Module1.CoTaskMemFree(m_pDShowRepresentation);
            m_pDShowRepresentation = null;
            if (m_mediaType != null)
                m_mediaType->Release();
            m_mediaType = null;
        }
    }
}
