/*
 * A shop window with tabbed categories, each shown three item slots at a time from a static
 * catalogue of four items per category. Choosing a tab resets the offset and rebuilds the slots,
 * and the left and right buttons shift the offset by one. Each rebuild reads the player's points
 * for the current game mode and dims unbought icons. It wires each affordable purchase button to
 * deduct points, store the purchase flag, apply the item's modifiers through ShopManager, save the
 * profile and refresh the slots. Item numbers index myShopItemsNames, which is also how costs are
 * looked up.
 */
using System;
using System.Collections.Generic;
using Collections;
using ni.animation;
using ni.camera;
using ni.events;
using ni.game.achievements;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.logic;
using ni.ui;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using rescueteam.logic;
using Tweening;
using UnityEngine;
using rescueteam;

namespace rescueteam.ui
{
	public class ShopWindow : UIWindowBase
	{
		private class ShopItemInfo
		{
			public Str myName;
			public Str myTitle;
			public Str myDesc;
			public Str myIcon;
			public int myNumber;

			public ShopItemInfo(Str name, Str title, Str desc, Str icon, int number)
			{
				myName = name;
				myTitle = title;
				myDesc = desc;
				myIcon = icon;
				myNumber = number;
			}
			
			public ShopItemInfo(int number)
			{
				// All strings derive from the number: 4 gives ShopItem4, %shop_item4%,
				// %shop_item_desc4% and icon scienceico4.
				myName = Str.create("ShopItem" + number);
				myTitle = Str.create("%shop_item" + number + "%");
				myDesc = Str.create("%shop_item_desc" + number + "%");
				myIcon = Str.create("scienceico" + number);
				myNumber = number;
			}
			public ShopItemInfo(int number, Str customIcon)
			{
				myName = Str.create("ShopItem" + number);
				myTitle = Str.create("%shop_item" + number + "%");
				myDesc = Str.create("%shop_item_desc" + number + "%");
				myIcon = customIcon;
				myNumber = number;
			}
		}
		
		private class ShopItemSlot
		{
			public MeshAnimatorObject myIcon;
			public NIButtonMesh myPurchaseButton;
			public TextObjectTMP myNameText;
			public TextObjectTMP myCostText;
			public TextObjectTMP myDescText;
			public TextObjectTMP myPurchasedText;
		}
		
		private const int SHOPITEMSLOTCOUNT = 3;
		private const int SHOPITEMSPERPAGE = 3;

		private int myPageNumber = 0;
		/// <summary>
		/// Index of the item shown in slot 0. setupItemSlots reads item i + myItemOffset, so the
		/// offset must stay at or below the category size minus three, which is 1 for four items.
		/// </summary>
		private int myItemOffset = 0;

		private ITweener myCoinsTween;
		private TextObjectTMP myShopPointsText;
		private NIButtonMesh myButtonLeft;
		private NIButtonMesh myButtonRight;
		
		private NIButtonMesh[] myTabButtons = new NIButtonMesh[GameConfig.ShopNumberOfTabs()];
		private MeshAnimatorObject[] myBackTabs = new MeshAnimatorObject[GameConfig.ShopNumberOfTabs()];
		/// <summary>
		/// Index of the tab whose back piece currently sits 0.21 nearer in z, or -1 before the
		/// first setPage. It stops the shift from being applied twice or left behind.
		/// </summary>
		private int myShiftedBackTab = -1;

		private List<ShopItemSlot> myItemSlots = new List<ShopItemSlot>();
		
		/// <summary>
		/// Indexed by item number, so numbers 0 to 15 map to ShopItem0 through ShopItem15 for
		/// ShopManager lookups.
		/// </summary>
		public static List<Str> myShopItemsNames = new List<Str> { Str.create("ShopItem0"), Str.create("ShopItem1"), Str.create("ShopItem2"), Str.create("ShopItem3"),
			Str.create("ShopItem4"), Str.create("ShopItem5"), Str.create("ShopItem6"), Str.create("ShopItem7"), Str.create("ShopItem8"), Str.create("ShopItem9"),
			Str.create("ShopItem10"), Str.create("ShopItem11"), Str.create("ShopItem12"), Str.create("ShopItem13"), Str.create("ShopItem14"), Str.create("ShopItem15")};
		
