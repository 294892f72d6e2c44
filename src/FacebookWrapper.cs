/*
 * Assembles Facebook dialog parameters as string dictionaries and passes each, with a dialog type
 * such as "stream.publish", "apprequests" or "feed", to ShowDialog. The invite and feed builders
 * read their text from the Localization singleton, so it must exist before they run. After showing
 * its dialog, the invite builder also records a completed action and sends a report.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class FacebookWrapper : MonoBehaviour 
{

	/// <summary>
	/// Logs the error when one is given; otherwise hands the result to ResultLogger, so a non-null
	/// error string suppresses result logging.
	/// </summary>
	private void completionHandler( string error, object result )
	{
		if( error != null )
		{
			Debug.LogError( error );
		}
		else
		{
			ResultLogger.logObject( result );
		}
	}
	
	public void Init(string appId) {
	}

	public bool IsSessionValid() {
		return true;
	}

	public string GetAccessToken() {
		return null;
	}

	public void Login() {
	}
	
	public void LoginWithRequestedPermissions(string[] permissions) {
	}

	public void logout() {
	}

	public void ShowPostMessageDialog()
	{
		ShowDialog("stream.publish", null);
	}
	
	public void ShowPostMessageDialogWithOptions(string link, string linkName, string linkToImage, string caption)
	{
		// Each key is added once, since Dictionary.Add throws on a duplicate key; a null argument
		// is stored as a null value.
		var dict = new Dictionary<string,string>();
		dict.Add("link",link);
		dict.Add("name",linkName);
		dict.Add("picture",linkToImage);
		dict.Add("caption",caption);
		
		ShowDialog("stream.publish", dict);
	}
	
	public void PostAppRequest()
	{
		Debug.Log ("facebook PostAppRequest");
		Localization locInst = Localization.instance;
		
		var dict = new Dictionary<string,string>();
		dict.Add("app_id","YOUR_FACEBOOK_APP_ID");
		dict.Add("message",locInst.Get("txt_FBRequestContent") + " " + locInst.Get("txt_GameTitle") +"!");
		dict.Add("filters","all");
		
		ShowDialog("apprequests", dict);

		// These two calls run as soon as ShowDialog returns, whatever the outcome of the dialog.
		Manager.M3Wrapper.CompleteAction("InviteFBFriend");
		M3Wrapper.Report("Invite Facebook Friends");
	}

	public void PostFeed()
	{
		Debug.Log ("facebook PostFeed");
		
		Localization locInst = Localization.instance;
		
		var dict = new Dictionary<string,string>();
		dict.Add("app_id","YOUR_FACEBOOK_APP_ID");
		dict.Add("name",locInst.Get("txt_FBFeedTitle"));
		dict.Add("picture","http://cdn.example/GD2_Appicon_4_512.png");
		dict.Add("caption",locInst.Get("txt_FBFeedCaption"));	
		dict.Add("description",locInst.Get("txt_FBFeedContent"));

		// Only the exact string "Google" selects the first store link; any other value of
		// Manager.CurrentStore, including null, gets the second.
		if(Manager.CurrentStore == "Google")
			dict.Add("link","https://store.example/google/defense2");
		else
			dict.Add("link","http://store.example/amazon/defense2");

		ShowDialog("feed", dict);
	}

	public void ShowDialog( string dialogType, Dictionary<string,string> parameters )
	{
	}

	public void RestRequest( string restMethod, string httpMethod, Dictionary<string,string> parameters )
	{
	}

	public void GraphRequest( string graphPath, string httpMethod, Dictionary<string,string> parameters )
	{
	}
}
