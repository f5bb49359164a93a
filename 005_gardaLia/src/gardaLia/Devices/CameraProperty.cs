/*
 * Wraps the adjustable settings behind a camera's DirectShow control interfaces. CameraProperty
 * holds the shared logic: a subclass constructor stores its interface pointer and calls ReadRange.
 * After that, Value and Auto go through the abstract Get and Set. CameraControlProperty routes
 * these to IAMCameraControl and CameraVideoProperty routes them to IAMVideoProcAmp. The two enums
 * supply the property numbers, which are passed on as plain ints.
 */
namespace gardaLia.Devices
{
    /// <summary>
    /// DirectShow CameraControlProperty numbers (KSPROPERTY_CAMERACONTROL); saved camera settings
    /// carry them.
    /// </summary>
    public enum CameraControlType
    {
        /// <summary>
        /// Each value is cast straight to the property number sent to the device and stored in
        /// saved settings, so none may be renumbered.
        /// </summary>
        Pan = 0,
        Tilt = 1,
        Roll = 2,
        Zoom = 3,
        Exposure = 4,
        Iris = 5,
        Focus = 6,
        AutoExposurePriority = 19
    }

    /// <summary>
    /// DirectShow VideoProcAmpProperty numbers; saved camera settings carry them.
    /// </summary>
    public enum VideoQualityType
    {
        Brightness = 0,
        Contrast = 1,
        Hue = 2,
        Saturation = 3,
        Sharpness = 4,
        Gamma = 5,
        ColorEnable = 6,
        WhiteBalance = 7,
        BacklightCompensation = 8,
        Gain = 9
    }

    /// <summary>
    /// One adjustable camera setting. The range is read once; Value and Auto go to the device
    /// each time they are read or set.
    /// </summary>
    public abstract unsafe class CameraProperty
    {
        /// <summary>
        /// Flag bits in the form Get reports them and Set takes them: bit 0 means automatic and bit
        /// 1 means manual.
        /// </summary>
        private const int FlagsAuto = 1;
        private const int FlagsManual = 2;
        private bool m_supported;
        /// <summary>
        /// Capability bits from GetRange; only the auto bit is read, by CanAuto.
        /// </summary>
        private int m_caps;

        /// <summary>
        /// Reads the range; a property the device rejects stays unsupported.
        /// </summary>
        protected void ReadRange(int property)
        {
            int min, max, step, def, caps;
            // A negative HRESULT means failure. In that case Min, Max, Step, Default and m_caps
            // are not assigned, so a new object reads 0 for each and CanAuto is false.
            m_supported = GetRange(property, &min, &max, &step, &def, &caps) >= 0;
            if (m_supported)
            {
                Min = min; Max = max; Step = step; Default = def; m_caps = caps;
            }
            // Property is stored even when unsupported, but every device call below checks
            // m_supported first.
            Property = property;
        }

        protected int Property { get; private set; }
        public int Min { get; private set; }
        public int Max { get; private set; }
        public int Step { get; private set; }
        public int Default { get; private set; }
        public bool CanAuto { get { return (m_caps & FlagsAuto) != 0; } }

        protected abstract int GetRange(int property, int* min, int* max, int* step, int* def, int* caps);
        protected abstract int Get(int property, int* value, int* flags);
        protected abstract int Set(int property, int value, int flags);

        public bool IsSupported()
        {
            return m_supported;
        }

        public int Value
        {
            get
            {
                int value = 0, flags;
                // An unsupported property reads 0 without calling the device.
                if (m_supported) Get(Property, &value, &flags);
                return value;
            }
            set { SetValue(value); }
        }

        /// <summary>
        /// Sets a manual value, which turns automatic control off.
        /// </summary>
        public void SetValue(int value)
        {
            // Set always receives the manual flag, so assigning Value also takes a property out of
            // automatic mode. An unsupported property ignores the call.
            if (m_supported)
                Set(Property, value, FlagsManual);
        }

        public bool Auto
        {
            get
            {
                // flags starts at 0, so an unsupported property reads as not automatic.
                int value, flags = 0;
                if (m_supported) Get(Property, &value, &flags);
                return (flags & FlagsAuto) != 0;
            }
            set
            {
                // Turning auto off is always passed on; turning it on happens only when GetRange
                // reported the auto capability. The current Value is read from the device first
                // and sent back with the new flag, so the call carries the value the device last
                // reported.
                if (m_supported && (!value || CanAuto))
                    Set(Property, Value, value ? FlagsAuto : FlagsManual);
            }
        }
    }

    public unsafe class CameraControlProperty : CameraProperty
    {
        /// <summary>
        /// Nothing in this class releases this pointer, so the interface has to outlive the
        /// property.
        /// </summary>
        private readonly IAMCameraControl* m_control;

        public CameraControlProperty(IAMCameraControl* control, CameraControlType type)
        {
            m_control = control;
            PropertyType = type;
            // ReadRange runs after m_control is set because it calls GetRange through Control.
            ReadRange((int)type);
        }

        private IAMCameraControl* Control { get { return m_control; } }

        public CameraControlType PropertyType { get; private set; }

        protected override int GetRange(int property, int* min, int* max, int* step, int* def, int* caps) { return Control->GetRange(property, min, max, step, def, caps); }
        protected override int Get(int property, int* value, int* flags) { return Control->Get(property, value, flags); }
        protected override int Set(int property, int value, int flags) { return Control->Set(property, value, flags); }
    }

    public unsafe class CameraVideoProperty : CameraProperty
    {
        /// <summary>
        /// Uses the same pointer handling and construction order as CameraControlProperty, but
        /// against IAMVideoProcAmp.
        /// </summary>
        private readonly IAMVideoProcAmp* m_control;

        public CameraVideoProperty(IAMVideoProcAmp* control, VideoQualityType type)
        {
            m_control = control;
            PropertyType = type;
            ReadRange((int)type);
        }

        private IAMVideoProcAmp* Control { get { return m_control; } }

        public VideoQualityType PropertyType { get; private set; }

        protected override int GetRange(int property, int* min, int* max, int* step, int* def, int* caps) { return Control->GetRange(property, min, max, step, def, caps); }
        protected override int Get(int property, int* value, int* flags) { return Control->Get(property, value, flags); }
        protected override int Set(int property, int value, int flags) { return Control->Set(property, value, flags); }
    }
}
