/*
 * Selects a fade mode: fade in, fade out or linear.
 */
namespace VALROVIA.MultWario.Tools
{
    public enum FadeModes
    {
        FadeIn, FadeOut, Linear
    }
}
