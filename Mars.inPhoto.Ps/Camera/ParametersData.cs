/*
 * Holds the camera's reported parameter values by id, in a dictionary that Get and Set only touch
 * under a lock. Get falls back to the first entry of Choices when the camera has not reported a
 * value, and to an empty string for ids without choices, such as Zoom_id and RedEyeLamp_id; the
 * _Gui properties are thin reads through Get. Set, internal to this assembly, stores a value and
 * may raise PropertyChangedByCamera.
 */
using System;
using System.Collections.Generic;

namespace Mars.inPhoto.Ps.Camera
{
    /// <summary>
    /// The camera's parameters as it last reported them, and the values each one can take.
    /// </summary>
    public class ParametersData
    {
        public enum ParametersId
        {
            ISOSpeed_id,
            FocusingZone_id,
            ExpComp_id,
            FlashComp_id,
            Zoom_id,
            MeteringType_id,
            Resolution_id,
            ImageQuality_id,
            WhiteBalance_id,
            FlashMode_id,
            Av_id,
            Tv_id,
            RedEyeComp_id,
            RedEyeLamp_id,
            FlashPower_id
        }

        public enum BatteryLevel
        {
            Empty,
            Low,
            Half,
            Full
        }

        /// <summary>
        /// The values the settings window offers; the first is the camera's own default.
        /// </summary>
        public static readonly Dictionary<ParametersId, string[]> Choices = new Dictionary<ParametersId, string[]>
        {
            { ParametersId.ISOSpeed_id, new[] { "Auto", "80", "100", "200", "400", "800", "1600" } },
            { ParametersId.WhiteBalance_id, new[] { "Auto", "Daylight", "Cloudy", "Tungsten", "Fluorescent", "Flash" } },
            { ParametersId.MeteringType_id, new[] { "Evaluative", "Center-weighted", "Spot" } },
            { ParametersId.FlashMode_id, new[] { "Auto", "On", "Off" } },
            { ParametersId.FlashPower_id, new[] { "Minimum", "Medium", "Maximum" } },
            { ParametersId.FlashComp_id, new[] { "0", "-2", "-1", "-1/3", "+1/3", "+1", "+2" } },
            { ParametersId.RedEyeComp_id, new[] { "Off", "On" } },
            { ParametersId.Resolution_id, new[] { "Large", "Medium", "Small" } },
            { ParametersId.ImageQuality_id, new[] { "Superfine", "Fine", "Normal" } },
            { ParametersId.FocusingZone_id, new[] { "Center", "Face", "Auto" } },
            { ParametersId.Av_id, new[] { "Auto", "2.8", "4.0", "5.6", "8.0" } },
            { ParametersId.Tv_id, new[] { "Auto", "1/15", "1/30", "1/60", "1/125", "1/250", "1/500" } },
            { ParametersId.ExpComp_id, new[] { "0", "-2", "-1", "-1/3", "+1/3", "+1", "+2" } },
        };

        /// <summary>
        /// Only ids the camera has reported are present; missing ones are answered by Get's
        /// fallback.
        /// </summary>
        readonly Dictionary<ParametersId, string> values = new Dictionary<ParametersId, string>();

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check, even with no
        /// subscribers.
        /// </summary>
        public event EventHandler PropertyChangedByCamera = (s, e) => { };

        /// <summary>
        /// Set only from within this assembly; CameraSettingsForm uses it as the zoom slider's
        /// maximum.
        /// </summary>
        public int MaxZoom { get; internal set; }
        public bool IsManualExpositionSupported { get; internal set; }
        public BatteryLevel BatteryLevel_Gui { get; internal set; }

        public int Zoom_Gui
        {
            get
            {
                int zoom;
                // TryParse leaves zoom at 0 when it fails, so a missing zoom, which Get returns as
                // an empty string, reads as 0.
                int.TryParse(Get(ParametersId.Zoom_id), out zoom);
                return zoom;
            }
        }

        public string ISOSpeed_Gui { get { return Get(ParametersId.ISOSpeed_id); } }
        public string FocusingZone_Gui { get { return Get(ParametersId.FocusingZone_id); } }
        public string ExpComp_Gui { get { return Get(ParametersId.ExpComp_id); } }
        public string FlashComp_Gui { get { return Get(ParametersId.FlashComp_id); } }
        public string MeteringType_Gui { get { return Get(ParametersId.MeteringType_id); } }
        public string Resolution_Gui { get { return Get(ParametersId.Resolution_id); } }
        public string ImageQuality_Gui { get { return Get(ParametersId.ImageQuality_id); } }
        public string WhiteBalance_Gui { get { return Get(ParametersId.WhiteBalance_id); } }
        public string FlashMode_Gui { get { return Get(ParametersId.FlashMode_id); } }
        public string Av_Gui { get { return Get(ParametersId.Av_id); } }
        public string Tv_Gui { get { return Get(ParametersId.Tv_id); } }
        public string RedEyeCorr_Gui { get { return Get(ParametersId.RedEyeComp_id); } }
        public string FlashPower_Gui { get { return Get(ParametersId.FlashPower_id); } }

        public string Get(ParametersId id)
        {
            string value;
            // Locks the same object Set writes under, so a read never sees the dictionary
            // mid-update.
            lock (values)
            {
                if (values.TryGetValue(id, out value))
                    return value;
            }
            string[] choices;
            // Before any report, Get(ISOSpeed_id) returns "Auto" and Get(FlashComp_id) returns
            // "0".
            return Choices.TryGetValue(id, out choices) ? choices[0] : "";
        }

        internal void Set(ParametersId id, string value, bool notify)
        {
            lock (values)
                values[id] = value;
            // The lock covers only the assignment, so handlers run without holding it.
            if (notify)
                PropertyChangedByCamera(this, EventArgs.Empty);
        }
    }
}
