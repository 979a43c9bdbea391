using ni.serialization;
using ni.utils.str;

namespace ni.game.briefings
{
    /// <summary>One frame of a dialog: the background, the characters left and right, and what one of them says.</summary>
    public class DialogFrame
    {
        public readonly Str myBackgroundRes;
        public readonly Str myLeftRes;
        public readonly Str myRightRes;
        public readonly string myLeftText;
        public readonly string myRightText;
        /// <summary>How long the frame shows before the next comes by itself, in milliseconds (0: until clicked).</summary>
        public readonly int myTime;

        public DialogFrame(JsonSerializer serializer)
        {
            myBackgroundRes = serializer.getStr("background", Str.Empty);
            myLeftRes = serializer.getStr("left", Str.Empty);
            myRightRes = serializer.getStr("right", Str.Empty);
            myLeftText = serializer.getString("leftText");
            myRightText = serializer.getString("rightText");
            myTime = serializer.getInt("time");
        }
    }
}
