using System;

namespace TalreLin.School.Utilities.Controller
{
    /// <summary>
    /// A tool that drives an IControllable (e.g. a pipe filling a hundred box) and releases it when
    /// done.
    /// </summary>
    public interface IController
    {
        event Action<IControllable, IController> onReleaseControllable;

        void ReleaseControllable(IControllable controllable);
    }

    /// <summary>
    /// Something a controller can lock; AttachController returns null when it is already locked.
    /// </summary>
    public interface IControllable
    {
        IControllerToken AttachController(IController controller);
    }

    public interface IControllerToken
    {
        IControllable Controllable { get; }
        IController Controller { get; }
        bool IsAlive { get; }
        event Action<ControllerToken> onControlReleased;
    }

    /// <summary>
    /// The lock of one controllable by one controller: alive until that controller releases that
    /// controllable (IController.ReleaseControllable), then it tells its listeners once.
    /// </summary>
    public class ControllerToken : IControllerToken
    {
        public IControllable Controllable { get; }
        public IController Controller { get; }
        public bool IsAlive { get; private set; } = true;
        public event Action<ControllerToken> onControlReleased;

        public ControllerToken(IControllable controllable, IController controller)
        {
            Controllable = controllable;
            Controller = controller;
            Controller.onReleaseControllable += OnReleaseControllable;
        }

        private void OnReleaseControllable(IControllable controllable, IController controller)
        {
            if (controllable == Controllable && controller == Controller)
                Release();
        }

        public void Release()
        {
            if (!IsAlive)
                return;
            IsAlive = false;
            Controller.onReleaseControllable -= OnReleaseControllable;
            onControlReleased?.Invoke(this);
        }
    }
}