		private static List<List<ShopItemInfo>> myShopItemsByCategory;

		protected override void onCreated()
		{
			base.onCreated();
			
			myShopPointsText = getChildByName<TextObjectTMP>("ShopPointsText");
			
			// Listening starts here and stops in the destroy handler, so it lasts for the window's
			// lifetime.
			AchieveManager.startListen(0);
			addDestroyHandler(() =>
			{
				AchieveManager.stopListen();
			});
			
			
			for (int i = 0; i < GameConfig.ShopNumberOfTabs(); i++)
			{
				NIButtonMesh button = getChildByName<NIButtonMesh>("tab_button" + i);
				if (button != null)
				{
					myTabButtons[i] = button;
					// Copy of i for the closure. A for loop's variable is shared across
					// iterations, so capturing i directly would give every tab the loop's final
					// value.
					int buttonIndex = i;
					button.addListener(btn	=> setPage(buttonIndex));
				
					myBackTabs[i] = getChildByName<MeshAnimatorObject>("back_tab" + i);
				}
			}
			
			
			for (int i = 0; i < SHOPITEMSLOTCOUNT; i++)
			{
				ShopItemSlot slot = new ShopItemSlot();
				slot.myPurchasedText = getChildByName<TextObjectTMP>("purchased_text" + i);
				slot.myNameText = getChildByName<TextObjectTMP>("item_name" + i);
				slot.myCostText = getChildByName<TextObjectTMP>("item_cost" + i);
				slot.myDescText = getChildByName<TextObjectTMP>("item_desc" + i);
				slot.myIcon = getChildByName<MeshAnimatorObject>("item_image" + i);
				slot.myPurchaseButton = getChildByName<NIButtonMesh>("purchase_button" + i);
				myItemSlots.Add(slot);
			}
			
			myButtonLeft = getChildByName<NIButtonMesh>("buttonLeft");
			myButtonRight = getChildByName<NIButtonMesh>("buttonRight");
			
			myButtonLeft.addListener(btn =>
			{
				myItemOffset--;
				myButtonRight.setEnabled(true);
				if (myItemOffset == 0)
				{
					myButtonLeft.setEnabled(false);
				}
				setupItemSlots();
			});
			
			myButtonRight.addListener(btn =>
			{
				myItemOffset++;
				myButtonLeft.setEnabled(true);
				// With three slots and SHOPITEMSPERPAGE at three, this holds after any step right,
				// so one click disables the right button. From offset 0, that step shows items 1
				// to 3 of a four-item category.
				if (myItemOffset + SHOPITEMSLOTCOUNT >= SHOPITEMSPERPAGE)
				{
					myButtonRight.setEnabled(false);
				}
				setupItemSlots();
			});
			
			RescueTeamLogicHelper.setTotalCoinsText(myShopPointsText);

			// Must follow the lookup of the arrow buttons, because setPage enables and disables
			// them.
			setPage(0);

		}

