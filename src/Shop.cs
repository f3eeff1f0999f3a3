using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shop
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Shop")]
public class Shop : MonoBehaviour
{
	/// <summary>
	/// The goods.
	/// </summary>
	public Goods[] goods = new Goods[1];
	/// <summary>
	/// The comission.
	/// </summary>
	public float comission = 0.7f;// when sell
	/// <summary>
	/// The touch object.
	/// </summary>
	public GameObject touchObject;// object to start purchase
	/// <summary>
	/// The update interval.
	/// </summary>
	public float updateInterval = 1.0f;
	/// <summary>
	/// The active distance.
	/// </summary>
	public float activeDistance = 4.0f;
	/// <summary>
	/// The touch distance.
	/// </summary>
	public float touchDistance = 6.0f;
	/// <summary>
	/// The seller.
	/// </summary>
	List<Goods> seller = new List<Goods>();// seller goods
	/// <summary>
	/// The player.
	/// </summary>
	List<Goods> player = new List<Goods>();// player goods for sell
	/// <summary>
	/// The buyer.
	/// </summary>
	List<Goods> buyer = new List<Goods>();// buyer goods
	/// <summary>
	/// The current page.
	/// </summary>
	ShopPage currentPage;// current shop page
	/// <summary>
	/// The type toolbar int.
	/// </summary>
	int typeToolbarInt;// toolbar index
	/// <summary>
	/// The type toolbar strings.
	/// </summary>
	string[] typeToolbarStrings = new string[]{"Weapon", "Ammo", "Other"};// which take into buy
	/// <summary>
	/// The scroll position.
	/// </summary>
	Vector2 scrollPosition;//these 2 Lists will be scrolling
	/// <summary>
	/// The scroll position2.
	/// </summary>
	Vector2 scrollPosition2;//these 2 Lists will be scrolling
	/// <summary>
	/// The prices.
	/// </summary>
	int[] prices;// buyer goods prices
	/// <summary>
	/// The amount.
	/// </summary>
	int amount;// totall purchase amount
	/// <summary>
	/// The not enough.
	/// </summary>
	bool notEnough;// need to see when not accept player purchase
	/// <summary>
	/// The not enough text.
	/// </summary>
	string notEnoughText;// problem desc
	/// <summary>
	/// The name of the goods.
	/// </summary>
	string goodsName = string.Empty;// last buy or sell
	/// <summary>
	/// The bags script.
	/// </summary>
	CarringTheBags bagsScript;// bag weapon
	/// <summary>
	/// The index of the bags weapon.
	/// </summary>
	int bagsWeaponIndex = -1;//..
	/// <summary>
	/// The label GUI style.
	/// </summary>
	GUIStyle labelGuiStyle;
	/// <summary>
	/// The orig text color.
	/// </summary>
	Color origTextColor;
	
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	public virtual void OnEnable()
	{
		if (touchObject != null)
		{
			touchObject.SetActive(false);
			// waiting until player place  in position
			float firstTime = Random.Range(0.0f, updateInterval);
			// CheckLOD keeps the touch object visible only within activeDistance, and Update
			// ignores input while it is hidden.
			InvokeRepeating("CheckLOD", firstTime, updateInterval);
		}
		
		if (LevelStatus.gameStatus.mainMenu.guiSkin != null)
		{
			//get text style from shop style
			labelGuiStyle = LevelStatus.gameStatus.mainMenu.guiSkin.GetStyle(LevelStatus.gameStatus.shopGuiStyles.labelGuiStyle);
			// The original colour is kept because BuyGoods recolours this shared style for every
			// item it draws and needs the value to restore it.
			origTextColor = labelGuiStyle.normal.textColor;
		}
		
	}
	
	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name='col'>
	/// Col.
	/// </param>
	public virtual void OnTriggerEnter(Collider col)
	{
		//show shop when player get into it
		if (LevelStatus.pauseMenu.hideGUI || col.GetComponent<Player>() == null)
			return;// only player can buy
		
		ShowShop(true);
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	public virtual void Update()
	{
		//maybe the shop is a bit distance from player - show by working key
		if (LevelStatus.pauseMenu.showShop && Input.GetButtonDown("Cancel"))
			ShowShop(false);// close
		
		// When the touch object is hidden (too far away, or the shop is already open), the action
		// key and touches are ignored. The trigger collider can still open the shop.
		if (touchObject == null || !touchObject.activeSelf)
			return;// not started
		
		Ray ray = new Ray();
		RaycastHit hit = new RaycastHit();
		
		if (Input.touchCount == 0)
		{
			if (Input.GetButtonDown("Action") || LevelStatus.player.action)
			{
				// The ray goes from the player toward the stand, and only a hit on the stand
				// itself counts, so a wall in between blocks opening it.
				ray = new Ray(LevelStatus.player.playerTransform.position, touchObject.transform.position - LevelStatus.player.playerTransform.position);
				if (Physics.Raycast(ray, out hit, touchDistance) && hit.transform == touchObject.transform)
					ShowShop(true);
			}
		}
		else
		{
			//or touch the shop
			for (int i = 0; i < Input.touchCount; i++)
			{
				if (Input.GetTouch(i).phase == TouchPhase.Began)
				{
					ray = Camera.main.ScreenPointToRay(Input.GetTouch(i).position);
					// Touch uses the main camera ray instead of the player ray, but it is limited
					// to the same touchDistance.
					if (Physics.Raycast(ray, out hit, touchDistance) && hit.collider == touchObject.GetComponent<Collider>())
						ShowShop(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Raises the GU event.
	/// </summary>
	public virtual void OnGUI()
	{
		// A paused game (timeScale 0) draws no shop even when showShop is set.
		if (Time.timeScale == 0 || !LevelStatus.pauseMenu.showShop)
			return;// no shop now
		
		switch(currentPage)
		{
		case ShopPage.Start:
			StartPage();//start
			break;
		case ShopPage.Buy:
			BuyGoods(seller);//player buy goods from seller
			break;
		case ShopPage.Sell:
			BuyGoods(player);//player sell goods to buyer
			break;
		default:
			// An unknown page value falls back to Start and draws nothing for this one frame.
			currentPage = ShopPage.Start;//default is - start page
			break;
		}
	}
	
	/// <summary>
	/// Starts the page.
	/// </summary>
	public virtual void StartPage()
	{
		BeginPage(LevelStatus.gameStatus.mainMenu.menuWidth * 0.75f, LevelStatus.gameStatus.mainMenu.menuHeight * 0.5f);
		
		GUILayout.FlexibleSpace();
		GUILayout.Label("Money: " + GameStatus.levelScore);//how many money player have
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button("Buy Goods"))
		{
			currentPage = ShopPage.Buy;
			// The lists are rebuilt each time a page is entered, because ShowShop clears them on
			// the way back to Start.
			RecreateArrays();
		}
		GUILayout.FlexibleSpace();
		if (GUILayout.Button("Sell Goods"))
		{
			currentPage = ShopPage.Sell;
			RecreateArrays();
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		
		EndPage();//close page
	}
	
	/// <summary>
	/// Begins the page.
	/// </summary>
	/// <param name='width'>
	/// Width.
	/// </param>
	/// <param name='height'>
	/// Height.
	/// </param>
	public virtual void BeginPage(float width, float height)
	{
		string pageName = string.Empty;//box header
		if (LevelStatus.gameStatus.mainMenu.backGuiStyle == "window")
		{
			// With the "window" style the title goes into the area header. Otherwise a Box below
			// draws it.
			pageName = currentPage == ShopPage.Buy ? "Buy Goods" : currentPage == ShopPage.Sell ? "Sell Goods" : "Select Action";
		}
		if (LevelStatus.gameStatus.mainMenu.guiSkin != null)
			GUI.skin = LevelStatus.gameStatus.mainMenu.guiSkin;//if use GUISkin
		GUI.color = LevelStatus.gameStatus.mainMenu.guiColor;//set color
		
		// set gui to screen size
		GUI.matrix = Matrix4x4.TRS( Vector3.zero, Quaternion.identity, new Vector3( GameStatus.guiMult, GameStatus.guiMult, 1 ) );
		
		if (GameStatus.isTablet)//mobile device - do not use scroll bars for safe less space
		{
			GUILayout.BeginArea(
				new Rect(Screen.width / (2 * GameStatus.guiMult) - width * 0.5f, Screen.height / (2 * GameStatus.guiMult) - height * 0.5f, width, height), pageName,
				LevelStatus.gameStatus.mainMenu.backGuiStyle);
		}
		else
		{
			// The page is centred only when the screen has room for the height plus twice the top
			// padding. Otherwise it is pinned to the top padding.
			bool scroll = Screen.height / GameStatus.guiMult > height + GUI.skin.window.padding.top * 2;
			
			// The height is cut so the page never goes past the bottom of the screen.
			if (Screen.height / GameStatus.guiMult < height + GUI.skin.window.padding.top)
				height = Screen.height / GameStatus.guiMult - GUI.skin.window.padding.top;
			
			GUILayout.BeginArea(
				new Rect(Screen.width / (2 * GameStatus.guiMult) - width * 0.5f, scroll ? Screen.height / (2 * GameStatus.guiMult) - height * 0.5f : GUI.skin.window.padding.top, width, height), pageName,
				LevelStatus.gameStatus.mainMenu.backGuiStyle);
		}
		
		if (LevelStatus.gameStatus.mainMenu.backGuiStyle != "window")
			GUILayout.Box(currentPage == ShopPage.Buy ? "Buy Goods" : currentPage == ShopPage.Sell ? "Sell Goods" : "Select Action");
		else
			GUILayout.Space(GUI.skin.window.padding.top);
	}
	
	/// <summary>
	/// Buys the goods.
	/// </summary>
	/// <param name='arr'>
	/// Arr.
	/// </param>
	public virtual void BuyGoods(List<Goods> arr)
	{
		BeginPage(LevelStatus.gameStatus.shopGuiStyles.shopWidth, LevelStatus.gameStatus.shopGuiStyles.shopHeight);
		
		//type of goods
		typeToolbarInt = GUILayout.Toolbar(typeToolbarInt, typeToolbarStrings);
		
		int i = 0;
		int j = 0;
		bool is_type;//corresponding to type of goods - when user want - weapon or ammo...
		bool hide_empty = true;// empty goods - hide it
		int price;
		float width;
		
		bool not_carry = false;//player can't carry more goods
		
		// Selling pays the commission fraction of the price. For example, a price of 100 with
		// commission 0.7 pays 70. Buying pays the full price.
		float price_mult = currentPage == ShopPage.Buy ? 1 : comission;// the difference between prices when player sell or buy
		
		// show perfect custom style list with scroll
		scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		GUILayout.BeginHorizontal();
		
		// Weapons and food are counted from what the player already owns plus what is in the cart,
		// so the cart cannot go past the carry limits.
		int all_goods_count = 0;//amount food (try to avoid buy more food)	
		
		// get player and purchase objects food amount
		if (currentPage == ShopPage.Buy)
		{
			if (typeToolbarInt == 0)
			{
				all_goods_count = LevelStatus.player.GetWeaponsCount();
				
				for (i = 0; i < buyer.Count; i++)
					if (buyer[i].goodsType == PickupType.Weapon)//player can choose amount of weapon - even if they absent at arsenal
						all_goods_count += buyer[i].amount;
			}
			else if (typeToolbarInt == 2)
			{
				all_goods_count = 0;
				
				for (i = 0; i < LevelStatus.player.inventory.Length; i++)
					if (LevelStatus.player.inventory[i].inventoryType == PickupType.Food)
						all_goods_count += LevelStatus.player.inventory[i].amount;
				
				for (i = 0; i < buyer.Count; i++)
					if (buyer[i].goodsType == PickupType.Food)
						all_goods_count += buyer[i].amount;
			}
		}
		
		// show seller objects to buy
		for (i = 0; i < arr.Count; i++)
		{
			// On the weapon tab only goods whose index is its own FindPrimary result are listed.
			// The other tabs filter by type, and "Other" takes everything that is neither weapon
			// nor ammo.
			is_type = typeToolbarInt == 0 ? arr[i].goodsType == PickupType.Weapon && arr[i].index == LevelStatus.player.FindPrimary(arr[i].index) : typeToolbarInt == 1 ? arr[i].goodsType == PickupType.Ammo :
				!(arr[i].goodsType == PickupType.Weapon || arr[i].goodsType == PickupType.Ammo);
			
			if (is_type && arr[i].amount > 0)
			{
				hide_empty = false;
				
				// player can't sell armor with maximum points
				price = currentPage == ShopPage.Sell && arr[i].goodsType == PickupType.Armor ? Mathf.RoundToInt(arr[i].price * (arr[i].points / arr[i].maxPoints) * price_mult) : Mathf.RoundToInt(arr[i].price * price_mult);
				
				// A price that differs from the full price is shown in the marked colour, so
				// partly used goods stand out.
				if (labelGuiStyle != null)
					labelGuiStyle.normal.textColor = price == Mathf.RoundToInt(arr[i].price * price_mult) ? origTextColor : LevelStatus.gameStatus.shopGuiStyles.markedLabelColor;
				
				width = typeToolbarInt == 0 ? LevelStatus.gameStatus.shopGuiStyles.buttonWidth * 2 :
					LevelStatus.gameStatus.shopGuiStyles.buttonWidth;
				
				GUILayout.BeginVertical(LevelStatus.gameStatus.shopGuiStyles.areaGuiStyle, GUILayout.Width(width + GUI.skin.button.margin.left + GUI.skin.button.margin.right));
				
				// show goods
				if (GUILayout.Button(arr[i].texture, LevelStatus.gameStatus.shopGuiStyles.buttonGuiStyle,
					GUILayout.Width(width), GUILayout.Height(LevelStatus.gameStatus.shopGuiStyles.buttonHeight)))
				{
					// amount is the cart total from the previous frame, so this checks whether the
					// cart plus one more unit is still affordable. Selling never needs money.
					if (GameStatus.levelScore - (amount + price) >= 0 || currentPage == ShopPage.Sell)
					{
						// add to purchase list or create it
						for (j = 0; j < buyer.Count; j++)
						{
							// The cart holds one entry per good, made in RecreateArrays, so a
							// matching type and index always finds that good's entry.
							if (buyer[j].goodsType == arr[i].goodsType)
							{
								not_carry = false;
								
								// player can't carry more food - then disallow this action
								if (currentPage == ShopPage.Buy && buyer[j].goodsType == PickupType.Food)
									not_carry = all_goods_count >= LevelStatus.player.maxCarriedFood;
								
								if (buyer[j].index == arr[i].index)
								{
									if (currentPage == ShopPage.Buy)
									{
										if (buyer[j].goodsType == PickupType.Weapon)
											not_carry = buyer[j].amount >= 1 || LevelStatus.player.weapons[arr[i].index].hasWeapon || all_goods_count >= LevelStatus.player.maxCarriedWeapons;
										else if (buyer[j].goodsType == PickupType.Ammo)
											not_carry = buyer[j].amount + LevelStatus.player.weapons[arr[i].index].weapon.clips >=
												LevelStatus.player.weapons[arr[i].index].weaponMaxClips;
										else if (buyer[j].goodsType == PickupType.HealthBag)
											not_carry = buyer[j].amount + LevelStatus.player.inventory[arr[i].index].amount >= LevelStatus.player.maxCarriedHealthBags;
										else if (buyer[j].goodsType == PickupType.Armor)
											not_carry = buyer[j].amount >= 1 || LevelStatus.player.playerHealth.hasArmor;
									}
									
									if (!not_carry)
									{
										// One unit moves from the shop list to the cart. The stock
										// shown and the cart together always keep the starting
										// count.
										buyer[j].amount ++;
										arr[i].amount --;
										// Partly used goods are named with their condition. For
										// example, 30 of 60 points reads "Name 50%".
										goodsName = price == Mathf.RoundToInt(arr[i].price * price_mult) ? arr[i].name : arr[i].name + " " + Mathf.RoundToInt(arr[i].points / arr[i].maxPoints * 100) + "%";
									}
									else
										StartCoroutine(NotEnough("Can't carry more!"));// player can't carry more of this goods
								
								}
							}
						}
					}
					else
						StartCoroutine(NotEnough("Not enough money!"));// not enough
				}
				
				GUILayout.BeginHorizontal();
				GUILayout.Label(price.ToString(), LevelStatus.gameStatus.shopGuiStyles.labelGuiStyle);
				GUILayout.FlexibleSpace();
				GUILayout.Label(arr[i].amount.ToString(), LevelStatus.gameStatus.shopGuiStyles.labelGuiStyle);
				GUILayout.EndHorizontal();
				
				GUILayout.EndVertical();
			}
		}
		
		if (hide_empty)
		{
			GUILayout.FlexibleSpace();
			GUILayout.Label("Empty", LevelStatus.gameStatus.shopGuiStyles.emptySellGuiStyle);
			GUILayout.FlexibleSpace();
		}
		
		GUILayout.EndHorizontal();
		GUILayout.EndScrollView();
		
		GUILayout.FlexibleSpace();
		
		// The flag is reset so the cart list can show its own "Empty" label.
		hide_empty = true;
		
		// show purchase list obects
		scrollPosition2 = GUILayout.BeginScrollView(scrollPosition2);
		GUILayout.BeginHorizontal();
		for (i = 0; i < buyer.Count; i++)
		{
			// The cart uses the same tab filter, without the primary-weapon test.
			is_type = typeToolbarInt == 0 ? buyer[i].goodsType == PickupType.Weapon : typeToolbarInt == 1 ? buyer[i].goodsType == PickupType.Ammo :
				!(buyer[i].goodsType == PickupType.Weapon || buyer[i].goodsType == PickupType.Ammo);
			
			if (is_type && buyer[i].amount > 0)
			{
				// prices is indexed like buyer, because RecreateArrays sizes it from buyer.Count.
				hide_empty = false;
				
				// player can't sell armor with maximum points
				prices[i] = currentPage == ShopPage.Sell && buyer[i].goodsType == PickupType.Armor ? Mathf.RoundToInt(buyer[i].price * (buyer[i].points / buyer[i].maxPoints) * price_mult) : Mathf.RoundToInt(buyer[i].price * price_mult);
				
				if (labelGuiStyle != null)
					labelGuiStyle.normal.textColor = prices[i] == Mathf.RoundToInt(buyer[i].price * price_mult) ? origTextColor : LevelStatus.gameStatus.shopGuiStyles.markedLabelColor;
				
				width = typeToolbarInt == 0 ? LevelStatus.gameStatus.shopGuiStyles.buttonWidth * 2 :
					LevelStatus.gameStatus.shopGuiStyles.buttonWidth;
				
				GUILayout.BeginVertical(LevelStatus.gameStatus.shopGuiStyles.areaGuiStyle, GUILayout.Width(width + GUI.skin.button.margin.left + GUI.skin.button.margin.right));
				
				// show goods
				if (GUILayout.Button(buyer[i].texture, LevelStatus.gameStatus.shopGuiStyles.buttonGuiStyle,
					GUILayout.Width(width), GUILayout.Height(LevelStatus.gameStatus.shopGuiStyles.buttonHeight)))
				{
					// add to seller list or take back
					for (j = 0; j < arr.Count; j++)
					{
						// Clicking an item in the cart puts one unit back on the list it came
						// from.
						if (arr[j].goodsType == buyer[i].goodsType && arr[j].index == buyer[i].index)
						{
							arr[j].amount ++;
							buyer[i].amount --;
							goodsName = prices[i] == Mathf.RoundToInt(buyer[i].price * price_mult) ? buyer[i].name : buyer[i].name + " " + Mathf.RoundToInt(buyer[i].points / buyer[i].maxPoints * 100) + "%";
						}
					}
				}
				
				GUILayout.BeginHorizontal();
				GUILayout.Label(prices[i].ToString(), LevelStatus.gameStatus.shopGuiStyles.labelGuiStyle);
				GUILayout.FlexibleSpace();
				GUILayout.Label(buyer[i].amount.ToString(), LevelStatus.gameStatus.shopGuiStyles.labelGuiStyle);
				GUILayout.EndHorizontal();
				
				GUILayout.EndVertical();
			}
		}
		
		// The total is recomputed after the cart has been drawn. It is used by the Buy or Sell
		// button and by the money check on the next frame.
		amount = 0;
		for (i = 0; i < buyer.Count; i++)
			if (buyer[i].amount > 0)
				amount += prices[i] * buyer[i].amount;
		
		if (hide_empty)
		{
			GUILayout.FlexibleSpace();
			GUILayout.Label("Empty", LevelStatus.gameStatus.shopGuiStyles.emptySellGuiStyle);
			GUILayout.FlexibleSpace();
		}
		
		GUILayout.EndHorizontal();
		GUILayout.EndScrollView();
		
		GUILayout.BeginHorizontal();
		if (!notEnough)
		{
			// all prices
			GUILayout.Label("Amount: " + amount);
			GUILayout.FlexibleSpace();
			GUILayout.Label(goodsName, LevelStatus.gameStatus.shopGuiStyles.buttonGuiStyle);
			GUILayout.FlexibleSpace();
			// Buying takes the cart total from the score and selling adds it.
			GUILayout.Label("Money left: " + (currentPage == ShopPage.Buy ? GameStatus.levelScore - amount : GameStatus.levelScore + amount));
		}
		else
		{
			GUILayout.FlexibleSpace();
			GUILayout.Label(notEnoughText);//problems
			GUILayout.FlexibleSpace();
		}
		GUILayout.EndHorizontal();
		
		EndPage();
	}
	
	/// <summary>
	/// Ends the page.
	/// </summary>
	public virtual void EndPage()
	{
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (currentPage != ShopPage.Start && buyer.Count > 0)
		{
			// The button is evaluated first so that it is always drawn. An empty cart (total 0)
			// does nothing.
			if (GUILayout.Button(currentPage != ShopPage.Buy ? "Sell" : "Buy") && amount != 0)//send data to purchase
				Purchase();
			GUILayout.FlexibleSpace();
		}
		// On a Buy or Sell page, Cancel goes back to Start because ShowShop only resets the page
		// there. Only on Start does it close the shop.
		if (GUILayout.Button(currentPage == ShopPage.Start ? "Exit" : "Cancel"))//exit fromstart page or come back to start from buy/sell
			ShowShop(false);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// Shows the shop.
	/// </summary>
	/// <param name='start'>
	/// Start (false - close).
	/// </param>
	public virtual void ShowShop(bool start)
	{
		// Leaving a Buy or Sell page drops the unconfirmed cart and returns to Start without
		// closing. Closing needs a second call made from Start.
		if (currentPage != ShopPage.Start)
		{
			seller.Clear();
			buyer.Clear();
			player.Clear();
			goodsName = string.Empty;
			currentPage = ShopPage.Start;
		}
		else
		{
			if (start)
			{
				// The bag weapon index is read when the shop opens so that Purchase does not
				// switch to that weapon.
				bagsScript = LevelStatus.player.gameObject.GetComponent<CarringTheBags>();
				if (bagsScript != null)
					bagsWeaponIndex = bagsScript.bagsWeaponIndex;
			}
			else
			{
				LevelStatus.pauseMenu.SendMessage("Skip", SendMessageOptions.DontRequireReceiver);
			}
			
			// The cursor is unlocked while the menu is open and locked again when it closes.
			Screen.lockCursor = !start;
			LevelStatus.pauseMenu.showShop = start;
			
			LevelStatus.pauseMenu.HideGUI(start);
		}
	}
	
	/// <summary>
	/// Recreates the arrays.
	/// </summary>
	public virtual void RecreateArrays()
	{
		int i;
		
		// get all sellers goods
		for (i = 0; i < goods.Length; i++)
		{
			// Price, points, name and texture come from the player's current data each time the
			// shop opens. Only type, index and amount come from the inspector.
			goods[i].price = goods[i].goodsType == PickupType.Weapon ? LevelStatus.player.weapons[goods[i].index].weaponPrice : goods[i].goodsType == PickupType.Ammo ? LevelStatus.player.weapons[goods[i].index].ammoPrice : goods[i].goodsType == PickupType.Armor ? LevelStatus.player.playerHealth.armorPrice : goods[i].goodsType == PickupType.Life ? LevelStatus.player.playerHealth.lifePrice : LevelStatus.player.inventory[goods[i].index].price;
			goods[i].maxPoints = goods[i].goodsType == PickupType.Weapon || goods[i].goodsType == PickupType.Ammo || goods[i].goodsType == PickupType.Life ? 1.0f : goods[i].goodsType == PickupType.Armor ? LevelStatus.player.playerHealth.maxArmor : LevelStatus.player.inventory[goods[i].index].maxPoints;
			// The shop's own goods are always at full condition, so they are never marked.
			goods[i].points = (int)goods[i].maxPoints;
			goods[i].name = goods[i].goodsType == PickupType.Weapon ? LevelStatus.player.weapons[goods[i].index].weaponName : goods[i].goodsType == PickupType.Ammo ? LevelStatus.player.weapons[goods[i].index].ammoName : goods[i].goodsType == PickupType.Armor ? "Armor" : goods[i].goodsType == PickupType.Life ? "Life" : LevelStatus.player.inventory[goods[i].index].inventoryName;
			goods[i].texture = goods[i].goodsType == PickupType.Weapon ? LevelStatus.player.weapons[goods[i].index].weaponTexture : goods[i].goodsType == PickupType.Ammo ? LevelStatus.player.weapons[goods[i].index].ammoTexture : goods[i].goodsType == PickupType.Armor ? LevelStatus.player.playerHealth.armorTexture : goods[i].goodsType == PickupType.Life ? LevelStatus.player.playerHealth.lifeTexture : LevelStatus.player.inventory[goods[i].index].inventoryTexture;
			
			if (goods[i].amount > 0)
			{
				seller.Add(new Goods(goods[i].goodsType, goods[i].index, goods[i].amount, goods[i].price,
					goods[i].points, goods[i].maxPoints, goods[i].name, goods[i].texture));
				
				// On the Buy page every good in stock gets a cart entry with amount 0, in the same
				// order as the shop list.
				if (currentPage == ShopPage.Buy)
					buyer.Add(new Goods(goods[i].goodsType, goods[i].index, 0, goods[i].price,
						goods[i].points, goods[i].maxPoints, goods[i].name, goods[i].texture));
			}
		}
		
		if (currentPage == ShopPage.Sell)
		{
			// get all possible player goods for sell
			for (i = 0; i < LevelStatus.player.weapons.Length; i++)
			{
				if (LevelStatus.player.weapons[i].hasWeapon)
					player.Add(new Goods(PickupType.Weapon, i, 1, LevelStatus.player.weapons[i].weaponPrice,
							1, 1, LevelStatus.player.weapons[i].weaponName, LevelStatus.player.weapons[i].weaponTexture));
				
				if (LevelStatus.player.weapons[i].weapon != null && LevelStatus.player.weapons[i].weapon.clips > 0)
					player.Add(new Goods(PickupType.Ammo, i, LevelStatus.player.weapons[i].weapon.clips, LevelStatus.player.weapons[i].ammoPrice,
							1, 1, LevelStatus.player.weapons[i].ammoName, LevelStatus.player.weapons[i].ammoTexture));
			}
			for (i = 0; i < LevelStatus.player.inventory.Length; i++)
			{
				// A partly used inventory item cannot be sold. For example, 3 items with the
				// current one worn leave 2 to sell.
				int amount = LevelStatus.player.inventory[i].amount;
				if (LevelStatus.player.inventory[i].points < LevelStatus.player.inventory[i].maxPoints)
					amount --;
				
				if (amount > 0)
					player.Add(new Goods(LevelStatus.player.inventory[i].inventoryType, i, amount, LevelStatus.player.inventory[i].price,
							LevelStatus.player.inventory[i].points, LevelStatus.player.inventory[i].maxPoints, LevelStatus.player.inventory[i].inventoryName, LevelStatus.player.inventory[i].inventoryTexture));
			}
			
			// player armor and life goods
			if (LevelStatus.player.playerHealth.hasArmor)
				player.Add(new Goods(PickupType.Armor, 0, 1, LevelStatus.player.playerHealth.armorPrice,
					(int)LevelStatus.player.playerHealth.armor, LevelStatus.player.playerHealth.maxArmor, "Armor", LevelStatus.player.playerHealth.armorTexture));
			
			// One life is always kept. For example, 3 lives offer 2 for sale.
			if (LevelStatus.player.playerHealth.lives > 1)
				player.Add(new Goods(PickupType.Life, 0, LevelStatus.player.playerHealth.lives - 1, LevelStatus.player.playerHealth.lifePrice,
					1, 1, "Life", LevelStatus.player.playerHealth.lifeTexture));
			
			for (i = 0; i < player.Count; i++)
			{
				if (player[i].amount > 0)
					buyer.Add(new Goods(player[i].goodsType, player[i].index, 0, player[i].price, player[i].points,
						player[i].maxPoints, player[i].name, player[i].texture));
			}
		}
		
		// prices must match buyer in size, because BuyGoods writes prices[i] for every shown cart
		// entry.
		prices = new int[buyer.Count];
	}
	
	/// <summary>
	/// Accept the players purchase.
	/// </summary>
	public virtual void Purchase()
	{
		int i;
		
		// change seller objects
		for (i = 0; i < buyer.Count; i++)
		{
			if (buyer[i].amount > 0)
			{
				if (buyer[i].goodsType == PickupType.Weapon)
				{
					if (currentPage == ShopPage.Buy)
						LevelStatus.player.ActivateWeapon(buyer[i].index, true, LevelStatus.player.currentWeapon == buyer[i].index);
					else// player.ActivateWeapon(true/false) - used for show weapon at arsenal
						LevelStatus.player.ActivateWeapon(buyer[i].index, false, false);//after buy/sell get back - false - to hide in arsenal
				}
				else if (buyer[i].goodsType == PickupType.Ammo)
				{
					if (currentPage == ShopPage.Buy)
						LevelStatus.player.weapons[buyer[i].index].weapon.clips += buyer[i].amount;
					else
						LevelStatus.player.weapons[buyer[i].index].weapon.clips -= buyer[i].amount;
				}
				else if (buyer[i].goodsType == PickupType.Armor)
				{
					LevelStatus.player.playerHealth.hasArmor = currentPage == ShopPage.Buy;
					if (LevelStatus.player.playerHealth.armorObject != null)
						LevelStatus.player.playerHealth.armorObject.SetActive(currentPage == ShopPage.Buy);
					
					// Armour points are reset to the maximum on both buy and sell, so the next
					// armour bought starts full.
					LevelStatus.player.playerHealth.armor = LevelStatus.player.playerHealth.maxArmor;
				}
				else if (buyer[i].goodsType == PickupType.Life)
				{
					if (currentPage == ShopPage.Buy)
						LevelStatus.player.playerHealth.lives += buyer[i].amount;
					else
						LevelStatus.player.playerHealth.lives -= buyer[i].amount;
				}
				else
				{
					if (currentPage == ShopPage.Buy)
					{
						LevelStatus.player.inventory[buyer[i].index].amount += buyer[i].amount;
						if (buyer[i].goodsType == PickupType.FirstKey)
							LevelStatus.player.hasFirstKey = true;
						else if (buyer[i].goodsType == PickupType.SecondKey)
							LevelStatus.player.hasSecondKey = true;
						else if (buyer[i].goodsType == PickupType.ThirdKey)
							LevelStatus.player.hasThirdKey = true;
					}
					else
					{
						LevelStatus.player.inventory[buyer[i].index].amount -= buyer[i].amount;
						// Key flags are cleared only when no copy of that key is left.
						if (LevelStatus.player.inventory[buyer[i].index].amount <= 0)
						{
							if (buyer[i].goodsType == PickupType.FirstKey)
								LevelStatus.player.hasFirstKey = false;
							else if (buyer[i].goodsType == PickupType.SecondKey)
								LevelStatus.player.hasSecondKey = false;
							else if (buyer[i].goodsType == PickupType.ThirdKey)
								LevelStatus.player.hasThirdKey = false;
						}
					}
					
					// The inventory selection is refreshed after any inventory change, because the
					// selected item may be gone.
					LevelStatus.player.SelectNextInventory();
				}
			}
		}
		
		// The bags are dropped when the bag inventory item was sold out while the bags are
		// switched on.
		if (bagsScript != null && bagsScript.switched && LevelStatus.player.inventory[bagsScript.bagsInventoryIndex].amount <= 0)
			bagsScript.RemoveBags();
		
		// change to next weapon
		if (!LevelStatus.player.weapons[LevelStatus.player.currentWeapon].hasWeapon ||
			LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon == null)
		{
			for (i = 0; i < LevelStatus.player.weapons.Length; i++)
			{
				// try find weapon to start from
				if (LevelStatus.player.weapons[i].hasWeapon)
					if (i != bagsWeaponIndex)
						LevelStatus.player.currentWeapon = i;
			}
			
			// The chosen slot is mapped to its primary weapon before the weapon is selected.
			LevelStatus.player.currentWeapon = LevelStatus.player.FindPrimary(LevelStatus.player.currentWeapon);
			LevelStatus.player.BroadcastMessage("SelectCurrentWeapon", LevelStatus.player.currentWeapon);
		}
		
		// The score changes once, by the total, after all goods have been applied.
		if (currentPage == ShopPage.Buy)
			GameStatus.levelScore -= amount;
		else
			GameStatus.levelScore += amount;
		
		// play purchase sound
		if (GetComponent<AudioSource>() != null && LevelStatus.gameStatus.shopGuiStyles.purchaseSound != null)
			GetComponent<AudioSource>().PlayOneShot(LevelStatus.gameStatus.shopGuiStyles.purchaseSound, GetComponent<AudioSource>().volume);
		
		// change the player objects
		if (currentPage == ShopPage.Sell)
		{
			// Sold goods go to the shop's stock, merged by type and index, so they can be bought
			// back later.
			for (i = 0; i < buyer.Count; i++)
			{
				if (buyer[i].amount > 0)
				{
					bool find = false;
					for (int j = 0; j < seller.Count; j++)
					{
						if (seller[j].goodsType == buyer[i].goodsType && seller[j].index == buyer[i].index)
						{
							seller[j].amount += buyer[i].amount;
							find = true;
						}
					}
					
					if (!find)
						seller.Add(new Goods(buyer[i].goodsType, buyer[i].index, buyer[i].amount, buyer[i].price,
							buyer[i].points, buyer[i].maxPoints, buyer[i].name, buyer[i].texture));
				}
			}
		}
		
		// remove empty goods
		for (i = 0; i < seller.Count; i++)
			if (seller[i].amount <= 0)
				seller.RemoveAt(i);
		
		
		// new seller goods list
		goods = new Goods[seller.Count];
		// The goods array is rebuilt from the new stock, so the next RecreateArrays shows what is
		// left after this deal.
		for (i = 0; i < goods.Length; i++)
			goods[i] = new Goods(seller[i].goodsType, seller[i].index, seller[i].amount, seller[i].price,
				seller[i].points, seller[i].maxPoints, seller[i].name, seller[i].texture);
		
		// ShowShop is called from the Buy or Sell page here, so this returns to Start and clears
		// the lists.
		ShowShop(false);// close shop
	}
	
	/// <summary>
	/// Nots the enough.
	/// </summary>
	/// <returns>
	/// The enough.
	/// </returns>
	/// <param name='text'>
	/// Text.
	/// </param>
	public virtual IEnumerator NotEnough(string text)
	{
		// Only one message is shown at a time. Further clicks during that second are ignored.
		if (notEnough)
			yield break;// wait while player close message
		
		notEnough = true;
		// The last item name is cleared so it does not reappear next to a stale message.
		goodsName = string.Empty;// for sure
		notEnoughText = text;// e.g. - not enough money
		
		// The message replaces the totals bar for one second.
		yield return new WaitForSeconds(1.0f);
		
		notEnough = false;
	}
	
	/// <summary>
	/// Checks the LOD.
	/// </summary>
	public virtual void CheckLOD()
	{
		// show or hide the shop item for lod - distance from camera
		touchObject.SetActive(Vector3.Distance(LevelStatus.currCamera.position, touchObject.transform.position) < activeDistance && !LevelStatus.pauseMenu.showShop);
	}
	
	/// <summary>
	/// Raises the disable event.
	/// </summary>
	public virtual void OnDisable()
	{
		if (touchObject != null)
			touchObject.SetActive(false);
		
		if (LevelStatus.pauseMenu.showShop)
		{
			// Forcing Start makes ShowShop really close the shop and restore the cursor and the
			// GUI.
			currentPage = ShopPage.Start;
			ShowShop(false);
		}
		
		// This stops the repeating CheckLOD started in OnEnable.
		CancelInvoke();
	}
}
