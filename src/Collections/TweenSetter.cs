/*
 * Base for objects that push a tweened value onto a target: SetTarget stores the target and
 * returns the setter itself for chaining, and serialize writes only the concrete type name.
 */
using ni.serialization;

namespace Collections
{
    public abstract class TweenSetter: ISerializable
    {
        protected object myTarget;
        
        public abstract void ApplyTarget(object param);

        public virtual void unSerialize(JsonSerializer serializer)
        {
            
        }
        
        public virtual void serialize(JsonSerializer serializer)
        {
            serializer.add("tweenSetterType", GetType().ToString());
        }

        public virtual TweenSetter SetTarget(object target)
        {
            myTarget = target;
            return this;
        }
    }
}
