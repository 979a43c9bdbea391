/*
 * Carries the name of a found criminal tag to listeners; only the name is stored.
 */
using ni.events;
using ni.utils.str;

namespace rescueteam.ui
{
    public class CriminalTagsFoundEvent : AbstractEvent
    {
        public Str myCriminalTagsName;
        
        public CriminalTagsFoundEvent(Str criminalTagsName, bool isPlant)
        {
            myCriminalTagsName = criminalTagsName;
        }
    }
}
