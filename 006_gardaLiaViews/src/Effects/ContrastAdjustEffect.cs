using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace gardaLia.Views.Effects
{
    /// <summary>
    /// The window-wide contrast effect of the call window. Its compiled shader is not part of the
    /// sources, so it runs a pass-through pixel shader (the picture is drawn unchanged) written
    /// out as ps_2_0 tokens below; WPF refuses a ShaderEffect without a shader.
    /// </summary>
    public class ContrastAdjustEffect : ShaderEffect
    {
        private static readonly uint[] PassThroughShader =
        {
            0xFFFF0200,                          // ps_2_0
            0x0200001F, 0x80000000, 0xB0030000,  // dcl t0.xy
            0x0200001F, 0x90000000, 0xA00F0800,  // dcl_2d s0
            0x03000042, 0x800F0000, 0xB0E40000, 0xA0E40800, // texld r0, t0, s0
            0x02000001, 0x800F0800, 0x80E40000,  // mov oC0, r0
            0x0000FFFF                           // end
        };

        private static readonly PixelShader Shader = CreateShader();

        public static readonly DependencyProperty InputProperty =
            RegisterPixelShaderSamplerProperty("Input", typeof(ContrastAdjustEffect), 0);

        public ContrastAdjustEffect()
        {
            PixelShader = Shader;
            UpdateShaderValue(InputProperty);
        }

        public Brush Input
        {
            get { return (Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        private static PixelShader CreateShader()
        {
            var bytes = new byte[PassThroughShader.Length * sizeof(uint)];
            Buffer.BlockCopy(PassThroughShader, 0, bytes, 0, bytes.Length);
            var shader = new PixelShader();
            shader.SetStreamSource(new MemoryStream(bytes));
            shader.Freeze();
            return shader;
        }
    }
}
