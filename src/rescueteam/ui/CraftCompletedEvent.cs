/*
 * Carries a finished craft to listeners: the result name, plus the parts as pairs whose first
 * value names each part.
 */
using System.Collections.Generic;
using ni.events;
using ni.utils.str;
using Collections;

namespace rescueteam.ui
{
    public class CraftCompletedEvent : AbstractEvent
    {
        public Str myResultName;
        public List<Pair<Str, int>> myPartNames;
        
        public CraftCompletedEvent(Str resultName, List<Pair<Str, int>> partNames)
        {
            myResultName = resultName;
            myPartNames = partNames;
        }
    }
}
