/*
 * Singleton that names its object "Global" and turns shop results of the form "id:true" into
 * Payment.ShopReturn calls. It also builds one shared HTTP client with fixed login settings on
 * first use.
 */
using UnityEngine;


public class Global : GX.Singleton<Global> {
	protected Global(){}
	
	void Start(){
		name = "Global";
	}

	public void ShopReturn(string message){
		Debug.Log("Global.ShopReturn: " + message);

		string[] v = message.Split(':');
		if(v.Length == 2){
			string id = v[0];
			// bool.Parse throws on any text other than true or false, in any letter case.
			bool success = bool.Parse(v[1]);
			if(success){
				Payment.ShopReturn(id);
			}
		}
	}

	public static GX.HttpClient HTTP
	{
		get
		{
			if (s_http == null)
			{
				s_http = new GX.HttpClient();
				s_http.LoginUrl = "https://login.gamestudio.example:7000/httplogin";
				s_http.GameID = 306;
				s_http.ZoneID = 301;
			}
			return s_http;
		}
	}
	private static GX.HttpClient s_http;

	internal void Touch() {
		
	}
}
