/*
 * Starts purchases and credits what they return. Pay finds the shop row and asks the current
 * Android activity to run its Payment method with the product id. Any exception there, such as on
 * a non-Android platform, is only logged. Results come back through Callback or Global.ShopReturn,
 * and both end in ShopReturn. ShopReturn treats ids 7 and 8 as one-time gift packs: it adds only
 * their gold, marks the gift, and closes the pack's menu window when the menu scene is loaded.
 * Every other product adds gold plus send.
 */
using UnityEngine;
using System;
using System.Linq;

public class Payment {

	public static IProxy Proxy {
		get;
		set;
    }

	public static void Pay(int id) {
		// First throws InvalidOperationException when no row has this id.
		var item = Table.Query<table.TableShop>().First(i=>i.id == id);
		Pay(item);
	}

	public static void Pay(table.TableShop item){
		Global.Instance.Touch();
        try{
            using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
					Debug.Log("Call Payment " + item.name);
					jo.Call("Payment", item.ProductId);
                }
            }
        }catch(System.Exception e){
			Debug.Log("充值异常");
			Debug.LogException(e);
        }
	}

	/// <summary>
	/// 在充值成功后，服务器会回调该函数，配置表里要存在对应的productId
	/// </summary>
	public static bool ShopReturn(string productId){
		var item = Table.Query<table.TableShop>().FirstOrDefault(i=>i.ProductId == productId);
		if(item == null){
			Debug.LogError("ShopReturn can't find product, id=" + productId);
			return false;
		}
		if(item.id == 7) {
			//点击一次以后删除这个窗口，删除游戏物品
			UserData.Instance.Gold += (int)item.gold;
			UserData.Instance.SetGift("Penny");
			if(Application.loadedLevelName == "MenuScene") {
				GameObject.Find("pennyButton").gameObject.SetActive(false);
				GameObject.Find("Penny").GetComponent<PennyPackageWindow>().ExitPennyPackage();
			}
			return true;
		}else if(item.id == 8) {
			//点击一次以后删除这个窗口，删除游戏物品
			UserData.Instance.Gold += (int)item.gold;
			UserData.Instance.SetGift("Value");
			if(Application.loadedLevelName == "MenuScene") {
				GameObject.Find("ValuePackageButton").gameObject.SetActive(false);
				GameObject.Find("ValuePackage").GetComponent<ValuePackageWindow>().ExitValuePackage();
			}
			return true;
		}

		// For example, gold 100 and send 20 credit 120. The log line reports only the base gold.
		int totalGold = (int)(item.gold + item.send);
        Debug.Log(string.Format("golds cost {0} money, well you will get {1} golds", 
		                        item.FormattedPrice,
		                        item.gold));
		UserData.Instance.Gold += totalGold;
		return true;
	}

	public interface IProxy {
		void Pay(table.TableShop item);
	}

	/// <summary>
	/// Besides "Fail", only results starting with "Success:" have any effect. The text after the
	/// prefix is passed to ShopReturn as a product id.
	/// </summary>
	public static void Callback(string result){
		Debug.Log("Java Callback " + result);
		switch (result) {
		case "Fail":
			Debug.Log("pay fail !");
			break;
		default:
			string prefix = "Success:";
			if (result.StartsWith(prefix)) {
				string goodid = result.Substring(prefix.Length);
				ShopReturn(goodid);
				Debug.Log("pay Success !");
			}
			break;
		}
	}
}
