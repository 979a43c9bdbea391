/*
 * Loads shop items from the Config/shopRegistry text file into a static table keyed by name and
 * returns them by name. Each ShopItem carries a cost, a time, conditions and a list of modifiers
 * that applyModifiers passes to GameplayCoefficientsManager. getShopItem returns items only after
 * loadShopData has run.
 */
using ni.serialization;
using ni.utils;
using ni.utils.str;
using System;
using System.Collections.Generic;
using Collections;

namespace ni.game.logic
{
	public class ShopManager
	{
		static readonly KeyValueMap<Str, ShopItem> myShopItems = new KeyValueMap<Str, ShopItem>();
		
		static readonly Str strShopRegistryPath = Str.create("Config/shopRegistry");
		
		public static void loadShopData()
		{
			// Reloading replaces all items; a missing file leaves the table empty.
			myShopItems.clear();
			
	        ni.serialization.JsonSerializer json = ni.serialization.JsonSerializer.createFromTextFile(strShopRegistryPath, false);
			
			if( json != null )
			{
				ni.serialization.JsonSerializer.Array array = json.getArray("shopRegistry");
				
				for (int i = 0; i < array.size (); ++i)
				{
					Str name = array.getItem (i).getStr("name");
					ShopItem shopItem = ShopItem.unserialize(array.getItem (i));
					
					// A repeated name replaces the earlier item.
					myShopItems.set (name, shopItem);
				}
			}
		}

		/// <summary>
		/// Returns null for an unknown name.
		/// </summary>
		public static ShopItem getShopItem(Str itemName)
		{
			if (myShopItems.containsKey (itemName))
			{
				return myShopItems.get (itemName);
			}
			else 
			{
				return null;
			}
		}	
	}
	public class ShopItem
	{
		public Str myName;
		public int myCost;
		public int myTime;
		public Str myConditions;
		public List<ShopItemModifier> myModifiers = new List<ShopItemModifier>();

		public static ShopItem unserialize(ni.serialization.JsonSerializer jsonSerializer)
		{
			ShopItem si = new ShopItem();
			si.myName = jsonSerializer.getStr("name");
			// A missing cost or time reads as 0.
			si.myCost = jsonSerializer.getInt("cost",0);
			si.myTime = jsonSerializer.getInt("time",0);
			si.myConditions = jsonSerializer.getStr("conditions");
			
			JsonSerializer.Array array = jsonSerializer.getArray("modifiers");
			for (int i = 0; i < array.size (); i++) 
			{
				si.myModifiers.Add( ShopItemModifier.unserialize(array.getItem (i)) );
			}
			return si;
		}
		
		/// <summary>
		/// Applies every modifier in list order, each by its type, key and value.
		/// </summary>
		public void applyModifiers()
		{
			for (int i = 0; i < myModifiers.Count; i++) 
			{
				GameplayCoefficientsManager.setCoefficientWithType(myModifiers[i].myType, myModifiers[i].myKey, myModifiers[i].myValue);
			}
		}
		
	}
	public class ShopItemModifier
	{
		public Str myType;
		public Str myKey;
		public float myValue;

		public static ShopItemModifier unserialize(ni.serialization.JsonSerializer jsonSerializer)
		{
			ShopItemModifier mod = new ShopItemModifier();
			
			mod.myType = jsonSerializer.getStr("type");
			mod.myKey = jsonSerializer.getStr("key");
			// A missing value reads as 0.
			mod.myValue = jsonSerializer.getFloat("value",0);
			
			return mod;
		}
	}
}
