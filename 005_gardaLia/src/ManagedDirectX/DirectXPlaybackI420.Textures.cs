/*
 * Renders I420 frames as three 8-bit textures, one each for the Y, U and V planes, which the base
 * class's DrawTextures binds for its converting pixel shader. RenderSizeChange goes to the base
 * Resize, which calls TextureCleanup and then CreateResources after updating Width and Height.
 */
namespace ManagedDirectX
{
    public partial class DirectXPlaybackI420
    {
        public override unsafe bool Render()
        {
            // Returns false while the Y texture is null, for example before the first
            // RenderSizeChange.
            return DrawTextures(d3dTextureY, d3dTextureU, d3dTextureV);
        }

        public override unsafe void WriteToTexture(FrameInfo info)
        {
            // A 640×480 frame copies 640 bytes × 480 rows for Y and 320 × 240 for each of U and V.
            // Integer division turns an odd width like 641 into 320.
            CopyPlane(d3dTextureY, info.m_y, info.m_yStride, info.m_width, info.m_height);
            CopyPlane(d3dTextureU, info.m_u, info.m_uStride, info.m_width / 2, info.m_height / 2);
            CopyPlane(d3dTextureV, info.m_v, info.m_vStride, info.m_width / 2, info.m_height / 2);
        }

        public override bool RenderSizeChange(int width, int height)
        {
            return Resize(width, height);
        }

        /// <summary>
        /// Nulling after release means a repeated cleanup does not release twice.
        /// </summary>
        protected override unsafe void TextureCleanup()
        {
            if (d3dTextureY != null) d3dTextureY->Release();
            if (d3dTextureU != null) d3dTextureU->Release();
            if (d3dTextureV != null) d3dTextureV->Release();
            d3dTextureY = null;
            d3dTextureU = null;
            d3dTextureV = null;
        }

        /// <summary>
        /// One 8-bit texture per plane; U and V are half size both ways.
        /// </summary>
        protected override unsafe bool CreateResources()
        {
            // If a later texture fails, the ones already created stay assigned until the next
            // cleanup. Resize then leaves m_resourcesCreated false, so a later resize to the same
            // size retries.
            IDirect3DTexture9* y, u, v;
            if (d3ddevice->CreateTexture(Width, Height, 1, &y) < 0)
                return false;
            d3dTextureY = y;
            if (d3ddevice->CreateTexture(Width / 2, Height / 2, 1, &u) < 0)
                return false;
            d3dTextureU = u;
            if (d3ddevice->CreateTexture(Width / 2, Height / 2, 1, &v) < 0)
                return false;
            d3dTextureV = v;
            return true;
        }
    }
}
