// Stand-in for the outside library Microsoft.Windows.SystemQueries, which no package registry
// serves: a plain data class holding one display's DirectX figures, with the members that
// MachineDataLogic compares and a parameterless constructor for the serializers.
namespace Microsoft.Windows.SystemQueries
{
    public class MonitorInformation
    {
        public string Format { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public int RefreshRate { get; set; }
        public int MaxPrimitiveCount { get; set; }
        public string PixelShaderVersion { get; set; }
        public string VertexShaderVersion { get; set; }
        public bool SoftwareVertexProcessing { get; set; }
        public int TextureMaxHeight { get; set; }
        public int TextureMaxWidth { get; set; }
    }
}
