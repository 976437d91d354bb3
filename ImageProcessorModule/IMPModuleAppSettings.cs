/*
 * Configures the image processor module's settings. The constructor sorts the setting names into
 * crop, color, window-location and format groups and registers each group with AddConfigSettings.
 * ModuleId names the module, and ModuleSettings returns the generated Properties.Settings.Default
 * store. The four profile callback properties return delegates that raise matching static events,
 * so listeners subscribe once on the type rather than on an instance, and each raised event
 * carries this settings instance as sender.
 */
using Mars.Common;
using Mars.Common.Profiles;
using Mars.Common.Tools;
using System;

namespace ImageProcessorModule
{
    public class IMPModuleAppSettings : ModuleAppSettings
    {
    	#region Events

    	/// <summary>
    	/// Each event starts with an empty handler, so the callbacks below can raise it with no
    	/// null check even when nobody has subscribed.
    	/// </summary>
    	public static event EventHandler<EventArgs<string>> ProfileChanged = (s, e) => { };

    	public static event EventHandler<EventArgs<string>> ProfileUpdated = (s, e) => { };

    	public static event EventHandler ProfileSaving = (s, e) => { };

    	public static event EventHandler LatestProfileModified = (s, e) => { };

    	#endregion

        /// <summary>
        /// Returned by ModuleId and passed by IPMSettingsProvider to its base constructor, so both
        /// use the same module id.
        /// </summary>
        public const string IMPModuleId = "ImageProcessorModule";

        public IMPModuleAppSettings()
        {
        	// Each string matches a property name of Properties.Settings, and the four groups
        	// together hold all seventeen of those properties, each exactly once.
        	var colorCfg = new[] { "Brightness", "Contrast", "Gamma", "Sharpness"}; 
        	var cropCfg = new [] {"ApplyCropSettings", "WidthRatio", "HeightRatio", "ZoomV2", "VerticalOffsetV2", "HorizontalOffsetV2", "FrameEffect", "RoundedCornerRad", "RoundedCornerBackground"};
        	var formatCfg = new [] {"ResizingEnabled", "ResultSize", "EnlargeEnabled"};
        	var windowCfg = new [] { "ProcessingWindowLocation" };
        	
        
        	// Add configuration specific settings to CNFG
            AddConfigSettings(cropCfg, SettingsType.CropSettings);
            
            AddConfigSettings(colorCfg, SettingsType.ColorSettings);

            AddConfigSettings(windowCfg, SettingsType.WindowLocationSettings);
            AddConfigSettings(formatCfg, SettingsType.FormatSettings);

        }

        public override string ModuleId
        {
            get { return IMPModuleId; }
        }

        public override System.Configuration.ApplicationSettingsBase ModuleSettings
        {
            get
            {
                return Properties.Settings.Default;
            }
        }

    	public override Action<string> ProfileChangedCallback
    	{
    		// Each getter builds a new delegate; when invoked, it raises the static event with
    		// this instance as sender and the profile name in Data.
    		get { return name => ProfileChanged(this, new EventArgs<string> { Data = name }); }
    	}

    	public override Action<string> ProfileUpdatedCallback
    	{
    		get { return name => ProfileUpdated(this, new EventArgs<string> { Data = name }); }
    	}

    	public override Action ProfileSavingCallback
    	{
    		get { return () => ProfileSaving(this, EventArgs.Empty); }
    	}

    	public override Action LatestProfileModifiedCallback
    	{
    		get { return () => LatestProfileModified(this, EventArgs.Empty); }
    	}
    }
}
