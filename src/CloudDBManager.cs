using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Asks the web service whether a shop item is free, and answers through
/// EventsManager.NotifyItemSale, or NotifyItemSaleFail when the request does not complete.
/// </summary>
public class CloudDBManager : SingletonMonoBehaviour<CloudDBManager>
{
	private const float requestTimeOut = 10f;
	
	private string url = "http://webservice.example:8000/Service.svc/";
	
	public void CheckFreeItem(int productEnum)
	{
		WebServiceProxy proxy = gameObject.AddComponent<WebServiceProxy>();
		proxy.OnCompleted += HandleProxyFreeItemOnCompleted;
		
		EnumWebServiceProxyState proxyResponseState = proxy.GET(url + "IsItemFree?productEnum=" + productEnum, requestTimeOut);
		// A request that does not start never calls back, so the failure is reported here.
		if (proxyResponseState != EnumWebServiceProxyState.STARTED)
		{
			proxy.Dispose();
			EventsManager.NotifyItemSaleFail("Free item check: " + proxyResponseState.ToString());
		}
	}
	
	/// <summary>
	/// The reply is {"productEnum":n,"isFree":bool}; a malformed reply counts as a failure.
	/// </summary>
	private void HandleProxyFreeItemOnCompleted(object sender, WebServiceProxyResponseArgs e)
	{
		string message = "Free item check: " + e.State.ToString();
		bool answered = false;
		int productEnum = 0;
		bool isFree = false;
		
		if (e.State == EnumWebServiceProxyState.COMPLETED)
		{
			try {
				Hashtable result = JSON.JsonDecode(e.Response.text) as Hashtable;
				productEnum = Convert.ToInt32(result["productEnum"]);
				isFree = (bool)result["isFree"];
				answered = true;
			}
			catch {
				message += ", unreadable reply";
			}
		}
		else if (e.Response != null && e.Response.error != null)
		{
			message += ", " + e.Response.error;
		}
		
		// The response is disposed with the proxy, so it is read before this.
		((WebServiceProxy)sender).Dispose();
		
		if (answered)
		{
			EventsManager.NotifyItemSale(productEnum, isFree);
		}
		else
		{
			EventsManager.NotifyItemSaleFail(message);
		}
	}
}
