/*
 * Reads the WPF rendering tier and, once a machine snapshot has been saved, stores and logs any
 * change to it.
 */
using gardaLia.DataModels.Logging;
using System.Windows.Media;
using Common.Settings;

namespace gardaLia.Logic.Logging
{
    public class RenderTierLogic : JsonLogger
    {
        public static void LogRenderTierIfChanged()
        {
            // Nothing happens until a machine snapshot exists in settings.
            if (TordelorSettings.Settings.MachineData != null)
            {
                var currentTier = GetRenderTier();
                if (HasRenderTierChanged(currentTier))
                {
                    TordelorSettings.Settings.MachineData.RenderCapabilityTier = currentTier;
                    TordelorSettings.SaveSettings();
                    SerializeAndSend(new RenderTierChanged() { RenderCapabilityTier = currentTier });
                }
            }
        }

        private static bool HasRenderTierChanged(int currentRenderTier)
        {
            return TordelorSettings.Settings.MachineData.RenderCapabilityTier != currentRenderTier;
        }

        public static int GetRenderTier()
        {
            // RenderCapability.Tier keeps the tier in its high 16 bits, so the shift yields 0, 1
            // or 2.
            return RenderCapability.Tier >> 16;
        }
    }
}
