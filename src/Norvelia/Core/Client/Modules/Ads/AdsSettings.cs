using UnityEngine;

namespace Norvelia.Core.Client.Modules.Ads
{
    /// <summary>
    /// Ads settings asset, loaded from Resources "Settings/Ads".
    /// </summary>
    public class AdsSettings : ScriptableObject
    {
        /// <summary>Seconds an ad may take to become ready.</summary>
        public float LoadTimeOut = 5;
    }
}
