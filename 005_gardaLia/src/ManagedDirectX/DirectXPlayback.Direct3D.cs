namespace ManagedDirectX
{
    using System;
    using System.Runtime.InteropServices;

    public abstract partial class DirectXPlayback
    {
        private bool m_resourcesCreated;

        /// <summary>
        /// Creates the device on the window, the render target, the quad's vertex buffer and the
        /// pixel shader from the shader stream. The subclass's textures come with the first
        /// RenderSizeChange, as the subclass is not constructed yet here.
        /// </summary>
        private unsafe bool Initialize()
        {
            IDirect3DDevice9* device;
            IDirect3DSurface9* surface;
            IDirect3DVertexBuffer9* buffer;
            IDirect3DPixelShader9* shader;

            d3d = IDirect3D9.Direct3DCreate9(IDirect3D9.D3D_SDK_VERSION);
            if (d3d == null || d3d->CreateDevice(m_windowHandle, Width, Height, &device) < 0)
                return false;
            d3ddevice = device;
            if (d3ddevice->CreateRenderTarget(Width, Height, &surface) < 0)
                return false;
            d3dSurface = surface;
            // Four vertices of x, y, z, rhw, u, v.
            if (d3ddevice->CreateVertexBuffer(4 * 6 * sizeof(float), &buffer) < 0)
                return false;
            vertexBuffer = buffer;
            if (m_shaderStream != null)
            {
                int length = (int)m_shaderStream.Length;
                ShaderData = (uint*)Marshal.AllocHGlobal(length);
                m_shaderStream.Position = 0;
                m_shaderStream.ReadExactly(new Span<byte>(ShaderData, length));
                if (d3ddevice->CreatePixelShader(ShaderData, (uint)length, &shader) < 0)
                    return false;
                pixelShader = shader;
            }
            return true;
        }

        private unsafe void dispose()
        {
            TextureCleanup();
            if (pixelShader != null) pixelShader->Release();
            if (vertexBuffer != null) vertexBuffer->Release();
            if (d3dSurface != null) d3dSurface->Release();
            if (d3ddevice != null) d3ddevice->Release();
            if (d3d != null) d3d->Release();
            if (ShaderData != null) Marshal.FreeHGlobal((IntPtr)ShaderData);
            pixelShader = null;
            vertexBuffer = null;
            d3dSurface = null;
            d3ddevice = null;
            d3d = null;
            ShaderData = null;
        }

        /// <summary>
        /// Copies rows of one plane into a locked texture, each row widthBytes long.
        /// </summary>
        protected static unsafe bool CopyPlane(IDirect3DTexture9* texture, byte* source, int sourceStride, int widthBytes, int rows)
        {
            int pitch;
            void* bits;
            if (texture == null || source == null || texture->LockRect(&pitch, &bits) < 0)
                return false;
            widthBytes = Math.Min(widthBytes, pitch);
            rows = Math.Min(rows, (int)texture->Height);
            for (int row = 0; row < rows; row++)
                Buffer.MemoryCopy(source + row * sourceStride, (byte*)bits + row * pitch, pitch, widthBytes);
            texture->UnlockRect();
            return true;
        }

        /// <summary>
        /// Draws the quad with the given textures bound and the pixel shader converting to RGB.
        /// </summary>
        protected unsafe bool DrawTextures(IDirect3DTexture9* t0, IDirect3DTexture9* t1, IDirect3DTexture9* t2)
        {
            if (d3ddevice == null || t0 == null || d3ddevice->BeginScene() < 0)
                return false;
            d3ddevice->SetTexture(0, t0);
            d3ddevice->SetTexture(1, t1);
            d3ddevice->SetTexture(2, t2);
            return d3ddevice->EndScene() >= 0;
        }

        /// <summary>
        /// A new frame size needs a new render target; the old textures go and the subclass makes new ones.
        /// </summary>
        protected unsafe bool Resize(int width, int height)
        {
            IDirect3DSurface9* surface;
            if (width <= 0 || height <= 0)
                return false;
            if (width == Width && height == Height && m_resourcesCreated)
                return true;
            TextureCleanup();
            m_resourcesCreated = false;
            if (d3dSurface != null) d3dSurface->Release();
            d3dSurface = null;
            Width = (uint)width;
            Height = (uint)height;
            if (d3ddevice == null || d3ddevice->CreateRenderTarget(Width, Height, &surface) < 0)
                return false;
            d3dSurface = surface;
            return m_resourcesCreated = CreateResources();
        }
    }
}
