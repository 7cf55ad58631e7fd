/*
 * Unity-side helpers for synchronizers: a Synchronize overload that starts from the current State,
 * and colored Debug.Log messages labelled with the synchronizer's ToString.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Ralvania.Synchronization
{
    public static class SynchronizerExtensions
    {
        public static UniTask<SynchronizationState> Synchronize(this ISynchronizer synchronizer, CancellationToken cancellationToken = default)
        {
            return synchronizer.Synchronize(synchronizer.State, cancellationToken);
        }

        public static void DebugMessage(this ISynchronizer synchronizer, string method, string message)
        {
            DebugMessage(synchronizer, method, message, Color.white);
        }

        public static void DebugMessage(
            this ISynchronizer synchronizer,
            string method,
            string message,
            Color color = default)
        {
            // The color becomes an RRGGBBAA hex inside a rich-text color tag, so a Color left at
            // its default has alpha 0.
            Debug.Log($"<color=#{ColorUtility.ToHtmlStringRGBA(color)}>{synchronizer}.{method}: {message}</color>");
        }

        public static void DebugMessage(
            this ISynchronizer synchronizer,
            string requestToken,
            string method,
            string message,
            Color color = default)
        {
            // Same format with the request id in brackets at the front, for example "[3]
            // SynchronizerStub.Synchronize: Cancelled".
            Debug.Log($"<color=#{ColorUtility.ToHtmlStringRGBA(color)}>[{requestToken}] {synchronizer}.{method}: {message}</color>");
        }
    }
}
