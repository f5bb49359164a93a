namespace ManagedDirectX
{
    public partial class DirectXPlaybackNV12
    {
        public override unsafe bool Render()
        {
            return DrawTextures(d3dTextureY, d3dTextureUV, null);
        }

        /// <summary>
        /// The UV plane starts at m_u, with U and V bytes interleaved, so a row is as many bytes as the Y row.
        /// </summary>
        public override unsafe void WriteToTexture(FrameInfo info)
        {
            CopyPlane(d3dTextureY, info.m_y, info.m_yStride, info.m_width, info.m_height);
            CopyPlane(d3dTextureUV, info.m_u, info.m_yStride, info.m_width, info.m_height / 2);
        }

        public override bool RenderSizeChange(int width, int height)
        {
            return Resize(width, height);
        }

        protected override unsafe void TextureCleanup()
        {
            if (d3dTextureY != null) d3dTextureY->Release();
            if (d3dTextureUV != null) d3dTextureUV->Release();
            d3dTextureY = null;
            d3dTextureUV = null;
        }

        /// <summary>
        /// An 8-bit Y texture and a half-size two-channel UV texture.
        /// </summary>
        protected override unsafe bool CreateResources()
        {
            IDirect3DTexture9* y, uv;
            if (d3ddevice->CreateTexture(Width, Height, 1, &y) < 0)
                return false;
            d3dTextureY = y;
            if (d3ddevice->CreateTexture(Width / 2, Height / 2, 2, &uv) < 0)
                return false;
            d3dTextureUV = uv;
            return true;
        }
    }
}
