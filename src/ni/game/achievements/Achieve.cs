/*
 * One achievement definition read from JSON: an id, an optional level restriction, localisation
 * keys, an icon and a Trigger built on the LogicManager passed in. After loading, the trigger is
 * given the achievement id as its parameter. Whether it listens is switched by startListen and
 * stopListen, and the completed flag is set from outside.
 */
using ni.game.logic;
using ni.serialization;
using ni.utils.str;

namespace ni.game.achievements
{
	public class Achieve : ISerializable
	{
		public Achieve(LogicManager logicManager)
		{
			myTrigger = new Trigger(logicManager, false);
		}

		public void setCompleted(bool isCompleted)
		{
			myIsCompleted = isCompleted;
		}

		public bool getCompleted()
		{
			return myIsCompleted;
		}

		public int getId()
		{
			return myId;
		}

		/// <summary>
		/// A levelNum of 0 makes the achievement available on every level; otherwise only the
		/// matching level is allowed. Example: levelNum 3 blocks level 2 but not level 3.
		/// </summary>
		public bool isBlockedByLevelNum(int levelNum)
		{
			if (myLevelNum == 0)
				return false;

			return myLevelNum != levelNum;
		}

		public string getNameKey()
		{
			return myNameKey;
		}

		public string getDescriptionKey()
		{
			return myDescriptionKey;
		}

		public Str getIcon()
		{
			return myIcon;
		}

		public void startListen()
		{
			myTrigger.startListen();
		}

		public void stopListen()
		{
			myTrigger.stopListen();
		}

		public void serialize(JsonSerializer serializer)
		{

		}

		public void unSerialize(JsonSerializer serializer)
		{
			myId = serializer.getInt("id", 0);
			myLevelNum = serializer.getInt("levelNum", 0);
			myNameKey = serializer.getString("nameKey", "");
			myDescriptionKey = serializer.getString("descriptionKey", "");
			myIcon = serializer.getStr("icon");

			myTrigger.unSerialize(serializer.getObject("trigger"));
			myTrigger.setParameter(myId);
		}

		private Trigger myTrigger;
		private int myId;
		private int myLevelNum;

		private string myNameKey;
		private string myDescriptionKey;

		private Str myIcon;
		private bool myIsCompleted;
	}
}
