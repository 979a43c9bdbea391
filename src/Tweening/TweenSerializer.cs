/*
 * Converts tweens to and from JSON text. A FloatTween is written with class "Tween", its three
 * numbers, its setter type and its ease group and method names. A TweenGroup is written with class
 * "TweenChain" and a "children" array, filled recursively. Loading reads the class field, rebuilds
 * the ease delegate by reflection, creates the setter from its type name and points it at the
 * given target.
 */
using System;
using App;
using Collections;
using ni.serialization;

namespace Tweening
{
    public static class TweenSerializer
    {

        public static ITweener LoadTween(string name, object objTarget, bool isFullSet = false)
        {
            return loadFromSerializer(JsonSerializer.createFromTextFile((string)null, name, true), objTarget, isFullSet);
        }

        public static void SaveTween(ITweener tween, string name)
        {
            var serializer = new JsonSerializer();
            serialize(serializer, tween);
            // The path is fixed under Assets/Resources/Tweens, relative to the working directory,
            // with .txt appended to name.
            var file = new TextFile("Assets/Resources/Tweens/" + name + ".txt");
            file.WriteAll(serializer.serialize());
        }

        static ITweener loadFromSerializer(JsonSerializer serializer, object objTarget, bool isFullSet)
        {
            // A missing or unrecognised class field leads to null rather than an exception.
            var className = serializer.getString("class", "");
            switch (className)
            {
                case "Tween":
                    return loadTween(serializer, objTarget, isFullSet);
                case "TweenChain":
                    return loadTweenChain(serializer, objTarget, isFullSet);

            }
            return null;
        }

        static FloatTween loadTween(JsonSerializer serializer, object objTarget, bool isFullSet)
        {
            var duration = serializer.getFloat("duration", 0.0f);
            var startValue = serializer.getFloat("startValue", 0);
            var finishValue = serializer.getFloat("finishValue", 0);
			
            var tweenEaseTypeName = serializer.getString("tweenEaseType", "");
            // The ease group is matched by short type name among the registered ease types; its
            // method is then looked up by name.
            var easeType = EaseRegistry.easeTypelist.Find(type => type.Name.Equals(tweenEaseTypeName));
		
            // GetMethod looks up by name only, and CreateDelegate binds the static method found as
            // an InterpolateFunction.
            var tweenFunction =
                (InterpolateFunction)Delegate.CreateDelegate(typeof(InterpolateFunction),
                    easeType.GetMethod(serializer.getString("tweenEaseFunction", "")));

            // Type.GetType resolves the full type name written by TweenSetter.serialize, and the
            // setter needs a parameterless constructor. It is targeted at objTarget before
            // unSerialize reads any extra fields it saved.
            var valueSetter = (TweenSetter) Activator.CreateInstance(Type.GetType(serializer.getString("tweenSetterType", "")));
            valueSetter.SetTarget(objTarget);
            valueSetter.unSerialize(serializer);
            // isFullSet comes from the caller, not from the file, and the same value reaches every
            // tween in a loaded chain.
            return new FloatTween(duration, startValue, finishValue, tweenFunction, new ObjectHandler(valueSetter.ApplyTarget), isFullSet);
        }

        static TweenGroup loadTweenChain(JsonSerializer serializer, object objTarget, bool isFullSet)
        {
            var tweenChain = new TweenGroup(false);
            var tweenArray = serializer.getArray("children");
            // A chain saved with no children has no "children" key, so this check lets it load as
            // an empty group.
            if (tweenArray != null)
            {
                for (var i = 0; i < tweenArray.size(); i++)
                {
                    var item = tweenArray.getItem(i);

                    // Recursion supports chains nested in chains, and every child shares the same
                    // target.
                    tweenChain.add(loadFromSerializer(item, objTarget, isFullSet));
                }
            }
            return tweenChain;
        }

        static void serialize(JsonSerializer serializer, ITweener tween)
        {
            if (tween is FloatTween)
            {
                serializer.add("class", "Tween");
                serialize(serializer, tween as FloatTween);
            }
            else if (tween is TweenGroup)
            {
                serializer.add("class", "TweenChain");
                serialize(serializer, tween as TweenGroup);
            }
        }

        static void serialize(JsonSerializer serializer, FloatTween tween)
        {
            serializer.add("duration", tween.duration());
            serializer.add("startValue", tween.startValue());
            serializer.add("finishValue", tween.finishValue());
            ((TweenSetter)tween.valueSetter().Target).serialize(serializer);
            // ReflectedType.Name is the ease group class name that loadTween matches against
            // EaseRegistry.
            serializer.add("tweenEaseType", tween.easeFunction().Method.ReflectedType.Name);
            serializer.add("tweenEaseFunction", tween.easeFunction().Method.Name);
        }

        static void serialize(JsonSerializer serializer, TweenGroup chain)
        {

            var tweenList = chain.tweens();
            // An empty chain writes no "children" key; loadTweenChain accepts that.
            if (tweenList.Count > 0)
            {
                var array = serializer.addArray("children", null);
                foreach (var item in tweenList)
                {
                    serialize(array.addItem(), item);
                }
            }


        }
	
    }
}
