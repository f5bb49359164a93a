/*
 * Direct3D 9 playback variant for NV12 frames, with one texture for the Y plane and one for the
 * interleaved UV plane. Both pointers are set to null after base construction.
 */
namespace ManagedDirectX
{
    using gardaLia.Devices;
    using System;
    using System.IO;

    public partial class DirectXPlaybackNV12 : DirectXPlayback
    {
        protected unsafe IDirect3DTexture9* d3dTextureY;
        protected unsafe IDirect3DTexture9* d3dTextureUV;

        public unsafe DirectXPlaybackNV12(IntPtr windowHandle, int width, int height, UnmanagedMemoryStream shaderStream) : base(windowHandle, width, height, shaderStream)
        {
            d3dTextureY = null;
            d3dTextureUV = null;
        }
    }
}
