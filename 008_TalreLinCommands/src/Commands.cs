/*
 * Defines a command abstraction whose Execute returns a UniTask and takes an optional cancellation
 * token and progress reporter. Two concrete commands implement it: one writes a message to the
 * Unity logger, and the other loads a scene asynchronously. Each plain command has a
 * ScriptableObject counterpart that builds the plain command from its serialized fields in
 * OnEnable and forwards Execute to it. This lets the same command be configured as an asset or
 * created directly in code.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace TalreLin.Commands
{
    public interface ICommand
    {
        UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = default);
    }

    public abstract class CommandScriptableObject : ScriptableObject, ICommand
    {
        public abstract UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = default);
    }
    
    public class DebugLogCommand : ICommand
    {
        private readonly string message;
        private readonly object context;
        private readonly LogType logType;

        public DebugLogCommand(string message, LogType logType = LogType.Log) : this(message, null, logType)
        {
        }

        /// <summary>
        /// The cast makes this call pick the object-typed constructor; without it, overload
        /// resolution would prefer this more specific Object-typed constructor again.
        /// </summary>
        public DebugLogCommand(string message, Object context = null, LogType logType = LogType.Log) : this(message, (object) context, logType)
        {
        }

        public DebugLogCommand(string message, object context = null, LogType logType = LogType.Log)
        {
            this.message = message;
            this.context = context;
            this.logType = logType;
        }

        /// <summary>
        /// Logs synchronously and returns an already completed task; the cancellation token and
        /// progress reporter are ignored.
        /// </summary>
        public UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = default)
        {
            // A null context selects the logger overload that takes no context argument.
            if (context != null)
            {
                Debug.unityLogger.Log(logType, message, context);
            }
            else
            {
                Debug.unityLogger.Log(logType, message);
            }

            return UniTask.CompletedTask;
        }
    }

    [CreateAssetMenu(menuName = "Ralvania/Commands/DebugLog", fileName = "DebugLogCommand")]
    public class DebugLogCommandScriptableObject : CommandScriptableObject
    {
        [SerializeField]
        private string message;
        [SerializeField]
        private Object context;
        [SerializeField]
        private LogType logType = LogType.Log;

        private DebugLogCommand command;

        /// <summary>
        /// The command is built from the serialized message, context and log type as they stand
        /// when the asset is enabled.
        /// </summary>
        private void OnEnable()
        {
            command = new DebugLogCommand(message, context, logType);
        }

        public override UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = default)
        {
            return command.Execute(cancellationToken, progress);
        }
    }

    public class LoadSceneCommand : ICommand
    {
        private readonly string scene;
        private readonly LoadSceneParameters parameters;

        public LoadSceneCommand(string scene, LoadSceneParameters parameters)
        {
            this.scene = scene;
            this.parameters = parameters;
        }

        public UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = default)
        {
            // The token and reporter are passed to ToUniTask, which reports the load operation's
            // progress to the given reporter.
            return SceneManager.LoadSceneAsync(scene, parameters).ToUniTask(cancellationToken: cancellationToken, progress: progress);
        }
    }

    [CreateAssetMenu(menuName = "Ralvania/Commands/LoadScene", fileName = "LoadSceneCommand")]
    public class LoadSceneCommandScriptableObject : CommandScriptableObject
    {
        [SerializeField]
        private string sceneName;
        [SerializeField]
        private LoadSceneParameters parameters;

        private LoadSceneCommand command;

        /// <summary>
        /// Scene name and parameters are copied into the command when the asset is enabled.
        /// </summary>
        private void OnEnable()
        {
            command = new LoadSceneCommand(sceneName, parameters);
        }

        public override UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = default)
        {
            return command.Execute(cancellationToken, progress);
        }
    }
}
