#region Statements

using UnityEngine;

#endregion

namespace LibNoise.Unity
{
    /// <summary>
    /// Noise quality.
    /// </summary>
    public enum QualityMode
    {
        /// <summary>
        /// The low.
        /// </summary>
        Low = 0,
        /// <summary>
        /// The medium.
        /// </summary>
        Medium = 1,
        /// <summary>
        /// The high.
        /// </summary>
        High = 2,
    }
}