		static ShopWindow()
		{
			// Builds four categories of four items. Tab i shows category i, so ShopNumberOfTabs
			// must not exceed four. Items 12 to 15 close each category and use named icons instead
			// of scienceico plus their number.
			myShopItemsByCategory = new List<List<ShopItemInfo>>();
			
			List<ShopItemInfo> column0 = new List<ShopItemInfo>();
			List<ShopItemInfo> column1 = new List<ShopItemInfo>();
			List<ShopItemInfo> column2 = new List<ShopItemInfo>();
			List<ShopItemInfo> column3 = new List<ShopItemInfo>();

			myShopItemsByCategory.Add(column0);
			myShopItemsByCategory.Add(column1);
			myShopItemsByCategory.Add(column2);
			myShopItemsByCategory.Add(column3);

			column0.Add(new ShopItemInfo(0));
			column0.Add(new ShopItemInfo(1));
			column0.Add(new ShopItemInfo(2));
			column0.Add(new ShopItemInfo(12, Str.create("scienceico16")));

			column1.Add(new ShopItemInfo(3, Str.create("scienceico12")));
			column1.Add(new ShopItemInfo(4, Str.create("scienceico17")));
			column1.Add(new ShopItemInfo(5));
			column1.Add(new ShopItemInfo(13, Str.create("scienceico15")));

			column2.Add(new ShopItemInfo(6));
			column2.Add(new ShopItemInfo(7));
			column2.Add(new ShopItemInfo(8));
			column2.Add(new ShopItemInfo(14, Str.create("scienceico14")));

			column3.Add(new ShopItemInfo(9));
			column3.Add(new ShopItemInfo(10));
			column3.Add(new ShopItemInfo(11));
			column3.Add(new ShopItemInfo(15, Str.create("scienceico19")));
		}

		private void animateCoinText(int oldTotalCoins, int newTotalCoins)
		{
			if (myShopPointsText != null)
			{
				// The destroy handler is added only on the first animation, and it reads the field
				// when it runs, so it stops whichever tween is current. Later calls stop the
				// previous tween before replacing it.
				if (myCoinsTween == null)
				{
					addDestroyHandler(() =>
					{
						myCoinsTween.destroy(false);
					});
				}
				else
				{
					myCoinsTween.destroy(false);
				}
				
				// Counts the displayed points from old to new over a duration of 1, writing each
				// value as a formatted integer.
				myCoinsTween = new FloatTween(1f, oldTotalCoins, newTotalCoins, EaseFunctions2.Linear, value =>
				{
					myShopPointsText.setTextAsIs(StringUtils.formatInt(TypeConvert.asInt(value)));
				}, false);
				TweenManager.addTween(myCoinsTween);
			}
		}

		public void setPage(int pageNumber)
		{
			myPageNumber = pageNumber;
			myItemOffset = 0;
			// A new page always starts at offset 0, so left is disabled and right enabled.
			myButtonLeft.setEnabled(false);
			myButtonRight.setEnabled(true);

			for (int i = 0; i < GameConfig.ShopNumberOfTabs(); i++)
			{
				NIButtonMesh button = myTabButtons[i];
				MeshAnimatorObject backButton = myBackTabs[i];
				// The selected tab's button is hidden, and its back piece is shown and shifted
				// -0.21 in z unless already shifted. Every other tab shows its button and hides
				// its back piece, undoing the shift if it holds it. Going from page 0 to page 2,
				// back tab 0 moves +0.21 and back tab 2 moves -0.21.
				if (i == pageNumber)
				{
					if (button != null)
					{
						button.setActive(false);
					}
					if (backButton != null)
					{
						if (myShiftedBackTab != i)
						{
							backButton.gameObject.transform.addZ(-0.21f);
						}
						backButton.setActive(true);
					}
				}
				else
				{
					if (button != null)
					{
						button.setActive(true);
					}
					if (backButton != null)
					{
						if (myShiftedBackTab == i)
						{
							backButton.gameObject.transform.addZ(0.21f);
						}
						backButton.setActive(false);
					}
				}
			}
			myShiftedBackTab = pageNumber;
			
			setupItemSlots();
		}
		
