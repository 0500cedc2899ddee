/*
 * Data holders: two classes pair display labels with enum values, and a configuration model
 * carries a list of file models plus a default configuration, whose setters skip assignment when
 * handed the same reference.
 */
using System.Collections.Generic;
using static UHPC_Plot.Enums;

namespace UHPC_Plot.Model
{
    public class VQ
    {
        public string label { get; set; }
        /// <summary>
        /// Qualified as Enums.VQ because the bare name VQ here resolves to this class, not the
        /// enum.
        /// </summary>
        public Enums.VQ val { get; set; }
        public VQ(string label, Enums.VQ val)
        {
            this.label = label;
            this.val = val;
        }
    }

    public class LoadConfigurationModel
    {
        public List<UHPCFileModel> UHPCFileModelList
        {
            get { return uhpcFileModelList; }
            set
            {
                // Reference comparison, so an equal but distinct list is still assigned.
                if (value == uhpcFileModelList)
                    return;

                uhpcFileModelList = value;
            }
        }

        /// <summary>
        /// Starts null, unlike the file list, until a value is set.
        /// </summary>
        DefaultConfigModel defaultConfigModel;
        public DefaultConfigModel DefaultConfigModel
        {
            get { return defaultConfigModel; }
            set
            {
                if (value == defaultConfigModel)
                    return;

                defaultConfigModel = value;
            }
        }

        /// <summary>
        /// Initialised empty so the getter never returns null before a set.
        /// </summary>
        List<UHPCFileModel> uhpcFileModelList = new List<UHPCFileModel>();
    }
    public class QcQd
    {
        public string label { get; set; }
        public Enums.QcQd val { get; set; }
        public QcQd(string label, Enums.QcQd val)
        {
            this.label = label;
            this.val = val;
        }
    }
}
