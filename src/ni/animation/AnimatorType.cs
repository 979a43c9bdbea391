/*
 * Names three animator kinds, mesh, spline and spine, valued 0 to 2.
 */
namespace ni.animation
{
public enum AnimatorType
{
meshAnimator,
splineAnimator,
spineAnimator
}
}