		private void setupItemSlots()
		{
			string gameplayMode = GameContext.gameMode().String;
			// Points are stored per game mode under the mode string plus _SHOP_POINTS, and the
			// same prefix keys the purchase flags below.
			int totalCoins = GameContext.userProfile.getIntValue(gameplayMode + "_SHOP_POINTS");
			List<ShopItemInfo> shopItemInfo = myShopItemsByCategory[myPageNumber];
			for (int i = 0; i < SHOPITEMSLOTCOUNT; i++)
			{
				ShopItemSlot currSlot = myItemSlots[i];
				ShopItemInfo currItemInfo = shopItemInfo[i + myItemOffset];

				currSlot.myNameText.setText(currItemInfo.myTitle.String);
				bool shopItemPurchased = RescueTeamLogicHelper.isShopItemPurchased(currItemInfo.myNumber);
				currSlot.myIcon.setMesh(currItemInfo.myIcon);
				// Bought items show at full alpha and unbought ones at 0.3; updateShader applies
				// the value.
				if (shopItemPurchased)
				{
					currSlot.myIcon.myMeshAnimator.rendererHolder.setAlpha(1);
				}
				else
				{
					currSlot.myIcon.myMeshAnimator.rendererHolder.setAlpha(0.3f);
				}
				currSlot.myIcon.myMeshAnimator.rendererHolder.updateShader();
				int itemCost = getItemCost(currItemInfo.myNumber);
				currSlot.myCostText.setTextAsIs(itemCost.ToString());
				currSlot.myDescText.setText(currItemInfo.myDesc.String);
				
				if (shopItemPurchased)
				{
					currSlot.myPurchaseButton.setActive(false);
					currSlot.myPurchasedText.setActive(true);
				}
				else
				{
					currSlot.myPurchaseButton.setActive(true);
					currSlot.myPurchasedText.setActive(false);
					
					// An unaffordable button is disabled and its label dimmed to 0.6, while its
					// listeners are left as they were.
					if (totalCoins < itemCost)
					{
						currSlot.myPurchaseButton.setEnabled(false);
						currSlot.myPurchaseButton.getChildByName<TextObjectTMP>("Text").setAlpha(0.6f);
					}
					else
					{
						currSlot.myPurchaseButton.setEnabled(true);
						currSlot.myPurchaseButton.getChildByName<TextObjectTMP>("Text").setAlpha(1.0f);
						// Clearing first matters because this runs on every refresh; without it,
						// each refresh would stack another purchase handler on the same button.
						currSlot.myPurchaseButton.removeAllListeners();
						currSlot.myPurchaseButton.addListener(btn =>
						{
							GameContext.audioManager.playSound("achiev_recieved");
							// The counter animates from the old total before the local total
							// drops. Points and the purchase flag are both written before the
							// profile is saved.
							animateCoinText(totalCoins, totalCoins - itemCost);
							totalCoins -= itemCost;
							GameContext.userProfile.putIntValue(gameplayMode + "_SHOP_POINTS", totalCoins);
							GameContext.userProfile.putBoolValue(gameplayMode + "_SHOP_ITEM_PURCHASED_" + currItemInfo.myNumber, true);
							ShopManager.getShopItem(myShopItemsNames[currItemInfo.myNumber]).applyModifiers();
							
							GameContext.userProfile.save(false);
							GameContext.logicManager.getVariable(Str.create("global.shop" + currItemInfo.myNumber + ".purchase.counter")).inc();
							// Rebuilding flips the bought slot to its purchased state and rechecks
							// whether the other items are still affordable.
							setupItemSlots();
						});
					}
				}
			}
		}
		
		private int getItemCost(int itemNum)
		{
			return ShopManager.getShopItem(myShopItemsNames[itemNum]).myCost;
		}

		protected override void setBackButtonPosition()
		{
			RescueTeamUIHelper.setLeftBottomButtonPosition(myBackButtonMesh);
		}
		
		protected override void setLogoPosition()
		{
			// The logo is shown, at a fixed offset from the left bound, only when the aspect is
			// wider than 4:3.
			if (!CameraUtils.isCurrentAspect_4x3_OrLess())
			{
				myLogo.setActive(true);
				RescueTeamUIHelper.setSmallLogoPosition(myLogo);
			}
			else
			{
				myLogo.setActive(false);
			}
		}
	}
}
