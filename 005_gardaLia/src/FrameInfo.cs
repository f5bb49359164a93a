/*
 * Describes one planar YUV frame as three plane pointers with per-plane strides and the frame
 * size. One constructor carves the three planes out of a single contiguous buffer, and the other
 * takes planes that are already separate.
 */
using System;

public class FrameInfo
{
    public unsafe byte* m_y;
    public unsafe byte* m_u;
    public unsafe byte* m_v;

    public int m_yStride;
    public int m_uStride;
    public int m_vStride;

    public int m_width;
    public int m_height;

    public unsafe FrameInfo(IntPtr buffer, int width, int height)
    {
        m_y = null;
        m_u = null;
        m_v = null;
        m_yStride = 0;
        m_uStride = 0;
        m_vStride = 0;
        m_width = 0;
        m_height = 0;

        byte* ptr = (byte*)buffer.ToPointer();

        m_y = ptr;
        // The U plane starts right after a full-resolution Y plane, e.g. a 640x480 frame puts U at
        // byte 307200.
        ptr += width * height;
        m_u = ptr;
        // This is evaluated left to right as ((width / 2) * height) / 2, so 640x480 gives 76800
        // bytes and V starts at byte 384000.
        ptr += width / 2 * height / 2;
        m_v = ptr;

        m_yStride = width;
        m_uStride = width / 2;
        m_vStride = width / 2;

        m_width = width;
        m_height = height;
    }

    public unsafe FrameInfo(byte* y, byte* u, byte* v, int yStride, int uStride, int vStride, int width, int height)
    {
        m_y = null;
        m_u = null;
        m_v = null;
        m_yStride = 0;
        m_uStride = 0;
        m_vStride = 0;
        m_width = 0;
        m_height = 0;

        m_y = y;
        m_u = u;
        m_v = v;

        m_yStride = yStride;
        m_uStride = uStride;
        m_vStride = vStride;

        m_width = width;
        m_height = height;
    }
}
