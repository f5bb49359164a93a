/*
 * Two animation choices: Spinning is 0 and Marching is 1.
 */
namespace gardaLia.Views.Enumerations
{
    public enum CircularProgressBarAnimationMethods
    {
        Spinning,
        Marching
    }
}
