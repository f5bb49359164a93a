/*
 * Builds the lists of camera-control and video-quality settings a device supports. It creates a
 * wrapper for every value of CameraControlType and VideoQualityType and keeps those whose
 * IsSupported returns true. Each list is filled only when its native interface pointer is
 * non-null; otherwise it stays empty. After both lists are filled, the constructor uses the Find
 * overloads to set auto exposure priority to 0 and switch focus to manual when the device offers
 * those settings. Find performs a linear search of the matching list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace gardaLia.Devices
{
    public partial class CameraController : IDisposable
    {
        /// <summary>
        /// Public and mutable: items that callers add or remove change what both Find overloads can
        /// return.
        /// </summary>
        public List<CameraControlProperty> CameraControlProperties;
        public List<CameraVideoProperty> VideoControlProperties;

        /// <summary>
        /// Stored as given; a null pointer just leaves CameraControlProperties empty.
        /// </summary>
        private unsafe IAMCameraControl* ControlProperties;
        private unsafe IAMVideoProcAmp* VideoQualityProperties;

        public unsafe CameraController(IAMCameraControl* controlProperties, IAMVideoProcAmp* videoQualityProperties)
        {
            CameraControlProperties = new List<CameraControlProperty>();
            VideoControlProperties = new List<CameraVideoProperty>();

            CameraProperty property4;
            CameraProperty property3;
            CameraVideoProperty property2;
            CameraControlProperty property = null;
            IEnumerator enumerator = null;
            IEnumerator enumerator2 = null;
            property2 = null;
            property3 = null;
            property4 = null;
            ControlProperties = controlProperties;
            if (ControlProperties != null)
            {
                // Enum.GetValues yields one entry per named constant, so two names sharing a value
                // would produce two wrappers of the same type.
                enumerator = Enum.GetValues(typeof(CameraControlType)).GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        CameraControlType type = (CameraControlType)enumerator.Current;
                        if (Enum.IsDefined(typeof(CameraControlType), type))
                        {
                            property = new CameraControlProperty(ControlProperties, type);
                            // Unsupported settings are dropped, so a type missing from the list
                            // means either the device lacks it or the interface pointer was null.
                            if (property.IsSupported())
                            {
                                CameraControlProperties.Add(property);
                            }
                        }
                    }
                }
                finally
                {
                    // Runs even if a wrapper constructor or IsSupported throws, and disposes the
                    // enumerator when it implements IDisposable.
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }

            VideoQualityProperties = videoQualityProperties;
            if (VideoQualityProperties != null)
            {
                enumerator2 = Enum.GetValues(typeof(VideoQualityType)).GetEnumerator();
                try
                {
                    while (enumerator2.MoveNext())
                    {
                        VideoQualityType current = (VideoQualityType)enumerator2.Current;
                        if (Enum.IsDefined(typeof(VideoQualityType), current))
                        {
                            property2 = new CameraVideoProperty(VideoQualityProperties, current);
                            if (property2.IsSupported())
                            {
                                VideoControlProperties.Add(property2);
                            }
                        }
                    }
                }
                finally
                {
                    IDisposable disposable2 = enumerator2 as IDisposable;
                    if (disposable2 != null)
                    {
                        disposable2.Dispose();
                    }
                }
            }

            // These adjustments must follow both loops, because Find only searches the lists that
            // were just filled. If a setting is absent, Find returns null and the step is skipped.
            property3 = Find(CameraControlType.AutoExposurePriority);
            if (property3 != null)
            {
                property3.SetValue(0);
            }
            property4 = Find(CameraControlType.Focus);
            if (property4 != null)
            {
                // Only the automatic mode is switched off; no focus value is written.
                property4.Auto = false;
            }
            GC.KeepAlive(this);
        }

        private void ___dispose()
        {
            dispose();
        }

        /// <summary>
        /// Returns the first entry in VideoControlProperties with the given type, typed as its
        /// CameraProperty base, or null when none matches or the list is empty.
        /// </summary>
        public CameraProperty Find(VideoQualityType propertyId)
        {
            CameraVideoProperty current = null;
            IEnumerator enumerator = null;

            try
            {
                enumerator = VideoControlProperties.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    current = (CameraVideoProperty)enumerator.Current;
                    if (current.PropertyType == propertyId)
                    {
                        GC.KeepAlive(this);
                        return current;
                    }
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            return null;
        }

        /// <summary>
        /// Same search over CameraControlProperties. With a null control interface the constructor
        /// leaves this list empty, so the result is null unless a caller has added entries.
        /// </summary>
        public CameraProperty Find(CameraControlType propertyId)
        {
            CameraControlProperty current = null;
            IEnumerator enumerator = null;
            try
            {
                enumerator = CameraControlProperties.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    current = (CameraControlProperty)enumerator.Current;
                    if (current.PropertyType == propertyId)
                    {
                        GC.KeepAlive(this);
                        return current;
                    }
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            return null;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches call dispose, so cleanup is the same with or without disposing.
            if (disposing)
            {
                ___dispose();
            }
            else
            {
                dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
