#region

using Timber_and_Stone.API.Event;

#endregion

namespace Timber_and_Stone.API.Event
{
    /// <summary>
    /// Priority for handlers
    /// </summary>
    public enum Priority
    {
        /// <summary>
        /// Values ascend from Lowest to Monitor; code comparing or sorting priorities relies on
        /// this numeric order, so keep the values when adding members.
        /// </summary>
        Lowest = 0,
        Low = 1,
        Normal = 2,
        High = 3,
        Highest = 4,
        /// <summary>
        /// Monitor is the highest value, so any code ordering by value places it after Highest.
        /// </summary>
        Monitor = 5
    }

    /// <summary>
    /// "Results" that can be set for an Event. Essentially it determines if the Event is cancelled or not.
    /// </summary>
    public enum Result
    {
        /// <summary>
        /// This is the default state for Result. It means that the event hasn't been marked as "Allow" or "Deny"
        /// </summary>
        Default = 0,

        /// <summary>
        /// The allow state indicates that the Event's action is allowed.
        /// </summary>
        Allow = 1,

        /// <summary>
        /// The deny state indicates that the Event's action is denied. Thus it cancels the Event.
        /// </summary>
        Deny = 2
    }
}
