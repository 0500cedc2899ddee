// Common: a class that nothing uses: PersonalizationClass moved verbatim from Common.cs. No file in
// 015/023 (nor XAML) creates it, and the Customization store it writes (FullFeatureKey/WhiteLabelGUID) is declared in no part; it is a
// licence/feature-key entry, so none is written. Kept out of the build (exclude.txt); the README names it.
using System;

namespace ElvaRo.WPF.Charting
{
    public class PersonalizationClass
    {
        /// <summary>
        /// Creates a new PersonalizationClass which carries information regarding customization
        /// </summary>
        /// <param name="FullFeatureKey">Name the full feature activation key here. This allows you to use full features in non-licensed version</param>
        /// <param name="WhiteLabelGUID">White label GUID. This allows you to remove all traces of "LightningChart" from the product.</param>
        public PersonalizationClass(string FullFeatureKey, string WhiteLabelGUID)
        {
            // Null and empty keys are skipped, so an instance created with empty arguments leaves
            // any previously set key in place.
            if ((FullFeatureKey != null) && (FullFeatureKey != ""))
                ElvaRo.WPF.Charting.Customization.FullFeatureKey.Set(FullFeatureKey);

            // As above, only a non-empty GUID replaces the stored one.
            if ((WhiteLabelGUID != null) && (WhiteLabelGUID != ""))
                ElvaRo.WPF.Charting.Customization.WhiteLabelGUID.Set(WhiteLabelGUID);
        }

        /// <summary>
        /// Clears both values by setting them to empty strings, affecting every chart that reads
        /// them, not only those tied to this instance.
        /// </summary>
        public void Remove()
        {
            ElvaRo.WPF.Charting.Customization.FullFeatureKey.Set("");
            ElvaRo.WPF.Charting.Customization.WhiteLabelGUID.Set("");
        }
    }
}
