using System;

namespace Norvelia.Core.Client
{
    /// <summary>
    /// Base of every data container the SDK versions (Data.Load, Data.Update, Data.Utils.UpdateMetadata):
    /// Version is compared with the cloud copy's version to decide whether to download it.
    /// Inside the Norvelia.Core.Client namespaces the bare name Object means this class.
    /// </summary>
    [Serializable]
    public class Object
    {
        public int Version { get; set; }
    }
}
