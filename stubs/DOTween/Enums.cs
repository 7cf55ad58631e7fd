// Stand-in for DOTween (DG.Tweening): the enums and callback delegates.
// Written for this project from its callers; only the members they use.
namespace DG.Tweening
{
    /// <summary>Easing curves; numbered from 1 like the real library's Linear.</summary>
    public enum Ease
    {
        Linear = 1,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce,
    }

    public enum LoopType { Restart, Yoyo }

    /// <summary>Fast takes the shortest way to the end angles; FastBeyond360 turns the full distance given.</summary>
    public enum RotateMode { Fast, FastBeyond360 }

    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
}
