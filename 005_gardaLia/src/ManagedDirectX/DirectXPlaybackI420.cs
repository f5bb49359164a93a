/*
 * Direct3D 9 playback variant for I420 frames that keeps separate Y, U and V textures. It clears
 * the texture pointers after the base constructor, including its Initialize call, has returned.
 */
using gardaLia.Devices;
using System;
using System.IO;
namespace ManagedDirectX
{
    public partial class DirectXPlaybackI420 : DirectXPlayback
    {
        protected unsafe IDirect3DTexture9* d3dTextureY;
        protected unsafe IDirect3DTexture9* d3dTextureU;
        protected unsafe IDirect3DTexture9* d3dTextureV;

        public unsafe DirectXPlaybackI420(IntPtr windowHandle, int width, int height, UnmanagedMemoryStream shaderStream) : base(windowHandle, width, height, shaderStream)
        {
            d3dTextureY = null;
            d3dTextureU = null;
            d3dTextureV = null;
        }

    }
}
