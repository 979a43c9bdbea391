namespace Tweening
{
    /// <summary>
    ///     Waits for its duration, then hands its target to onComplete: a pause, or a timed step,
    ///     in a tween group. It sets no value, so an interpolate function has nothing to shape.
    /// </summary>
    public class DelayTween : FloatTween
    {
        private readonly object myTarget;
        private readonly ObjectHandler myOnComplete;

        public DelayTween(float duration, object target = null, InterpolateFunction interpolate = null, ObjectHandler onComplete = null, bool isGameplay = false)
            : base(duration, 0f, 1f, interpolate, null, isGameplay)
        {
            myTarget = target;
            myOnComplete = onComplete;
        }

        public override void update(bool suppressCompletedDelegate = false)
        {
            bool wasRunning = IsRunning();
            base.update(suppressCompletedDelegate);
            if (wasRunning && IsCompleted() && myOnComplete != null)
            {
                myOnComplete(myTarget);
            }
        }
    }
}
