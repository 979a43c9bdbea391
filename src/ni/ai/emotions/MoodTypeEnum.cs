/*
 * Lists nine mood types, with Neutral first and therefore the default value.
 */
namespace ni.ai.emotions
{
public enum MoodTypeEnum
{
Neutral,
Exuberant,
Dependent,
Relaxed,
Docile,
Hostile,
Anxious,
Disdainful,
Bored
}
}
