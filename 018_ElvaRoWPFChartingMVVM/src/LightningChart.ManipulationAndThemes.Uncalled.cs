// (also moved here verbatim, uncalled, on names declared nowhere: RunDeferredUpdate)
// Out of the build: an uncalled first-commit member of LightningChart.ManipulationAndThemes.cs, kept verbatim. RendererChoice is used by
// nothing in 017/018 and is written on LightningChart.dcndx (amyfy/amyfz), declared in no part.
using System;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        private struct RendererChoice
        {
            public LightningChart.dcndx DeviceFamily;
            public bool UseHardware;

            /// <summary>
            /// The amyfz family reports 9 and amyfy reports FeatureNumberViewPie3D. Any other
            /// family throws.
            /// </summary>
            public int DirectXVersion
            {
                get
                {
                    if (DeviceFamily == LightningChart.dcndx.amyfz)
                    {
                        return 9;
                    }
                    if (DeviceFamily == LightningChart.dcndx.amyfy)
                    {
                        return FeatureNumberViewPie3D;
                    }
                    throw new NotImplementedException(global::tastd.anfys(13742));
                }
            }

            /// <summary>
            /// Maps the device family and the hardware flag to a renderer device type. Any other
            /// family throws.
            /// </summary>
            public RendererDeviceType GetDeviceType()
            {
                switch (DeviceFamily)
                {
                    case LightningChart.dcndx.amyfz:
                        return UseHardware ? RendererDeviceType.HardwareOnlyD9 : RendererDeviceType.SoftwareOnlyD9;
                    case LightningChart.dcndx.amyfy:
                        return UseHardware ? RendererDeviceType.HardwareOnlyD11 : RendererDeviceType.SoftwareOnlyD11;
                    default:
                        throw new NotImplementedException(global::tastd.anfys(13818));
                }
            }
        }

        private void RunDeferredUpdate()
        {
            amxke();
        }
}
}
