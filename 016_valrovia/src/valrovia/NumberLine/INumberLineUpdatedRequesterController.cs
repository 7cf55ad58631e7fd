/*
 * Registry contract for INumberLineUpdatedRequester objects. It has register and unregister calls,
 * plus TriggerUpdate to run the pending update requests.
 */
namespace VALROVIA.NumberLine
{
    public interface INumberLineUpdatedRequesterController
    {
        void RegisterNumberLineUpdatedRequester( INumberLineUpdatedRequester _numberLineUpdatedRequester );
        void UnRegisterNumberLineUpdatedRequester( INumberLineUpdatedRequester _numberLineUpdatedRequester );
        /// <summary>
        /// Update all request order
        /// </summary>
        void    TriggerUpdate();
    }
}
